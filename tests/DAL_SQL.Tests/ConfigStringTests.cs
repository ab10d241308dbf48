/*
 * Round-trips the string helpers of LSConfigStringDAO. The lsstring entry reads back the same
 * whether it is stored encrypted or plain, caller-keyed data strings decrypt only with their own
 * key, and the crystring entry yields an eight-byte vector. Every change to the config file goes
 * through CallerConfig.
 */
using System;
using System.Text;
using LS.DAL_SQL;
using Xunit;

namespace DAL_SQL.Tests
{
    public class ConfigStringTests
    {
        private readonly LSConfigStringDAO dao = new LSConfigStringDAO();

        [Fact]
        public void LsStringIsReadBackDecryptedOrPlain()
        {
            const string plain = "Data Source=127.0.0.1,14330;Initial Catalog=ls;User ID=sa;Password=x";
            string encrypted = dao.EncryptLsString(plain);
            Assert.NotEqual(plain, encrypted);

            CallerConfig.SetConnectionString("lsstring", encrypted);
            // DecryptLsString must return the same text whether the stored entry is the encrypted
            // form or the plain one.
            Assert.Equal(plain, dao.DecryptLsString());

            CallerConfig.SetConnectionString("lsstring", plain);
            Assert.Equal(plain, dao.DecryptLsString());
        }

        [Fact]
        public void DataStringRoundTripsWithTheCallersKey()
        {
            byte[] key = { 1, 2, 3, 4, 5, 6, 7, 8 };
            string encrypted = dao.EncryDataString("员工 0001", key);
            Assert.Equal("员工 0001", dao.DecryDataString(encrypted, key));
            Assert.NotEqual("员工 0001", dao.DecryDataString(encrypted, new byte[] { 8, 7, 6, 5, 4, 3, 2, 1 }));
            // A single space decrypts to an empty string rather than failing.
            Assert.Equal(string.Empty, dao.DecryDataString(" ", key));

            string text = Convert.ToBase64String(Encoding.UTF8.GetBytes("abcdefgh"));
            Assert.NotEqual(text, dao.Enstr2(text));
            Assert.Equal(text, dao.Destr2(dao.Enstr2(text)));
            // A short input that is not in the encoded form comes back from Enstr2 unchanged.
            Assert.Equal("abc", dao.Enstr2("abc"));
        }

        [Fact]
        public void PassStringKeyBytesComeFromCrystring()
        {
            string encrypted = dao.EncryptPassString("crystal");
            // Destr2 removes the outer layer, so the Base64 cipher bytes can be compared with the
            // vector.
            byte[] cipher = Convert.FromBase64String(dao.Destr2(encrypted));

            CallerConfig.SetConnectionString("crystring", encrypted);
            byte[] vector = dao.DecryptPassString();

            // Only bytes 1 and 3 of the decoded cipher reach the vector, and the other six stay
            // zero.
            Assert.Equal(new byte[] { 0, cipher[1], 0, cipher[3], 0, 0, 0, 0 }, vector);
        }
    }
}
