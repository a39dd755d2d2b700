using AiManager.CommonFile;
using DrasaRia.TData;

namespace DrasaRia.Common
{
    /// <summary>
    /// 系统参数: 读取 Config\POS.INI 的 [POS] 段
    /// </summary>
    public class SysConfig
    {
        private static SysConfig instance;

        public SysINIData SysINIData { get; set; } = new SysINIData()
        {
            LabelValue = DataParse.GetInt(AiPosINI.GetIniValue("POS", "LabelValue")),
            RatioPrice = DataParse.GetDecimal(AiPosINI.GetIniValue("POS", "RatioPrice"))
        };

        /// <summary>
        /// 电子秤商品前缀
        /// </summary>
        public static string ElecPrefixItem { get; set; } = AiPosINI.GetIniValue("POS", "ElecPrefixItem");

        /// <summary>
        /// 电子秤条码规则, 如 FFWWWWWNNNNNC
        /// </summary>
        public static string ElecBarRule { get; set; } = AiPosINI.GetIniValue("POS", "ElecBarRule");

        public static SysConfig GetInstance()
        {
            if (instance == null)
            {
                instance = new SysConfig();
            }
            return instance;
        }
    }

    /// <summary>
    /// [POS] 段中的标签参数
    /// </summary>
    public class SysINIData
    {
        /// <summary>
        /// 标签号
        /// </summary>
        public int LabelValue { get; set; }

        /// <summary>
        /// 计重商品的价格系数
        /// </summary>
        public decimal RatioPrice { get; set; }
    }
}
