/*
 * Reads and writes feature records in the feature_list table of two SQLite databases. One is
 * reached through AiHelper and supports counts, reads, inserts and deletes; the other, the default
 * library, is reached through AiSysHelper and is only read. Each method builds its SQL text and
 * runs it through the helper's SQL helper, except the bulk insert, which opens its own connection
 * from AiHelper.AiConnectionString. Query results come back as a DataTable: a BLL method guards
 * against null or empty tables, then a DAL method copies each row, column by column, into
 * FeatureMaster or SysFeatureMaster. Callers use the single shared object returned by GetInstance,
 * and the class holds no other state.
 */
using System;
using System.Collections.Generic;
using System.Data;

using System.Text;
using System.Data.SQLite;

using DrasaRia.TData;
using DrasaRia.Common;
using DrasaRia.ResultModel;

namespace DrasaRia.TBLog
{
    /// <summary>
    /// ai数据库
    /// </summary>
    public class AILog
    {
       /// <summary>
       /// Shared instance, created on the first GetInstance call and returned unchanged by every
       /// later call.
       /// </summary>
       private static AILog instance;

        public static  AILog GetInstance()
        {
            if (instance==null)
            {
                instance = new AILog();
            }
            return instance;
        }

        /// <summary>
        /// 得到记录数
        /// </summary>
        /// <returns></returns>
        public int GetAi_feature_list_Count()
        {
          
            StringBuilder strSql = new StringBuilder();
            strSql.Append("select count(*) FROM feature_list ");
          
            var result = AiHelper.GetInstance().GetSQLHelper().ExecuteScalar(strSql.ToString());
            // A null scalar is reported as 0; otherwise the COUNT(*) value arrives as a numeric
            // object and is converted to int.
            if (result == null)
            {
                return 0;
            }
            else
            {
                return Convert.ToInt32(result);
            }
        }

        /// <summary>
        /// 按来源统计记录数
        /// </summary>
        /// <returns></returns>
        public List<FeatureMaster> GetAi_feature_listStudyCount()
        {

            StringBuilder strSql = new StringBuilder();
            // The inner query keeps the part of id before the first '_' as id and the full id as
            // oldId; the outer query counts rows per prefix. Example: ids "a_1", "a_2" and "b_1"
            // give num 2 for "a" and num 1 for "b". An id without '_' makes INSTR return 0 and
            // SUBSTR return an empty prefix, so such ids are counted together. The other columns
            // come from one row of each group, and the query does not choose which one.
            strSql.Append("select count(*) as num,id,features,norm,feature_id,recog_count,confirm_count,oldId from (select SUBSTR(id, 1, INSTR(id, '_') - 1) AS id, features, norm, feature_id, recog_count, confirm_count,id AS oldId from feature_list GROUP BY id) a GROUP BY a.id");

            DataSet ds = AiHelper.GetInstance().GetSQLHelper().ExecuteDataSet(strSql.ToString());

            // These rows carry the extra num and oldId columns, which the mapper copies only when
            // the table has them.
            return AiDataTableToListBLL(ds.Tables[0]);
        }
        public List<FeatureMaster> GetAi_feature_list()
        {
            StringBuilder strSql = new StringBuilder();
            strSql.Append("select * FROM feature_list ");

            // select * returns no num or oldId columns, so those properties stay null in the
            // returned models.
            DataSet ds = AiHelper.GetInstance().GetSQLHelper().ExecuteDataSet(strSql.ToString());
            
            return AiDataTableToListBLL(ds.Tables[0]);
        }

        /// <summary>
        /// 新增
        /// </summary>
        /// <returns></returns>
        public ResultModel<string> Add(FeatureMaster model)
        {
            ResultModel<string> result = new ResultModel<string>();
            // Only IsSuccess is set here, so a failed insert leaves ErrorMessage unset.
            bool isSuccess = AddDAL(model);
            result.IsSuccess = isSuccess;
            return result;
        }

        /// <summary>
        /// 批量删除特征记录
        /// </summary>
        /// <param name="ids"></param>
        /// <returns></returns>
        public ResultModel<string> DeleteDAL(string ids)
        {
            ResultModel<string> result = new ResultModel<string>();
            result.IsSuccess = false;
            // A null or empty ids string returns at once with IsSuccess false and an error
            // message, and nothing is run.
            if (string.IsNullOrEmpty(ids))
            {
                result.ErrorMessage = "参数为空.";
                return result;
            }
            List<DBSQLCommand> lstSQLCommand = new List<DBSQLCommand>();
            // Empty entries are skipped. Example: "a_1,,a_2," yields two delete commands, one for
            // "a_1" and one for "a_2".
            string[] arrSql = ids.Split(',');
            foreach (string entity in arrSql)
            {
                if (!string.IsNullOrEmpty(entity))
                {
                    lstSQLCommand.Add(DeleteCommand(entity));
                }
            }
            // All delete commands are handed to ExecuteSqlTran together as one transaction batch,
            // and its boolean result becomes IsSuccess.
            result.IsSuccess= AiHelper.GetInstance().GetSQLHelper().ExecuteSqlTran(lstSQLCommand);
            

            return result;
        }
        /// <summary>
        /// Builds a parameterized delete for one id without running it; DeleteDAL collects these
        /// commands so they run in a single transaction. The id is bound as a parameter rather than
        /// joined into the SQL text.
        /// </summary>
        public DBSQLCommand DeleteCommand(string id)
        {
            DBSQLCommand result = new DBSQLCommand();
            StringBuilder strSql = new StringBuilder();
            strSql.Append(" delete from feature_list where id=@id ");
            SQLiteParameter[] parameters = {new SQLiteParameter("@id", DbType.String,50)};
            parameters[0].Value = id;
            result.Sql = strSql.ToString();
            result.Parameters = parameters;
            return result;
        }
         /// <summary>
        /// 增加一条数据
        /// </summary>
        /// <returns></returns>
        public bool AddDAL(FeatureMaster model)
        {
            StringBuilder strSql = new StringBuilder();
            strSql.Append("insert into feature_list(");
            strSql.Append("id,features,norm,feature_id,recog_count,confirm_count)");
            strSql.Append(" values (");
            strSql.Append("@id,@features,@norm,@feature_id,@recog_count,@confirm_count)");
            SQLiteParameter[] parameters = {
					new SQLiteParameter("@id", DbType.String,50),
					new SQLiteParameter("@features", DbType.String,100000),
					new SQLiteParameter("@norm", DbType.Decimal,14),
					new SQLiteParameter("@feature_id", DbType.Int32),
					new SQLiteParameter("@recog_count", DbType.Int32),
					new SQLiteParameter("@confirm_count", DbType.Int32)};
            // Only the six table columns are written; num and oldId exist only on query results.
            parameters[0].Value = model.id;
            parameters[1].Value = model.features;
            parameters[2].Value = model.norm;
            parameters[3].Value = model.feature_id;
            parameters[4].Value = model.recog_count;
            parameters[5].Value = model.confirm_count;

            int result = AiHelper.GetInstance().GetSQLHelper().ExecuteNonQuery(strSql.ToString(), parameters);
            // ExecuteNonQuery returns the affected row count, so one inserted row gives 1 and the
            // method returns true.
            if (result > 0)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// 批量插入数据
        /// </summary>
        /// <param name="lstFeature"></param>
        /// <returns></returns>
        public int AiInsertBySqlite(List<FeatureMaster> lstFeature)
        {
            int num = 0;
            SQLiteConnection m_dbConnection;
            SQLiteTransaction sqLiteTransaction;

            // A dedicated connection lets every insert share one explicit transaction. The using
            // block closes the connection on both the commit path and the rollback path.
            using (m_dbConnection = new SQLiteConnection(AiHelper.AiConnectionString))
            {
                m_dbConnection.Open();
                sqLiteTransaction = m_dbConnection.BeginTransaction();
                // One command object is reused for every row of the list.
                SQLiteCommand cmd = new SQLiteCommand(m_dbConnection);
                try
                {
                    cmd.CommandText = "insert INTO feature_list(id,features,norm,feature_id,recog_count,confirm_count) \r\n                                                          VALUES(@id,@features,@norm,@feature_id,@recog_count,@confirm_count); ";

                    // An empty list runs no inserts, commits an empty transaction and returns 0.
                    for (int i = 0; i < lstFeature.Count; i++)
                    {
                        FeatureMaster element = lstFeature[i];
                        // num is raised before the insert runs; it is returned only after the
                        // commit, and a failure rolls the whole batch back and returns 0.
                        num++;
                        // The parameters are cleared and created again for each row, so the
                        // command never holds the bound values of the previous row.
                        cmd.Parameters.Clear();
                        cmd.Parameters.Add(new SQLiteParameter("@id", DbType.String, 50));
                        cmd.Parameters.Add(new SQLiteParameter("@features", DbType.String, 100000));
                        cmd.Parameters.Add(new SQLiteParameter("@norm", DbType.Decimal, 14));
                        cmd.Parameters.Add(new SQLiteParameter("@feature_id", DbType.Int32));
                        cmd.Parameters.Add(new SQLiteParameter("@recog_count", DbType.Int32));
                        cmd.Parameters.Add(new SQLiteParameter("@confirm_count", DbType.Int32));

                        cmd.Parameters["@id"].Value = element.id;
                        cmd.Parameters["@features"].Value = element.features;
                        cmd.Parameters["@norm"].Value = element.norm;
                        cmd.Parameters["@feature_id"].Value =element.feature_id;
                        cmd.Parameters["@recog_count"].Value = element.recog_count;
                        cmd.Parameters["@confirm_count"].Value = element.confirm_count;
                        cmd.ExecuteNonQuery();

                    }
                    sqLiteTransaction.Commit();
                    return num;
                }
                catch (Exception)
                {
                    // An exception from any insert or from the commit undoes every row this call
                    // inserted, so the table receives either the whole list or none of it.
                    sqLiteTransaction.Rollback();
                    return 0;
                }
            }
        }

      


        /// <summary>
        /// DataTable返回Aifeature_list对象的列表
        /// </summary>
        public List<FeatureMaster> AiDataTableToListBLL(DataTable dt)
        {
            List<FeatureMaster> lstAifeature_list = new List<FeatureMaster>();
            // A null or row-less table yields an empty list rather than null, so callers can
            // iterate over the result without checking it.
            if (dt != null && dt.Rows.Count > 0)
            {               
                lstAifeature_list = AiDataTableToListDAL(dt);
            }
            return lstAifeature_list;
        }
        /// <summary>
        ///  DataTable返回Aifeature_list对象的列表
        /// </summary>
        /// <param name="dt"></param>
        /// <returns></returns>
        public List<FeatureMaster> AiDataTableToListDAL(DataTable dt)
        {
            List<FeatureMaster> modelList = new List<FeatureMaster>();
            if (dt != null && dt.Rows.Count > 0)
            {
                for (int n = 0; n < dt.Rows.Count; n++)
                {
                    DataRow dr = dt.Rows[n];
                    FeatureMaster model = new FeatureMaster();

                    // id is compared with DBNull, so a database NULL leaves model.id null.
                    if (dr["id"] != DBNull.Value)
                    {
                        model.id = dr["id"].ToString();
                    }
                  

                    // These columns are read by name, and the DataRow indexer throws if the table
                    // lacks one. Any query whose result is passed here must therefore return id,
                    // features, norm, feature_id, recog_count and confirm_count.
                    if (dr["features"] != null)
                    {
                        model.features = dr["features"].ToString();
                    }

                    if (dr["norm"] != null)
                    {
                        model.norm = DrasaRia.TData.DataParse.GetDecimal(dr["norm"]);
                    }

                    if (dr["feature_id"] != null)
                    {
                        model.feature_id = DrasaRia.TData.DataParse.GetInt(dr["feature_id"]);
                    }

                    if (dr["recog_count"] != null)
                    {
                        model.recog_count = DrasaRia.TData.DataParse.GetInt(dr["recog_count"]);
                    }

                    if (dr["confirm_count"] != null)
                    {
                        model.confirm_count = DrasaRia.TData.DataParse.GetInt(dr["confirm_count"]);
                    }

                    // num and oldId appear only in the result of GetAi_feature_listStudyCount, and
                    // the Columns.Contains checks let plain select * tables pass through. num
                    // keeps the count as text, for example "2".
                    if (dt.Columns.Contains("num") && dr["num"] != null)
                    {
                        model.num = dr["num"].ToString();
                    }
                    if (dt.Columns.Contains("oldId") && dr["oldId"] != null)
                    {
                        model.oldId = dr["oldId"].ToString();
                    }

                 

                    modelList.Add(model);
                }
            }
            return modelList;
        }






        //==========================学习系统默认库



         /// <summary>
        /// 得到系统默认库的全部记录
        /// </summary>
        /// <returns></returns>
        public List<SysFeatureMaster> GetAiSys_feature_list()
        {

            StringBuilder strSql = new StringBuilder();
            strSql.Append("select * FROM feature_list ");

            // The table name is the same, but this query goes through AiSysHelper to the separate
            // default library, whose rows also carry a name column.
            DataSet ds = AiSysHelper.GetInstance().GetSQLHelper().ExecuteDataSet(strSql.ToString());

            return AiSysDataTableToListBLL(ds.Tables[0]);
        }

        /// <summary>
        /// DataTable返回Aifeature_list对象的列表
        /// </summary>
        public List<SysFeatureMaster> AiSysDataTableToListBLL(DataTable dt)
        {
            List<SysFeatureMaster> lstAifeature_list = new List<SysFeatureMaster>();
            if (dt != null && dt.Rows.Count > 0)
            {
                lstAifeature_list = AiSysDataTableToListDAL(dt);
            }
            return lstAifeature_list;
        }
        /// <summary>
        ///  DataTable返回Aifeature_list对象的列表
        /// </summary>
        /// <param name="dt"></param>
        /// <returns></returns>
        public List<SysFeatureMaster> AiSysDataTableToListDAL(DataTable dt)
        {
            List<SysFeatureMaster> modelList = new List<SysFeatureMaster>();
            if (dt != null && dt.Rows.Count > 0)
            {
                for (int n = 0; n < dt.Rows.Count; n++)
                {
                    DataRow dr = dt.Rows[n];
                    SysFeatureMaster model = new SysFeatureMaster();

                    // Follows the same steps as AiDataTableToListDAL but fills SysFeatureMaster;
                    // here the table must also have a name column, and num and oldId are not
                    // handled.
                    if (dr["id"] != DBNull.Value)
                    {
                        model.id = dr["id"].ToString();
                    }


                    if (dr["features"] != null)
                    {
                        model.features = dr["features"].ToString();
                    }

                    if (dr["norm"] != null)
                    {
                        // Unlike the FeatureMaster mapping, this call passes 14 as an extra
                        // argument to DataParse.GetDecimal.
                        model.norm = DrasaRia.TData.DataParse.GetDecimal(dr["norm"],14);
                    }

                    if (dr["feature_id"] != null)
                    {
                        model.feature_id = DrasaRia.TData.DataParse.GetInt(dr["feature_id"]);
                    }

                    if (dr["recog_count"] != null)
                    {
                        model.recog_count = DrasaRia.TData.DataParse.GetInt(dr["recog_count"]);
                    }

                    if (dr["confirm_count"] != null)
                    {
                        model.confirm_count = DrasaRia.TData.DataParse.GetInt(dr["confirm_count"]);
                    }
                    if (dr["name"] != null)
                    {
                        model.name = dr["name"].ToString();
                    }
                    modelList.Add(model);
                }
            }
            return modelList;
        }
    }

    /// <summary>
    /// 特征记录
    /// </summary>
    public class FeatureMaster
    {
        /// <summary>
        /// id is the key that DeleteCommand matches, and GetAi_feature_listStudyCount groups rows
        /// by the part of id before the first '_'.
        /// </summary>
        public string id { get; set; }

        public string features { get; set; }

        public decimal norm { get; set; }

        public int feature_id { get; set; }

        public int recog_count { get; set; }

        public int confirm_count { get; set; }


        /// <summary>
        /// num and oldId are filled only by GetAi_feature_listStudyCount and are never written to
        /// the table by AddDAL or AiInsertBySqlite.
        /// </summary>
        public string num { get; set; }//统计数


        public string oldId { get; set; }
       
    }

    /// <summary>
    /// 系统默认库特征记录
    /// </summary>
    public class SysFeatureMaster    
    {
        /// <summary>
        /// Only read paths produce this model; name is its one column beyond those of
        /// FeatureMaster.
        /// </summary>
        public string id { get; set; }

        public string features { get; set; }

        public decimal norm { get; set; }

        public int feature_id { get; set; }

        public int recog_count { get; set; }

        public int confirm_count { get; set; }

        public string name { get; set; } 
    }
}
