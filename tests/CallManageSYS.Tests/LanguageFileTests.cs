/*
 * Checks that every shipped language file holds all keys a screen asks for. FindRoot locates the
 * solution folder. ReadLanguageKeys rebuilds the key string from the quoted literals assigned to
 * m_strLanguageKeys in the screen's source. GetResourceFromXML then loads those keys, and the
 * number loaded must equal the number of ';'-separated keys.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using Xunit;

namespace CallManageSYS.Tests
{
    // 每个界面启动时按自己的 m_strLanguageKeys 从语言文件读取全部键，缺一个键界面就无法显示
    public class LanguageFileTests
    {
        [Theory]
        [InlineData("TableManager/TableManagerCtl.cs", "TableManager.zh.cn.xml")]
        [InlineData("TableManager/TableManagerCtl.cs", "TableManager.en.us.xml")]
        [InlineData("TableManager/TableManagerCtl.cs", "TableManager_h.zh.cn.xml")]
        [InlineData("TableManager/TableManagerCtl.cs", "TableManager_h.en.us.xml")]
        [InlineData("MemberManager/MemberManagerCtl.cs", "MemberManager.zh.cn.xml")]
        [InlineData("MemberManager/MemberManagerCtl.cs", "MemberManager.en.us.xml")]
        [InlineData("ReportSummary/ReportSummaryCtrl.xaml.cs", "reportsummary.zh.cn.xml")]
        [InlineData("ReportSummary/ReportSummaryCtrl.xaml.cs", "reportsummary.en.us.xml")]
        [InlineData("ReportSummary/ReportDetailedCtrl.xaml.cs", "reportdetailed.zh.cn.xml")]
        [InlineData("ReportSummary/ReportDetailedCtrl.xaml.cs", "reportdetailed.en.us.xml")]
        [InlineData("CallMode/CallMode.cs", "callmode.zh.cn.xml")]
        [InlineData("CallMode/CallMode.cs", "callmode.en.us.xml")]
        [InlineData("CallMode/CallMode.cs", "callmode_h.zh.cn.xml")]
        [InlineData("CallMode/CallMode.cs", "callmode_h.en.us.xml")]
        [InlineData("QueueMode/QueueMode.cs", "queuemode.zh.cn.xml")]
        [InlineData("QueueMode/QueueMode.cs", "queuemode.en.us.xml")]
        [InlineData("CallManageSYS/MainWindow.xaml.cs", "callmanagesys.zh.cn.xml")]
        [InlineData("CallManageSYS/MainWindow.xaml.cs", "callmanagesys.en.us.xml")]
        [InlineData("CallManageSYS/MainWindow.xaml.cs", "callmanagesys_h.zh.cn.xml")]
        [InlineData("CallManageSYS/MainWindow.xaml.cs", "callmanagesys_h.en.us.xml")]
        public void ScreenKeyList_LoadsFromItsShippedLanguageFile(string strSource, string strLanguageFile)
        {
            // Source paths and the language folder are both resolved against the solution root.
            string strRoot = FindRoot();
            string strKeys = ReadLanguageKeys(Path.Combine(strRoot, strSource));
            string strFile = Path.Combine(strRoot, "CallManageSYS", "language", strLanguageFile);
            Dictionary<string, object> dictionary = new Dictionary<string, object>();

            XmlToDictionary.XmlToDictionary.GetResourceFromXML(strFile, strKeys, ref dictionary, ';');

            // One entry per key is required, e.g. "btUp;btDown" splits into 2 and needs Count 2.
            Assert.Equal(strKeys.Split(';').Length, dictionary.Count);
        }

        // 源文件中赋给 m_strLanguageKeys 的字符串（= 重新开始，+= 接在后面）
        private static string ReadLanguageKeys(string strSource)
        {
            string strText = File.ReadAllText(strSource);
            StringBuilder sbKeys = new StringBuilder();
            // Group 1 holds an optional '+', and the (?!=) lookahead skips "==" comparisons so
            // only assignments are read.
            foreach (Match match in Regex.Matches(strText, @"m_strLanguageKeys\s*(\+?)=(?!=)"))
            {
                // A plain "=" discards keys gathered so far, so only the last assignment and the
                // "+=" lines after it count.
                if ("" == match.Groups[1].Value)
                {
                    sbKeys.Clear();
                }
                // The scan runs to the ';' that ends the statement, so several literals joined
                // with '+' are concatenated.
                for (int i = match.Index + match.Length; strText[i] != ';'; i++)
                {
                    // Jumping past each quoted literal means semicolons inside it, which separate
                    // keys, are not taken as the statement end. For example, = "btUp;" + "btDown";
                    // yields "btUp;btDown".
                    if ('"' == strText[i])
                    {
                        int nEnd = strText.IndexOf('"', i + 1);
                        sbKeys.Append(strText, i + 1, nEnd - i - 1);
                        i = nEnd;
                    }
                }
            }
            return sbKeys.ToString();
        }

        private static string FindRoot()
        {
            DirectoryInfo dir = new DirectoryInfo(AppContext.BaseDirectory);
            // Walks up from the test output directory, so the tests must run from inside the
            // solution tree.
            while (!File.Exists(Path.Combine(dir.FullName, "CallManageSYS.sln")))
            {
                dir = dir.Parent;
            }
            return dir.FullName;
        }
    }
}
