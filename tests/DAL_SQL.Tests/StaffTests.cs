/*
 * Tests LSStaffDAO on a staff table seeded with three people: 1001 and 1003 in 办公室 with post 无,
 * 1002 in 财务部 with post 管理, and 1003 also 锁定 and 离职. Results carry Chinese column names such as
 * 人员编号. SelectId turns a staff number into the row id that the edit, delete and GetStaff lookups
 * take. The last two tests feed InsStaff a sheet, and the rejected rows come back in a table named
 * all with an error column.
 */
using System.Data;
using System.Linq;
using LS.DAL_SQL;
using LS.Model;
using Xunit;

namespace DAL_SQL.Tests
{
    [Collection("stand-in")]
    public class StaffTests
    {
        private readonly LSStaffDAO dao = new LSStaffDAO();

        public StaffTests(StandInFixture standIn)
        {
            standIn.UseNewDatabase();
            var install = new LSInstallDAO();
            install.CreateTableException();
            install.CreateTableStaff();
            Add("1001", "zhang", "张三", "办公室", "无", "正常", "在职");
            Add("1002", "li", "李四", "财务部", "管理", "正常", "在职");
            Add("1003", "wang", "张五", "办公室", "无", "锁定", "离职");
        }

        /// <summary>
        /// Derives the other values from the staff number and login: password p plus the number,
        /// card card plus the number, phone 138 plus the number, and an email built from the login;
        /// so 1381002 and card1002 both find the second person.
        /// </summary>
        private void Add(string staffId, string login, string name, string department, string post, string state, string loginSelect)
        {
            Assert.Null(dao.Ins(staffId, login, "p" + staffId, "card" + staffId, name, department, post, "138" + staffId, login + "@ls.cn", state, loginSelect).StrException);
        }

        /// <summary>
        /// Fails on any reported exception, then returns 人员编号 in query order so ordering is
        /// asserted too.
        /// </summary>
        private static string[] StaffIds(DataSetInfo info)
        {
            Assert.Null(info.StrException);
            return info.Ds.Tables[0].AsEnumerable().Select(r => r.Field<string>("人员编号")).ToArray();
        }

        /// <summary>
        /// Builds the DataSet that InsStaff reads: one table named all with the eight import
        /// columns, every cell a string in that column order.
        /// </summary>
        private static DataSet Sheet(params string[][] rows)
        {
            var table = new DataTable("all");
            foreach (string column in new[] { "人员编号", "登录名", "智能卡", "密码", "姓名", "所属机构", "电话", "邮箱" })
            {
                table.Columns.Add(column);
            }
            foreach (string[] row in rows)
            {
                table.Rows.Add(row);
            }
            var ds = new DataSet();
            ds.Tables.Add(table);
            return ds;
        }

        [Fact]
        public void StaffIsAddedAndLookedUpByEachKey()
        {
            // Reusing staff number 1002, even with a new login, is rejected with 添加异常。 in
            // StrException.
            Assert.Equal("添加异常。", dao.Ins("1002", "li2", "p", "", "重复", "办公室", "无", "", "", "正常", "在职").StrException);
            // Sets the union and open ids that the lookups below and GetOpenId read.
            dao.UpdateUnIonid("1002", "u1002");
            dao.UpdateOpenid("1002", "o1002");

            // GetStaff takes the row id from SelectId; an unknown id gives no rows.
            Assert.Equal(new[] { "1002" }, StaffIds(dao.GetStaff(dao.SelectId("1002"))));
            Assert.Empty(StaffIds(dao.GetStaff("999")));
            Assert.Equal(new[] { "1002" }, StaffIds(dao.GetStaffStaffId("1002")));
            Assert.Equal(new[] { "1002" }, StaffIds(dao.GetLogin("li")));
            // GetLogin matches the staff number as well as the login.
            Assert.Equal(new[] { "1003" }, StaffIds(dao.GetLogin("1003")));
            Assert.Equal(new[] { "1002" }, StaffIds(dao.SelectStaffUnIonid("u1002")));
            Assert.Equal(new[] { "1002" }, StaffIds(dao.SelectCardId("card1002")));
            Assert.Equal(new[] { "1002" }, StaffIds(dao.SelectMobile("1381002")));
            Assert.Equal(new[] { "1002" }, StaffIds(dao.SelectEmail("li@ls.cn")));
            // SelectStaff finds a person by phone number.
            Assert.Equal(new[] { "1001" }, StaffIds(dao.SelectStaff("1381001")));
            // GetStaffA matches part of the name, so 张 finds 1003 and 1001, 1003 first.
            Assert.Equal(new[] { "1003", "1001" }, StaffIds(dao.GetStaffA("张")));
            // GetStaffId looks a person up by email and returns an empty string on a miss.
            Assert.Equal("1002", dao.GetStaffId("li@ls.cn"));
            Assert.Equal(string.Empty, dao.GetStaffId("nobody"));

            // A newly inserted row has password tag 0; these single-value getters all take the
            // staff number.
            Assert.Equal(new[] { "p1002", "0", "o1002", "1381002", "财务部", "正常", "李四" },
                new[] { dao.GetPsd("1002"), dao.GetPsdTag("1002"), dao.GetOpenId("1002"), dao.GetTel("1002"), dao.GetStaffDep("1002"), dao.GetStaffState("1002"), dao.GetStaffName("1002") });
            Assert.Equal(string.Empty, dao.GetPsd("999"));
            // SelectMaxId returns the highest staff number as text; SelectStaffId returns every
            // number, and the test sorts away their order.
            Assert.Equal("1003", dao.SelectMaxId());
            Assert.Equal(new[] { "1001", "1002", "1003" }, dao.SelectStaffId().OrderBy(s => s));
        }

        [Fact]
        public void StaffIsListedSearchedAndPaged()
        {
            // The plain listing follows staff-number order. The keyword overload treats 所有 as
            // every department, returns 1003 before 1001, and finds login li from LI, so the match
            // ignores case.
            Assert.Equal(new[] { "1001", "1002", "1003" }, StaffIds(dao.GetStaff()));
            Assert.Equal(new[] { "1003", "1001" }, StaffIds(dao.GetStaff("所有", "张")));
            Assert.Equal(new[] { "1002" }, StaffIds(dao.GetStaff("财务部", "LI")));
            // An unknown department gives no rows even when the keyword matches.
            Assert.Empty(StaffIds(dao.GetStaff("不存在", "张")));
            Assert.Equal(new[] { "1001", "1003" }, StaffIds(dao.GetStaffDepartment("办公室")));
            // Pages here count from 1: page 1 of size 1 holds 1003, page 2 holds 1001, and 0, 0
            // returns both.
            Assert.Equal(new[] { "1003" }, StaffIds(dao.GetStaffDepartment("张", "所有", 1, 1)));
            Assert.Equal(new[] { "1001" }, StaffIds(dao.GetStaffDepartment("张", "办公室", 2, 1)));
            Assert.Equal(new[] { "1003", "1001" }, StaffIds(dao.GetStaffDepartment("张", "办公室", 0, 0)));
            // 所有 leaves department, state and employment unfiltered; the post 无 excludes 1002.
            Assert.Equal(new[] { "1001", "1003" }, StaffIds(dao.Select("所有", "无", "所有", "所有")));
            Assert.Equal(new[] { "1001" }, StaffIds(dao.Select("办公室", "无", "正常", "在职")));
            // The paged overload puts 1003 first, so offsets 0 and 1 give 1003 and then 1001, the
            // reverse of the unpaged order.
            Assert.Equal(new[] { "1003" }, StaffIds(dao.Select(0, 1, "所有", "无", "所有", "所有")));
            Assert.Equal(new[] { "1001" }, StaffIds(dao.Select(1, 1, "所有", "无", "所有", "所有")));

            // StaffConn counts every row; GetRows counts with Select's filters, and RowsDepartment
            // with GetStaffDepartment's keyword and department.
            Assert.Equal(3, dao.StaffConn());
            Assert.Equal(2, dao.GetRows("所有", "无", "所有", "所有"));
            Assert.Equal(0, dao.GetRows("不存在", "无", "所有", "所有"));
            Assert.Equal(2, dao.RowsDepartment("张", "所有"));
            Assert.Equal(1, dao.RowsDepartment("li", "财务部"));
        }

        [Fact]
        public void DuplicatesAndExistenceAreFound()
        {
            // DuplicateCheck compares one value against login (ignoring case), phone, email and
            // staff number. The second argument is a row id whose own row is left out, so zhang
            // against 1001's row gives 0 while another person's email still gives 1.
            string id = dao.SelectId("1001");
            Assert.Equal(1, dao.DuplicateCheck("ZHANG"));
            Assert.Equal(1, dao.DuplicateCheck("1381002"));
            Assert.Equal(1, dao.DuplicateCheck("1003"));
            Assert.Equal(0, dao.DuplicateCheck("nobody"));
            Assert.Equal(0, dao.DuplicateCheck("zhang", id));
            Assert.Equal(1, dao.DuplicateCheck("li@ls.cn", id));

            // ExistValue looks for a keyword within a department; a one-space department matches
            // every department, while li in 办公室 finds nothing because that person is in 财务部.
            Assert.True(dao.ExistValue("张", "办公室"));
            Assert.False(dao.ExistValue("li", "办公室"));
            Assert.True(dao.ExistValue("li", " "));
            Assert.False(dao.ExistValue("nobody", ""));
        }

        [Fact]
        public void ExistValueWithoutDepartmentLooksInEveryDepartment()
        {
            Assert.True(dao.ExistValue("li", null));
        }

        [Fact]
        public void StaffIsEditedAndDeleted()
        {
            string id1 = dao.SelectId("1001"), id2 = dao.SelectId("1002");
            // The four-argument UpdateStaff changes the login, phone and email of one row id.
            Assert.Equal(1, dao.UpdateStaff(id1, "zhang3", "1390001", "z3@ls.cn").SuccessRows);
            Assert.Equal(new[] { "1001" }, StaffIds(dao.GetLogin("zhang3")));
            Assert.Equal("1001", dao.GetStaffId("z3@ls.cn"));
            // The long overload rewrites every field, including the staff number, so from here the
            // second person is 1012.
            Assert.Equal(1, dao.UpdateStaff(id2, "1012", "li2", "cardx", "u2", "o2", "w2", "李二", "人事部", "管理", "1390002", "li2@ls.cn", "正常", "在职").SuccessRows);
            Assert.Equal(new[] { "1012" }, StaffIds(dao.SelectStaffUnIonid("u2")));
            // EditStaf applies a raw SET fragment with bracketed column names and quoted values.
            Assert.Equal(1, dao.EditStaf(id2, "[姓名]='李三',[智能卡]='cardy'").SuccessRows);
            Assert.Equal("李三", dao.GetStaffName("1012"));
            // EditDepartment, SetStaffZhuangtai and EditStaffZaizhi each change one field by row
            // id.
            Assert.Equal(1, dao.EditDepartment(id2, "财务部").SuccessRows);
            Assert.Equal(1, dao.SetStaffZhuangtai(id2, "锁定").SuccessRows);
            Assert.Equal(1, dao.EditStaffZaizhi(id2, "离职").SuccessRows);
            var row = dao.GetStaffStaffId("1012").Ds.Tables[0].Rows[0];
            Assert.Equal(new[] { "cardy", "财务部", "锁定", "离职" }, new[] { row["智能卡"], row["所属机构"], row["帐号状态"], row["在职状态"] });
            // UpdateZhuangtai, unlike SetStaffZhuangtai, takes the staff number.
            dao.UpdateZhuangtai("1012", "正常");
            Assert.Equal("正常", dao.GetStaffState("1012"));

            // Moves everyone in 办公室 to 总部: 1001 and 1003, because 1012 is now in 财务部.
            Assert.Equal(2, dao.UpStaffAll("办公室", "总部").SuccessRows);
            Assert.Equal("总部", dao.GetStaffDep("1003"));

            // Locking 1001 first shows that UpStaffPsd resets the state to 正常 as well as setting
            // the password and tag.
            dao.SetStaffZhuangtai(id1, "锁定");
            Assert.Equal(1, dao.UpStaffPsd("1001", "np", "1").SuccessRows);
            Assert.Equal(new[] { "np", "1", "正常" }, new[] { dao.GetPsd("1001"), dao.GetPsdTag("1001"), dao.GetStaffState("1001") });
            // UpdateForget works by login, now zhang3, and overwrites the tag.
            Assert.Equal(1, dao.UpdateForget("zhang3", "key").SuccessRows);
            Assert.Equal("key", dao.GetPsdTag("1001"));
            dao.UpdateUnIonid("1001", "u1");
            Assert.Equal(1, dao.UpdateOpenid("1001", "o1").SuccessRows);
            Assert.Equal(new[] { "1001" }, StaffIds(dao.SelectStaffUnIonid("u1")));
            Assert.Equal("o1", dao.GetOpenId("1001"));

            // Del takes the row id; an unknown id deletes 0 rows.
            Assert.Equal(1, dao.Del(id2).SuccessRows);
            Assert.Equal(0, dao.Del("999").SuccessRows);
            Assert.Equal(new[] { "1001", "1003" }, StaffIds(dao.GetStaff()));
        }

        [Fact]
        public void StaffIsImportedFromASheet()
        {
            // The sheet holds an update to 1001, a new person, and a row whose login already
            // belongs to 1002.
            DataSetInfo info = dao.InsStaff(Sheet(
                new[] { "1001", "zhang", "card1001", "p", "张三丰", "财务部", "1381001", "zhang@ls.cn" },
                new[] { "2001", "new1", "c2001", "p", "新一", "办公室", "1382001", "new1@ls.cn" },
                new[] { "2002", "li", "c2002", "p", "新二", "办公室", "1382002", "new2@ls.cn" }));

            Assert.Null(info.StrException);
            // DsRowsCount counts the two accepted rows; the all table now holds only the rejected
            // row, whose 错误提示 is 登录名有重复 with a trailing space.
            Assert.Equal(2, info.DsRowsCount);
            DataRow error = info.Ds.Tables["all"].Rows.Cast<DataRow>().Single();
            Assert.Equal(new object[] { "2002", "登录名有重复 " }, new[] { error["人员编号"], error["错误提示"] });
            // Existing staff number 1001 is updated in place with the sheet's name and department.
            Assert.Equal(new[] { "张三丰", "财务部" }, new[] { dao.GetStaffName("1001"), dao.GetStaffDep("1001") });
            Assert.Equal(new[] { "1001", "1002", "1003", "2001" }, StaffIds(dao.GetStaff()));
        }

        [Fact]
        public void ImportKeepsLoginAndCardAndSkipsBlankCellsAndReportsFailedInserts()
        {
            // 2001 and 2002 are new, 2003 has a 51-character name, and 1001 already exists and has
            // blank phone and email cells.
            DataSetInfo info = dao.InsStaff(Sheet(
                new[] { "2001", "new1", "c2001", "p", "新一", "办公室", "", "" },
                new[] { "2002", "new2", "c2002", "p", "新二", "办公室", "", "" },
                new[] { "2003", "new3", "c2003", "p", new string('长', 51), "办公室", "1382003", "" },
                new[] { "1001", "zhang", "card1001", "p", "张三", "办公室", "", "" }));

            // Three rows succeed; the insert of 2003 fails on its long name, and that row alone is
            // returned in all.
            Assert.Equal(3, info.DsRowsCount);
            Assert.Equal(new[] { "2003" }, info.Ds.Tables["all"].AsEnumerable().Select(r => r.Field<string>("人员编号")));
            Assert.Equal(new[] { "2001" }, StaffIds(dao.GetLogin("new1")));
            Assert.Equal(new[] { "2002" }, StaffIds(dao.SelectCardId("c2002")));
            // After the import, GetTel for 1001 reads empty.
            Assert.Equal(string.Empty, dao.GetTel("1001"));
        }
    }
}
