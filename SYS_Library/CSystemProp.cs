/***************************************************/
// CSystemProp.cs
// 功能：系统属性（协议中的别名 SysProp）
/***************************************************/
namespace SYS_Library
{
    /// <summary>
    /// Has no members, so instances carry no state.
    /// </summary>
    public class CSystemProp
    {
    }
}
