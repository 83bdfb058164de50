/***************************************************/
// report.xaml.cs
// 功能：排队报表，列出两个日期之间的排队消息（tb_queuemessage），可导出Excel
/***************************************************/
using System;
using System.Collections.Generic;
using System.Data;
using System.Windows;
using IO_DB;
using ReportDetailed;

namespace QueueMode
{
    public partial class report : Window
    {
        /// <summary>
        /// Kept so each search can reopen the connection through ChangeDBParam.
        /// </summary>
        private string m_strDBConnection;
        private io_db m_io_db;
        private string m_strSql;
        private DataTable m_datatbReport;

        /// <summary>
        /// The connection that io_db opens here is closed at the end of the constructor; each
        /// search reopens it and closes it again.
        /// </summary>
        public report(string strDBConnection, string strDBType)
        {
            InitializeComponent();
            m_strDBConnection = strDBConnection;
            m_io_db = new io_db(strDBConnection, strDBType);
            m_datatbReport = new DataTable();

            // Both pickers start on today, so a first search covers the whole current day.
            dpBeginTime.Text = DateTime.Today.ToString();
            dpEndTime.Text = DateTime.Today.ToString();
            WindowStartupLocation = WindowStartupLocation.CenterScreen;

            //断开数据库连接
            m_io_db.CloseConnect();
        }

        /// <summary>
        /// nLanguage is not used; a failed lookup swallows the exception and leaves the later
        /// captions unchanged.
        /// </summary>
        public void ChangeLanguage(int nLanguage, Dictionary<string, object> dictionary)
        {
            try
            {
                this.Title = XmlToDictionary.XmlToDictionary.GetValuesFromDictionary("Report", dictionary).ToString();
                lbBeginTime.Content = XmlToDictionary.XmlToDictionary.GetValuesFromDictionary("lbbegintime", dictionary).ToString();
                lbEndTime.Content = XmlToDictionary.XmlToDictionary.GetValuesFromDictionary("lbendtime", dictionary).ToString();
                btSearch.Content = XmlToDictionary.XmlToDictionary.GetValuesFromDictionary("btSearch", dictionary).ToString();
                btExport.Content = XmlToDictionary.XmlToDictionary.GetValuesFromDictionary("btExport", dictionary).ToString();
                // Header 0 and header 1 belong to the msgtime and msgdata columns, in the order
                // the query selects them.
                dgMessage.Columns[0].Header = XmlToDictionary.XmlToDictionary.GetValuesFromDictionary("dgMsgtime", dictionary).ToString();
                dgMessage.Columns[1].Header = XmlToDictionary.XmlToDictionary.GetValuesFromDictionary("dgMsgData", dictionary).ToString();
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// 查询两个日期之间的排队消息
        /// </summary>
        private void OnbtSearch(object sender, RoutedEventArgs e)
        {
            m_io_db.ChangeDBParam(m_strDBConnection);

            // Day D becomes "D 00:00:00" to "D 23:59:59", so both ends include their whole day;
            // the # marks make them Access date literals.
            string strDateBegin = ReportDetailedCtrl.GetDateTime(dpBeginTime, "00:00:00");
            string strDateEnd = ReportDetailedCtrl.GetDateTime(dpEndTime, "23:59:59");

            m_strSql = "select Format(a.msgtime,'yyyy-MM-dd HH:mm:SS') as msgtime,msgdata from tb_queuemessage as a " +
                       " where (a.msgtime >=#" + strDateBegin + "#) and (a.msgtime <=#" + strDateEnd + "#) order by a.msgtime ";
            m_datatbReport = new DataTable();
            m_io_db.exec_sql(ref m_datatbReport, m_strSql);

            dgMessage.ItemsSource = null;
            dgMessage.ItemsSource = m_datatbReport.DefaultView;
            m_io_db.CloseConnect();
        }

        /// <summary>
        /// 导出excel
        /// </summary>
        private void OnbtExport(object sender, RoutedEventArgs e)
        {
            // Exports the grid headers and the last search result; before any search the table is
            // empty, so only the header row is written.
            ReportDetailedCtrl.ExportToExcel(dgMessage, m_datatbReport);
        }
    }
}
