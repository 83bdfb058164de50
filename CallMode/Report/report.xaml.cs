/*
 * Shows a maximized window that hosts a detailed and a summary report control, both built from the
 * stored connection string and database type. A button click swaps one of them into rightContent
 * and runs its search. SetDBConnection rebuilds both controls with new settings and reapplies the
 * last chosen language. ChangeLanguage updates both controls, the two button captions and the
 * title.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using CommonWindows;
using XmlToDictionary;
using ReportDetailed;
using ReportSummary;




namespace CallMode
{
    /// <summary>
    /// 报表 WPF 界面
    /// </summary>
    public partial class Report : Window
    {
        private Dictionary<string, object> m_dictionaryLanguage;
        private int m_nLanguage;
        private string m_strDBConnection;
        private string m_strDBType;
        private ReportDetailedCtrl m_ReportDetailed;
        private ReportSummaryCtrl m_ReportSummary;

        /// <summary>
        /// With this constructor the connection string and type stay null when Init builds the
        /// report controls, until SetDBConnection replaces them.
        /// </summary>
        public Report()
        {
            Init();
        }

        #region Init()方法，ChangeLanguage()方法

        //传入参数为数据库连接字符串、数据库类型
        public Report(string strDBConnection, string strDBType)
        {
            m_strDBConnection = strDBConnection;
            m_strDBType       = strDBType;
            Init();
        }

        //初始化、详细报表
        private void Init()
        {
            InitializeComponent();
            m_dictionaryLanguage = new Dictionary<string, object>();
            // The two-argument constructor sets the connection fields before Init, so the controls
            // receive them here.
            m_ReportDetailed     = new ReportDetailedCtrl(m_strDBConnection, m_strDBType);
            m_ReportSummary      = new ReportSummaryCtrl(m_strDBConnection, m_strDBType);
            // Shows the detailed report at startup and runs its search.
            OnbtDetailed(null, null);
            WindowStartupLocation = WindowStartupLocation.CenterScreen;
            WindowState           = System.Windows.WindowState.Maximized;
        }

        //设置数据库连接字符串、数据库类型
        public void SetDBConnection(string strDBConnection, string strDBType)
        {
            m_strDBConnection = strDBConnection;
            m_strDBType       = strDBType;
            //报表控件按新的连接重新创建
            m_ReportDetailed  = new ReportDetailedCtrl(m_strDBConnection, m_strDBType);
            m_ReportSummary   = new ReportSummaryCtrl(m_strDBConnection, m_strDBType);
            // Reuses m_nLanguage, which stays 0 until ChangeLanguage runs. nType is not passed on
            // here.
            m_ReportDetailed.ChangeLanguage(m_nLanguage);
            m_ReportSummary.ChangeLanguage(m_nLanguage);
            OnbtDetailed(null, null);
        }

        //切换显示语言，中文或者英文
        public void ChangeLanguage(int nLanguage, Dictionary <string, object> dictionary, int nType = 0)
        {
            // Any exception, such as a failed lookup, is swallowed. Steps done before the failure
            // keep their new values.
            try
            {
                m_nLanguage = nLanguage;
                m_ReportDetailed.ChangeLanguage(nLanguage, nType);
                m_ReportSummary.ChangeLanguage(nLanguage, nType);
                btDetailed.Content = XmlToDictionary.XmlToDictionary.GetValuesFromDictionary("btReportDetailed", dictionary);
                btSummary.Content  = XmlToDictionary.XmlToDictionary.GetValuesFromDictionary("btReportSummary", dictionary);
                Title              = XmlToDictionary.XmlToDictionary.GetValuesFromDictionary("Report", dictionary).ToString();
            }
            catch (Exception)
            { }
        }

        #endregion

        #region 界面控制事件处理函数，点击响应

        //按钮 详细报表
        private void OnbtDetailed(object sender, RoutedEventArgs e)
        {
            //加载详细报表
            rightContent.Content    = m_ReportDetailed;

            //搜索详细报表
            m_ReportDetailed.OnbtSearch(null, null);
        }

        //按钮 总结报表
        private void OnbtSummary(object sender, RoutedEventArgs e)
        {
            //加载总结报表
            rightContent.Content    = m_ReportSummary;

            //搜索总结报表
            m_ReportSummary.OnbtSearch(null, null);
        }
        #endregion
    }
}
