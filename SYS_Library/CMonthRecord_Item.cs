/***************************************************/
// CMonthRecord_Item.cs
// 功能：按月统计的记录条数
/***************************************************/
namespace SYS_Library
{
    /// <summary>
    /// Pairs a month label with its record count; strMonth is plain text, not a parsed date.
    /// </summary>
    public class CMonthRecord_Item
    {
        public string strMonth { set; get; }
        public int nCount { set; get; }
    }
}
