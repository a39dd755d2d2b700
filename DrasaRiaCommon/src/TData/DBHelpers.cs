/*
 * Each subclass binds one SQLite file under Data\ to a single SQLiteHelper and hands it out
 * through a singleton created on first request. A database is created from its .sql script when
 * its connection string is first built. Because of this, getting an instance can do file I/O, and
 * it throws when the script is missing.
 */
namespace DrasaRia.TData
{
    /// <summary>
    /// 程序目录 Data\ 下的一个 SQLite 数据库
    /// </summary>
    public abstract class DBHelperBase
    {
        private readonly SQLiteHelper sqlHelper;

        /// <summary>
        /// The helper keeps only the connection string, and every query through GetSQLHelper opens
        /// its own connection.
        /// </summary>
        protected DBHelperBase(string connectionString)
        {
            sqlHelper = new SQLiteHelper(connectionString);
        }

        public SQLiteHelper GetSQLHelper()
        {
            return sqlHelper;
        }
    }

    /// <summary>
    /// AI 特征库 Data\Ai.db
    /// </summary>
    public class AiHelper : DBHelperBase
    {
        private static AiHelper instance;

        /// <summary>
        /// This static initializer runs before AiConnectionString or GetInstance is first used, so
        /// reading the property alone creates Ai.db if it is absent.
        /// </summary>
        public static string AiConnectionString { get; } = SQLiteHelper.CreateDataBase("Ai");

        private AiHelper() : base(AiConnectionString) { }

        public static AiHelper GetInstance()
        {
            if (instance == null)
            {
                instance = new AiHelper();
            }
            return instance;
        }
    }

    /// <summary>
    /// AI 系统默认特征库 Data\AiSys.db
    /// </summary>
    public class AiSysHelper : DBHelperBase
    {
        private static AiSysHelper instance;

        /// <summary>
        /// Unlike AiHelper, the connection string is built inside the constructor, so AiSys.db is
        /// created on the first GetInstance call.
        /// </summary>
        private AiSysHelper() : base(SQLiteHelper.CreateDataBase("AiSys")) { }

        public static AiSysHelper GetInstance()
        {
            if (instance == null)
            {
                instance = new AiSysHelper();
            }
            return instance;
        }
    }

    /// <summary>
    /// 日志库 Data\Log.db
    /// </summary>
    public class LogHelper : DBHelperBase
    {
        private static LogHelper instance;

        private LogHelper() : base(SQLiteHelper.CreateDataBase("Log")) { }

        public static LogHelper GetInstance()
        {
            if (instance == null)
            {
                instance = new LogHelper();
            }
            return instance;
        }
    }

    /// <summary>
    /// 第二日志库 Data\HLog.db
    /// </summary>
    public class HLogHelper : DBHelperBase
    {
        private static HLogHelper instance;

        private HLogHelper() : base(SQLiteHelper.CreateDataBase("HLog")) { }

        public static HLogHelper GetInstance()
        {
            if (instance == null)
            {
                instance = new HLogHelper();
            }
            return instance;
        }
    }
}
