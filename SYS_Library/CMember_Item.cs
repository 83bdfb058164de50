/***************************************************/
// CMember_Item.cs
// 功能：人员（tb_member）
/***************************************************/
namespace SYS_Library
{
    /// <summary>
    /// Holds one member row; the auto-properties have no checks, so null or empty values pass
    /// through unchanged.
    /// </summary>
    public class CMember_Item
    {
        public int id { set; get; }
        public string jobnumber { set; get; }
        public string name { set; get; }
        public string sex { set; get; }
    }
}
