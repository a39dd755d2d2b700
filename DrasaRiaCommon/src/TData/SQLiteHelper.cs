/*
 * Runs SQL against one SQLite file named by the stored connection string, opening a fresh
 * connection for every call and disposing it before returning. CreateDataBase builds Data\name.db
 * from a matching .sql script when the file is absent and returns the connection string the
 * helpers use. ExecuteSqlTran runs several statements on one connection so they commit or roll
 * back together.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.IO;

namespace DrasaRia.TData
{
    /// <summary>
    /// SQLite 数据库访问: 每次调用打开一个连接, 执行后关闭
    /// </summary>
    public class SQLiteHelper
    {
        private readonly string connectionString;

        public SQLiteHelper(string connectionString)
        {
            this.connectionString = connectionString;
        }

        #region 创建数据库
        /// <summary>
        /// 返回程序目录 Data\dbName.db 的连接串; 文件不存在时按 Data\dbName.sql 的结构创建
        /// </summary>
        public static string CreateDataBase(string dbName)
        {
            string dataPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data");
            string dbFile = Path.Combine(dataPath, dbName + ".db");
            // For dbName "Log" this gives "Data Source=" followed by the base directory plus
            // Data\Log.db.
            string connString = "Data Source=" + dbFile;
            // Only a missing .db triggers the script, so later edits to the .sql never reach a
            // database file already on disk. Opening the connection in ExecuteNonQuery creates the
            // empty file before the script runs.
            if (!File.Exists(dbFile))
            {
                Directory.CreateDirectory(dataPath);
                // A missing .sql file makes File.ReadAllText throw, and that exception propagates
                // out of CreateDataBase.
                new SQLiteHelper(connString).ExecuteNonQuery(File.ReadAllText(Path.Combine(dataPath, dbName + ".sql")));
            }
            return connString;
        }
        #endregion

        #region 执行SQL
        private SQLiteCommand CreateCommand(SQLiteConnection conn, string sql, SQLiteParameter[] parameters)
        {
            SQLiteCommand cmd = new SQLiteCommand(sql, conn);
            // A null parameters array means plain SQL with no bound values.
            if (parameters != null)
            {
                cmd.Parameters.AddRange(parameters);
            }
            return cmd;
        }

        /// <summary>
        /// 执行SQL, 返回受影响的行数
        /// </summary>
        public int ExecuteNonQuery(string sql, SQLiteParameter[] parameters = null)
        {
            using (SQLiteConnection conn = new SQLiteConnection(connectionString))
            {
                conn.Open();
                using (SQLiteCommand cmd = CreateCommand(conn, sql, parameters))
                {
                    return cmd.ExecuteNonQuery();
                }
            }
        }

        /// <summary>
        /// 执行SQL, 返回第一行第一列
        /// </summary>
        public object ExecuteScalar(string sql, SQLiteParameter[] parameters = null)
        {
            using (SQLiteConnection conn = new SQLiteConnection(connectionString))
            {
                conn.Open();
                using (SQLiteCommand cmd = CreateCommand(conn, sql, parameters))
                {
                    return cmd.ExecuteScalar();
                }
            }
        }

        /// <summary>
        /// 执行查询, 返回结果集
        /// </summary>
        public DataSet ExecuteDataSet(string sql, SQLiteParameter[] parameters = null)
        {
            using (SQLiteConnection conn = new SQLiteConnection(connectionString))
            {
                conn.Open();
                using (SQLiteCommand cmd = CreateCommand(conn, sql, parameters))
                using (SQLiteDataAdapter adapter = new SQLiteDataAdapter(cmd))
                {
                    DataSet ds = new DataSet();
                    // Fill adds one DataTable per result set, so SQL with two SELECTs yields
                    // Tables[0] and Tables[1].
                    adapter.Fill(ds);
                    return ds;
                }
            }
        }

        /// <summary>
        /// 在一个事务中执行多条SQL; 任一条失败则全部回滚并返回 false
        /// </summary>
        public bool ExecuteSqlTran(List<DBSQLCommand> lstSQLCommand)
        {
            using (SQLiteConnection conn = new SQLiteConnection(connectionString))
            {
                conn.Open();
                using (SQLiteTransaction tran = conn.BeginTransaction())
                {
                    try
                    {
                        // Every command runs on the same open connection and is bound to tran, so
                        // all of them are kept at Commit or undone at Rollback.
                        foreach (DBSQLCommand command in lstSQLCommand)
                        {
                            using (SQLiteCommand cmd = CreateCommand(conn, command.Sql, command.Parameters))
                            {
                                cmd.Transaction = tran;
                                cmd.ExecuteNonQuery();
                            }
                        }
                        tran.Commit();
                        return true;
                    }
                    catch
                    {
                        // Any exception rolls back, returns false and discards the error,
                        // including a null list failing at foreach. An empty list commits nothing
                        // and returns true.
                        tran.Rollback();
                        return false;
                    }
                }
            }
        }
        #endregion
    }

    /// <summary>
    /// 事务中的一条SQL及其参数
    /// </summary>
    public class DBSQLCommand
    {
        /// <summary>
        /// Parameters may be null for SQL without placeholders, because CreateCommand skips a null
        /// array.
        /// </summary>
        public string Sql { get; set; }

        public SQLiteParameter[] Parameters { get; set; }
    }
}
