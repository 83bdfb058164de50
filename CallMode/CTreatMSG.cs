/*
 * Carries one call entry as properties over private fields. It has much the same shape as
 * CCallMessage, but uses string call-demand and call-time fields, a byte event code beside the int
 * one, and per-entry button captions and a waiter name. No logic runs here beyond the constructor
 * defaults.
 */
namespace CallMode
{
    public class CTreatMSG
    {
        private string m_strMsg;
        private int m_nTableNo;
        private int m_nEvent;
        private string m_strTableNo;
        private string m_strTableName;
        private int m_nCallTimes;
        private string m_strCallDemand;
        private string m_strBeginTime;
        private string m_strCallTime;
        private byte m_cEvent;
        private string m_strBtName;
        private string m_strBtRemove;
        private string m_strWaiter;
        private string m_strOflag;
        private string m_strSoundText;
        public string strmsg { get => m_strMsg; set => m_strMsg = value; }
        public int ntableno { get => m_nTableNo; set => m_nTableNo = value; }
        public int nEvent { get => m_nEvent; set => m_nEvent = value; }
        public string strtableno { get => m_strTableNo; set => m_strTableNo = value; }
        public string strtablename { get => m_strTableName; set => m_strTableName = value; }
        public int calltimes { get => m_nCallTimes; set => m_nCallTimes = value; }
        public string strcalldemand { get => m_strCallDemand; set => m_strCallDemand = value; }
        public string strbegintime { get => m_strBeginTime; set => m_strBeginTime = value; }
        public string strcalltime { get => m_strCallTime; set => m_strCallTime = value; }
        /// <summary>
        /// Separate from nEvent; nothing here keeps the two event codes in step.
        /// </summary>
        public byte cEvent { get => m_cEvent; set => m_cEvent = value; }
        public string strbtname { get => m_strBtName; set => m_strBtName = value; }
        public string strbtremove { get => m_strBtRemove; set => m_strBtRemove = value; }
        public string strWaiter { get => m_strWaiter; set => m_strWaiter = value; }
        public string strOflag { get => m_strOflag; set => m_strOflag = value; }
        public string strSoundText { get => m_strSoundText; set => m_strSoundText = value; }

        /// <summary>
        /// Only the two button captions and the flag get values. Every other string stays null and
        /// every numeric property stays 0, so callers that read strmsg or strtableno must set them
        /// first or handle null.
        /// </summary>
        public CTreatMSG()
        {
            strbtname = "详细";
            strbtremove = "移除";
            strOflag = "N";
        }
    }
}
