using System;

namespace DrasaRia.Common
{
    /// <summary>
    /// ini 中[POS]段的设置项
    /// </summary>
    public enum INIType
    {
        标签秤型号,
        标签条码切重位数
    }

    /// <summary>
    /// 条码秤类型
    /// </summary>
    public enum BarCodesCaleType
    {
        大华条码秤 = 0,
        正泰条码秤,
        TLV2
    }

    /// <summary>
    /// 顶尖秤文件格式
    /// </summary>
    public enum NewAndOldType
    {
        旧DJ,
        新DJ
    }

    public enum ProcessType
    {
        PLU
    }

    public enum AclassDataType
    {
        PLU
    }

    /// <summary>
    /// 下发列表中的一台条码秤
    /// </summary>
    [Serializable]
    public class BarList
    {
        public string IP { get; set; }

        public string Name { get; set; }

        /// <summary>
        /// 秤型
        /// </summary>
        public string Type { get; set; }

        public string Brand { get; set; }

        public int SortNo { get; set; }

        /// <summary>
        /// IP 转换后的地址
        /// </summary>
        public uint IAddr { get; set; }

        /// <summary>
        /// 下发状态文字
        /// </summary>
        public string Completion { get; set; }

        /// <summary>
        /// 设备初始化是否成功
        /// </summary>
        public bool State { get; set; }

        /// <summary>
        /// 网络是否连通
        /// </summary>
        public bool NetState { get; set; }
    }

    /// <summary>
    /// 已配置的条码秤
    /// </summary>
    public class BarCodeSetData
    {
        public string IP { get; set; }

        public string IPName { get; set; }

        public string Brand { get; set; }

        public string PLUType { get; set; }

        public string PLUTypeName { get; set; }
    }
}
