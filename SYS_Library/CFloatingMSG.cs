/***************************************************/
// CFloatingMSG.cs
// 功能：浮动窗口显示的一条消息
/***************************************************/
namespace SYS_Library
{
    /// <summary>
    /// Its event code is a raw byte in cEvent, not the EventType enum, whose only value is etNormal
    /// = 0.
    /// </summary>
    public class CFloatingMSG
    {
        public enum EventType
        {
            etNormal = 0    // 普通呼叫
        }

        public int tableno;         // 桌台号
        public string message;      // 显示内容
        public byte cEvent;         // 事件，8=结束呼叫

        /// <summary>
        /// 复制另一条消息的内容
        /// </summary>
        public void CopyObject(CFloatingMSG msg)
        {
            // Overwrites all three fields from msg, so an existing message object can be reused; a
            // null msg throws NullReferenceException here.
            tableno = msg.tableno;
            message = msg.message;
            cEvent = msg.cEvent;
        }
    }
}
