/*
 * Builds a per-member summary of call records for a chosen date range, shows it in a data grid and
 * exports it to an .xls file. Init loads localized labels from two XML files into per-language
 * dictionaries and then closes the database connection. ChangeLanguage sets the dictionary index
 * that both InitControlTitle and the Excel header read. OnbtSearch builds one SQL query from the
 * date pickers and the optional job-number and name filters, fills m_listReportSummaryItem,
 * rebinds the grid and closes the connection. OnbtExport passes that same list to RenderToExcel,
 * which builds the workbook in memory before it is written to the chosen file.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

using System.IO;
using Microsoft.Win32;


using NPOI.HSSF.UserModel;
using NPOI.HSSF.Util;
using NPOI.SS.UserModel;
using IO_DB;
using System.Data;

namespace ReportSummary
{
    /// <summary>
    /// ReportSummaryCtrl.xaml 的交互逻辑
    /// </summary>
    public partial class ReportSummaryCtrl : UserControl
    {
        /// <summary>
        /// Size of the language dictionary array. Init fills slot 0 from the zh.cn file and slot 1
        /// from the en.us file, and m_nLanguage must stay below this count or every lookup throws.
        /// </summary>
        private const int m_nLanguageCount = 3;
        private string m_strDBConnection;                                               // 数据库连接字符串
        private string m_strDBType;                                                     // 数据库类型 
        private string m_strSql;                                                        // SQL语句
        /// <summary>
        /// Database helper created in Init from the two connection fields. It is closed at the end
        /// of Init and after each search, and OnbtSearch passes it the connection string again
        /// before querying.
        /// </summary>
        private io_db m_io_db;                                                          // 对象示例
        
        /// <summary>
        /// Rows from the latest search. The grid binds to this exact list and export reads it, so
        /// it is empty until a search has run.
        /// </summary>
        private List<ReportSummaryItem> m_listReportSummaryItem;                 // 信息实体列表
        /// <summary>
        /// Index into m_dictionaryLanguage. It stays 0, the zh.cn file, until ChangeLanguage sets
        /// it.
        /// </summary>
        private int m_nLanguage;
        private Dictionary<string, object>[] m_dictionaryLanguage;                      //元素名,对应control的名字
        private string m_strLanguageKeys;                                               //关键字
        public ReportSummaryCtrl()
        {
            Init();
        }

        /// <summary>
        /// The parameterless constructor leaves both strings null before Init hands them to io_db.
        /// This one assigns them first, because Init reads them.
        /// </summary>
        public ReportSummaryCtrl(string strDBConnection,string strDBType)
        {
            m_strDBConnection = strDBConnection;
            m_strDBType = strDBType;
            Init();
        }

        /// <summary>
        /// 断开数据库连接
        /// </summary>
        public void CloseConnect()
        {
            m_io_db.CloseConnect();
        }
/************** private method **************/

        private void Init()
        {
            InitializeComponent();

            m_io_db = new io_db(m_strDBConnection,m_strDBType);

            m_listReportSummaryItem = new List<ReportSummaryItem>();
            // The same key list and ';' separator are used for both language files.
            m_strLanguageKeys = "lbbegintime;lbendtime;lbJobnumber;btSearch;btExport;dg_Jobnumber;dg_membername;dg_begintime;dg_endtime;dg_servicetimes;dg_average;msg_ExportSuccess;msg_Exportfail" +
                                ";lbName;lbTableNO;lbTableName;lbGrade";
            //分配每种语言的数组需要有一定的数量,防止转换成其他语言后加长,导致刷新老的元素失败
            m_dictionaryLanguage = new Dictionary<string, object>[m_nLanguageCount];
            for (int i = 0; i < m_nLanguageCount; i++)
                m_dictionaryLanguage[i] = new Dictionary<string, object>();

            // Both files are read from a language folder under the path from GetModePath. Their
            // slot indexes, 0 and 1, are the values ChangeLanguage expects.
            string strFileName = string.Format("{0}\\language\\reportsummary.zh.cn.xml", SYS_Library.CSysCfg.GetModePath());
            XmlToDictionary.XmlToDictionary.GetResourceFromXML(strFileName, m_strLanguageKeys, ref m_dictionaryLanguage[0], ';');
            strFileName = string.Format("{0}\\language\\reportsummary.en.us.xml", SYS_Library.CSysCfg.GetModePath());
            XmlToDictionary.XmlToDictionary.GetResourceFromXML(strFileName, m_strLanguageKeys, ref m_dictionaryLanguage[1], ';');

            //初始化时间当前时间
            dpBeginTime.Text = DateTime.Today.ToString();
            // Both pickers start at today, so a search run right away covers today from 00:00:00
            // to 23:59:59.
            dpEndTime.Text = DateTime.Today.ToString();

            //断掉数据库连接
            m_io_db.CloseConnect();
        }

        /// <summary>
        /// char 报表显示部支功能结束前需要做的事情
        /// </summary>
        public void Fini()
        {
            m_io_db.CloseConnect();   // 断开数据库链接
        }


        /// <summary>
        /// 初始化控件Title
        /// </summary>
        private void InitControlTitle()
        {
            // Each title below comes from the dictionary chosen by m_nLanguage. The grid headers
            // use the same keys as the Excel header row in RenderToExcel, so both appear in the
            // same language.
            lbBeginTime.Content = XmlToDictionary.XmlToDictionary.GetValuesFromDictionary("lbbegintime", m_dictionaryLanguage[m_nLanguage]);
            lbEndTime.Content = XmlToDictionary.XmlToDictionary.GetValuesFromDictionary("lbendtime", m_dictionaryLanguage[m_nLanguage]);
            lbJobnumber.Content = XmlToDictionary.XmlToDictionary.GetValuesFromDictionary("lbJobnumber", m_dictionaryLanguage[m_nLanguage]);
            lbName.Content = XmlToDictionary.XmlToDictionary.GetValuesFromDictionary("lbName", m_dictionaryLanguage[m_nLanguage]);
            lbTableNO.Content = XmlToDictionary.XmlToDictionary.GetValuesFromDictionary("lbTableNO", m_dictionaryLanguage[m_nLanguage]);
            lbTableName.Content = XmlToDictionary.XmlToDictionary.GetValuesFromDictionary("lbTableName", m_dictionaryLanguage[m_nLanguage]);
            lbGrade.Content = XmlToDictionary.XmlToDictionary.GetValuesFromDictionary("lbGrade", m_dictionaryLanguage[m_nLanguage]);
            btSearch.Content = XmlToDictionary.XmlToDictionary.GetValuesFromDictionary("btSearch", m_dictionaryLanguage[m_nLanguage]);
            btExport.Content = XmlToDictionary.XmlToDictionary.GetValuesFromDictionary("btExport", m_dictionaryLanguage[m_nLanguage]);

            // Columns are addressed by position, so the grid needs at least six columns in this
            // order: job number, name, begin, end, count, average.
            dgReport.Columns[0].Header = XmlToDictionary.XmlToDictionary.GetValuesFromDictionary("dg_Jobnumber", m_dictionaryLanguage[m_nLanguage]);
            dgReport.Columns[1].Header = XmlToDictionary.XmlToDictionary.GetValuesFromDictionary("dg_membername", m_dictionaryLanguage[m_nLanguage]);
            dgReport.Columns[2].Header = XmlToDictionary.XmlToDictionary.GetValuesFromDictionary("dg_begintime", m_dictionaryLanguage[m_nLanguage]);
            dgReport.Columns[3].Header = XmlToDictionary.XmlToDictionary.GetValuesFromDictionary("dg_endtime", m_dictionaryLanguage[m_nLanguage]);
            dgReport.Columns[4].Header = XmlToDictionary.XmlToDictionary.GetValuesFromDictionary("dg_servicetimes", m_dictionaryLanguage[m_nLanguage]);
            dgReport.Columns[5].Header = XmlToDictionary.XmlToDictionary.GetValuesFromDictionary("dg_average", m_dictionaryLanguage[m_nLanguage]); 
        }


        /// <summary>
        /// 切换语言
        /// </summary>
        /// <param name="nLanguage"></param>
        public void ChangeLanguage(int nLanguage, int nType = 0)
        {
            // The index is stored before the refresh, so a later export uses the new language even
            // if the title refresh fails.
            m_nLanguage = nLanguage;

            // Any exception while setting titles is swallowed, for example an index out of range.
            // Titles set before the failure keep their new text and the rest keep the old.
            try
            {
                InitControlTitle();
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// 刷新格式
        /// </summary>
        private void RefreshDataGrid()
        {
            dgReport.ItemsSource = null;                        //因为grid判断以经有list的引用，如果不清下最后一个元素，单元素无法更新
            dgReport.ItemsSource = m_listReportSummaryItem;
        }

        /// <summary>
        /// 输入帐户、姓名
        /// 根据输入帐户、姓名：like
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void OnbtSearch(object sender, RoutedEventArgs e)
        {
            // Row count returned by exec_sql. The loop below uses it as the number of rows in
            // dMembers.
            int row;       //读取的数据行数
            // The connection was closed at the end of Init and is closed again after each search,
            // so the connection string is passed to m_io_db before the query.
            m_io_db.ChangeDBParam(m_strDBConnection);
            string strSelect = "";

            string strDateBegin = dpBeginTime.ToString();
            string strDateEnd = dpEndTime.ToString();
            // Only the date parts are used. The begin date is widened to 00:00:00 and the end date
            // to 23:59:59, so two equal pickers select one whole day.
            DateTime beginTime = Convert.ToDateTime(strDateBegin);
            DateTime endTime = Convert.ToDateTime(strDateEnd);
            //yyyy-MM-dd HH:mm:ss
            strDateBegin = string.Format("{0:D4}-{1:D2}-{2:D2} 00:00:00", beginTime.Year, beginTime.Month, beginTime.Day);
            strDateEnd = string.Format("{0:D4}-{1:D2}-{2:D2} 23:59:59", endTime.Year, endTime.Month, endTime.Day);
            DataTable dMembers = new DataTable();
            m_listReportSummaryItem.Clear();
            // The left join keeps every member, even members with no calls in the range; for them
            // the aggregate columns come back empty. Per memberid, the subquery takes calls whose
            // begin and end both fall in the range and returns the earliest begin, latest end,
            // call count and score sum.
            m_strSql = " select a.jobnumber,a.name,Format(b.begintime,'yyyy-MM-dd HH:mm:SS') as begintime,Format(b.overtime,'yyyy-MM-dd HH:mm:SS') as overtime,b.servicetimes,b.score " +
                                     " from (tb_member as a) left join ((select memberid,min(c.begintime) as  begintime,max(c.overtime) as overtime,count(memberid) as servicetimes,sum(c.score) as score " +
                                     " from tb_callmessage as c" +
                                     " where ((c.begintime >=#" + strDateBegin + "#) and (c.overtime<=#" + strDateEnd + "#) ) group by memberid ) as b) on (a.id=b.memberid) where (1=1) ";
            // Each optional filter adds an "and" clause after where (1=1). Single quotes are
            // doubled so the typed text stays inside the quoted literal, and the % signs on both
            // sides match it as a substring.
            if (""!=textJobnumber.Text)
            {
                strSelect += " and (a.jobnumber like '%" + textJobnumber.Text.Replace("'", "''") + "%') ";
            }
            if("" != textName.Text)
            {
                strSelect += " and (a.name like '%" + textName.Text.Replace("'", "''") + "%') ";
            }
            m_strSql += strSelect;
            row = m_io_db.exec_sql(ref dMembers, m_strSql);
            if(row > 0)
            {
                for (int i = 0; i < row; i++)
                {
                    ReportSummaryItem reportSummaryItem = new ReportSummaryItem();
                    reportSummaryItem.jobnumber = dMembers.Rows[i][0].ToString();
                    reportSummaryItem.membername = dMembers.Rows[i][1].ToString();
                    reportSummaryItem.begintime= dMembers.Rows[i][2].ToString();
                    reportSummaryItem.overtime= dMembers.Rows[i][3].ToString();
                    // An empty count or score column, as for a member without calls, leaves the
                    // constructor's 0 in place.
                    if("" != dMembers.Rows[i][4].ToString())
                        reportSummaryItem.servicetimes = Convert.ToInt32(dMembers.Rows[i][4].ToString());
                    if("" != dMembers.Rows[i][5].ToString())
                        reportSummaryItem.average = Convert.ToDouble(dMembers.Rows[i][5].ToString());
                    // Column 5 holds a sum of scores, and this line turns it into a per-call
                    // average. For example, a sum of 10 over 3 calls gives 3.333..., which is
                    // rounded to 3.33 below. A zero sum skips the division, because the result
                    // would be 0 anyway.
                    if ((0 != reportSummaryItem.servicetimes) && (0 != reportSummaryItem.average))
                        reportSummaryItem.average = reportSummaryItem.average / reportSummaryItem.servicetimes;
                    reportSummaryItem.average = Math.Round(reportSummaryItem.average, 2);

                    m_listReportSummaryItem.Add(reportSummaryItem);
                }
            }
            // The grid is rebound even when no rows came back, so a search with no results shows
            // an empty list.
            RefreshDataGrid();                  //刷新数据
            CloseConnect();               
        }


        /// <summary>
        /// 导出excel操作事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnbtExport(object sender, RoutedEventArgs e)
        {
            // Only .xls is offered, matching the HSSF workbook that RenderToExcel builds.
            SaveFileDialog sfd = new SaveFileDialog();
            sfd.Filter = "excel|*.xls";
            if (sfd.ShowDialog() == true)
            {
                string strFilePath = sfd.FileName;
                
                // Exports whatever the last search left in the list; no new query is run.
                RenderToExcel(m_listReportSummaryItem, strFilePath);
            }
        }
        /// <summary>
        /// 将输入流保存为Excel文件
        /// </summary>
        private void SaveToFile(MemoryStream ms, string fileName)
        {
            // FileMode.Create replaces any existing file at this path.
            using (FileStream fs = new FileStream(fileName, FileMode.Create, FileAccess.Write))
            {
                // ToArray copies the whole stream, whatever its current Position.
                byte[] data = ms.ToArray();
                fs.Write(data, 0, data.Length);
                fs.Flush();
                data = null;
            }
        }

        /// <summary>
        /// excel自动湿度设置
        /// </summary>
        /// <param name="sheet"></param>
        private void AutoSizeColumns(ISheet sheet)
        {
            // Column count is taken from the header row, which has six cells here. Columns are
            // only sized when at least one row exists.
            if (sheet.PhysicalNumberOfRows > 0)
            {
                IRow headerRow = sheet.GetRow(0);

                for (int i = 0, l = headerRow.LastCellNum; i < l; i++)
                {
                    sheet.AutoSizeColumn(i);
                }
            }
        }

        /// <summary>
        /// 导出数据到excel
        /// </summary>
        /// <param name="listData"></param>
        /// <returns></returns>
        public MemoryStream RenderToExcel(List<ReportSummaryItem> listData)
        {
            // Returns a stream positioned at 0. If any step throws, it shows msg_Exportfail and
            // returns null. The caller disposes the stream.
            MemoryStream ms = new MemoryStream();
            try
            {
                IWorkbook workbook = new HSSFWorkbook();
                ISheet sheet = workbook.CreateSheet();
                {
                    // Row 0 holds the six headers in the current language, read with the same keys
                    // as the grid columns.
                    IRow headerRow = sheet.CreateRow(0);
                    
                    // 表头
                    string strJobnumberTitle = XmlToDictionary.XmlToDictionary.GetValuesFromDictionary("dg_Jobnumber", m_dictionaryLanguage[m_nLanguage]).ToString();
                    headerRow.CreateCell(0).SetCellValue(strJobnumberTitle);
                    headerRow.CreateCell(1).SetCellValue(XmlToDictionary.XmlToDictionary.GetValuesFromDictionary("dg_membername", m_dictionaryLanguage[m_nLanguage]).ToString());
                    headerRow.CreateCell(2).SetCellValue(XmlToDictionary.XmlToDictionary.GetValuesFromDictionary("dg_begintime", m_dictionaryLanguage[m_nLanguage]).ToString());
                    headerRow.CreateCell(3).SetCellValue(XmlToDictionary.XmlToDictionary.GetValuesFromDictionary("dg_endtime", m_dictionaryLanguage[m_nLanguage]).ToString());
                    headerRow.CreateCell(4).SetCellValue(XmlToDictionary.XmlToDictionary.GetValuesFromDictionary("dg_servicetimes", m_dictionaryLanguage[m_nLanguage]).ToString());
                    headerRow.CreateCell(5).SetCellValue(XmlToDictionary.XmlToDictionary.GetValuesFromDictionary("dg_average", m_dictionaryLanguage[m_nLanguage]).ToString());
                    // Data starts at row 1, with one row per item in list order. Count and average
                    // become numeric cells; the other columns are text.
                    int arow = 1;
                    // 数据
                    foreach (ReportSummaryItem item in listData)
                    {
                        IRow row = sheet.CreateRow(arow);
                        row.CreateCell(0).SetCellValue(item.jobnumber);
                        row.CreateCell(1).SetCellValue(item.membername);
                        row.CreateCell(2).SetCellValue(item.begintime);
                        row.CreateCell(3).SetCellValue(item.overtime);
                        row.CreateCell(4).SetCellValue(item.servicetimes);
                        row.CreateCell(5).SetCellValue(item.average);

                        arow++;
                    }

                    AutoSizeColumns(sheet);

                    // Position is reset after writing so a reader starts at the beginning of the
                    // workbook bytes.
                    workbook.Write(ms);
                    ms.Flush();
                    ms.Position = 0;
                }
            }
            catch (Exception)
            {
                // The failure message is also read from the current language dictionary.
                MessageBox.Show(XmlToDictionary.XmlToDictionary.GetValuesFromDictionary("msg_Exportfail", m_dictionaryLanguage[m_nLanguage]).ToString());
                return null;
            }
            return ms;
        }

        /// <summary>
        /// 将数据集库导出到Excel
        /// </summary>
        public void RenderToExcel(List<ReportSummaryItem> listData, string fileName)
        {
            // 从开始排文件导出Excel的模型
            using (MemoryStream ms = RenderToExcel(listData))
            {
                // Null means the build failed and the message was already shown, so no file is
                // written. A using block accepts a null resource.
                if (null != ms)
                {
                    SaveToFile(ms, fileName);
                }
            }
        }
    }
}
