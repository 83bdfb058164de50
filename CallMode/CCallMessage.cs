/*
 * Holds the state of one table's call as public fields, plus one property for the sound text. The
 * constructor only fills in defaults; nothing here computes or validates values. A new record has
 * calltimes = 1, event 0, and empty strings for the message, table number, demand and time fields.
 * strtablename, lastremindertime, membername and strSoundText stay null, and score and memberid
 * stay 0.
 */
namespace CallMode
{
    public class CCallMessage
    {
        private string m_strSoundText;
        public string strmsg;		        // 呼叫内容
        public int ntableno;                // 桌台号
        public int nEvent;			        // 操作原因：0=呼叫，1=是移除，2=不确定的筹码数
        public string strtableno;	        // 桌台号字符串
        public string strtablename;	        // 桌台名称，比如：1号桌、9号桌等
        public string demandnow;	        // 服务需求，比如：服务员呼叫？要求结账？
        public int calltimes;		        // 呼叫次数
        public string begintime;	        // 桌台第一次被呼叫的时间（时：分：秒的形式）
        public string lasttime;		        // 最近一次呼叫时间（时：分：秒的形式）
        public string overtime;		        // 解除呼叫的时间（时：分：秒的形式）
        public string totaltime;	        // 呼叫持续的总时间（用时间的秒数记录）
        public string lastremindertime;	    // 最后一次响应呼叫的时间（用时间的秒数记录）
        public int score;			        // 调度员给业务点打得分数
        public string grade;		        // 综合评价
        public int memberid;
        public string membername;
        public int oflag;
        public string strSoundText { get => m_strSoundText; set => m_strSoundText = value; }

        public CCallMessage()
        {
            nEvent = 0;                 // 操作原因：0=呼叫，1=是移除，2=不确定的筹码数
            ntableno = 0;
            strmsg = "";		        // 呼叫内容
            strtableno = "";	        // 桌台号字符串
            demandnow = "";	            // 服务需求，比如：服务员呼叫？要求结账？
            // Starts at 1, not 0, so a newly built record already counts one call.
            calltimes = 1;		        // 呼叫次数
            begintime = "";	            // 桌台第一次被呼叫的时间（时：分：秒的形式）
            lasttime = "";		        // 最近一次呼叫时间（时：分：秒的形式）
            overtime = "";		        // 解除呼叫的时间（时：分：秒的形式）
            totaltime = "";	            // 呼叫持续的总时间（用时间的秒数记录）
            grade = "";		            // 综合评价
            oflag = 0;
        }
    }
}
