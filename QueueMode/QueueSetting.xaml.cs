/***************************************************/
// QueueSetting.xaml.cs
// 功能：排队参数设置，显示及播报的三段文字（INI [queue] text1~text3）
/***************************************************/
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Runtime.InteropServices;
using SYS_Library;

namespace QueueMode
{
    public partial class QueueSetting : Window
    {
        /// <summary>
        /// Win32 INI file calls from kernel32, used to read and write the [queue] section of the
        /// file that CSysCfg.GetINIPath returns.
        /// </summary>
        [DllImport("kernel32")]
        private static extern long WritePrivateProfileString(string section, string key, string val, string settingIniPath);
        [DllImport("kernel32")]
        private static extern int GetPrivateProfileString(string section, string key, string def, StringBuilder retVal, int size, string settingIniPath);

        /// <summary>
        /// One entry for each of the three text boxes and for the INI keys text1 to text3.
        /// </summary>
        private const int m_nShowTextSize = 3;
        /// <summary>
        /// Filled by ChangeLanguage, so GetParamData should run after it; before that each default
        /// is null.
        /// </summary>
        private string[] m_szDF_ShowText;       // 默认文字
        private TextBox[] m_szTextBox;

        public QueueSetting()
        {
            InitializeComponent();
            m_szDF_ShowText = new string[m_nShowTextSize];
            // Index i maps to INI key "text" + (i + 1), so index 0 is read from and written to
            // text1.
            m_szTextBox = new TextBox[] { textText1, textText2, textText3 };
            WindowStartupLocation = WindowStartupLocation.CenterScreen;
        }

        /// <summary>
        /// nLanguage is not used; the caller supplies the dictionary. A failed lookup stops the
        /// remaining assignments, so later captions and defaults keep their old values.
        /// </summary>
        public void ChangeLanguage(int nLanguage, Dictionary<string, object> dictionary)
        {
            try
            {
                this.Title = XmlToDictionary.XmlToDictionary.GetValuesFromDictionary("SettingTitle", dictionary).ToString();
                gbTextParam.Header = XmlToDictionary.XmlToDictionary.GetValuesFromDictionary("gbTextParam", dictionary).ToString();
                lbText1.Content = XmlToDictionary.XmlToDictionary.GetValuesFromDictionary("lbText1", dictionary).ToString();
                lbText2.Content = XmlToDictionary.XmlToDictionary.GetValuesFromDictionary("lbText2", dictionary).ToString();
                lbText3.Content = XmlToDictionary.XmlToDictionary.GetValuesFromDictionary("lbText3", dictionary).ToString();
                lbExampleRest.Content = XmlToDictionary.XmlToDictionary.GetValuesFromDictionary("lbExampleRest", dictionary).ToString();
                lbExampleHosp.Content = XmlToDictionary.XmlToDictionary.GetValuesFromDictionary("lbExampleHosp", dictionary).ToString();
                btOK.Content = XmlToDictionary.XmlToDictionary.GetValuesFromDictionary("btOK", dictionary).ToString();

                m_szDF_ShowText[0] = XmlToDictionary.XmlToDictionary.GetValuesFromDictionary("DF_Text1", dictionary).ToString();
                m_szDF_ShowText[1] = XmlToDictionary.XmlToDictionary.GetValuesFromDictionary("DF_Text2", dictionary).ToString();
                m_szDF_ShowText[2] = XmlToDictionary.XmlToDictionary.GetValuesFromDictionary("DF_Text3", dictionary).ToString();
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// 从配置文件读取三段文字，没有时用默认文字
        /// </summary>
        public void GetParamData()
        {
            // One buffer serves all three reads because each call overwrites its contents; the
            // size passed is 100, so at most 99 characters plus the terminator are read, even
            // though the capacity is 256.
            StringBuilder sbGet = new StringBuilder(256);
            for (int i = 0; i < m_nShowTextSize; i++)
            {
                GetPrivateProfileString("queue", "text" + (i + 1), m_szDF_ShowText[i], sbGet, 100, CSysCfg.GetINIPath());
                m_szTextBox[i].Text = sbGet.ToString();
            }
        }

        private void OnOkClick(object sender, RoutedEventArgs e)
        {
            for (int i = 0; i < m_nShowTextSize; i++)
            {
                // Each box's text is written as it stands and the window closes without checking
                // the return values.
                WritePrivateProfileString("queue", "text" + (i + 1), m_szTextBox[i].Text, CSysCfg.GetINIPath());
            }
            Close();
        }
    }
}
