/*
 * Holds the call-key and list-column settings. Each construction resets the shared static FILENAME
 * to CallManageSYS.ini under the current working directory, so every instance sees the latest
 * path.
 */
using System.IO;

namespace CallMode
{
    public class CKeyCfg
    {
        public static string FILENAME;
        public string[] m_strKeyWord;   //反馈按键定义
        public string m_strAttention;   // 呼叫注意内容的列名，要求必须为列表上必须显示的列
        public int m_nAttentionOrder;	// 呼叫注意内容的列名在配置列表中的位置
        public int m_nTableNameOrder;	// 呼叫设备名称在配置列表中的位置
        public int m_nDemandOrder;      // 呼叫要求在配置列表中的位置
        public int[] m_szOrder;			// 反馈时间在配置列表中的位置
        public int m_nType;				// 0-广播呼叫，1-指定呼叫
        public CKeyCfg()
        {
            FILENAME = string.Format("{0}\\CallManageSYS.ini", Directory.GetCurrentDirectory());
            // Three slots, all 0 until set; m_strKeyWord is never allocated here and stays null.
            m_szOrder = new int[3];
            this.m_nAttentionOrder = 0;
            this.m_nTableNameOrder = 1;
            this.m_nDemandOrder = 3;
            m_nType = 0;
        }
    }
}
