/***************************************************/
// CSysCfg.cs
// 功能：系统配置，运行目录、INI文件路径及按键参数
/***************************************************/
using System;

namespace SYS_Library
{
    public class CSysCfg
    {
        public string m_strComPort;         // COM端口
        public string m_strKey1Word;        // 按键1的文字
        public string m_strKey2Word;        // 按键2的文字
        public string m_strKey3Word;        // 按键3的文字
        public string m_strKey4Word;        // 按键4的文字
        public string m_strKey5Word;        // 按键5的文字
        public string m_strKey6Word;        // 按键6的文字
        public string m_strAttention;       // 呼叫注意内容
        /// <summary>
        /// The defaults 0, 1 and 2 give the attention text, table name and demand distinct
        /// positions; nothing in this class keeps them distinct.
        /// </summary>
        public int m_nAttentionOrder = 0;   // 注意内容的位置
        public int m_nTableNameOrder = 1;   // 桌台名称的位置
        public int m_nDemandOrder = 2;      // 呼叫要求的位置
        public int m_nType = 0;             // 机型

        /// <summary>
        /// 程序运行目录（末尾不带分隔符）
        /// </summary>
        public static string GetModePath()
        {
            // TrimEnd strips every trailing slash or backslash, so C:\App\ becomes C:\App and
            // callers must add their own separator.
            return AppDomain.CurrentDomain.BaseDirectory.TrimEnd('\\', '/');
        }

        /// <summary>
        /// 配置文件 CallManageSYS.ini 的完整路径
        /// </summary>
        public static string GetINIPath()
        {
            // Joins with a backslash, e.g. C:\App\CallManageSYS.ini; LogClass builds its log path
            // from GetModePath the same way.
            return string.Format("{0}\\CallManageSYS.ini", GetModePath());
        }
    }
}
