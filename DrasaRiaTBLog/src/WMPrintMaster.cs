/*
 * Holds one print record as mutable properties, each a plain get/set over its private field, with
 * no validation or defaulting.
 */
namespace DrasaRia.TBLog
{ 
    public  class WMPrintMaster
    {  
        private string _id;

        public string Id
        {
            get { return _id; }
            set { _id = value; }
        }
        private string _orderid;

        public string orderId
        {
            get { return _orderid; }
            set { _orderid = value; }
        }
        private string _orderno;

        public string orderNo
        {
            get { return _orderno; }
            set { _orderno = value; }
        }
        /// <summary>
        /// Nullable, so an unassigned print type reads as null rather than zero; the same holds for
        /// printNum.
        /// </summary>
        private int? _printtype;

        public int? printType
        {
            get { return _printtype; }
            set { _printtype = value; }
        }	
        private int? _printnum;

        public int? printNum
        {
            get { return _printnum; }
            set { _printnum = value; }
        }	
        /// <summary>
        /// Decimal keeps the amount exact in base ten, and null stays distinct from an amount of
        /// zero.
        /// </summary>
        private decimal? _amt;

        public decimal? amt
        {
            get { return _amt; }
            set { _amt = value; }
        }	
        private string _remark;

        public string remark
        {
            get { return _remark; }
            set { _remark = value; }
        }	
        /// <summary>
        /// Stored as a string, so no date parsing or format check happens here; any text, empty or
        /// null, is accepted.
        /// </summary>
        private string _createdtime;

        public string createdTime
        {
            get { return _createdtime; }
            set { _createdtime = value; }
        }	
        private string _createdby;

        public string CreatedBy
        {
            get { return _createdby; }
            set { _createdby = value; }
        }		
	   
	}
}
