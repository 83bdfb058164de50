/***************************************************/
// ReportDetailedCtrl.xaml.cs
// 功能：详细报表，按条件列出每一次呼叫（tb_callmessage），可导出Excel
/***************************************************/
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Win32;

using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using IO_DB;

namespace ReportDetailed
{
    /// <summary>
    /// ReportDetailed.xaml 的交互逻辑
    /// </summary>
    public partial class ReportDetailedCtrl : UserControl
    {
        /// <summary>
        /// Three slots are allocated, but Init loads only slot 0 from the zh.cn file and slot 1
        /// from the en.us file.
        /// </summary>
        private const int m_nLanguageCount = 3;
        private string m_strDBConnection;                       // 数据库连接字符串
        private string m_strDBType;                             // 数据库类型
        private string m_strSql;                                // SQL语句
        private io_db m_io_db;                                  // 数据库访问对象
        private DataTable m_datatbReport;                       // 报表数据
        private int m_nLanguage;
        private Dictionary<string, object>[] m_dictionaryLanguage;
        private string m_strLanguageKeys;

        // 表格各列标题的键，与 ReportDetailed.xaml 中的列一一对应
        private static readonly string[] m_szColumnKeys = { "dg_Jobnumber", "dg_membername", "dg_tableno", "dg_tablename", "dg_demandnow",
                                                            "dg_calltimes", "dg_begintime", "dg_endtime", "dg_totaltime", "dg_score", "dg_grade" };

        public ReportDetailedCtrl(string strDBConnection, string strDBType)
        {
            m_strDBConnection = strDBConnection;
            m_strDBType = strDBType;
            // Init has no try, so a missing or unreadable language file throws out of this
            // constructor.
            Init();
        }

        private void Init()
        {
            InitializeComponent();

            m_io_db = new io_db(m_strDBConnection, m_strDBType);
            m_datatbReport = new DataTable();

            // Only the keys listed here are loaded; they are split on ';' when the files are read.
            m_strLanguageKeys = "lbbegintime;lbendtime;lbJobnumber;lbName;lbTableNO;lbTableName;lbGrade;btSearch;btExport;" +
                                "dg_Jobnumber;dg_membername;dg_tableno;dg_tablename;dg_demandnow;dg_calltimes;dg_begintime;dg_endtime;dg_totaltime;dg_score;dg_grade";
            m_dictionaryLanguage = new Dictionary<string, object>[m_nLanguageCount];
            for (int i = 0; i < m_nLanguageCount; i++)
                m_dictionaryLanguage[i] = new Dictionary<string, object>();

            string strFileName = string.Format("{0}\\language\\reportdetailed.zh.cn.xml", SYS_Library.CSysCfg.GetModePath());
            XmlToDictionary.XmlToDictionary.GetResourceFromXML(strFileName, m_strLanguageKeys, ref m_dictionaryLanguage[0], ';');
            strFileName = string.Format("{0}\\language\\reportdetailed.en.us.xml", SYS_Library.CSysCfg.GetModePath());
            XmlToDictionary.XmlToDictionary.GetResourceFromXML(strFileName, m_strLanguageKeys, ref m_dictionaryLanguage[1], ';');

            //初始化时间为当天
            dpBeginTime.Text = DateTime.Today.ToString();
            dpEndTime.Text = DateTime.Today.ToString();

            //断开数据库连接
            m_io_db.CloseConnect();
        }

        /// <summary>
        /// Returns the raw lookup object, which is assigned straight to Content and Header;
        /// m_nLanguage is 0 until ChangeLanguage sets it.
        /// </summary>
        private object GetText(string strKey)
        {
            return XmlToDictionary.XmlToDictionary.GetValuesFromDictionary(strKey, m_dictionaryLanguage[m_nLanguage]);
        }

        /// <summary>
        /// 切换语言
        /// </summary>
        public void ChangeLanguage(int nLanguage, int nType = 0)
        {
            // nType is not used; m_nLanguage is set before the try, so an index of 3 or more
            // throws inside it, is swallowed, and the captions stay as they were.
            m_nLanguage = nLanguage;

            try
            {
                lbBeginTime.Content = GetText("lbbegintime");
                lbEndTime.Content = GetText("lbendtime");
                lbJobnumber.Content = GetText("lbJobnumber");
                lbName.Content = GetText("lbName");
                lbTableNO.Content = GetText("lbTableNO");
                lbTableName.Content = GetText("lbTableName");
                lbGrade.Content = GetText("lbGrade");
                btSearch.Content = GetText("btSearch");
                btExport.Content = GetText("btExport");
                for (int i = 0; i < m_szColumnKeys.Length; i++)
                {
                    // Sets the headers of the first 11 columns, one for each key, so the grid must
                    // define at least that many columns in the same order.
                    dgReport.Columns[i].Header = GetText(m_szColumnKeys[i]);
                }
            }
            catch (Exception)
            {
            }
        }

        // 输入框有内容时的模糊查询条件
        private static string LikeCondition(string strColumn, TextBox textBox)
        {
            // An empty box adds nothing; otherwise column a.grade with text A yields " and
            // (a.grade like '%A%') ", with any single quote doubled.
            if ("" == textBox.Text)
            {
                return "";
            }
            return " and (" + strColumn + " like '%" + textBox.Text.Replace("'", "''") + "%') ";
        }

        /// <summary>
        /// 查询：开始时间在两个日期之间的呼叫，按填写的条件过滤
        /// </summary>
        public void OnbtSearch(object sender, RoutedEventArgs e)
        {
            // Reopens the connection that Init or the previous search closed.
            m_io_db.ChangeDBParam(m_strDBConnection);

            string strDateBegin = GetDateTime(dpBeginTime, "00:00:00");
            string strDateEnd = GetDateTime(dpEndTime, "23:59:59");

            // Left joins keep a call even when no member or table matches, and then jobnumber or
            // tablename comes back empty. Only begintime is filtered, and the range is inclusive
            // over whole days.
            m_strSql = " select b.jobnumber,a.membername,a.tableno,c.tablename,a.demandnow,a.calltimes," +
                       " Format(a.begintime,'yyyy-MM-dd HH:mm:SS') as begintime,Format(a.overtime,'yyyy-MM-dd HH:mm:SS') as overtime,a.totaltime,a.score,a.grade " +
                       " from ((tb_callmessage as a) left join (tb_member as b) on (a.memberid=b.id)) left join (tb_tabledata as c) on (a.tablenumber=c.tableno) " +
                       " where ((a.begintime >=#" + strDateBegin + "#) and (a.begintime<=#" + strDateEnd + "#)) ";
            // Each filter is added only when its box has text, and all of them are combined with
            // AND.
            m_strSql += LikeCondition("b.jobnumber", textJobnumber);
            m_strSql += LikeCondition("a.membername", textName);
            m_strSql += LikeCondition("a.tableno", textTableNO);
            m_strSql += LikeCondition("c.tablename", textTableName);
            m_strSql += LikeCondition("a.grade", textGrade);
            m_strSql += " order by a.begintime ";

            m_datatbReport = new DataTable();
            m_io_db.exec_sql(ref m_datatbReport, m_strSql);

            dgReport.ItemsSource = null;
            dgReport.ItemsSource = m_datatbReport.DefaultView;
            m_io_db.CloseConnect();
        }

        /// <summary>
        /// 导出excel
        /// </summary>
        private void OnbtExport(object sender, RoutedEventArgs e)
        {
            ExportToExcel(dgReport, m_datatbReport);
        }

        /// <summary>
        /// 日期选择框的日期加上时间，格式 yyyy-MM-dd HH:mm:ss
        /// </summary>
        public static string GetDateTime(DatePicker datePicker, string strTime)
        {
            // The picker's string form is parsed with Convert.ToDateTime, so it must parse under
            // the current culture; month 3 and day 5 are then padded to 03 and 05.
            DateTime date = Convert.ToDateTime(datePicker.ToString());
            return string.Format("{0:D4}-{1:D2}-{2:D2} {3}", date.Year, date.Month, date.Day, strTime);
        }

        /// <summary>
        /// 选择文件，把表格的标题和数据导出到Excel
        /// </summary>
        public static void ExportToExcel(DataGrid dataGrid, DataTable datatable)
        {
            // If the user cancels the dialog, nothing is written.
            SaveFileDialog sfd = new SaveFileDialog();
            sfd.Filter = "excel|*.xls";
            if (sfd.ShowDialog() != true)
            {
                return;
            }

            // HSSF produces the binary .xls format, which matches the dialog filter.
            IWorkbook workbook = new HSSFWorkbook();
            ISheet sheet = workbook.CreateSheet();

            // 表头
            IRow headerRow = sheet.CreateRow(0);
            // Header cells come from the grid columns, while data cells come from the table
            // columns, so they line up only when both have the same count and order, as with the
            // 11 columns selected in OnbtSearch.
            for (int i = 0; i < dataGrid.Columns.Count; i++)
            {
                headerRow.CreateCell(i).SetCellValue(Convert.ToString(dataGrid.Columns[i].Header));
            }
            // 数据
            for (int nRow = 0; nRow < datatable.Rows.Count; nRow++)
            {
                // Data starts at row 1 because row 0 holds the headers.
                IRow row = sheet.CreateRow(nRow + 1);
                for (int i = 0; i < datatable.Columns.Count; i++)
                {
                    // Every value is written as text through ToString, so numbers become text
                    // cells and a DBNull becomes an empty cell.
                    row.CreateCell(i).SetCellValue(datatable.Rows[nRow][i].ToString());
                }
            }

            // FileMode.Create replaces a file that already exists at the chosen path.
            using (FileStream fs = new FileStream(sfd.FileName, FileMode.Create, FileAccess.Write))
            {
                workbook.Write(fs);
            }
        }
    }
}
