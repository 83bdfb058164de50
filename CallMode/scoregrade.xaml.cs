/*
 * Edits the grade table tb_grade and the reminder time in tb_sysparam through an io_db connection.
 * SetDBPoit must supply that connection before any database work, and ChangeLanguage must fill
 * m_DictionaryMessageBox before the buttons show messages. Rows are read into m_listDataGrid.
 * Their ntimemin values are rebuilt from the sorted ntimemax values, written back, and rebound to
 * the grid. The add, edit and delete handlers change the table and then reload. If one of them
 * throws, it arms a retry that the 500 ms timer turns into a reload. Each item's check state
 * decides which rows delete removes.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Threading;
using SYS_Library;
using IO_DB;
using System.Text.RegularExpressions;
using CommonWindows;
using XmlToDictionary;


namespace CallMode
{
    /// <summary>
    /// scoregrade.xaml 的交互逻辑
    /// </summary>
    public partial class scoregrade : Window
    {
        #region 成员变量

        /// <summary>
        /// Null until SetDBPoit is called, and every query method below dereferences it.
        /// </summary>
        private IO_DB.io_db m_io_db;
        private string m_strSql;
        /// <summary>
        /// Id of the row chosen for editing, or -1 when none. Edit does nothing while it is
        /// negative.
        /// </summary>
        private int m_nSelectID;
        //DIALOG
        private Dictionary<string, object> m_DictionaryMessageBox;
        private System.Data.DataTable m_datatbScore;
        /// <summary>
        /// Ticks for the window's whole lifetime but only does work while a reload is pending.
        /// </summary>
        private DispatcherTimer m_dtGetDataTimer;
        //刷新时间
        private bool m_bRefresh;
        /// <summary>
        /// Counts timer ticks after a failed database action. Together with m_bRefresh it delays a
        /// reload; see TimerTick.
        /// </summary>
        private int m_nUtime;
        //数据统一处理
        private List<CScore_Item> m_listDataGrid;
        #endregion
        #region 初始化
        public scoregrade()
        {
            InitializeComponent();
            Init();
        }

        /// <summary>
        /// Sets the no-selection state and starts the retry timer before any data exists. The grid
        /// is first filled only when GetDataToDataGrid is called.
        /// </summary>
        private void Init()
        {
            m_nUtime = 0;//刷新时间
            m_bRefresh = false;
            m_nSelectID = -1;//未选择
            m_dtGetDataTimer = new DispatcherTimer();
            m_dtGetDataTimer.Tick += new EventHandler(TimerTick);
            this.Closed += new EventHandler(OnWindowClosed);
            m_dtGetDataTimer.Interval = new TimeSpan(0, 0, 0, 0, 500);// 500ms         
            //数据统一处理
            m_listDataGrid = new List<CScore_Item>();
            // Starting the timer this early does nothing harmful, because TimerTick acts only once
            // m_bRefresh is set.
            m_dtGetDataTimer.Start();
            m_DictionaryMessageBox = new Dictionary<string, object>();
            //Score DataTable
            m_datatbScore = new System.Data.DataTable();
            m_datatbScore.Columns.Add(new System.Data.DataColumn("id", typeof(int)));
            m_datatbScore.Columns.Add(new System.Data.DataColumn("name", typeof(string)));
            m_datatbScore.Columns.Add(new System.Data.DataColumn("ntimemin", typeof(int)));
            m_datatbScore.Columns.Add(new System.Data.DataColumn("ntimemax", typeof(int)));
            m_datatbScore.Columns.Add(new System.Data.DataColumn("score", typeof(int)));
            this.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterScreen;
            this.WindowState = System.Windows.WindowState.Maximized;
        }

        /// <summary>
        /// Stores the connection and immediately loads the reminder time, so it must come before
        /// GetDataToDataGrid or any button handler.
        /// </summary>
        public void SetDBPoit(IO_DB.io_db ioDB)
        {
            m_io_db = ioDB;
            GetSysParam();
        }
        #endregion
        #region 加载语言字符
        public void ChangeLanguage(
            int nLanguage,
            Dictionary<string, object> dictionary
            )
        {
            // Any exception, such as a failed lookup or a missing column, silently stops the
            // remaining assignments. The entries and labels already set stay in place.
            try
            {
                // Cleared first because Add throws on a key that already exists, so a second
                // ChangeLanguage call would otherwise fail on its first entry.
                m_DictionaryMessageBox.Clear();
                m_DictionaryMessageBox.Add("SET_SCORE_msgAddSuccess", XmlToDictionary.XmlToDictionary.GetValuesFromDictionary("SET_SCORE_msgAddSuccess", dictionary).ToString());
                m_DictionaryMessageBox.Add("SET_SCORE_msgAddFail", XmlToDictionary.XmlToDictionary.GetValuesFromDictionary("SET_SCORE_msgAddFail", dictionary).ToString());
                m_DictionaryMessageBox.Add("SET_SCORE_msgEditSuccess", XmlToDictionary.XmlToDictionary.GetValuesFromDictionary("SET_SCORE_msgEditSuccess", dictionary).ToString());
                m_DictionaryMessageBox.Add("SET_SCORE_msgEditFail", XmlToDictionary.XmlToDictionary.GetValuesFromDictionary("SET_SCORE_msgEditFail", dictionary).ToString());
                m_DictionaryMessageBox.Add("SET_SCORE_msgDelMsg", XmlToDictionary.XmlToDictionary.GetValuesFromDictionary("SET_SCORE_msgDelMsg", dictionary).ToString());
                m_DictionaryMessageBox.Add("SET_SCORE_msgDelSuccess", XmlToDictionary.XmlToDictionary.GetValuesFromDictionary("SET_SCORE_msgDelSuccess", dictionary).ToString());
                m_DictionaryMessageBox.Add("SET_SCORE_msgDelFail", XmlToDictionary.XmlToDictionary.GetValuesFromDictionary("SET_SCORE_msgDelFail", dictionary).ToString());
                m_DictionaryMessageBox.Add("MSG_inputallinfo", XmlToDictionary.XmlToDictionary.GetValuesFromDictionary("MSG_inputallinfo", dictionary).ToString());
                m_DictionaryMessageBox.Add("msg_dlgYes", XmlToDictionary.XmlToDictionary.GetValuesFromDictionary("msg_dlgYes", dictionary).ToString());
                m_DictionaryMessageBox.Add("msg_dlgNo", XmlToDictionary.XmlToDictionary.GetValuesFromDictionary("msg_dlgNo", dictionary).ToString());
                gbList.Header = (XmlToDictionary.XmlToDictionary.GetValuesFromDictionary("SET_SCORE_gbList", dictionary)).ToString();
                //行列标题   

                dataGridGrade.Columns[1].Header = (XmlToDictionary.XmlToDictionary.GetValuesFromDictionary("SET_SCORE_dgId", dictionary)).ToString();
                dataGridGrade.Columns[2].Header = (XmlToDictionary.XmlToDictionary.GetValuesFromDictionary("SET_SCORE_dgName", dictionary)).ToString();
                dataGridGrade.Columns[3].Header = (XmlToDictionary.XmlToDictionary.GetValuesFromDictionary("SET_SCORE_dgMaxTime", dictionary)).ToString();
                dataGridGrade.Columns[4].Header = (XmlToDictionary.XmlToDictionary.GetValuesFromDictionary("SET_SCORE_dgScore", dictionary)).ToString();
                //按纽和其他标签
                lbName.Content = (XmlToDictionary.XmlToDictionary.GetValuesFromDictionary("SET_SCORE_lbName", dictionary)).ToString();
                lbMinTime.Content = (XmlToDictionary.XmlToDictionary.GetValuesFromDictionary("SET_SCORE_lbMinTime", dictionary)).ToString();
                lbMaxTime.Content = (XmlToDictionary.XmlToDictionary.GetValuesFromDictionary("SET_SCORE_lbMaxTime", dictionary)).ToString();
                lbScore.Content = (XmlToDictionary.XmlToDictionary.GetValuesFromDictionary("SET_SCORE_lbScore", dictionary)).ToString();

                btClean.Content = (XmlToDictionary.XmlToDictionary.GetValuesFromDictionary("SET_SCORE_btClean", dictionary)).ToString();
                btAdd.Content = (XmlToDictionary.XmlToDictionary.GetValuesFromDictionary("SET_SCORE_btAdd", dictionary)).ToString();
                btEdit.Content = (XmlToDictionary.XmlToDictionary.GetValuesFromDictionary("SET_SCORE_btEdit", dictionary)).ToString();
                btDel.Content = (XmlToDictionary.XmlToDictionary.GetValuesFromDictionary("SET_SCORE_btDel", dictionary)).ToString();
                //提醒时间    
                gbReminderTime.Header = (XmlToDictionary.XmlToDictionary.GetValuesFromDictionary("gbReminderTime", dictionary)).ToString();
                lbReminderTime.Content = (XmlToDictionary.XmlToDictionary.GetValuesFromDictionary("lbReminderTime", dictionary)).ToString();
                btSetReminderTime.Content = (XmlToDictionary.XmlToDictionary.GetValuesFromDictionary("btSetReminderTime", dictionary)).ToString();
                //Title
                this.Title = (XmlToDictionary.XmlToDictionary.GetValuesFromDictionary("ScoreGrade", dictionary)).ToString();
            }
            catch { }
        }
        #endregion

        #region 数据
        private void RefDataGridData()
        {
            // Setting ItemsSource to null before reassigning the same list makes the grid rebind
            // and re-read every item, since a List raises no change notifications of its own.
            this.dataGridGrade.ItemsSource = null;
            this.dataGridGrade.ItemsSource = m_listDataGrid;
        }
        #endregion
        //获得数据到表格
        public void GetDataToDataGrid()
        {
            // Rebuilds m_listDataGrid from tb_grade ordered by id, derives the time ranges, writes
            // them back and rebinds the grid. It is the common reload after every successful
            // change and after a timer retry.
            System.Data.DataTable dt = new System.Data.DataTable();
            //清空
            m_listDataGrid.Clear();
            m_strSql = "select  [id],[name],[ntimemin],[ntimemax],[score] from tb_grade  order by id ";
            m_io_db.exec_sql(ref dt, m_strSql);
            int nRowCount = dt.Rows.Count;
            for (int i = 0; i < nRowCount; i++)
            {
                CScore_Item rel = new CScore_Item();
                // A DBNull cell converts to an empty string, so the check skips conversion and
                // leaves that field at CScore_Item's own initial value.
                if ("" != dt.Rows[i][0].ToString())
                {
                    rel.id = Convert.ToInt32(dt.Rows[i][0].ToString());
                }
                rel.name = dt.Rows[i][1].ToString();
                if ("" != dt.Rows[i][2].ToString())
                {
                    rel.ntimemin = Convert.ToInt32(dt.Rows[i][2].ToString());
                }
                if ("" != dt.Rows[i][3].ToString())
                {
                    rel.ntimemax = Convert.ToInt32(dt.Rows[i][3].ToString());
                }
                if ("" != dt.Rows[i][4].ToString())
                {
                    rel.score = Convert.ToInt32(dt.Rows[i][4].ToString());
                }
                // This strtime is provisional. CalculationMinTime overwrites it after rebuilding
                // ntimemin.
                rel.strtime = rel.ntimemin.ToString() + " - " + rel.ntimemax.ToString();
                m_listDataGrid.Add(rel);
            }
            //计算最小时间
            CalculationMinTime();
            RefDataGridData();
        }
        //计算最小时间
        private void CalculationMinTime()
        {
            // Sort uses CScore_Item's default comparison, so the chain below follows that order
            // rather than id order.
            m_listDataGrid.Sort();
            // Each range starts where the previous one ended, and the first starts at 0. With
            // ntimemax values 30, 60 and 90 the ranges become 0 - 30, 30 - 60 and 60 - 90,
            // whatever ntimemin was stored.
            int ntimemin = 0;
            foreach (CScore_Item rel in m_listDataGrid)
            {
                rel.ntimemin = ntimemin;
                ntimemin = rel.ntimemax;
                rel.strtime = rel.ntimemin.ToString() + " - " + rel.ntimemax.ToString();
                // Every row is written back on each reload, one update per row, and the result of
                // exec_command is not checked.
                m_strSql = string.Format("update  tb_grade set [ntimemin]={0}, [ntimemax]={1},[score]={2} where [id] ={3}", rel.ntimemin, rel.ntimemax, rel.score, rel.id);
                m_io_db.exec_command(m_strSql);
            }
        }
        #region Buuton事件
        /// <summary>
        /// 清空
        /// </summary>
        private void OnBtClean(object sender, RoutedEventArgs e)
        {
            // Only the input boxes are cleared. m_nSelectID and the check marks stay, so Edit
            // still targets the last selected row.
            this.textBoxName.Text = "";
            this.textBoxMinTime.Text = "";
            this.textBoxMaxTime.Text = "";
            this.textScore.Text = "";
        }
        /// <summary>
        /// 表格选择
        /// </summary>
        private void OnDataGridSelect(object sender, RoutedEventArgs e)
        {
            object obj = this.dataGridGrade.SelectedItem;
            CScore_Item rel = obj as CScore_Item;
            if (null == rel)
            {
                return;
            }
            // Selecting a row both makes it the edit target and flips its delete mark. The same
            // click that loads the fields therefore also adds the row to, or removes it from, the
            // next delete.
            m_nSelectID = rel.id;
            this.textBoxName.Text = rel.name;
            this.textBoxMinTime.Text = rel.ntimemin.ToString();
            this.textBoxMaxTime.Text = rel.ntimemax.ToString();
            this.textScore.Text = rel.score.ToString();
            rel.IsChecked = !rel.IsChecked;
            // Rebinding makes the grid show the toggled check mark.
            RefDataGridData();
        }
        /// <summary>
        /// 增加
        /// </summary>
        private void OnBtAdd(object sender, RoutedEventArgs e)
        {
            DialogMessageBox dlg = new DialogMessageBox();
            try
            {
                // Minimum time is neither checked nor stored, because the reload rebuilds it from
                // the other rows. IsNumber already rejects the empty string, so the empty tests
                // only repeat it.
                if ("" == this.textBoxName.Text ||
                    "" == this.textBoxMaxTime.Text ||
                    "" == this.textScore.Text ||
                    !IsNumber(this.textBoxMaxTime.Text) ||
                    !IsNumber(this.textScore.Text)
                    )
                {
                    dlg.Show(XmlToDictionary.XmlToDictionary.GetValuesFromDictionary("MSG_inputallinfo", m_DictionaryMessageBox).ToString(), XmlToDictionary.XmlToDictionary.GetValuesFromDictionary("msg_dlgYes", m_DictionaryMessageBox).ToString());
                    return;
                }
                // Doubling single quotes keeps the name inside its SQL string literal. The two
                // numbers were checked to be digits only, so they go into the SQL text unchanged.
                m_strSql = string.Format("insert into tb_grade([name],[ntimemax],[score]) values('{0}',{1},{2})",
                     this.textBoxName.Text.Replace("'", "''"), this.textBoxMaxTime.Text,
                    this.textScore.Text
                    );
                if (m_io_db.exec_command(m_strSql))
                {
                    // The reload gives the new row its ntimemin from the row before it in sort
                    // order.
                    GetDataToDataGrid();
                }
                else
                {
                    dlg.Show(XmlToDictionary.XmlToDictionary.GetValuesFromDictionary("SET_SCORE_msgAddFail", m_DictionaryMessageBox).ToString(), XmlToDictionary.XmlToDictionary.GetValuesFromDictionary("msg_dlgYes", m_DictionaryMessageBox).ToString());                  
                }
            }
            catch (System.Exception)
            {
                // Starting at 1 makes TimerTick reload on its second tick: the first tick raises 1
                // to 2, and the next tick sees 2 and calls GetDataToDataGrid.
                m_nUtime = 1;
                m_bRefresh = true;
            }
        }
        /// <summary>
        /// 编辑
        /// </summary>
        private void OnBtEdit(object sender, RoutedEventArgs e)
        {
            // -1 is the no-selection value set by Init and after a successful edit.
            if (m_nSelectID < 0)
            {
                return;
            }
            DialogMessageBox dlg = new DialogMessageBox();
            if ("" == this.textBoxName.Text ||
                "" == this.textBoxMaxTime.Text ||
                "" == this.textScore.Text ||
                !IsNumber(this.textBoxMaxTime.Text) ||
                !IsNumber(this.textScore.Text)
                )
            {
                dlg.Show(XmlToDictionary.XmlToDictionary.GetValuesFromDictionary("MSG_inputallinfo", m_DictionaryMessageBox).ToString(), XmlToDictionary.XmlToDictionary.GetValuesFromDictionary("msg_dlgYes", m_DictionaryMessageBox).ToString());
                return;
            }
            try
            {
                // ntimemin is not written here either, since it comes from the chain rebuilt in
                // GetDataToDataGrid.
                m_strSql = string.Format("update  tb_grade set [name]='{0}',[ntimemax]={1},[score]={2} where [id] ={3}",
                    this.textBoxName.Text.Replace("'", "''"), this.textBoxMaxTime.Text,
                    this.textScore.Text, m_nSelectID
                    );

                if (m_io_db.exec_command(m_strSql))
                {
                    GetDataToDataGrid();
                    // Cleared only on success, so after a failure the same row can be edited again
                    // without reselecting it.
                    m_nSelectID = -1;
                }
                else
                {
                    System.Windows.MessageBox.Show(XmlToDictionary.XmlToDictionary.GetValuesFromDictionary("SET_SCORE_msgEditFail", m_DictionaryMessageBox).ToString());
                }
            }
            catch (System.Exception)
            {
                m_nUtime = 1;
                m_bRefresh = true;
            }
        }
        /// <summary>
        /// 删除
        /// </summary>
        private void OnBtDel(object sender, RoutedEventArgs e)
        {
            string strid = "";
            // Collects the id of every checked item, whether it was checked by clicking its row or
            // by the select-all box.
            foreach (CScore_Item rel in m_listDataGrid)
            {
                if (rel.IsChecked)
                {
                    strid = strid + rel.id.ToString() + ",";
                }
            }
            if ("" == strid)
            {
                return;
            }
            // Appending 0 closes the trailing comma, so ids 3 and 7 give 3,7,0 and the statement
            // reads in(3,7,0).
            strid = strid + "0";
          
            DialogMessageBox dlg = new DialogMessageBox();
            bool bFlag = dlg.Show(XmlToDictionary.XmlToDictionary.GetValuesFromDictionary("SET_SCORE_msgDelMsg", m_DictionaryMessageBox).ToString(), XmlToDictionary.XmlToDictionary.GetValuesFromDictionary("msg_dlgYes", m_DictionaryMessageBox).ToString(), XmlToDictionary.XmlToDictionary.GetValuesFromDictionary("msg_dlgNo", m_DictionaryMessageBox).ToString());
            // A false result from the confirmation dialog cancels the delete before any SQL runs.
            if (bFlag == false)
            {
                return;
            }
            try
            {
                m_strSql = string.Format("delete from tb_grade where [id] in({0})", strid);
                if (m_io_db.exec_command(m_strSql))
                {
                    GetDataToDataGrid();
                }
                else
                {
                    System.Windows.MessageBox.Show(XmlToDictionary.XmlToDictionary.GetValuesFromDictionary("SET_SCORE_msgDelFail", m_DictionaryMessageBox).ToString());
                }
            }
            catch (System.Exception)
            {
                m_nUtime = 1;
                m_bRefresh = true;
            }
        }

        /// <summary>
        /// 提醒时间设置
        /// </summary>
        private void GetSysParam()
        {
            DataTable dt = new DataTable();
            // Only the first row is read. With no rows, the text box keeps whatever it held.
            m_strSql = "select top 1 remindertime from  tb_sysparam ";
            m_io_db.exec_sql(ref dt, m_strSql);
            if (dt.Rows.Count > 0)
            {
                textReminderTime.Text = dt.Rows[0][0].ToString();
            }
        }
        private void OnbtSetReminderTime(object sender, RoutedEventArgs e)
        {
            DialogMessageBox dlg = new DialogMessageBox();
            if ("" == textReminderTime.Text || !IsNumber(textReminderTime.Text))
            {
                dlg.Show(XmlToDictionary.XmlToDictionary.GetValuesFromDictionary("MSG_inputallinfo", m_DictionaryMessageBox).ToString(), XmlToDictionary.XmlToDictionary.GetValuesFromDictionary("msg_dlgYes", m_DictionaryMessageBox).ToString());
                return;
            }
            // With no WHERE clause, every row of tb_sysparam gets the new value. The digits-only
            // check lets the text go into the SQL unchanged, and the outcome is not reported.
            m_strSql = string.Format("update tb_sysparam set remindertime={0}", textReminderTime.Text);
            m_io_db.exec_command(m_strSql);
            return;
        }

        #endregion
        #region 数字控制
        private static bool IsNumber(string strText)
        {
            // Accepts one or more ASCII digits only, so leading zeros pass while signs, spaces and
            // decimals fail. The length is not limited.
            return Regex.IsMatch(strText, "^[0-9]+$");
        }
        private void textMinTime_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // Marking the event handled drops any typed text that holds a non-digit, so only
            // digits reach the box. The other three handlers do the same for their boxes.
            Regex re = new Regex("[^0-9]");
            e.Handled = re.IsMatch(e.Text);
        }
        private void textMaxTime_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            Regex re = new Regex("[^0-9]");
            e.Handled = re.IsMatch(e.Text);
        }
        private void textScore_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            Regex re = new Regex("[^0-9]");
            e.Handled = re.IsMatch(e.Text);
        }
        private void textReminderTime_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            Regex re = new Regex("[^0-9]");
            e.Handled = re.IsMatch(e.Text);
        }
        #endregion
        #region 定时器
        private void TimerTick(object sender, EventArgs e)
        {
            // Does nothing until a failed handler arms m_bRefresh. It then counts ticks, reloads
            // once m_nUtime reaches 2, and disarms itself.
            if (m_bRefresh)
            {
                if (m_nUtime >= 2)
                {
                    GetDataToDataGrid();
                    m_bRefresh = false;
                    m_nUtime = 0;
                }
                else
                {
                    m_nUtime = m_nUtime + 1;
                }
            }
        }
        //窗口关闭，停止定时器
        private void OnWindowClosed(object sender, EventArgs e)
        {
            // Stopping the timer ends its ticks, so no reload runs after the window has closed.
            m_dtGetDataTimer.Stop();
        }
        #endregion

        #region 实现dataGrid
        /// <summary>
        /// 全选
        /// </summary>
        private void ckbRelSelectedAll_Checked(object sender, RoutedEventArgs e)
        {
            // Marks every loaded row for deletion. Rebinding makes the grid show the new check
            // states.
            foreach (CScore_Item rel in m_listDataGrid)
            {
                rel.IsChecked = true;
            }
            RefDataGridData();
        }
        /// <summary>
        /// 取消全选
        /// </summary>
        private void ckbRelSelectedAll_Unchecked(object sender, RoutedEventArgs e)
        {
            // Clears every delete mark, including those set by clicking rows.
            foreach (CScore_Item rel in m_listDataGrid)
            {
                rel.IsChecked = false;
            }
            RefDataGridData();
        }
        #endregion
    }

}
