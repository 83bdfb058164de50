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
    /// ReportSummaryCtrl.xaml µÄ½»»¥Âß¼­
    /// </summary>
    public partial class ReportSummaryCtrl : UserControl
    {
        private const int m_nLanguageCount = 3;
        private string m_strDBConnection;                                               // Êý¾Ý¿âÁ¬½Ó×Ö·û´®
        private string m_strDBType;                                                     // Êý¾Ý¿âÀàÐÍ 
        private string m_strSql;                                                        // SQLÓï¾ä
        private io_db m_io_db;                                                          // ¶ÔÏóÊ¾Àý
        
        private List<ReportSummaryItem> m_listReportSummaryItem;                 // ÐÅÏ¢ÊµÌåÁÐ±í
        private int m_nLanguage;
        private Dictionary<string, object>[] m_dictionaryLanguage;                      //ÔªËØÃû,¶ÔÓ¦controlµÄÃû×Ö
        private string m_strLanguageKeys;                                               //¹Ø¼ü×Ö
        public ReportSummaryCtrl()
        {
            Init();
        }

        public ReportSummaryCtrl(string strDBConnection,string strDBType)
        {
            m_strDBConnection = strDBConnection;
            m_strDBType = strDBType;
            Init();
        }

        /// <summary>
        /// ¶Ï¿ªÊý¾Ý¿âÁ¬½Ó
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
            m_strLanguageKeys = "lbbegintime;lbendtime;lbJobnumber;btSearch;btExport;dg_Jobnumber;dg_membername;dg_begintime;dg_endtime;dg_servicetimes;dg_average;msg_ExportSuccess;msg_Exportfail" +
                                ";lbName;lbTableNO;lbTableName;lbGrade";
            //·ÖÅäÃ¿ÖÖÓïÑÔµÄÊý×éÐèÒªÓÐÒ»¶¨µÄÊýÁ¿,·ÀÖ¹×ª»»³ÉÆäËûÓïÑÔºó¼Ó³¤,µ¼ÖÂË¢ÐÂÀÏµÄÔªËØÊ§°Ü
            m_dictionaryLanguage = new Dictionary<string, object>[m_nLanguageCount];
            for (int i = 0; i < m_nLanguageCount; i++)
                m_dictionaryLanguage[i] = new Dictionary<string, object>();

            string strFileName = string.Format("{0}\\language\\reportsummary.zh.cn.xml", SYS_Library.CSysCfg.GetModePath());
            XmlToDictionary.XmlToDictionary.GetResourceFromXML(strFileName, m_strLanguageKeys, ref m_dictionaryLanguage[0], ';');
            strFileName = string.Format("{0}\\language\\reportsummary.en.us.xml", SYS_Library.CSysCfg.GetModePath());
            XmlToDictionary.XmlToDictionary.GetResourceFromXML(strFileName, m_strLanguageKeys, ref m_dictionaryLanguage[1], ';');

            //³õÊ¼»¯Ê±¼äµ±Ç°Ê±¼ä
            dpBeginTime.Text = DateTime.Today.ToString();
            dpEndTime.Text = DateTime.Today.ToString();

            //¶ÏµôÊý¾Ý¿âÁ¬½Ó
            m_io_db.CloseConnect();
        }

        /// <summary>
        /// char ±¨±íÏÔÊ¾²¿Ö§¹¦ÄÜ½áÊøÇ°ÐèÒª×öµÄÊÂÇé
        /// </summary>
        public void Fini()
        {
            m_io_db.CloseConnect();   // ¶Ï¿ªÊý¾Ý¿âÁ´½Ó
        }


        /// <summary>
        /// ³õÊ¼»¯¿Ø¼þTitle
        /// </summary>
        private void InitControlTitle()
        {
            lbBeginTime.Content = XmlToDictionary.XmlToDictionary.GetValuesFromDictionary("lbbegintime", m_dictionaryLanguage[m_nLanguage]);
            lbEndTime.Content = XmlToDictionary.XmlToDictionary.GetValuesFromDictionary("lbendtime", m_dictionaryLanguage[m_nLanguage]);
            lbJobnumber.Content = XmlToDictionary.XmlToDictionary.GetValuesFromDictionary("lbJobnumber", m_dictionaryLanguage[m_nLanguage]);
            lbName.Content = XmlToDictionary.XmlToDictionary.GetValuesFromDictionary("lbName", m_dictionaryLanguage[m_nLanguage]);
            lbTableNO.Content = XmlToDictionary.XmlToDictionary.GetValuesFromDictionary("lbTableNO", m_dictionaryLanguage[m_nLanguage]);
            lbTableName.Content = XmlToDictionary.XmlToDictionary.GetValuesFromDictionary("lbTableName", m_dictionaryLanguage[m_nLanguage]);
            lbGrade.Content = XmlToDictionary.XmlToDictionary.GetValuesFromDictionary("lbGrade", m_dictionaryLanguage[m_nLanguage]);
            btSearch.Content = XmlToDictionary.XmlToDictionary.GetValuesFromDictionary("btSearch", m_dictionaryLanguage[m_nLanguage]);
            btExport.Content = XmlToDictionary.XmlToDictionary.GetValuesFromDictionary("btExport", m_dictionaryLanguage[m_nLanguage]);

            dgReport.Columns[0].Header = XmlToDictionary.XmlToDictionary.GetValuesFromDictionary("dg_Jobnumber", m_dictionaryLanguage[m_nLanguage]);
            dgReport.Columns[1].Header = XmlToDictionary.XmlToDictionary.GetValuesFromDictionary("dg_membername", m_dictionaryLanguage[m_nLanguage]);
            dgReport.Columns[2].Header = XmlToDictionary.XmlToDictionary.GetValuesFromDictionary("dg_begintime", m_dictionaryLanguage[m_nLanguage]);
            dgReport.Columns[3].Header = XmlToDictionary.XmlToDictionary.GetValuesFromDictionary("dg_endtime", m_dictionaryLanguage[m_nLanguage]);
            dgReport.Columns[4].Header = XmlToDictionary.XmlToDictionary.GetValuesFromDictionary("dg_servicetimes", m_dictionaryLanguage[m_nLanguage]);
            dgReport.Columns[5].Header = XmlToDictionary.XmlToDictionary.GetValuesFromDictionary("dg_average", m_dictionaryLanguage[m_nLanguage]); 
        }


        /// <summary>
        /// ÇÐ»»ÓïÑÔ
        /// </summary>
        /// <param name="nLanguage"></param>
        public void ChangeLanguage(int nLanguage, int nType = 0)
        {
            m_nLanguage = nLanguage;

            try
            {
                InitControlTitle();
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Ë¢ÐÂ¸ñÊ½
        /// </summary>
        private void RefreshDataGrid()
        {
            dgReport.ItemsSource = null;                        //ÒòÎªgridÅÐ¶ÏÒÔ¾­ÓÐlistµÄÒýÓÃ£¬Èç¹û²»ÇåÏÂ×îºóÒ»¸öÔªËØ£¬Háµ¥ÔªËØÎÞ·¨¸üÐÂ
            dgReport.ItemsSource = m_listReportSummaryItem;
        }

        /// <summary>
        /// ÊäÈëÕÊ»§¡¢ÐÕÃû
        /// ¸ù¾ÝÊäÈëÕÊ»§¡¢ÐÕÃû£ºlike
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void OnbtSearch(object sender, RoutedEventArgs e)
        {
            int row;       //¶ÁÈ¡µÄÊý¾ÝÐÐÊý
            m_io_db.ChangeDBParam(m_strDBConnection);
            string strSelect = "";

            string strDateBegin = dpBeginTime.ToString();
            string strDateEnd = dpEndTime.ToString();
            DateTime beginTime = Convert.ToDateTime(strDateBegin);
            DateTime endTime = Convert.ToDateTime(strDateEnd);
            //yyyy-MM-dd HH:mm:ss
            strDateBegin = string.Format("{0:D4}-{1:D2}-{2:D2} 00:00:00", beginTime.Year, beginTime.Month, beginTime.Day);
            strDateEnd = string.Format("{0:D4}-{1:D2}-{2:D2} 23:59:59", endTime.Year, endTime.Month, endTime.Day);
            DataTable dMembers = new DataTable();
            m_listReportSummaryItem.Clear();
            m_strSql = " select a.jobnumber,a.name,Format(b.begintime,'yyyy-MM-dd HH:mm:SS') as begintime,Format(b.overtime,'yyyy-MM-dd HH:mm:SS') as overtime,b.servicetimes,b.score " +
                                     " from (tb_member as a) left join ((select memberid,min(c.begintime) as  begintime,max(c.overtime) as overtime,count(memberid) as servicetimes,sum(c.score) as score " +
                                     " from tb_callmessage as c" +
                                     " where ((c.begintime >=#" + strDateBegin + "#) and (c.overtime<=#" + strDateEnd + "#) ) group by memberid ) as b) on (a.id=b.memberid) where (1=1) ";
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
                    if("" != dMembers.Rows[i][4].ToString())
                        reportSummaryItem.servicetimes = Convert.ToInt32(dMembers.Rows[i][4].ToString());
                    if("" != dMembers.Rows[i][5].ToString())
                        reportSummaryItem.average = Convert.ToDouble(dMembers.Rows[i][5].ToString());
                    if ((0 != reportSummaryItem.servicetimes) && (0 != reportSummaryItem.average))
                        reportSummaryItem.average = reportSummaryItem.average / reportSummaryItem.servicetimes;
                    reportSummaryItem.average = Math.Round(reportSummaryItem.average, 2);

                    m_listReportSummaryItem.Add(reportSummaryItem);
                }
            }
            RefreshDataGrid();                  //Ë¢ÐÂÊý¾Ý
            CloseConnect();               
        }


        /// <summary>
        /// µ¼³öexcel²Ù×÷ÊÂ¼þ
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnbtExport(object sender, RoutedEventArgs e)
        {
            SaveFileDialog sfd = new SaveFileDialog();
            sfd.Filter = "excel|*.xls";
            if (sfd.ShowDialog() == true)
            {
                string strFilePath = sfd.FileName;
                
                RenderToExcel(m_listReportSummaryItem, strFilePath);
            }
        }
        /// <summary>
        /// ½«ÊäÈëÁ÷±£´æÎªExcelÎÄ¼þ
        /// </summary>
        private void SaveToFile(MemoryStream ms, string fileName)
        {
            using (FileStream fs = new FileStream(fileName, FileMode.Create, FileAccess.Write))
            {
                byte[] data = ms.ToArray();
                fs.Write(data, 0, data.Length);
                fs.Flush();
                data = null;
            }
        }

        /// <summary>
        /// excel×Ô¶¯Êª¶ÈÉèÖÃ
        /// </summary>
        /// <param name="sheet"></param>
        private void AutoSizeColumns(ISheet sheet)
        {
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
        /// µ¼³öÊý¾Ýµ½excel
        /// </summary>
        /// <param name="listData"></param>
        /// <returns></returns>
        public MemoryStream RenderToExcel(List<ReportSummaryItem> listData)
        {
            MemoryStream ms = new MemoryStream();
            try
            {
                IWorkbook workbook = new HSSFWorkbook();
                ISheet sheet = workbook.CreateSheet();
                {
                    IRow headerRow = sheet.CreateRow(0);
                    
                    // ±íÍ·
                    string strJobnumberTitle = XmlToDictionary.XmlToDictionary.GetValuesFromDictionary("dg_Jobnumber", m_dictionaryLanguage[m_nLanguage]).ToString();
                    headerRow.CreateCell(0).SetCellValue(strJobnumberTitle);
                    headerRow.CreateCell(1).SetCellValue(XmlToDictionary.XmlToDictionary.GetValuesFromDictionary("dg_membername", m_dictionaryLanguage[m_nLanguage]).ToString());
                    headerRow.CreateCell(2).SetCellValue(XmlToDictionary.XmlToDictionary.GetValuesFromDictionary("dg_begintime", m_dictionaryLanguage[m_nLanguage]).ToString());
                    headerRow.CreateCell(3).SetCellValue(XmlToDictionary.XmlToDictionary.GetValuesFromDictionary("dg_endtime", m_dictionaryLanguage[m_nLanguage]).ToString());
                    headerRow.CreateCell(4).SetCellValue(XmlToDictionary.XmlToDictionary.GetValuesFromDictionary("dg_servicetimes", m_dictionaryLanguage[m_nLanguage]).ToString());
                    headerRow.CreateCell(5).SetCellValue(XmlToDictionary.XmlToDictionary.GetValuesFromDictionary("dg_average", m_dictionaryLanguage[m_nLanguage]).ToString());
                    int arow = 1;
                    // Êý¾Ý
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

                    workbook.Write(ms);
                    ms.Flush();
                    ms.Position = 0;
                }
            }
            catch (Exception)
            {
                MessageBox.Show(XmlToDictionary.XmlToDictionary.GetValuesFromDictionary("msg_Exportfail", m_dictionaryLanguage[m_nLanguage]).ToString());
                return null;
            }
            return ms;
        }

        /// <summary>
        /// ½«Êý¾Ý¼¯¿âµ¼³öµ½Excel
        /// </summary>
        public void RenderToExcel(List<ReportSummaryItem> listData, string fileName)
        {
            // ´Ó¿ªÊ¼ÅÅÎÄ¼þµ¼³öExcelµÄÄ£ÐÍ
            using (MemoryStream ms = RenderToExcel(listData))
            {
                if (null != ms)
                {
                    SaveToFile(ms, fileName);
                }
            }
        }
    }
}
