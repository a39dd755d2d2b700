/*
 * Integration tests for AILog feature records and BLog logs and business orders, run against the
 * SQLite files in the output Data folder. Each test builds a fresh instance, and the constructor
 * empties the tables of the four databases (AI, AI system, history log, log) so that counts and
 * Single() calls start from zero. Because these stores are static and shared, the tests depend on
 * the serial run set in TestSetup.cs. LogOperate writes to a month-suffixed table, whose name is
 * built from Month.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using DrasaRia.ResultModel;
using DrasaRia.TBLog;
using DrasaRia.TData;
using Xunit;

namespace PosTests
{
    /// <summary>
    /// AILog 与 BLog, 使用测试输出目录 Data\ 下的真实数据库文件
    /// </summary>
    public class TBLogTests
    {
        /// <summary>
        /// Two-digit current month, e.g. March gives "03" and so the table pos_biz_operate_log03.
        /// </summary>
        private static readonly string Month = DateTime.Now.Month.ToString("00");

        public TBLogTests()
        {
            AiHelper.GetInstance().GetSQLHelper().ExecuteNonQuery("delete from feature_list");
            AiSysHelper.GetInstance().GetSQLHelper().ExecuteNonQuery("delete from feature_list");
            HLogHelper.GetInstance().GetSQLHelper().ExecuteNonQuery("delete from POS_Log");
            // Both the base operate table and this month's table are cleared, since BLog methods
            // write to each.
            SQLiteHelper log = LogHelper.GetInstance().GetSQLHelper();
            foreach (string table in new[] { "pos_biz_operate_log", "pos_biz_operate_log" + Month, "pos_print_log", "POS_Log", "pos_ycDoc_log", "POS_BusinessOrder" })
            {
                // Only the fixed names from the array above are joined into this SQL.
                log.ExecuteNonQuery("delete from " + table);
            }
        }

        /// <summary>
        /// Only the id varies; the fixed norm 1.5 and confirm_count 3 are the values checked after
        /// the round trip.
        /// </summary>
        private static FeatureMaster Feature(string id)
        {
            return new FeatureMaster() { id = id, features = "0.1,0.2", norm = 1.5m, feature_id = 1, recog_count = 2, confirm_count = 3 };
        }

        /// <summary>
        /// PayCode defaults to "XFJ" and OrderAmt is always 12.5, which later assertions rely on.
        /// </summary>
        private static BusinessOrder Order(string id, string orderId, string orderNo, string type, string createdTime, string payCode = "XFJ")
        {
            return new BusinessOrder() { Id = id, OrderId = orderId, OrderNo = orderNo, BusinessType = type, CreatedTime = createdTime, PayCode = payCode, OrderAmt = 12.5m, OnlinePay = "1" };
        }

        #region 14 AI 特征记录
        [Fact]
        public void AiFeatureRecordsAreCountedListedAndDeleted()
        {
            AILog ai = AILog.GetInstance();
            Assert.True(ai.Add(Feature("6901_1")).IsSuccess);
            Assert.True(ai.Add(Feature("6901_2")).IsSuccess);
            // The batch insert returns the number of rows written; 2 single adds + 3 batch rows
            // gives the count of 5 below.
            Assert.Equal(3, ai.AiInsertBySqlite(new List<FeatureMaster>() { Feature("6902_1"), Feature("6903_1"), Feature("6903_2") }));
            Assert.Equal(5, ai.GetAi_feature_list_Count());
            FeatureMaster first = ai.GetAi_feature_list().Single(f => f.id == "6901_1");
            Assert.Equal(1.5m, first.norm);
            Assert.Equal(3, first.confirm_count);

            // Ids are comma-separated; removing 6901_1 and 6903_2 leaves the three ids checked
            // next.
            Assert.True(ai.DeleteDAL("6901_1,6903_2").IsSuccess);
            // Sorted before comparing because the list order is not part of the contract.
            Assert.Equal(new[] { "6901_2", "6902_1", "6903_1" }, ai.GetAi_feature_list().Select(f => f.id).OrderBy(s => s));

            // Written straight into the system database, which GetAiSys_feature_list reads
            // separately from the AI database.
            AiSysHelper.GetInstance().GetSQLHelper().ExecuteNonQuery("insert into feature_list(id,features,norm,feature_id,recog_count,confirm_count,name) values('S_1','0.3',0.123456789012345678,4,5,6,'苹果')");
            SysFeatureMaster sys = ai.GetAiSys_feature_list().Single();
            Assert.Equal("苹果", sys.name);
            Assert.Equal(4, sys.feature_id);
        }

        [Fact]
        public void StudyCountGroupsByTextBeforeUnderscore()
        {
            AILog ai = AILog.GetInstance();
            ai.AiInsertBySqlite(new List<FeatureMaster>() { Feature("A_1"), Feature("A_2"), Feature("A_3"), Feature("B_1") });
            // Ids are grouped by the text before the underscore: A_1, A_2, A_3 give A = "3" and
            // B_1 gives B = "1"; counts come back as strings.
            Dictionary<string, string> counts = ai.GetAi_feature_listStudyCount().ToDictionary(f => f.id, f => f.num);
            Assert.Equal("3", counts["A"]);
            Assert.Equal("1", counts["B"]);
            Assert.Equal(2, counts.Count);
        }

        [Fact]
        public void DeleteDalRejectsEmptyIdsAndSkipsEmptyPieces()
        {
            AILog ai = AILog.GetInstance();
            // An empty id string is rejected with an error result before any delete runs.
            ResultModel<string> empty = ai.DeleteDAL("");
            Assert.False(empty.IsSuccess);
            Assert.Equal("参数为空.", empty.ErrorMessage);

            ai.AiInsertBySqlite(new List<FeatureMaster>() { Feature("A_1"), Feature("B_1"), Feature("C_1") });
            // Empty pieces from ",," and the trailing comma are skipped, so only A_1 and B_1 are
            // removed.
            Assert.True(ai.DeleteDAL("A_1,,B_1,").IsSuccess);
            Assert.Equal("C_1", ai.GetAi_feature_list().Single().id);
        }

        [Fact]
        public void BatchInsertRollsBackAllRowsAndReturnsZero()
        {
            AILog ai = AILog.GetInstance();
            // The second A_1 makes the batch fail, and the whole batch is undone: even A_1 and B_1
            // before it are gone, and the return is 0.
            int num = ai.AiInsertBySqlite(new List<FeatureMaster>() { Feature("A_1"), Feature("B_1"), Feature("A_1"), Feature("C_1") });
            Assert.Equal(0, num);
            Assert.Equal(0, ai.GetAi_feature_list_Count());
        }

        [Fact]
        public void SqlTranRollsBackWhenOneCommandFails()
        {
            SQLiteHelper helper = AiHelper.GetInstance().GetSQLHelper();
            // Both commands run in one transaction; the missing table fails the second, so the
            // first insert is rolled back and the call returns false.
            bool ok = helper.ExecuteSqlTran(new List<DBSQLCommand>()
            {
                new DBSQLCommand() { Sql = "insert into feature_list(id) values('T_1')" },
                new DBSQLCommand() { Sql = "insert into no_such_table(id) values('T_2')" }
            });
            Assert.False(ok);
            Assert.Equal(0, AILog.GetInstance().GetAi_feature_list_Count());
        }
        #endregion

        #region 15 操作日志
        [Fact]
        public void OperationLogsAreWrittenAndReadBack()
        {
            BLog blog = BLog.GetInstance();
            // operateBy joins the two ids with a dash into "P01-1002", and the stored logType is 2
            // even though 0 is passed.
            blog.SaveLogByBusiness("P01", "1002", "登录", "收银员登录", 0, "S001", "H1");
            DataRow business = LogHelper.GetInstance().GetSQLHelper().ExecuteDataSet("select * from pos_biz_operate_log").Tables[0].Rows.Cast<DataRow>().Single();
            Assert.Equal("P01-1002", business["operateBy"]);
            Assert.Equal("2", business["logType"].ToString());

            blog.LogOperate("P01", "1002", "撤销代金券", "券号 A001", 1, "S001", "H1", "店长");
            blog.LogOperate("P01", "1002", "其它操作", "不应读出", 1, "S001", "H1", "店长");
            // Only rows for the voucher-revoke operation on the given date come back, so the
            // "其它操作" row is left out; Define1 holds the last argument and Define8 the content.
            DataSet coupons = blog.GetLogCoup(DateTime.Now.ToString("yyyy-MM-dd"));
            DataRow coupon = coupons.Tables[0].Rows.Cast<DataRow>().Single();
            Assert.Equal("店长", coupon["Define1"]);
            Assert.Equal("券号 A001", coupon["Define8"]);
            // A date with no matching rows gives null, not an empty DataSet.
            Assert.Null(blog.GetLogCoup("2000-01-01"));

            // Null while POS_Log in the history database is empty.
            Assert.Null(blog.GetSysMinTime());
            blog.SaveLogDate("2026-03-05");
            blog.SaveLogDate("2026-03-07");
            // Saving the same date twice keeps one row, and GetSysMinTime then returns the latest
            // date, 2026-03-07, not the earliest.
            blog.SaveLogDate("2026-03-07");
            Assert.Equal(new DateTime(2026, 3, 7), blog.GetSysMinTime());
            Assert.Equal(1L, HLogHelper.GetInstance().GetSQLHelper().ExecuteScalar("select count(*) from POS_Log where LogDate='2026-03-07'"));
            // GetLogMaxDate reads the POS_Log table of the log database, not the history database
            // written by SaveLogDate.
            LogHelper.GetInstance().GetSQLHelper().ExecuteNonQuery("insert into POS_Log(LogDate) values('2026-04-01')");
            Assert.Equal(new DateTime(2026, 4, 1), blog.GetLogMaxDate());
        }

        [Fact]
        public void BusinessLogCutsContentAndOperatorRules()
        {
            BLog blog = BLog.GetInstance();
            // With an empty second id, operateBy is just "P01" with no dash, and 250 characters of
            // content are cut to 200 plus "...".
            blog.SaveLogByBusiness("P01", "", "登录", new string('x', 250), 0, "S001", "H1");
            DataRow row = LogHelper.GetInstance().GetSQLHelper().ExecuteDataSet("select * from pos_biz_operate_log").Tables[0].Rows[0];
            Assert.Equal(new string('x', 200) + "...", row["optContent"]);
            Assert.Equal("P01", row["operateBy"]);
        }

        [Fact]
        public void LogOperateWritesIntoCurrentMonthTable()
        {
            BLog.GetInstance().LogOperate("P01", "", "撤销代金券", new string('y', 210), 1, "S001", "H1", "店长");
            DataRow row = LogHelper.GetInstance().GetSQLHelper().ExecuteDataSet("select * from pos_biz_operate_log" + Month).Tables[0].Rows.Cast<DataRow>().Single();
            // Unlike SaveLogByBusiness, LogOperate keeps the dash ("P01-") and cuts optContent to
            // 200 with no ellipsis, while Define8 keeps all 210 characters.
            Assert.Equal("P01-", row["operateBy"]);
            Assert.Equal(200, row["optContent"].ToString().Length);
            Assert.Equal(210, row["Define8"].ToString().Length);

            // A null content still writes a row, which makes the count 2.
            BLog.GetInstance().LogOperate("P01", "1002", "撤销代金券", null, 1, "S001", "H1", "店长");
            Assert.Equal(2L, LogHelper.GetInstance().GetSQLHelper().ExecuteScalar("select count(*) from pos_biz_operate_log" + Month));
        }

        [Fact]
        public void LogMaxDateIsNullOnEmptyTable()
        {
            Assert.Null(BLog.GetInstance().GetLogMaxDate());
        }
        #endregion

        #region 16 打印与异常日志
        [Fact]
        public void PrintAndAnomalyLogsAreSavedUpdatedAndFiltered()
        {
            BLog blog = BLog.GetInstance();
            // An empty string means success; the 8th argument is stored as printSetting and the
            // 10th as printTemplate.
            Assert.Equal("", blog.SaveLogByKitPrint("S001", "P01", "SID1", "0001", "厨打", "热菜", "1002", "{\"printer\":1}", "{\"sales\":1}", "{\"tpl\":1}"));
            DataRow print = LogHelper.GetInstance().GetSQLHelper().ExecuteDataSet("select * from pos_print_log").Tables[0].Rows.Cast<DataRow>().Single();
            Assert.Equal("{\"tpl\":1}", print["printTemplate"]);
            Assert.Equal("{\"printer\":1}", print["printSetting"]);

            Assert.Equal("", blog.SaveLogByKitDocyc("1", "S001", "P01", "MO", "D1", "N1", "{}", "1", "", "2026-12-13 10:00:00", "2026-12-13", "张三"));
            Assert.Equal("", blog.SaveLogByKitDocyc("2", "S001", "P01", "MO", "D2", "N2", "{}", "1", "", "2026-12-13 10:00:00", "2026-12-13", "张三"));
            // Sets D1 to status "0" while D2 keeps the "1" it was saved with.
            Assert.Equal("", blog.UpdateLogByKitDocyc("D1", "0"));
            Assert.Equal("D1", blog.GetLogByKitDocyc("N1", "0").Tables[0].Rows.Cast<DataRow>().Single()["docId"]);
            // No row matches number N1 with status "1", so the result is null.
            Assert.Null(blog.GetLogByKitDocyc("N1", "1"));
            // Empty number and status filters return every row.
            Assert.Equal(2, blog.GetLogByKitDocyc("", "").Tables[0].Rows.Count);
            Assert.Equal("D2", blog.GetLogByKitDocyc("", "1").Tables[0].Rows.Cast<DataRow>().Single()["docId"]);
        }
        #endregion

        #region 17 业务订单
        [Fact]
        public void BusinessOrdersAreSavedUpdatedCountedAndDeleted()
        {
            BLog blog = BLog.GetInstance();
            blog.SaveBusinessOrder(Order("1", "O1", "N1", "Pay", "2026-12-13 10:00:00"));
            blog.SaveBusinessOrder(Order("2", "O2", "N2", "YuPay", "2026-12-13 11:00:00"));
            blog.SaveBusinessOrder(Order("3", "O3", "N3", "Refund", "2026-12-13 12:00:00"));

            blog.UpdateBStatusByOrderId(new TransferData() { OrderId = "O1", BusinessStatus = 1 });
            blog.UpdateOStatusByOrderId(new TransferData() { OrderId = "O1", OrderStatus = 2 });
            // Matches OrgOrderId against the row Id "1" and replaces its OrderId with O1B, which
            // is why the lookup below uses O1B.
            blog.UpdateChannelByOrderId(new TransferData() { OrgOrderId = "1", OrderId = "O1B", PayChannel = "WX" });
            BusinessOrder order = blog.GetBusinessOrder("O1B").Single();
            Assert.Equal(1, order.BusinessStatus);
            Assert.Equal(2, order.OrderStatus);
            Assert.Equal("WX", order.PayChannel);
            Assert.Equal(12.5m, order.OrderAmt);

            // Finds the row by order number N1 and sets a new OrderId O1C, channel, return number,
            // time, CreatedBy and PayCode in that argument order.
            blog.UpdateByOrder("O1C", "ALI", "R1", "10:05", "AUTH", "N1", "ABF");
            order = blog.GetBusinessOrder("O1C").Single();
            Assert.Equal("R1", order.PayReturnNo);
            Assert.Equal("AUTH", order.CreatedBy);
            Assert.Equal("ABF", order.PayCode);

            // Counts 2 of the 3 saved rows; the Refund row is found separately by
            // GetBusinessRefundOrder.
            Assert.Equal(2, blog.GetBusinessOrderCount());
            Assert.Equal("O3", blog.GetBusinessRefundOrder("").Single().OrderId);
            blog.UpdateYuByOrderId("R9", "N1");
            // After this update, an empty-id lookup finds none of the three rows.
            Assert.Empty(blog.GetBusinessOrder(""));

            blog.DeleteOrderByOrderNo("N2");
            blog.DeleteOrderByOrderIdExtend("3");
            // Deleting by order number N2 and by extend id "3" leaves one row in the paged total.
            Assert.Equal(1, blog.GetBusinessOrders("", "", 10, 1).TTLCount);
        }

        [Fact]
        public void BusinessOrdersArePagedNewestFirstAndFiltered()
        {
            BLog blog = BLog.GetInstance();
            for (int i = 1; i <= 5; i++)
            {
                // Rows 1–3 are RCA and 4–5 RGP, with times 11:00 to 15:00, so creation time orders
                // them.
                blog.SaveBusinessOrder(Order(i.ToString(), "O" + i, "N" + i, i <= 3 ? "RCA" : "RGP", "2026-12-13 1" + i + ":00:00"));
            }
            // Arguments are order id, type, page size and page index; TTLCount is the full match
            // count (5), not the page length.
            ResultModel<List<BusinessOrder>> page1 = blog.GetBusinessOrders("", "", 2, 1);
            ResultModel<List<BusinessOrder>> page2 = blog.GetBusinessOrders("", "", 2, 2);
            Assert.Equal(5, page1.TTLCount);
            // Newest first: page 1 holds O5, O4 and page 2 holds O3, O2.
            Assert.Equal(new[] { "O5", "O4" }, page1.Data.Select(o => o.OrderId));
            Assert.Equal(new[] { "O3", "O2" }, page2.Data.Select(o => o.OrderId));

            ResultModel<List<BusinessOrder>> rca = blog.GetBusinessOrders("", "RCA", 10, 1);
            Assert.Equal(3, rca.TTLCount);
            // RCA rows come back with the display name 充值单 in BsTypeName.
            Assert.All(rca.Data, o => Assert.Equal("充值单", o.BsTypeName));
            ResultModel<List<BusinessOrder>> one = blog.GetBusinessOrders("O4", "RGP", 10, 1);
            Assert.Equal("O4", one.Data.Single().OrderId);
            // Id and type filters combine, so O4 with the wrong type gives 0.
            Assert.Equal(0, blog.GetBusinessOrders("O4", "RCA", 10, 1).TTLCount);
        }

        [Fact]
        public void BusinessOrderPrefersOrderIdOverDate()
        {
            BLog blog = BLog.GetInstance();
            blog.SaveBusinessOrder(Order("1", "O1", "N1", "Pay", "2026-12-13 10:00:00"));
            blog.SaveBusinessOrder(Order("2", "O2", "N2", "Pay", "2026-12-12 23:59:59"));
            blog.SaveBusinessOrder(Order("3", "O3", "N3", "Pay", "2026-12-13 23:59:59", "CASH"));

            // Only O1 comes back: O2 is on the day before, and O3, same date but PayCode CASH, is
            // not returned either.
            Assert.Equal("O1", blog.GetBusinessOrder("", "2026-12-13").Single().OrderId);
            // With an order id given, the date is ignored and O2 from 12-12 is returned.
            Assert.Equal("O2", blog.GetBusinessOrder("O2", "2026-12-13").Single().OrderId);
            // An empty id without a date returns all three rows, the CASH one included.
            Assert.Equal(3, blog.GetBusinessOrder("").Count);
        }

        [Fact]
        public void EmptyOrderNoDeletesPayAndYuPayRows()
        {
            BLog blog = BLog.GetInstance();
            blog.SaveBusinessOrder(Order("1", "O1", "N1", "Pay", "2026-12-13 10:00:00"));
            blog.SaveBusinessOrder(Order("2", "O2", "N2", "YuPay", "2026-12-13 10:00:00"));
            blog.SaveBusinessOrder(Order("3", "O3", "N3", "Refund", "2026-12-13 10:00:00"));
            // An empty order number deletes the Pay and YuPay rows and leaves only the Refund row.
            blog.DeleteOrderByOrderNo("");
            Assert.Equal("O3", blog.GetBusinessOrders("", "", 10, 1).Data.Single().OrderId);
        }
        #endregion
    }
}
