namespace DrasaRia.ItemManage.Entity
{
    /// <summary>
    /// 商品资料
    /// </summary>
    public class ItemMaster
    {
        public string ItemCode { get; set; }

        /// <summary>
        /// 电子秤PLU编码
        /// </summary>
        public string ElecPLU { get; set; }

        public string ItemName { get; set; }

        public string FullName { get; set; }

        public decimal RetailPrice { get; set; }

        /// <summary>
        /// 计量方式: Z 计重
        /// </summary>
        public string MeasureFlag { get; set; }

        /// <summary>
        /// 保质期天数
        /// </summary>
        public int ValidityDays { get; set; }

        public string UnitName { get; set; }

        public int LineNo { get; set; }
    }
}
