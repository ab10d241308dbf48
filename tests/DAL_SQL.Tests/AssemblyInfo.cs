using Xunit;

// 所有测试共用调用方的配置文件（lsstring），不能并行改写它
[assembly: CollectionBehavior(DisableTestParallelization = true)]
