using Xunit;

// 被测代码共用静态状态(INI 路径、数据库文件、单例), 测试按顺序运行
[assembly: CollectionBehavior(DisableTestParallelization = true)]
