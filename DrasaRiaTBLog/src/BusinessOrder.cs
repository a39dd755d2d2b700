using System;

namespace DrasaRia.TBLog
{
    /// <summary>
    /// Marked serializable so instances can be stored or copied as a whole; every property is an
    /// auto-property or computed from them.
    /// </summary>
    [Serializable]
    public class BusinessOrder
    {
        public string Id { get; set; }

        /// <summary>
        /// 网站订单号
        /// </summary>
        public string OrderId { get; set; }

        /// <summary>
        /// 门店订单号
        /// </summary>
        public string OrderNo { get; set; }

        /// <summary>
        /// 是否线上支付 0线下 1微信支付 2支付宝 3银联 4其它 多个时填写线上金额
        /// </summary>
        public string OnlinePay { get; set; }

        /// <summary>
        /// 是否线上支付 0线下 1微信支付 2支付宝 3银联 4其它 多个时填写线上金额
        /// </summary>
        public bool IsOnlinePay
        {
            get
            {
                // Null, empty and "0" all count as offline; any other value, including a channel
                // code or an amount when several methods are mixed, counts as online. The
                // null-coalescing step cannot be reached with null because the first check already
                // returns false.
                return !string.IsNullOrEmpty(this.OnlinePay) &&
                       !(this.OnlinePay ?? "").Equals("0", StringComparison.OrdinalIgnoreCase);
            }
        }

        /// <summary>
        /// 支付请求号
        /// </summary>
        public string PayReturnNo { get; set; }

        /// <summary>
        /// 支付渠道
        /// </summary>
        public string PayChannel { get; set; }

        /// <summary>
        /// 支付方式编码
        /// </summary>
        public string PayCode { get; set; }

        /// <summary>
        /// 支付方式名称
        /// </summary>
        public string PayName { get; set; }
        /// <summary>
        /// 订单总金额
        /// </summary>
        public decimal OrderAmt { get; set; }
        /// <summary>
        /// 业务类型 RCA 充值单 RGP 礼包单
        /// </summary>
        public string BusinessType { get; set; }

        /// <summary>
        /// 业务类型名称
        /// </summary>
        public string BsTypeName
        {
            get
            {
                string bsTypeName = "";
                // Only the exact, case-sensitive codes "RCA" and "RGP" get a label; any other
                // value, or null, yields an empty string.
                if (this.BusinessType == "RCA")
                {
                    bsTypeName = "充值单";
                }
                if (this.BusinessType == "RGP")
                {
                    bsTypeName = "礼包单";
                }

                return bsTypeName;
            }
        }

        /// <summary>
        /// 业务内容
        /// </summary>
        public string BusinessContent { get; set; }

        /// <summary>
        /// 支付信息
        /// <para />
        /// 退款流水号/支付相关返回内容
        /// </summary>
        public string PayInfo { get; set; }

        /// <summary>
        /// 状态 0 未知 1成功 2失败
        /// </summary>
        public int BusinessStatus { get; set; }

        /// <summary>
        /// 状态名称
        /// </summary>
        public string BStatusName
        {
            get
            {
                // Defaults to the in-progress label, so status 0 and any value other than 1 or 2
                // (for example -1 or 3) show as in progress rather than unknown.
                string statusName = "支付中";
                if (this.BusinessStatus == 1)
                {
                    statusName = "已完成";
                }
                if (this.BusinessStatus == 2)
                {
                    statusName = "已失败";
                }

                return statusName;
            }
        }

        /// <summary>
        /// 订单处理状态
        /// </summary>
        public int OrderStatus { get; set; }

        /// <summary>
        /// 订单处理状态
        /// </summary>
        public string OStatusName
        {
            get
            {
                // Same 1 and 2 mapping as the business status, but every other value, including 0,
                // falls back to the not-finished label.
                string orderStatusName = "未完成";
                if (this.OrderStatus == 1)
                {
                    orderStatusName = "已完成";
                }
                if (this.OrderStatus == 2)
                {
                    orderStatusName = "已失败";
                }

                return orderStatusName;
            }
        }

        public string CreatedBy { get; set; }

        public string CreatedTime { get; set; }

        /// <summary>
        /// Fixed label for every order, independent of its state; it has no setter, so it cannot be
        /// changed per instance.
        /// </summary>
        public string Operate
        {
            get { return "订单处理"; }
        }
        /// <summary>
        /// 超级链接名称
        /// </summary>
        public string ShortcutName { get; set; }

        /// <summary>
        /// Starts as the delete label on every new instance; callers may overwrite it.
        /// </summary>
        public string LinkTip { get; set; } = "删除";
    }
}
