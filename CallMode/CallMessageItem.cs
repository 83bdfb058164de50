/*
 * Holds one row of the incoming-call message grid as plain settable properties, with no logic or
 * checks of its own; times and the total duration are kept as strings, while counts, score, IDs
 * and the event code are ints.
 */
namespace CallMode
{
    /// <summary>
    /// 来呼消息表格中的一行
    /// </summary>
    public class CallMessageItem
    {
        public string msg { set; get; }                 // 呼叫内容
        /// <summary>
        /// The string tableno and the int ntableno both describe the table; nothing in this class
        /// keeps the two in step, so whoever fills the row must set both.
        /// </summary>
        public string tableno { set; get; }             // 桌台号字符串
        public string tablename { set; get; }           // 桌台名称
        public string demandnow { set; get; }           // 服务需求
        public int calltimes { set; get; }              // 呼叫次数
        public string begintime { set; get; }          // 第一次呼叫的时间
        public string lasttime { set; get; }            // 最近一次呼叫的时间
        public string overtime { set; get; }            // 解除呼叫的时间
        /// <summary>
        /// Stored as text rather than a number, so any arithmetic on it needs a parse first.
        /// </summary>
        public string totaltime { set; get; }           // 呼叫持续的总时间（秒）
        public string lastremindertime { set; get; }    // 最后一次提醒的时间
        public int remindertimes { set; get; }          // 提醒次数
        public int score { set; get; }                  // 得分
        public string grade { set; get; }               // 评价
        public int memberid { set; get; }               // 人员编号
        public string membername { set; get; }          // 人员姓名
        public string strSoundText { set; get; }       // 播报的文本
        public int ntableno { set; get; }               // 桌台号
        public int nEvent { set; get; }                 // 事件
        public bool oflag { set; get; }                 // 是否已结束
    }
}
