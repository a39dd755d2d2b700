/*
 * Plain data carriers. ResultModel<T> wraps an operation's success flag, error text, paged total
 * and payload, and TransferData holds the order identifiers and status codes passed along with a
 * payment result.
 */
namespace DrasaRia.ResultModel
{
    /// <summary>
    /// 操作结果
    /// </summary>
    public class ResultModel<T>
    {
        public bool IsSuccess { get; set; }

        public string ErrorMessage { get; set; }

        /// <summary>
        /// 总记录数(分页查询)
        /// </summary>
        public int TTLCount { get; set; }

        public T Data { get; set; }
    }

    /// <summary>
    /// 支付结果传递的订单数据
    /// </summary>
    public class TransferData
    {
        public string OrderId { get; set; }

        /// <summary>
        /// 原记录的Id
        /// </summary>
        public string OrgOrderId { get; set; }

        public string PayChannel { get; set; }

        public int BusinessStatus { get; set; }

        public int OrderStatus { get; set; }
    }
}
