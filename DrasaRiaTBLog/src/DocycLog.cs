using System;

namespace DrasaRia.TBLog
{

    /// <summary>
    /// Flat record of one document anomaly as a row; every column is held as a string, including
    /// the datetime, date and int columns, so values are not parsed or range-checked here. Any
    /// column may be null, matching the nullable schema noted on each property.
    /// </summary>
    public class DocycLog
    {


        /// <summary>
        /// times_id	char(28)	times_id	YES		NULL
        /// </summary>
        public string timesId { get; set; }

        /// <summary>
        /// store_id	char(6)	门店管理	YES		NULL
        /// </summary>
        public string storeId { get; set; }

        /// <summary>
        /// pos_id	char(2)	设备编码	YES		NULL
        /// </summary>
        public string posId { get; set; }

        /// <summary>
        /// doc_type	char(2)	单据类型	YES		NULL
        /// <para />
        /// DI:促销单、RP：充值单、GP：礼包单 、MO：完成订单 、IO：退款单
        /// <para />
        /// "MO",
        /// "RP",
        /// "MC",
        /// "GP",
        /// "GC",
        /// "DI",
        /// "VI",
        /// "IO",
        /// "WO",
        /// "BO"
        /// </summary>
        public string docType { get; set; }

        /// <summary>
        /// doc_id	char(28)	单据ID	YES		NULL
        /// </summary>
        public string docId { get; set; }

        /// <summary>
        /// times_doc_no	char(28)	times_doc_no	YES		NULL
        /// </summary>
        public string timesDocNo { get; set; }

        /// <summary>
        /// yc_content	longtext	异常内容	YES		NULL
        /// </summary>
        public string ycContent { get; set; }

        /// <summary>
        /// yc_status	char(2)	异常状态	YES		NULL
        /// <para />
        /// 00正常、01异常
        /// </summary>
        public string ycStatus { get; set; }

        /// <summary>
        /// remark	varchar(255)	备注	YES		NULL
        /// </summary>
        public string remark { get; set; }

        /// <summary>
        /// times_create_time	datetime	单据生成时间	YES		NULL
        /// </summary>
        public string timesCreateTime { get; set; }

        /// <summary>
        /// create_date	date	创建日期	YES		NULL
        /// </summary>
        public string createDate { get; set; }

        /// <summary>
        /// create_by_name	varchar(10)	创建人名称	YES		NULL
        /// </summary>
        public string createByName { get; set; }

        /// <summary>
        /// times_lineno	int(11)	times_lineno	YES		NULL
        /// </summary>
        public string timesLineNo { get; set; }

    }

}
