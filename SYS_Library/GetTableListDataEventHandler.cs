/***************************************************/
// GetTableListDataEventHandler.cs
// 功能：桌台数据变更后通知重新获取桌台列表的委托
/***************************************************/
namespace SYS_Library
{
    /// <summary>
    /// Takes one string argument; its content and format are set by whoever raises the event.
    /// </summary>
    public delegate void GetTableListDataEventHandler(string strObj);
}
