/*
 * Stores and reads a POS terminal's local SQLite records: operation logs, print logs, document
 * exception records, a log-date table and a POS_BusinessOrder table of payment orders. Each method
 * builds a parameterized statement and runs it through the SQL helper fetched from LogHelper, or
 * from HLogHelper for SaveLogDate and GetSysMinTime, and keeps no state between calls. Payment
 * orders are inserted by SaveBusinessOrder, changed by Update methods keyed on OrderId, OrderNo or
 * Id, read back through OrderRowToModel and removed by the Delete methods. Failures are mostly
 * absorbed: writers return nothing or an error message, and readers return null or an empty list.
 */
using DrasaRia.Common;
using DrasaRia.ResultModel;
using DrasaRia.TData;
using DrasaRia.TLog;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
namespace DrasaRia.TBLog
{
    /// <summary>
    /// Has no fields besides its shared instance, so every method depends only on its arguments,
    /// the local clock and the database rows it reads.
    /// </summary>
    public class BLog
    {
        /// <summary>
        /// Starts null and is filled on the first GetInstance call; nothing in this class ever
        /// clears or replaces it afterwards.
        /// </summary>
        private static BLog instance = null;

        /// <summary>
        /// Creates the instance on the first call and returns that same object on every later call.
        /// </summary>
        public static BLog GetInstance()
        {
            if (instance == null)
            {
                instance = new BLog();
            }
            return instance;
        }

        /// <summary>
        /// 鎿嶄綔涓氬姟鏃ュ織锛堟彃鍏ユ枃浠跺湪琛ㄥ簭鑷鍙戦?侊級
        /// </summary>
        /// <param name="posId">posId</param>
        /// <param name="operateBy">鎿嶄綔鐢ㄦ埛</param>
        /// <param name="operateType">鎿嶄綔绫诲瀷</param>
        /// <param name="optContent">鎿嶄綔鍐呭</param>
        /// <param name="isUpload">鏄惁涓婁紶锛?=鏈紶锛?=涓婁紶锛?=鏃犻渶涓婁紶)</param>
        /// <param name="storeId">闂ㄥ簵缂栧彿</param>
        /// <param name="handoverId">浜ゆ帴鐝甀d</param>
        public void SaveLogByBusiness(string posId, string operateBy, string operateType, string optContent, int isUpload, string storeId, string handoverId)
        {
            // Inserts one row into pos_biz_operate_log with logType fixed to the literal '2'; the
            // other eight columns come from the parameters filled below, matched to the
            // placeholders by name.
            string sqlInsert = @"INSERT INTO pos_biz_operate_log(id,operateBy,operateTime,operateType,logType,isUpload,storeId,optContent,handoverId)
                                        VALUES(@id, @operateBy, @operateTime, @operateType, '2', @isUpload, @storeId,@optContent,@handoverId); ";

            // Each parameter declares a type and size, and the values are set by array index
            // below, so the order of this array and the index assignments must be changed
            // together.
            System.Data.SQLite.SQLiteParameter[] parameters = {
                new System.Data.SQLite.SQLiteParameter("@id", DbType.String,50),
                new System.Data.SQLite.SQLiteParameter("@operateBy", DbType.String,50),
                new System.Data.SQLite.SQLiteParameter("@operateTime",DbType.String,19),
                new System.Data.SQLite.SQLiteParameter("@operateType", DbType.String,50),
                new System.Data.SQLite.SQLiteParameter("@isUpload", DbType.Int32),
                new System.Data.SQLite.SQLiteParameter("@storeId", DbType.String,50),
                new System.Data.SQLite.SQLiteParameter("@optContent", DbType.String,200),
                 new System.Data.SQLite.SQLiteParameter("@handoverId", DbType.String,50),
                };

            // The id is a new GUID with its hyphens removed, giving 32 hexadecimal characters, so
            // each call writes a distinct key without reading the table first.
            parameters[0].Value = System.Guid.NewGuid().ToString().Replace("-", "");
            // When no operator is given, the operateBy column holds the posId alone; otherwise the
            // two are joined by a hyphen, so posId P01 and operator u7 are stored as P01-u7.
            if (string.IsNullOrEmpty(operateBy))
            {
                parameters[1].Value = string.Format("{0}", posId);//鏃ュ織涓婁紶绯荤粺涓謝OSID+鐢ㄦ埛id锛屽鏋滄病鏈夌櫥褰曪紝鍒欎笉鍏朵腑銆?
            }
            else
            {
                parameters[1].Value = string.Format("{0}-{1}", posId, operateBy);//日志上传系统中posId+用户id，如果没有登录，则不其中。
            }
            // operateTime is the local clock formatted as yyyy-MM-dd HH:mm:ss, exactly the 19
            // characters the parameter declares, and in this format text order matches time order.
            parameters[2].Value = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
            // An operateType longer than 50 characters is cut to its first 50, matching the
            // declared parameter size; null, empty or shorter values pass through unchanged.
            if (!string.IsNullOrEmpty(operateType) && operateType.Length > 50)
            {
                parameters[3].Value = operateType.Substring(0, 50);
            }
            else
            {
                parameters[3].Value = operateType;
            }
            parameters[4].Value = isUpload;
            parameters[5].Value = storeId;
            // Content over 200 characters keeps its first 200 and gains three dots, so a
            // 250-character text is stored as 203 characters; null, empty or shorter content is
            // stored as given.
            if (!string.IsNullOrEmpty(optContent) && optContent.Length > 200)
            {
                parameters[6].Value = optContent.Substring(0, 200) + "...";
            }
            else
            {
                parameters[6].Value = optContent;
            }
            parameters[7].Value = handoverId;
            // Any exception from the insert is swallowed, so the caller gets no signal that the
            // log row was not written.
            try
            {
                // The SQL helper is fetched from LogHelper on each call rather than held by this
                // class.
                LogHelper.GetInstance().GetSQLHelper().ExecuteNonQuery(sqlInsert, parameters);
            }
            catch (Exception)
            {
                //璁板綍鑷韩鐨勬棩蹇楋紝淇濆瓨涓嶄簡
            }
        }

        /// <summary>
        /// 鐭挎偅鍏冭杞寲淇濆瓨
        /// </summary>
        /// <param name="storeId">搴楅摵Id</param>
        /// <param name="posId">鏈哄彴Id</param>
        /// <param name="salesId">閿?鍞垨閫?璐у崟缂栫爜</param>
        /// <param name="salesNo">閿?鍞?崟缂栧彿</param>
        /// <param name="printItemName">鎵撳嵃椤圭洰鍚嶇О</param>
        /// <param name="printTitle">涓诲?</param>
        /// <param name="operateBy">鎿嶄綔鍛?</param>
        /// <param name="printerJson">鎵撳嵃鏈烘爣璁版樉绀虹殑JSON</param>
        /// <param name="salesJson">閿?鍞?崟淇℃伅锛圝SON瀛楃?︿覆锛?</param>
        /// <param name="templateJson">鎵撳嵃妯℃澘锛圝SON瀛楃?︿覆锛?</param>
        public string SaveLogByKitPrint(string storeId, string posId, string salesId, string salesNo, string printItemName, string printTitle, string operateBy, string printerJson, string salesJson, string templateJson)
        {
            // Writes one print record into pos_print_log and reports the outcome through the
            // return value: an empty string on success, the exception message on failure.
            string sqlInsert = @"INSERT INTO pos_print_log(id,storeId,salesId,salesTime,salesDate,printItemName,printTitle,printTemplate,printSalesContent,operateBy,posId,salesNo,printSetting)
VALUES(@id,@storeId,@salesId,@salesTime,@salesDate,@printItemName,@printTitle,@printTemplate,@printSalesContent,@operateBy,@posId,@salesNo,@printSetting);";

            // Thirteen parameters filled by index below; their array positions and the index
            // assignments must stay in step.
            System.Data.SQLite.SQLiteParameter[] parameters = {
                new System.Data.SQLite.SQLiteParameter("@id", DbType.String,50),
                new System.Data.SQLite.SQLiteParameter("@storeId", DbType.String,50),
                new System.Data.SQLite.SQLiteParameter("@salesId", DbType.String,50),
                new System.Data.SQLite.SQLiteParameter("@salesTime", DbType.String,19),
                new System.Data.SQLite.SQLiteParameter("@salesDate", DbType.String,10),
                new System.Data.SQLite.SQLiteParameter("@printItemName", DbType.String,100),
                new System.Data.SQLite.SQLiteParameter("@printTitle", DbType.String,50),
                new System.Data.SQLite.SQLiteParameter("@printTemplate", DbType.String,8000),
                new System.Data.SQLite.SQLiteParameter("@printSalesContent", DbType.String,8000),
                new System.Data.SQLite.SQLiteParameter("@operateBy", DbType.String,50),
                new System.Data.SQLite.SQLiteParameter("@posId", DbType.String,10),
                new System.Data.SQLite.SQLiteParameter("@salesNo", DbType.String,10),
                new System.Data.SQLite.SQLiteParameter("@printSetting", DbType.String,8000)
            };
            // Same hyphen-free 32-character GUID key scheme as the operation log, so callers never
            // supply the id.
            parameters[0].Value = System.Guid.NewGuid().ToString().Replace("-", "");
            parameters[1].Value = storeId;
            parameters[2].Value = salesId;
            // salesTime and salesDate are taken from the local clock at the moment of logging, in
            // yyyy-MM-dd HH:mm:ss and yyyy-MM-dd form, since no sale time is passed in.
            parameters[3].Value = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
            parameters[4].Value = DateTime.Now.ToString("yyyy-MM-dd");
            parameters[5].Value = printItemName;
            parameters[6].Value = printTitle;
            // The JSON arguments map to differently named columns: templateJson goes to
            // printTemplate, salesJson to printSalesContent and printerJson to printSetting.
            parameters[7].Value = templateJson;
            parameters[8].Value = salesJson;
            parameters[9].Value = operateBy;
            parameters[10].Value = posId;
            parameters[11].Value = salesNo;
            parameters[12].Value = printerJson;
            // Callers detect success by testing the returned string for emptiness; the insert is
            // attempted once and not retried.
            try
            {
                LogHelper.GetInstance().GetSQLHelper().ExecuteNonQuery(sqlInsert, parameters);
                return string.Empty;
            }
            catch (Exception e)
            {
                //璁板綍璧峰鐨勬棩蹇楋紝淇濆瓨涓嶄簡
                return (e.Message);
            }
        }

        /// <summary>
        /// 淇濆瓨杩囦細璁＄畻鏌ヨ?咃紙鎻掑叆鏂囦欢鍦ㄨ〃搴忚嚜璁″彂閫?侊級
        /// </summary>
        public void SaveLogDate(string strDate)
        {
            // REPLACE INTO in SQLite deletes any existing row that conflicts on a unique or
            // primary key before inserting, so if LogDate carries such a constraint, writing the
            // same date twice leaves a single row.
            string sqlInsert = @"REPLACE INTO POS_Log(LogDate)VALUES(@LogDate); ";

            System.Data.SQLite.SQLiteParameter[] parameters = {
                new System.Data.SQLite.SQLiteParameter("@LogDate",DbType.String,10),
                };

            // strDate is stored as given without checks; the declared size of 10 fits a yyyy-MM-dd
            // date.
            parameters[0].Value = strDate;
            try
            {
                // Writes through HLogHelper's helper, not LogHelper's, and a failure is swallowed
                // like the operation-log insert.
                HLogHelper.GetInstance().GetSQLHelper().ExecuteNonQuery(sqlInsert, parameters);
            }
            catch (Exception)
            {
                //璁板綍鑷韩鐨勬棩蹇楋紝淇濆瓨涓嶄簡
            }
        }

        /// <summary>
        /// 鑾峰彇鐢ㄦ埛鎿嶄綔鏃ュ織鏈?澶ф棩鏈燂紙鎵鏈夌敤鎴峰叡鐢級
        /// </summary>
        /// <returns></returns>
        public DateTime? GetLogMaxDate()
        {
            // Stays null when the table is empty, when the maximum is NULL or when any step below
            // throws, so callers must treat null as no date known.
            DateTime? dtResult = null;
            // MAX compares LogDate values as stored; for yyyy-MM-dd text the greatest string is
            // also the latest date, and on an empty table the aggregate still yields one row
            // holding NULL.
            string strSQL = "select Max(LogDate)  LogDate FROM POS_Log ";
            try
            {
                DataSet ds = LogHelper.GetInstance().GetSQLHelper().ExecuteDataSet(strSQL, null);
                // If the DataSet has no tables, Tables[0] throws; that lands in the catch and the
                // method returns null as well.
                if (ds != null && ds.Tables[0] != null && ds.Tables[0].Rows.Count > 0)
                {
                    DataRow dr = ds.Tables[0].Rows[0];
                    // The NULL that MAX returns on an empty table arrives as DBNull.Value, which
                    // this test filters out before parsing.
                    if (dr["LogDate"] != DBNull.Value)
                    {
                        // DateTime.Parse uses the current culture, and .Date drops any time part,
                        // so a stored value with a 12:30 time still yields midnight of that day.
                        dtResult = DateTime.Parse(dr["LogDate"].ToString()).Date;
                    }
                }
            }
            catch (Exception)
            {

            }
            return dtResult;
        }

        /// <summary>
        /// 鑾峰彇绯荤粺鎿嶄綔鏃ュ織鏈?灏忔椂闂达紙鎵鏈夌敤鎴峰叡鐢級
        /// </summary>
        /// <returns></returns>
        public DateTime? GetSysMinTime()
        {
            // Runs the same query and parsing as GetLogMaxDate, but against HLogHelper's helper,
            // the one SaveLogDate writes through; null again means empty table, NULL maximum or
            // failure.
            DateTime? dtResult = null;
            string strSQL = "select Max(LogDate)  LogDate FROM POS_Log ";
            try
            {
                DataSet ds = HLogHelper.GetInstance().GetSQLHelper().ExecuteDataSet(strSQL, null);
                if (ds != null && ds.Tables[0] != null && ds.Tables[0].Rows.Count > 0)
                {
                    DataRow dr = ds.Tables[0].Rows[0];
                    if (dr["LogDate"] != DBNull.Value)
                    {
                        dtResult = DateTime.Parse(dr["LogDate"].ToString()).Date;
                    }
                }
            }
            catch (Exception)
            {

            }
            return dtResult;
        }




        /// <summary>
        /// 淇濆瓨妗屾崯璁板綍
        /// </summary>
        /// <param name="id">ID</param>
        /// <param name="storeId">搴楅摵Id</param>
        /// <param name="posId">鏈哄彴Id</param>
        /// <param name="docType">鍗曟嵁绫诲瀷锛氬仛浜?SK銆侀?2K銆佽皟搴撹YD銆佺洏鐐筀Y銆侀噰璐叆搴撗CG銆侀噰璐??揣PTH銆侀噰璐?挎?決XH銆侀噰璐?但XP</param>
        /// <param name="docId">鍗曟嵁Id</param>
        /// <param name="docNo">鍗曟嵁缂栧彿</param>
        /// <param name="ycContent">鐥呮涓衡??ycId:"1",ycName:" 杞瀷鎱㈡?т?鑳??",typename:"鎯?呮」鐩?,key:"鎯?呮?锋??"}</param>
        /// <param name="ycStatus">鐥呮涓肕arkType鍊?1寮傚父/0姝ｅ父</param>
        /// <param name="remark">澶囨敞</param>
        /// <param name="createTime">鍒涘缓鏃堕棿</param>
        /// <param name="createDate">鍒涘缓鏃ユ湡</param>
        /// <param name="createByName">鍒涘缓浜?</param>
        public string SaveLogByKitDocyc(string id, string storeId, string posId, string docType, string docId, string docNo, string ycContent, string ycStatus, string remark, string createTime, string createDate, string createByName)
        {
            // Unlike the other inserts, the caller supplies the id and both the creation time and
            // date, so nothing here generates a key or reads the clock.
            string strSQL = @"INSERT INTO pos_ycDoc_log(id,storeId,posId,docType,docId,docNo,ycContent,ycStatus,remark,createTime,createDate,createByName)
VALUES(@id,@storeId,@posId,@docType,@docId,@docNo,@ycContent,@ycStatus,@remark,@createTime,@createDate,@createByName);";

            // Twelve parameters filled by index below; keep the array order and the assignments in
            // step when adding a column.
            System.Data.SQLite.SQLiteParameter[] parameters = {
                new System.Data.SQLite.SQLiteParameter("@id", DbType.String,50),
                new System.Data.SQLite.SQLiteParameter("@storeId", DbType.String,50),
                new System.Data.SQLite.SQLiteParameter("@posId", DbType.String,10),
                new System.Data.SQLite.SQLiteParameter("@docType", DbType.String,10),
                new System.Data.SQLite.SQLiteParameter("@docId", DbType.String,50),
                new System.Data.SQLite.SQLiteParameter("@docNo", DbType.String,50),
                new System.Data.SQLite.SQLiteParameter("@ycContent", DbType.String,8000),
                new System.Data.SQLite.SQLiteParameter("@ycStatus", DbType.String,50),
                new System.Data.SQLite.SQLiteParameter("@remark", DbType.String,100),
                new System.Data.SQLite.SQLiteParameter("@createTime", DbType.String,19),
                new System.Data.SQLite.SQLiteParameter("@createDate", DbType.String,10),
                new System.Data.SQLite.SQLiteParameter("@createByName", DbType.String,50)
            };
            parameters[0].Value = id;
            parameters[1].Value = storeId;
            parameters[2].Value = posId;
            parameters[3].Value = docType;
            parameters[4].Value = docId;
            parameters[5].Value = docNo;
            parameters[6].Value = ycContent;
            parameters[7].Value = ycStatus;
            parameters[8].Value = remark;
            parameters[9].Value = createTime;
            parameters[10].Value = createDate;
            parameters[11].Value = createByName;
            // Returns an empty string on success and the exception message otherwise, the same
            // contract as SaveLogByKitPrint; a duplicate id rejected by the table would come back
            // as that message.
            try
            {
                LogHelper.GetInstance().GetSQLHelper().ExecuteNonQuery(strSQL, parameters);
                return string.Empty;
            }
            catch (Exception e)
            {
                //璁板綍璧峰鐨勬棩蹇楋紝淇濆瓨涓嶄簡
                return (e.Message);
            }
        }

        /// <summary>
        /// 鏇存柊妗屾崯璁板綍涓');鐨勭姸鎬侊紙0姝ｅ父/1寮傚父锛?
        /// </summary>
        /// <param name="docId"></param>
        /// <param name="ycStatuse"></param>
        public string UpdateLogByKitDocyc(string docId, string ycStatuse)
        {
            //淇敼瀛楄妭涓鸿绠楃珛絈瀹滃綋灏忎簬浠ユ?ユ??
            string strSQL = @"update pos_ycDoc_log set ycStatus = @ycStatus where docId=@docId;";

            // Every row sharing the docId gets the new status; a docId matching no row is not an
            // error, so nothing changes and an empty string is still returned.
            System.Data.SQLite.SQLiteParameter[] parameters = {
                new System.Data.SQLite.SQLiteParameter("@docId", DbType.String,50),
                new System.Data.SQLite.SQLiteParameter("@ycStatus", DbType.String,50)
            };
            // Parameters bind by name, so their order in this array need not follow the
            // placeholders' order in the statement.
            parameters[0].Value = docId;
            parameters[1].Value = ycStatuse;
            try
            {
                LogHelper.GetInstance().GetSQLHelper().ExecuteNonQuery(strSQL, parameters);
                return string.Empty;
            }
            catch (Exception e)
            {
                //璁板綍璧峰鐨勬棩蹇楋紝淇濆瓨涓嶄簡
                return (e.Message);
            }
        }


        /// <summary>
        /// 鑾峰彇妗屾崯缁撴灉
        /// </summary>
        /// <param name="salesNo"></param>
        /// <param name="status"></param>
        /// <returns></returns>
        public DataSet GetLogByKitDocyc(string salesNo, string status)
        {
            // The constant 1=1 condition lets each optional filter be appended with a leading AND;
            // with both arguments empty, every row of pos_ycDoc_log is selected.
            string strSQL = @"select * FROM pos_ycDoc_log where 1=1 ";
            List<System.Data.SQLite.SQLiteParameter> parameters = new List<System.Data.SQLite.SQLiteParameter>();

            // The filter text and its parameter are added together under the same test, so the
            // statement never names a placeholder without a bound value.
            if (!string.IsNullOrEmpty(salesNo))
            {
                strSQL += " AND docNo=@docNo ";
                parameters.Add(new System.Data.SQLite.SQLiteParameter("@docNo", DbType.String) { Value = salesNo });
            }

            if (!string.IsNullOrEmpty(status))
            {
                strSQL += " AND ycStatus=@ycStatus ";
                parameters.Add(new System.Data.SQLite.SQLiteParameter("@ycStatus", DbType.String) { Value = status });
            }
            try
            {
                // ToArray gives an empty array, not null, when neither filter is set.
                DataSet ds = LogHelper.GetInstance().GetSQLHelper().ExecuteDataSet(strSQL, parameters.ToArray());
                // A query with no rows returns null rather than an empty DataSet, and a failure
                // returns null too, so callers cannot tell the two apart.
                if (ds != null && ds.Tables[0] != null && ds.Tables[0].Rows.Count > 0)
                {
                    return ds;
                }
            }
            catch (Exception e)
            {
                //璁板綍璧峰鐨勬棩蹇楋紝淇濆瓨涓嶄簡
                return null;
            }
            return null;

        }
        /// <summary>
        /// Writes to a per-month table whose name ends in the current month as two digits, for
        /// example pos_biz_operate_log03 in March; the statement does not create that table, so a
        /// missing one makes the insert fail silently.
        /// </summary>
        public void LogOperate(string posId, string operateBy, string operateType, string optContent, int isUpload, string storeId, string handoverId,string authorizer)
        {
            string sqlInsert = string.Format(@"INSERT INTO pos_biz_operate_log{0}(id,operateBy,operateTime,operateType,logType,isUpload,storeId,optContent,handoverId,Define1,Define8)
                                        VALUES(@id, @operateBy, @operateTime, @operateType, '2', @isUpload, @storeId,@optContent,@handoverId,@Define1,@Define8); ",
                DateTime.Now.Month.ToString("00"));

            // Ten parameters filled by index below, two more than SaveLogByBusiness for Define1
            // and Define8.
            System.Data.SQLite.SQLiteParameter[] parameters = {
                new System.Data.SQLite.SQLiteParameter("@id", DbType.String,50),
                new System.Data.SQLite.SQLiteParameter("@operateBy", DbType.String,50),
                new System.Data.SQLite.SQLiteParameter("@operateTime",DbType.String,19),
                new System.Data.SQLite.SQLiteParameter("@operateType", DbType.String,50),
                new System.Data.SQLite.SQLiteParameter("@isUpload", DbType.Int32),
                new System.Data.SQLite.SQLiteParameter("@storeId", DbType.String,50),
                new System.Data.SQLite.SQLiteParameter("@optContent", DbType.String,200),
                 new System.Data.SQLite.SQLiteParameter("@handoverId", DbType.String,50),
            new System.Data.SQLite.SQLiteParameter("@Define1", DbType.String,100),
            new System.Data.SQLite.SQLiteParameter("@Define8", DbType.String,500)
                };

            parameters[0].Value = System.Guid.NewGuid().ToString().Replace("-", "");
            // The hyphen is always added here, unlike SaveLogByBusiness, so an empty operator with
            // posId P01 is stored as P01-.
            parameters[1].Value = string.Format("{0}-{1}", posId, operateBy);
            parameters[2].Value = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
            // operateType is stored at full length here, with no 50-character cut.
            parameters[3].Value = operateType;
            parameters[4].Value = isUpload;
            parameters[5].Value = storeId;
            // optContent is cut to its first 200 characters without trailing dots, while the
            // untruncated text goes to Define8 below.
            parameters[6].Value = !string.IsNullOrEmpty(optContent) && optContent.Length > 200 ? optContent.Substring(0, 200) : optContent;
            parameters[7].Value = handoverId;
            // Define1 holds the authorizer passed in, which SaveLogByBusiness has no column for.
            parameters[8].Value = authorizer;
            // Define8 receives the whole content, declared up to 500 characters, so a
            // 300-character text is stored as 200 characters in optContent and 300 in Define8.
            parameters[9].Value = optContent;
            try
            {
                LogHelper.GetInstance().GetSQLHelper().ExecuteNonQuery(sqlInsert, parameters);
            }
            catch (Exception)
            {
                //璁板綍鑷韩鐨勬棩蹇楋紝淇濆瓨涓嶄簡
            }
        }

        /// <summary>
        /// Reads from the month table LogOperate writes to and keeps only rows whose operateTime
        /// falls on selectDate and whose operateType equals the fixed text in the query.
        /// </summary>
        public DataSet GetLogCoup(string selectDate)
        {
            // Builds the same two-digit month as LogOperate, for example "07" for July, from
            // selectDate, so the read goes to the table that month was written to; a date that
            // does not parse reads the current month's table.
            DateTime dtMonth = DateTime.TryParse(selectDate, out DateTime dtSelect) ? dtSelect : DateTime.Now;
            string month = dtMonth.Month <= 9 ? "0" + dtMonth.Month : dtMonth.Month.ToString();
            string tableName = string.Format("pos_biz_operate_log{0}", month);
            // Date(operateTime) reduces the stored timestamp to yyyy-MM-dd, so selectDate must be
            // in that same form to match; the table name is formatted into the text because SQL
            // parameters cannot name tables.
            string strSQL = string.Format("select * from  {0} where Date(operateTime)=@selectDate AND operateType='撤销代金券'", tableName);
            System.Data.SQLite.SQLiteParameter[] parameters = {
                new System.Data.SQLite.SQLiteParameter("@selectDate", DbType.String)
            };
            // A null selectDate is bound as an empty string, which no Date() result equals, so no
            // rows come back and the method returns null.
            parameters[0].Value = selectDate ?? string.Empty;
            try
            {
                DataSet ds = LogHelper.GetInstance().GetSQLHelper().ExecuteDataSet(strSQL, parameters);
                // No rows and any failure, such as a month table that does not exist, both return
                // null.
                if (ds != null && ds.Tables[0] != null && ds.Tables[0].Rows.Count > 0)
                {
                    return ds;
                }
                else
                {
                    return null;
                }
            }
            catch
            {
                return null;
            }
        }
        /// <summary>
        /// 娣诲姞璁板綍鎵ц鍚庢姤鐨勭粨鏋滀笅鏍囩殑搴曞眰淇濆瓨鏂规硶
        /// </summary>
        /// <param name="model"></param>
        public void SaveBusinessOrder(BusinessOrder model)
        {
            // Inserts all sixteen columns of POS_BusinessOrder from the model in one statement,
            // with no key or timestamp generated here.
            System.Text.StringBuilder strSql = new System.Text.StringBuilder();
            strSql.Append("insert into POS_BusinessOrder(");
            strSql.Append("Id,OrderId,OrderNo,OnlinePay,PayChannel,PayReturnNo,PayCode,PayName,OrderAmt,BusinessType,BusinessContent,PayInfo,BusinessStatus,OrderStatus,CreatedBy,CreatedTime)");
            strSql.Append(" values (");
            strSql.Append("@Id,@OrderId,@OrderNo,@OnlinePay,@PayChannel,@PayReturnNo,@PayCode,@PayName,@OrderAmt,@BusinessType,@BusinessContent,@PayInfo,@BusinessStatus,@OrderStatus,@CreatedBy,@CreatedTime)");
            // Sixteen parameters assigned by index below; OrderAmt is bound as Decimal and the two
            // statuses as Int32, the rest as strings.
            System.Data.SQLite.SQLiteParameter[] parameters = {
                        new System.Data.SQLite.SQLiteParameter("@Id", DbType.String,50),
                        new System.Data.SQLite.SQLiteParameter("@OrderId", DbType.String,50),
                        new System.Data.SQLite.SQLiteParameter("@OrderNo",DbType.String,50),
                        new System.Data.SQLite.SQLiteParameter("@OnlinePay",DbType.String,1),
                        new System.Data.SQLite.SQLiteParameter("@PayChannel",DbType.String,50),
                        new System.Data.SQLite.SQLiteParameter("@PayReturnNo",DbType.String,50),
                        new System.Data.SQLite.SQLiteParameter("@PayCode",DbType.String,10),
                        new System.Data.SQLite.SQLiteParameter("@PayName", DbType.String,10),
                        new System.Data.SQLite.SQLiteParameter("@OrderAmt",DbType.Decimal,8),
                        new System.Data.SQLite.SQLiteParameter("@BusinessType",DbType.String,10),
                        new System.Data.SQLite.SQLiteParameter("@BusinessContent",DbType.String),
                        new System.Data.SQLite.SQLiteParameter("@PayInfo",DbType.String),
                        new System.Data.SQLite.SQLiteParameter("@BusinessStatus",DbType.Int32,8),
                        new System.Data.SQLite.SQLiteParameter("@OrderStatus",DbType.Int32,8),
                        new System.Data.SQLite.SQLiteParameter("@CreatedBy",DbType.String,50),
                        new System.Data.SQLite.SQLiteParameter("@CreatedTime",DbType.String,20)             
            };
            // Id and CreatedTime are taken from the model as they are; every reader below sorts on
            // CreatedTime as text, so its format decides the order rows come back in.
            parameters[0].Value = model.Id;
            parameters[1].Value = model.OrderId;
            parameters[2].Value = model.OrderNo;
            parameters[3].Value = model.OnlinePay;
            parameters[4].Value = model.PayChannel;
            parameters[5].Value = model.PayReturnNo;
            parameters[6].Value = model.PayCode;
            parameters[7].Value = model.PayName;
            parameters[8].Value = model.OrderAmt;
            parameters[9].Value = model.BusinessType;
            parameters[10].Value = model.BusinessContent;
            parameters[11].Value = model.PayInfo;
            parameters[12].Value = model.BusinessStatus;
            parameters[13].Value = model.OrderStatus;
            parameters[14].Value = model.CreatedBy;
            parameters[15].Value = model.CreatedTime;
            try
            {
                LogHelper.GetInstance().GetSQLHelper().ExecuteNonQuery(strSql.ToString(), parameters);
            }
            catch (Exception ex)
            {
                // The payment record is not stored: logged, and the caller is told.
                DrasaRia.TLog.Log.SaveLogByError("保存业务订单出错:" + ex.Message);
                // A bare throw keeps the original stack trace, and of all the catch blocks in this
                // class only this one passes the failure on.
                throw;
            }
        }

        /// <summary>
        /// 鏍规嵁SQLlite涓镓惧埌鐨刼rderId鏇存柊鏀?粯璁板綍 娣诲姞璁板綍閲岀殑鏄叾浠栨敮浠樻椂鐨勬柟娉曪紙涓昏??澶存槸鍦ㄦ敮浠樿繃鐣ュ悗杩樺師鍙戠幇鏈夋柊鐨刼rderId锛屼粠鑰屾洿鏂拌?板綍锛?
        /// </summary>
        /// <param name="model"></param>
        public void UpdateChannelByOrderId(TransferData model)
        {
            // A null model is ignored. The row is found by its Id column using OrgOrderId, and
            // both PayChannel and OrderId are overwritten, so afterwards the row is reached by the
            // new OrderId in the OrderId-keyed updates.
            if (model != null)
            {
                System.Text.StringBuilder strSql = new System.Text.StringBuilder();
                strSql.Append("update POS_BusinessOrder set ");
                strSql.Append("PayChannel=@PayChannel, ");
                strSql.Append("OrderId=@OrderId ");
                strSql.Append(" where Id=@Id ");
                System.Data.SQLite.SQLiteParameter[] parameters = {
                    new System.Data.SQLite.SQLiteParameter("@PayChannel", DbType.String,50),
                    new System.Data.SQLite.SQLiteParameter("@OrderId",DbType.String,50),
                    new System.Data.SQLite.SQLiteParameter("@Id",DbType.String,50)
            };
                parameters[0].Value = model.PayChannel;
                parameters[1].Value = model.OrderId;
                parameters[2].Value = model.OrgOrderId;//涔嬪墠璁板綍閲岀殑鏉ヨ嚜鏀粯绔紝鏌ユ壘鐨勬潯浠朵富瑕佸氨鏄瀷d
                try
                {
                    LogHelper.GetInstance().GetSQLHelper().ExecuteNonQuery(strSql.ToString(), parameters);
                }
                catch
                {

                }
            }
        }

        /// <summary>
        ///  根据OrderId更新支付记录
        /// </summary>
        /// <param name="model"></param>
        public void UpdateBStatusByOrderId(TransferData model)
        {
            // Changes BusinessStatus on every row whose OrderId matches; a null model or a failing
            // update gives the caller no sign.
            if (model != null)
            {
                System.Text.StringBuilder strSql = new System.Text.StringBuilder();
                strSql.Append("update POS_BusinessOrder set ");
                strSql.Append("BusinessStatus=@BusinessStatus ");
                strSql.Append(" where OrderId=@OrderId ");
                System.Data.SQLite.SQLiteParameter[] parameters = {
                    new System.Data.SQLite.SQLiteParameter("@BusinessStatus", DbType.Int32,8),
                    new System.Data.SQLite.SQLiteParameter("@OrderId",DbType.String,50)
            };
                parameters[0].Value = model.BusinessStatus;
                parameters[1].Value = model.OrderId;
                try
                {
                    LogHelper.GetInstance().GetSQLHelper().ExecuteNonQuery(strSql.ToString(), parameters);
                }
                catch
                {

                }
            }
        }


        /// <summary>
        ///  根据OrderId更新支付记录
        /// </summary>
        /// <param name="model"></param>
        public void UpdateOStatusByOrderId(TransferData model)
        {
            // Same pattern as UpdateBStatusByOrderId but for OrderStatus; the two statuses are
            // separate columns and each update leaves the other untouched.
            if (model != null)
            {
                System.Text.StringBuilder strSql = new System.Text.StringBuilder();
                strSql.Append("update POS_BusinessOrder set ");
                strSql.Append("OrderStatus=@OrderStatus ");
                strSql.Append(" where OrderId=@OrderId ");
                System.Data.SQLite.SQLiteParameter[] parameters = {
                    new System.Data.SQLite.SQLiteParameter("@OrderStatus", DbType.Int32,8),
                    new System.Data.SQLite.SQLiteParameter("@OrderId",DbType.String,50)
            };
                parameters[0].Value = model.OrderStatus;
                parameters[1].Value = model.OrderId;
                try
                {
                    LogHelper.GetInstance().GetSQLHelper().ExecuteNonQuery(strSql.ToString(), parameters);
                }
                catch
                {

                }
            }
        }

        /// <summary>
        ///  根据OrderId更新支付记录
        /// </summary>
        /// <param name="model"></param>
        public void UpdateOrderByOrderId(BusinessOrder model)
        {
            // Rewrites OrderNo, PayReturnNo, BusinessContent and PayInfo for every row with the
            // model's OrderId; the model's other fields, such as PayChannel or the statuses, are
            // not written.
            if (model != null)
            {
                System.Text.StringBuilder strSql = new System.Text.StringBuilder();
                strSql.Append("update POS_BusinessOrder set ");
                strSql.Append("OrderNo=@OrderNo,");
                strSql.Append("PayReturnNo=@PayReturnNo,");
                strSql.Append("BusinessContent=@BusinessContent,");
                strSql.Append("PayInfo=@PayInfo ");
                strSql.Append(" where OrderId=@OrderId ");
                System.Data.SQLite.SQLiteParameter[] parameters = {
                    new System.Data.SQLite.SQLiteParameter("@OrderNo", DbType.String,50),
                    new System.Data.SQLite.SQLiteParameter("@PayReturnNo", DbType.String,50),
                    new System.Data.SQLite.SQLiteParameter("@BusinessContent", DbType.String),
                    new System.Data.SQLite.SQLiteParameter("@PayInfo", DbType.String),
                    new System.Data.SQLite.SQLiteParameter("@OrderId",DbType.String,50)
            };
                parameters[0].Value = model.OrderNo;
                parameters[1].Value = model.PayReturnNo;
                parameters[2].Value = model.BusinessContent;
                parameters[3].Value = model.PayInfo;
                parameters[4].Value = model.OrderId;
                try
                {
                    LogHelper.GetInstance().GetSQLHelper().ExecuteNonQuery(strSql.ToString(), parameters);
                }
                catch
                {

                }
            }
        }
        #region 20161130 搴熷純璺宠诲崟鍙栨秷鐞?

        /// <summary>
        /// 鑾峰彇鏀粯璁板綍(鍒嗛〉)
        /// </summary>
        /// <param name="orderId">orderId</param>
        /// <param name="businessType">涓氬姟绫诲瀷</param>
        /// <param name="pageSize">椤甸潰澶у皬</param>
        /// <param name="pageIndex">椤甸潰绱㈠紩</param>
        /// <returns>鍒嗛〉缁撴灉</returns>
        public ResultModel<List<BusinessOrder>> GetBusinessOrders(string orderId, string businessType, 
            int pageSize, int pageIndex)
        {
            // The result always carries a list, empty when nothing matches or the query fails, and
            // TTLCount is the number of all matching rows, not just those on the page.
            ResultModel<List<BusinessOrder>> result = new ResultModel<List<BusinessOrder>>();
            List<BusinessOrder> listOrder = new List<BusinessOrder>();
            int count = 0;
            string sqlWhere = string.Empty;
            // These conditions must stay in step with GetOrderWhereParameters, which adds a
            // parameter under the same IsNullOrEmpty tests, so every placeholder named here has a
            // value.
            if (!string.IsNullOrEmpty(orderId))
            {
                sqlWhere += " and orderId=@orderId ";
            }
            if (!string.IsNullOrEmpty(businessType))
            {
                sqlWhere += " and businessType=@businessType ";
            }
            try
            {
                // The count runs first with the same filter to give the paging total; a fresh
                // parameter array is built for each of the two queries.
                string sqlQueryCount = string.Format(" select count(1) from  POS_BusinessOrder where 1=1 {0};", sqlWhere);
                //count
                object objectCount = LogHelper.GetInstance().GetSQLHelper().ExecuteScalar(sqlQueryCount, GetOrderWhereParameters(orderId, businessType));
                if (objectCount != null)
                {
                    count = Convert.ToInt32(objectCount);
                }
                // pageIndex counts from 1: pageSize 10 and pageIndex 3 give limit 10 offset 20,
                // the 21st to 30th newest rows by CreatedTime.
                string sqlQuery = string.Format(" select * from  POS_BusinessOrder where 1=1 {0} " +
                    "ORDER BY CreatedTime desc limit {1} offset {2};", sqlWhere, pageSize, (pageIndex - 1) * pageSize);

                DataSet ds = DrasaRia.TData.LogHelper.GetInstance().GetSQLHelper().ExecuteDataSet(sqlQuery, GetOrderWhereParameters(orderId, businessType));
                if (ds != null && ds.Tables[0] != null && ds.Tables[0].Rows.Count > 0)
                {
                    foreach (DataRow dataRow in ds.Tables[0].Rows)
                    {
                        BusinessOrder addOrder = OrderRowToModel(dataRow);
                        if (addOrder != null)
                        {
                            listOrder.Add(addOrder);
                        }
                    }
                }
            }
            catch
            {

            }
            // count and listOrder keep whatever was set before any exception, so a failure while
            // converting rows can return a TTLCount larger than the list.
            result.TTLCount = count;
            result.Data = listOrder;
            return result;
        }

        /// <summary>
        /// Builds the parameters for the optional filters; with both arguments empty it returns an
        /// empty array, matching the empty WHERE fragment.
        /// </summary>
        private System.Data.SQLite.SQLiteParameter[] GetOrderWhereParameters(string orderId, string businessType)
        {
            List<System.Data.SQLite.SQLiteParameter> parameters = new List<System.Data.SQLite.SQLiteParameter>();
            if (!string.IsNullOrEmpty(orderId))
            {
                parameters.Add(new System.Data.SQLite.SQLiteParameter("@orderId", DbType.String) { Value = orderId });
            }
            if (!string.IsNullOrEmpty(businessType))
            {
                parameters.Add(new System.Data.SQLite.SQLiteParameter("@businessType", DbType.String) { Value = businessType });
            }
            return parameters.ToArray();
        }

        /// <summary>
        /// Rows are matched on OrderNo and get a new OrderId and PayChannel; null arguments are
        /// bound as empty strings, so a null OrderNo updates rows whose OrderNo is empty, not rows
        /// holding NULL.
        /// </summary>
        public void UpdateByOrderId(string OrderId,string PayChannel,string OrderNo)
        {
            string sqlQery = "update POS_BusinessOrder set OrderId=@OrderId,PayChannel=@PayChannel where OrderNo=@OrderNo;";
            System.Data.SQLite.SQLiteParameter[] parameters = {
                new System.Data.SQLite.SQLiteParameter("@OrderId", DbType.String),
                new System.Data.SQLite.SQLiteParameter("@PayChannel", DbType.String),
                new System.Data.SQLite.SQLiteParameter("@OrderNo", DbType.String)
            };
            parameters[0].Value = OrderId ?? string.Empty;
            parameters[1].Value = PayChannel ?? string.Empty;
            parameters[2].Value = OrderNo ?? string.Empty;
            try
            {
                DrasaRia.TData.LogHelper.GetInstance().GetSQLHelper().ExecuteNonQuery(sqlQery, parameters);
            }
            catch
            {

            }
        }
        /// <summary>
        /// 20161216 娣诲姞璁板綍閲岀殑鏄叾浠栨敮浠樻椂鐨勬柟娉曪紙涓昏??澶存槸鍦ㄦ敮浠樿繃鐣ュ悗鎷垮埌瀹冨叾浠栨柟寮忔敮浠樼殑鍗曞彿锛?
        /// </summary>
        /// <param name="ThreeOrderId"></param>
        /// <param name="PayChannel"></param>
        /// <param name="OrderNo"></param>
        public void UpdateByOrderIdExend(string ThreeOrderId,string PayChannel,string OrderNo)
        {
            
            // Matches on OrderNo and stores ThreeOrderId in PayReturnNo together with the new
            // PayChannel; the OrderId column is left as it was.
            string sqlQery = "update POS_BusinessOrder set PayReturnNo=@PayReturnNo,PayChannel=@PayChannel where OrderNo=@OrderNo;";
            System.Data.SQLite.SQLiteParameter[] parameters = {
                new System.Data.SQLite.SQLiteParameter("@PayReturnNo", DbType.String),
                new System.Data.SQLite.SQLiteParameter("@PayChannel", DbType.String),
                new System.Data.SQLite.SQLiteParameter("@OrderNo", DbType.String)
            };
            parameters[0].Value = ThreeOrderId ?? string.Empty;
            parameters[1].Value = PayChannel ?? string.Empty;
            parameters[2].Value = OrderNo ?? string.Empty;
            try
            {
                DrasaRia.TData.LogHelper.GetInstance().GetSQLHelper().ExecuteNonQuery(sqlQery, parameters);
            }
            catch
            {

            }
        }
        /// <summary>
        /// 20170305 鏍规嵁鍗曞彿鏇存柊鏀粯鏃堕棿
        /// </summary>
        /// <param name="strPayTime"></param>
        /// <param name="PayChannel"></param>
        /// <param name="OrderNo"></param>
        /// <param name="payAuthCode"></param>
        public void UpdateByOrderIdPayTime(string strPayTime, string PayChannel, string OrderNo ,string payAuthCode)
        {

            // Matches on OrderNo; the pay time is written into PayInfo and payAuthCode into
            // CreatedBy, replacing what SaveBusinessOrder stored in those columns.
            string sqlQery = "update POS_BusinessOrder set PayInfo=@PayInfo,PayChannel=@PayChannel,CreatedBy=@CreatedBy where OrderNo=@OrderNo;";
            System.Data.SQLite.SQLiteParameter[] parameters = {
                new System.Data.SQLite.SQLiteParameter("@PayInfo", DbType.String),
                new System.Data.SQLite.SQLiteParameter("@PayChannel", DbType.String),
                new System.Data.SQLite.SQLiteParameter("@CreatedBy", DbType.String),
                new System.Data.SQLite.SQLiteParameter("@OrderNo", DbType.String)
            };
            parameters[0].Value = strPayTime ?? string.Empty;
            parameters[1].Value = PayChannel ?? string.Empty;
            parameters[2].Value = payAuthCode ?? string.Empty;
            parameters[3].Value = OrderNo ?? string.Empty;
            try
            {
                DrasaRia.TData.LogHelper.GetInstance().GetSQLHelper().ExecuteNonQuery(sqlQery, parameters);
            }
            catch
            {

            }
        }

        /// <summary>
        /// 涓?鍙?鏇存柊璁板綍
        /// </summary>
        /// <param name="OrderId"></param>
        /// <param name="PayChannel"></param>
        /// <param name="PayReturnNo"></param>
        /// <param name="PayTime"></param>
        /// <param name="payAuthCode"></param>
        /// <param name="OrderNo"></param>
        /// <param name="payCode"></param>
        public void UpdateByOrder(string OrderId, string PayChannel, string PayReturnNo,string PayTime,string payAuthCode,string OrderNo,string payCode)
        {
            // Sets six columns at once for every row with the given OrderNo; each null argument is
            // stored as an empty string, overwriting any earlier value.
            string sqlQery = "UPDATE POS_BusinessOrder set OrderId=@OrderId,PayChannel=@PayChannel,PayReturnNo=@PayReturnNo,PayInfo=@PayInfo,CreatedBy=@CreatedBy,payCode=@payCode where OrderNo=@OrderNo;";
            System.Data.SQLite.SQLiteParameter[] parameters = {
                new System.Data.SQLite.SQLiteParameter("@OrderId", DbType.String),
                new System.Data.SQLite.SQLiteParameter("@PayChannel", DbType.String),
                new System.Data.SQLite.SQLiteParameter("@PayReturnNo", DbType.String),
                new System.Data.SQLite.SQLiteParameter("@PayInfo", DbType.String),
                new System.Data.SQLite.SQLiteParameter("@CreatedBy", DbType.String),
                new System.Data.SQLite.SQLiteParameter("@OrderNo", DbType.String),
                new System.Data.SQLite.SQLiteParameter("@payCode", DbType.String)
            };
            parameters[0].Value = OrderId ?? string.Empty;
            parameters[1].Value = PayChannel ?? string.Empty;
            parameters[2].Value = PayReturnNo ?? string.Empty;
            parameters[3].Value = PayTime ?? string.Empty;
            parameters[4].Value = payAuthCode ?? string.Empty;
            parameters[5].Value = OrderNo ?? string.Empty;
            parameters[6].Value = payCode ?? string.Empty;
            try
            {
                DrasaRia.TData.LogHelper.GetInstance().GetSQLHelper().ExecuteNonQuery(sqlQery, parameters);
            }
            catch
            {

            }
        }


        /// <summary>
        /// 璁板綍加
        /// </summary>
        /// <param name="row"></param>
        /// <returns></returns>
        public BusinessOrder OrderRowToModel(DataRow row)
        {
            // Returns null for a null row, which the list readers skip; each column is read by
            // name, so the row must contain all sixteen columns or the indexer throws.
            BusinessOrder model = null;
            if (row != null)
            {
                model = new BusinessOrder();
                // A database NULL comes back as DBNull.Value, not null, so these tests pass and
                // the text fields receive the empty string from DBNull.ToString().
                if (row["Id"] != null)
                {
                    model.Id = row["Id"].ToString();
                }
                if (row["OrderId"] != null)
                {
                    model.OrderId = row["OrderId"].ToString();//璁㈠崟缂栧彿
                }
                if (row["OrderNo"] != null)
                {
                    model.OrderNo = row["OrderNo"].ToString();
                }
                if (row["OnlinePay"] != null)
                {
                    model.OnlinePay = row["OnlinePay"].ToString();
                }
                if (row["PayChannel"] != null)
                {
                    model.PayChannel = row["PayChannel"].ToString();
                }
                if (row["PayReturnNo"] != null)
                {
                    model.PayReturnNo = row["PayReturnNo"].ToString();//2014/4/18 娣诲姞锛氭敮浠樼殑璇锋眰鍗曞彿锛堟敮浠樿浆璺虫秷璐逛娇鐢級
                }
                if (row["PayCode"] != null)
                {
                    model.PayCode = row["PayCode"].ToString();
                }
                if (row["PayName"] != null)
                {
                    model.PayName = row["PayName"].ToString();
                }
                // The numeric fields also test for empty text, which skips DBNull; a non-numeric
                // value makes Parse throw, and the calling readers' catch then ends their loop
                // with the rows gathered so far.
                if (row["OrderAmt"] != null && row["OrderAmt"].ToString() != "")
                {
                    model.OrderAmt = decimal.Parse(row["OrderAmt"].ToString());
                }
                if (row["BusinessType"] != null)
                {
                    model.BusinessType = row["BusinessType"].ToString();
                }
                if (row["BusinessContent"] != null)
                {
                    model.BusinessContent = row["BusinessContent"].ToString();
                }
                if (row["PayInfo"] != null)
                {
                    model.PayInfo = row["PayInfo"].ToString();
                }
                if (row["BusinessStatus"] != null && row["BusinessStatus"].ToString() != "")
                {
                    model.BusinessStatus = int.Parse(row["BusinessStatus"].ToString());
                }
                if (row["OrderStatus"] != null && row["OrderStatus"].ToString() != "")
                {
                    model.OrderStatus = int.Parse(row["OrderStatus"].ToString());
                }
                if (row["CreatedBy"] != null)
                {
                    model.CreatedBy = row["CreatedBy"].ToString();
                }
                if (row["CreatedTime"] != null)
                {
                    model.CreatedTime = row["CreatedTime"].ToString();
                }
            }
            return model;
        }



        /// <summary>
        /// 鏍规嵁nameId鍒犻櫎涓?鏉＄巼銆奐rder璁板綍 
        /// </summary>
        /// <param name="orderId"></param>
        public void DeleteOrderByOrderId(string orderId)
        {
            // Removes every row whose OrderId matches; failures are swallowed.
            System.Text.StringBuilder strSql = new System.Text.StringBuilder();
            strSql.Append("delete from POS_BusinessOrder ");
            strSql.Append(" where OrderId=@OrderId ");
            System.Data.SQLite.SQLiteParameter[] parameters = {
					new System.Data.SQLite.SQLiteParameter("@OrderId", DbType.String,50)
			};
            parameters[0].Value = orderId;
            try
            {
                LogHelper.GetInstance().GetSQLHelper().ExecuteNonQuery(strSql.ToString(), parameters);
            }
            catch
            {

            }
        }
        /// <summary>
        /// 鏍规嵁nameId鍒犻櫎涓?鏉＄巼銆奐rder璁板綍 
        /// </summary>
        /// <param name="orderId"></param>
        public void DeleteOrderByOrderIdExtend(string orderId)
        {
            // Matches the Id column, not OrderId, even though the argument is named orderId, so
            // the value passed must be the row key stored as Id by SaveBusinessOrder.
            System.Text.StringBuilder strSql = new System.Text.StringBuilder();
            strSql.Append("delete from POS_BusinessOrder ");
            strSql.Append(" where Id=@OrderId ");
            System.Data.SQLite.SQLiteParameter[] parameters = {
                    new System.Data.SQLite.SQLiteParameter("@OrderId", DbType.String,50)
            };
            parameters[0].Value = orderId;
            try
            {
                LogHelper.GetInstance().GetSQLHelper().ExecuteNonQuery(strSql.ToString(), parameters);
            }
            catch
            {

            }
        }
        /// <summary>
        /// 鏍规嵁鐐瑰崟鍙峰垹闄?缂撳瓨绾换垮崟璁板綍
        /// </summary>
        /// <param name="OrderNo"></param>
        public void DeleteOrderByOrderNo(string OrderNo)
        {
            try
            {
                string sqlQery = string.Empty;
                System.Data.SQLite.SQLiteParameter[] parameters = null;
                // With an OrderNo only that order's rows are deleted; with a null or empty OrderNo
                // every Pay and YuPay row is deleted, the same set GetBusinessOrderCount counts.
                if (OrderNo != "" && !string.IsNullOrEmpty(OrderNo))
                {
                    sqlQery = "delete from POS_BusinessOrder where OrderNo=@OrderNo;";
                    parameters = new System.Data.SQLite.SQLiteParameter[] {
                        new System.Data.SQLite.SQLiteParameter("@OrderNo", DbType.String) { Value = OrderNo }
                    };
                }
                else
                {
                    sqlQery = "delete from POS_BusinessOrder WHERE BusinessType='Pay' OR BusinessType='YuPay';";
                }

                // parameters stays null in the second branch because that statement has no
                // placeholders; errors are logged and swallowed.
                DrasaRia.TData.LogHelper.GetInstance().GetSQLHelper().ExecuteNonQuery(sqlQery, parameters);
            }
            catch (Exception ex)
            {
                DrasaRia.TLog.Log.SaveLogByError("销售单完成之后删除挂单出错:" + ex.Message);
            }
        }

        /// <summary>
        /// 搴熷純璺宠?媯鏌ユ敮浠樻瘮瀵规彃浠剁殑缁撴灉  20161130
        /// </summary>
        /// <param name="orderId"></param>
        /// <param name="strDate"></param>
        /// <returns></returns>
        public List<BusinessOrder> GetBusinessOrder(string orderId,string strDate="")
        {
            // Always returns a list, empty on no match or failure, restricted to BusinessType Pay
            // and newest first in every branch.
            List<BusinessOrder> listOrder = new List<BusinessOrder>();
            try
            {
                string sqlQery = "SELECT OrderId,OrderNo,PayChannel,PayReturnNo,PayCode,OrderAmt,BusinessContent,CreatedTime,Id,OnlinePay,PayName,BusinessType,PayInfo,BusinessStatus,OrderStatus,CreatedBy FROM POS_BusinessOrder WHERE BusinessType='Pay' ";
                System.Data.SQLite.SQLiteParameter[] parameters = null;

                // orderId takes priority: when it is set, strDate is ignored.
                if (orderId != "" && !string.IsNullOrEmpty(orderId))
                {
                    sqlQery += " AND OrderId=@OrderId  ORDER BY CreatedTime desc";
                    parameters = new System.Data.SQLite.SQLiteParameter[] {
                        new System.Data.SQLite.SQLiteParameter("@OrderId", DbType.String) { Value = orderId }
                    };
                }
                else if(!string.IsNullOrWhiteSpace(strDate))
                {
                    // The day window is built as text, so strDate D gives D 00:00:00 to D
                    // 23:59:59; the comparison relies on CreatedTime being stored as yyyy-MM-dd
                    // HH:mm:ss, and only the four listed PayCode values qualify.
                    sqlQery += " AND CreatedTime>=@StartTime AND CreatedTime<=@EndTime AND PayCode IN ('YGZXFJ','XFJ','ABF','XKXFJ') ORDER BY CreatedTime desc";
                    parameters = new System.Data.SQLite.SQLiteParameter[] {
                        new System.Data.SQLite.SQLiteParameter("@StartTime", DbType.String) { Value = strDate + " 00:00:00" },
                        new System.Data.SQLite.SQLiteParameter("@EndTime", DbType.String) { Value = strDate + " 23:59:59" }
                    };
                }
                else
                {
                    // With neither filter, every Pay row is returned.
                    sqlQery += " ORDER BY CreatedTime desc";
                }
                // parameters is still null in the unfiltered branch, where the statement has no
                // placeholders.
                DataSet ds = DrasaRia.TData.LogHelper.GetInstance().GetSQLHelper().ExecuteDataSet(sqlQery, parameters);
                if (ds != null && ds.Tables[0] != null && ds.Tables[0].Rows.Count > 0)
                {
                    foreach (DataRow dataRow in ds.Tables[0].Rows)
                    {
                        BusinessOrder addOrder = OrderRowToModel(dataRow);
                        if (addOrder != null)
                        {
                            listOrder.Add(addOrder);
                        }
                    }
                }
            }
            catch
            {

            }
            return listOrder;
        }

        /// <summary>
        /// 搴熷純璺宠?媯鏌ュ師璺＄殑閫€娆惧崟璁板綍 20161220
        /// </summary>
        /// <param name="orderId"></param>
        /// <returns></returns>
        public List<BusinessOrder> GetBusinessRefundOrder(string orderId)
        {
            // Same shape as GetBusinessOrder without the date branch, reading BusinessType Refund
            // rows newest first.
            List<BusinessOrder> listOrder = new List<BusinessOrder>();
            try
            {
                string sqlQery = "SELECT OrderId,OrderNo,PayChannel,PayReturnNo,PayCode,OrderAmt,BusinessContent,CreatedTime,Id,OnlinePay,PayName,BusinessType,PayInfo,BusinessStatus,OrderStatus,CreatedBy FROM POS_BusinessOrder WHERE BusinessType='Refund' ";
                System.Data.SQLite.SQLiteParameter[] parameters = null;

                if (orderId != "" && !string.IsNullOrEmpty(orderId))
                {
                    sqlQery += " AND OrderId=@OrderId  ORDER BY CreatedTime desc";
                    parameters = new System.Data.SQLite.SQLiteParameter[] {
                        new System.Data.SQLite.SQLiteParameter("@OrderId", DbType.String) { Value = orderId }
                    };
                }
                else
                {
                    sqlQery += " ORDER BY CreatedTime desc";
                }
                DataSet ds = DrasaRia.TData.LogHelper.GetInstance().GetSQLHelper().ExecuteDataSet(sqlQery, parameters);
                if (ds != null && ds.Tables[0] != null && ds.Tables[0].Rows.Count > 0)
                {
                    foreach (DataRow dataRow in ds.Tables[0].Rows)
                    {
                        BusinessOrder addOrder = OrderRowToModel(dataRow);
                        if (addOrder != null)
                        {
                            listOrder.Add(addOrder);
                        }
                    }
                }
            }
            catch
            {

            }
            return listOrder;
        }
        /// <summary>
        /// 20161227 获取外接头未出结果的订单
        /// </summary>
        /// <returns></returns>
        public List<BusinessOrder> GetAbnonmalOrder()
        {
            List<BusinessOrder> listOrder = new List<BusinessOrder>();
            try
            {
                // Today is the local date, formatted into the SQL text with the same 00:00:00 to
                // 23:59:59 window, so rows from earlier days never appear.
                string nowDate = DateTime.Now.ToString("yyyy-MM-dd");
                string sqlQery = string.Format("SELECT OrderId,OrderNo,PayChannel,PayReturnNo,PayCode,OrderAmt,BusinessContent,CreatedTime,Id,OnlinePay,PayName,BusinessType,PayInfo,BusinessStatus,OrderStatus,CreatedBy FROM POS_BusinessOrder WHERE BusinessType='Pay' And CreatedTime>='{0} 00:00:00' AND CreatedTime<='{0} 23:59:59'", nowDate);                
                       
                
                DataSet ds = DrasaRia.TData.LogHelper.GetInstance().GetSQLHelper().ExecuteDataSet(sqlQery, null);
                if (ds != null && ds.Tables[0] != null && ds.Tables[0].Rows.Count > 0)
                {
                    foreach (DataRow dataRow in ds.Tables[0].Rows)
                    {
                        BusinessOrder addOrder = OrderRowToModel(dataRow);
                        if (addOrder != null)
                        {
                            listOrder.Add(addOrder);
                        }
                    }
                }
            }
            catch
            {

            }
            return listOrder;
        }
        /// <summary>
        /// 鑾峰彇璁板綍鎬绘暟 20161202
        /// </summary>
        /// <returns></returns>
        public int GetBusinessOrderCount()
        {
            // Counts Pay and YuPay rows, the set DeleteOrderByOrderNo clears when given no
            // OrderNo; a null scalar or any failure yields 0.
            try
            {
                //2016016 閲戞殩绾嶈娆惧垹闄ょ瑪璁板綍
                 string sqlQery = "SELECT COUNT(*) FROM POS_BusinessOrder WHERE BusinessType='Pay' OR BusinessType='YuPay'";
                object objSum = DrasaRia.TData.LogHelper.GetInstance().GetSQLHelper().ExecuteScalar(sqlQery, null);
                if (objSum == null)
                {
                    return 0;
                }
                return Convert.ToInt32(objSum);
            }
            catch {
                return 0;
            }
        }
        /// <summary>
        /// 搴熷純璺宠?娣诲姞 <B>浠樻瘮杞璐?/B> 璁板綍锛?/B>
        /// 閫昏緫锛氳浆璐?椤轰涪閾鸿褰?
        /// </summary>
        /// <param name="ThreeOrderId"></param>
        /// <param name="OrderNo"></param>
        public void UpdateYuByOrderId(string ThreeOrderId,string OrderNo)
        {
            // Switching BusinessType to YuPay removes the row from GetBusinessOrder and
            // GetAbnonmalOrder, which read Pay only, while GetBusinessOrderCount still counts it.
            string sqlQery = "update POS_BusinessOrder set PayReturnNo=@PayReturnNo,BusinessType='YuPay' where OrderNo=@OrderNo;";
            System.Data.SQLite.SQLiteParameter[] parameters = {
                new System.Data.SQLite.SQLiteParameter("@PayReturnNo", DbType.String),
                new System.Data.SQLite.SQLiteParameter("@OrderNo", DbType.String)
            };
            parameters[0].Value = ThreeOrderId ?? string.Empty;
            parameters[1].Value = OrderNo ?? string.Empty;
            try
            {
                DrasaRia.TData.LogHelper.GetInstance().GetSQLHelper().ExecuteNonQuery(sqlQery, parameters);
            }
            catch
            {

            }
        }

        /// <summary>
        /// 搴熷純璺宠?鍌ㄥ?恒?侀噸璇曟斁璧板巻鍙茬瑪璁板綍涓婁紶(杩斿洖缁欐渶缁堟姤鏂囩殑鐧昏?板崟鍙戠敓鍙樺寲鍙栧埌鏈?缁堟姤鏂囩殑璁㈠崟鍙峰啀淇濆瓨涓?娆?
        /// </summary>
        /// <param name="OrderId"></param>
        /// <param name="strContent">杩斿洖鎶ユ枃</param>
        public void  UpdateByBusinessContent(string OrderId,string strContent)
        {
            // Replaces BusinessContent on every row with the OrderId; a null strContent stores an
            // empty string and failures are swallowed.
            string sqlQery = "update POS_BusinessOrder set BusinessContent=@BusinessContent where OrderId=@OrderId;";
            System.Data.SQLite.SQLiteParameter[] parameters = {
                new System.Data.SQLite.SQLiteParameter("@BusinessContent", DbType.String),
                new System.Data.SQLite.SQLiteParameter("@OrderId", DbType.String)
            };
            parameters[0].Value = strContent ?? string.Empty;
            parameters[1].Value = OrderId ?? string.Empty;
            try
            {
                DrasaRia.TData.LogHelper.GetInstance().GetSQLHelper().ExecuteNonQuery(sqlQery, parameters);
            }
            catch
            {
            }

        }


        #endregion
    }
}
