/*
 * Declares an empty internal class named protocol in CallMode.
 */
using SysProp = SYS_Library.CSystemProp;
using SYS_Library;

namespace CallMode
{
    class protocol
    {
    }
}
