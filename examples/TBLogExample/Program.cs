/*
 * Runs the BLog and AILog singletons end to end against one order id built from the current time.
 * It saves a business order, updates its business status, and lists the orders found for that id.
 * It then writes one operation log entry and counts today's rows from GetLogCoup. Finally it adds
 * two feature records and prints the total count and the per-item counts.
 */
using System;
using System.Data;
using DrasaRia.ResultModel;
using DrasaRia.TBLog;

namespace TBLogExample
{
    /// <summary>
    /// 示例: 保存并更新一个业务订单, 写并读一条操作日志, 新增两条AI特征并统计
    /// </summary>
    class Program
    {
        static void Main(string[] args)
        {
            BLog blog = BLog.GetInstance();
            // The id has one-second resolution, so two runs within the same second reuse the same
            // OrderId.
            string orderId = "EX" + DateTime.Now.ToString("yyyyMMddHHmmss");
            blog.SaveBusinessOrder(new BusinessOrder() { Id = Guid.NewGuid().ToString("N"), OrderId = orderId, OrderNo = "0001", BusinessType = "RCA", OrderAmt = 100m, CreatedTime = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") });
            blog.UpdateBStatusByOrderId(new TransferData() { OrderId = orderId, BusinessStatus = 1 });
            // The query filters on the id just saved, so it only lists rows after
            // SaveBusinessOrder and the status update have run.
            foreach (BusinessOrder order in blog.GetBusinessOrders(orderId, "", 10, 1).Data)
            {
                Console.WriteLine("订单 {0} {1} {2} 金额 {3} 状态 {4}", order.OrderId, order.OrderNo, order.BsTypeName, order.OrderAmt, order.BStatusName);
            }

            blog.LogOperate("P01", "1002", "撤销代金券", "券号 " + orderId, 0, "S001", "H1", "店长");
            DataSet logs = blog.GetLogCoup(DateTime.Now.ToString("yyyy-MM-dd"));
            // A null DataSet prints 0; otherwise only the first table's rows are counted.
            Console.WriteLine("今日撤销代金券日志 {0} 条", logs == null ? 0 : logs.Tables[0].Rows.Count);

            AILog ai = AILog.GetInstance();
            // Ids start with the item code and an underscore and end with the orderId, so each run
            // adds new ids.
            ai.Add(new FeatureMaster() { id = "6901_" + orderId, features = "0.1,0.2", norm = 1 });
            ai.Add(new FeatureMaster() { id = "6902_" + orderId, features = "0.3,0.4", norm = 1 });
            Console.WriteLine("特征记录 {0} 条", ai.GetAi_feature_list_Count());
            foreach (FeatureMaster feature in ai.GetAi_feature_listStudyCount())
            {
                Console.WriteLine("  商品 {0}: {1} 条", feature.id, feature.num);
            }
        }
    }
}
