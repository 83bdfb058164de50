/*
 * Drives a WPF control that links tables to members stored in a database reached through io_db.
 * Selecting a member loads that member's tables into the relation grid, while the table grid lists
 * only rows whose memberid is 0. The relate and release buttons rewrite memberid for the checked
 * rows, then reload both lists and fire an optional outside refresh handler. Texts come from XML
 * language files loaded at construction, and ChangeLanguage picks one of those dictionaries later.
 * A reset button rebuilds tb_tabledata on a worker thread with either 999 or 65535 rows.
 */
using System;
using System.Data;

using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;
using System.Threading;
using System.Collections.Generic;

using SYS_Library;
using XmlToDictionary;
using IO_DB;
using CommonWindows;

namespace TableManager    
{
    public partial class TableManagerCtl
    {
        /// <summary>
        /// Slots per dictionary array. LanguageKeys loads only indexes 0 and 1 from files, so slot
        /// 2 stays an empty dictionary.
        /// </summary>
        private const Int32 m_nDictionaryCount = 3;

        /// <summary>
        /// These lists are bound to the grids by reference. Loaders clear and refill them in place,
        /// then reassign ItemsSource so the grid re-reads the list.
        /// </summary>
        List<DataItem_table> m_ItemsTable;
        List<DataItem_Rel>   m_ItemsRelTable;
        List<CMember_Item>   m_ItemMember;
      
        string m_strDBType;
        string m_strConnection;
        io_db    m_io_db;
        /// <summary>
        /// Shared SQL text. Each query or command method overwrites it just before executing, so
        /// its value only matters right after that assignment.
        /// </summary>
        string m_strSql;

        Int32 m_nLanguage;
        /// <summary>
        /// Slot 0 is loaded from the zh.cn file and slot 1 from the en.us file. The _h array holds
        /// the same keys read from the TableManager_h files and is used when the machine type is 1.
        /// </summary>
        private Dictionary<String, object>[] m_DictionaryLanguage;
        private Dictionary<String, object>[] m_DictionaryLanguage_h;
        /// <summary>
        /// This is the dictionary currently chosen by ChangeLanguage, used for control titles and
        /// the reset dialog. The failure message boxes instead index m_DictionaryLanguage by
        /// m_nLanguage.
        /// </summary>
        private Dictionary<String, object> m_dicLanguage;
        private Int32 m_nMachineType;

        /// <summary>
        /// Set to -1 when the member grid selection yields no CMember_Item. The relate and release
        /// handlers return early while it is negative.
        /// </summary>
        private int m_nMemberID; 
        /// <summary>
        /// Set from either grid's selection and reset to -1 first. OnbtEdit does nothing while it
        /// is negative.
        /// </summary>
        private int m_nTableID;

        String m_strLanguageKeys;
        /// <summary>
        /// True selects the 999-row decimal dataset for the reset and false the 65535-row hex
        /// dataset. Init sets it to true.
        /// </summary>
        bool m_bCheckC1 ;

        /// <summary>
        /// Optional outside handler invoked by RefTableData after data changes. It stays null until
        /// SetGetTableListDataEv is called.
        /// </summary>
        GetTableListDataEventHandler m_GetTableListDataEv;

        /// <summary>
        /// Neither m_strDBType nor m_strConnection is assigned here, so io_db is built with null
        /// for both until ChangeDBParam supplies a connection.
        /// </summary>
        public TableManagerCtl()
        {
            Init();
        }

       public void CloseConnect()
        {
            m_io_db.CloseConnect();
        }

        /// <summary>
        /// Builds a Jet OLE DB connection string around the given Access file path. It must be set
        /// before Init, because Init creates io_db and runs the first queries.
        /// </summary>
        public  TableManagerCtl(string strAccessFileName)
        {
            m_strDBType = "access";
            m_strConnection = "Provider=Microsoft.Jet.OLEDB.4.0;Data Source=" + strAccessFileName + ";Persist Security Info=False";
            Init();
        }
        /// <summary>
        /// InitializeComponent must run first because GetMemberDataToList writes to the grids.
        /// io_db must exist before that load too.
        /// </summary>
        private void Init()
        {
            InitializeComponent();


            m_bCheckC1 = true;
            LanguageKeys();

            m_ItemsTable = new List<DataItem_table>();
            m_ItemsRelTable = new List<DataItem_Rel>();
            m_ItemMember = new List<CMember_Item>();
            m_io_db = new io_db(m_strConnection, m_strDBType);

            m_GetTableListDataEv = null;
            // Loads the member grid, and through its chained call the unassigned-table grid as
            // well.
            GetMemberDataToList();          

        }

        /// <summary>
        /// Stores the delegate value. Reassigning the caller's variable later does not change the
        /// stored handler, despite the ref parameter.
        /// </summary>
        public void SetGetTableListDataEv(ref GetTableListDataEventHandler  EvHandler)
        {
            m_GetTableListDataEv = EvHandler;
        }
        /// <summary>
        /// Same effect as CloseConnect.
        /// </summary>
        public void Fini()
        {
            m_io_db.CloseConnect();
        }

        /// <summary>
        /// Resets the language index and machine type to 0, builds the key list, allocates the
        /// dictionaries, then fills slots from the four XML files.
        /// </summary>
        private void LanguageKeys()
        {
            m_nLanguage = 0;

            // Semicolon-separated keys handed to the XML loader. Any key read by ShowControlTitle,
            // the message boxes or the reset dialog has to appear here to be loaded.
            m_strLanguageKeys = "gbMemberList;dgMemberList_id;dgMemberList_jobnumber;dgMemberList_name;dgMemberList_sex;dgMemberList_post;dgMemberList_phone;dgMemberList_address;lbJobNumber;lbName;";
            m_strLanguageKeys += "gbTableList;dgTableList_id;dgTableList_tableno;dgTableList_tablename;dgTableList_memberid;dgTableList_membername;";
            m_strLanguageKeys += "gbRelTableList;lbRelJobnumber;lbRelName;btRel;dgRelTableList_id;dgRelTableList_tablenumber;dgRelTableList_tablename;";
            m_strLanguageKeys += "gbEditTable;lbETBnumber;lbETBname;btEditTB;";
            m_strLanguageKeys += "TABLE_msgEditSuccess;TABLE_msgEditFail;btCancelRel;TABLE_msgRelSuccess;TABLE_msgRelFail;TABLE_msgSuccess;TABLE_msgFail;";
            m_strLanguageKeys += "CheckBoxC1;CheckBoxC1999;btInitData;btInitDataAck;msg_dlgYes;msg_dlgNo";

            m_DictionaryLanguage = new Dictionary<String, object>[m_nDictionaryCount ];
            m_DictionaryLanguage_h = new Dictionary<String, object>[m_nDictionaryCount];
            for (int i = 0; i < m_nDictionaryCount; i++)
            {
                m_DictionaryLanguage[i] = new Dictionary<String, object>();
                m_DictionaryLanguage_h[i] = new Dictionary<String, object>();
            }


            // Slot 0 is the active dictionary until ChangeLanguage is called.
            m_dicLanguage = m_DictionaryLanguage[0];
            m_nMachineType = 0;

            // All four loads share one try block, so an exception in an earlier file skips the
            // later ones. Their dictionaries stay empty, and the message is shown.
            try
            {
                string strXMLresPath = string.Format("{0}\\language\\TableManager.zh.cn.xml", CSysCfg.GetModePath());
                XmlToDictionary.XmlToDictionary.GetResourceFromXML(strXMLresPath , m_strLanguageKeys, ref m_DictionaryLanguage[0], ';');
                strXMLresPath = string.Format("{0}\\language\\TableManager.en.us.xml", CSysCfg.GetModePath());
                XmlToDictionary.XmlToDictionary.GetResourceFromXML(strXMLresPath, m_strLanguageKeys, ref m_DictionaryLanguage[1], ';');
                strXMLresPath = string.Format("{0}\\language\\TableManager_h.zh.cn.xml", CSysCfg.GetModePath());
                XmlToDictionary.XmlToDictionary.GetResourceFromXML(strXMLresPath, m_strLanguageKeys, ref m_DictionaryLanguage_h[0], ';');
                strXMLresPath = string.Format("{0}\\language\\TableManager_h.en.us.xml", CSysCfg.GetModePath());
                XmlToDictionary.XmlToDictionary.GetResourceFromXML(strXMLresPath, m_strLanguageKeys, ref m_DictionaryLanguage_h[1], ';');
             }
            catch (Exception ex )
            {
                 MessageBox.Show(ex.Message);               
            }
            
        }

        /// <summary>
        /// Points the existing io_db at a new Access file and returns its success flag. The grids
        /// are not reloaded here, so callers refresh them if needed.
        /// </summary>
        public bool  ChangeDBParam(string strAccessFileName)
        {
            m_strDBType = "access";
            m_strConnection = "Provider=Microsoft.Jet.OLEDB.4.0;Data Source=" + strAccessFileName + ";Persist Security Info=False";
           return m_io_db.ChangeDBParam(m_strConnection);
        }

        /// <summary>
        /// This overload reads only the non-_h dictionaries by index and does not set the two
        /// dataset checkboxes or the reset button text.
        /// </summary>
        private void ShowControlTitle(Int32 nLanguage=0)
        {
            gbMemberList.Header = XmlToDictionary.XmlToDictionary.GetValuesFromDictionary("gbMemberList", m_DictionaryLanguage[nLanguage]).ToString();
            dgMemberList.Columns[0].Header = XmlToDictionary.XmlToDictionary.GetValuesFromDictionary("dgMemberList_id", m_DictionaryLanguage[nLanguage]).ToString();
            dgMemberList.Columns[1].Header = XmlToDictionary.XmlToDictionary.GetValuesFromDictionary("dgMemberList_jobnumber", m_DictionaryLanguage[nLanguage]).ToString();
            dgMemberList.Columns[2].Header = XmlToDictionary.XmlToDictionary.GetValuesFromDictionary("dgMemberList_name", m_DictionaryLanguage[nLanguage]).ToString();
            dgMemberList.Columns[3].Header = XmlToDictionary.XmlToDictionary.GetValuesFromDictionary("dgMemberList_sex", m_DictionaryLanguage[nLanguage]).ToString();            
            lbMJobID.Content = XmlToDictionary.XmlToDictionary.GetValuesFromDictionary("lbJobNumber", m_DictionaryLanguage[nLanguage]).ToString();
            lbMName.Content = XmlToDictionary.XmlToDictionary.GetValuesFromDictionary("lbName", m_DictionaryLanguage[nLanguage]).ToString();

            gbTableList.Header = XmlToDictionary.XmlToDictionary.GetValuesFromDictionary("gbTableList", m_DictionaryLanguage[nLanguage]).ToString();
            dgTableList.Columns[1].Header = XmlToDictionary.XmlToDictionary.GetValuesFromDictionary("dgTableList_id", m_DictionaryLanguage[nLanguage]).ToString();
            dgTableList.Columns[2].Header = XmlToDictionary.XmlToDictionary.GetValuesFromDictionary("dgTableList_tableno", m_DictionaryLanguage[nLanguage]).ToString();
            dgTableList.Columns[3].Header = XmlToDictionary.XmlToDictionary.GetValuesFromDictionary("dgTableList_tablename", m_DictionaryLanguage[nLanguage]).ToString();
            dgTableList.Columns[4].Header = XmlToDictionary.XmlToDictionary.GetValuesFromDictionary("dgTableList_memberid", m_DictionaryLanguage[nLanguage]).ToString();
            dgTableList.Columns[5].Header = XmlToDictionary.XmlToDictionary.GetValuesFromDictionary("dgTableList_membername", m_DictionaryLanguage[nLanguage]).ToString();

            // lbMJobID and lbMName were already set above. These later assignments decide their
            // final text, from the rel keys.
            lbMJobID.Content = XmlToDictionary.XmlToDictionary.GetValuesFromDictionary("lbRelJobnumber", m_DictionaryLanguage[nLanguage]).ToString();
            lbMName.Content = XmlToDictionary.XmlToDictionary.GetValuesFromDictionary("lbRelName", m_DictionaryLanguage[nLanguage]).ToString();
            btRelation.Content = XmlToDictionary.XmlToDictionary.GetValuesFromDictionary("btRel", m_DictionaryLanguage[nLanguage]).ToString();
            btCancelRel.Content = XmlToDictionary.XmlToDictionary.GetValuesFromDictionary("btCancelRel", m_DictionaryLanguage[nLanguage]).ToString();
            
            gbTableRel.Header = XmlToDictionary.XmlToDictionary.GetValuesFromDictionary("gbRelTableList", m_DictionaryLanguage[nLanguage]).ToString();
            dgTableRel.Columns[1].Header = XmlToDictionary.XmlToDictionary.GetValuesFromDictionary("dgRelTableList_id", m_DictionaryLanguage[nLanguage]).ToString();
            dgTableRel.Columns[2].Header = XmlToDictionary.XmlToDictionary.GetValuesFromDictionary("dgRelTableList_tablenumber", m_DictionaryLanguage[nLanguage]).ToString();
            dgTableRel.Columns[3].Header = XmlToDictionary.XmlToDictionary.GetValuesFromDictionary("dgRelTableList_tablename", m_DictionaryLanguage[nLanguage]).ToString();

            gbEditTable.Header = XmlToDictionary.XmlToDictionary.GetValuesFromDictionary("gbEditTable", m_DictionaryLanguage[nLanguage]).ToString();
            lbTBnumber.Content= XmlToDictionary.XmlToDictionary.GetValuesFromDictionary("lbETBnumber", m_DictionaryLanguage[nLanguage]).ToString(); 
            lbTBname.Content= XmlToDictionary.XmlToDictionary.GetValuesFromDictionary("lbETBname", m_DictionaryLanguage[nLanguage]).ToString();
            btEdit.Content = XmlToDictionary.XmlToDictionary.GetValuesFromDictionary("btEditTB", m_DictionaryLanguage[nLanguage]).ToString();

        }
        /// <summary>
        /// Sets every visible title from one dictionary, including the dataset checkboxes and the
        /// reset button. ChangeLanguage uses this overload.
        /// </summary>
        private void ShowControlTitle(Dictionary<string, object>  dic)
        {
            gbMemberList.Header = XmlToDictionary.XmlToDictionary.GetValuesFromDictionary("gbMemberList", dic).ToString();
            dgMemberList.Columns[0].Header = XmlToDictionary.XmlToDictionary.GetValuesFromDictionary("dgMemberList_id", dic).ToString();
            dgMemberList.Columns[1].Header = XmlToDictionary.XmlToDictionary.GetValuesFromDictionary("dgMemberList_jobnumber", dic).ToString();
            dgMemberList.Columns[2].Header = XmlToDictionary.XmlToDictionary.GetValuesFromDictionary("dgMemberList_name", dic).ToString();
            dgMemberList.Columns[3].Header = XmlToDictionary.XmlToDictionary.GetValuesFromDictionary("dgMemberList_sex", dic).ToString();            
            lbMJobID.Content = XmlToDictionary.XmlToDictionary.GetValuesFromDictionary("lbJobNumber", dic).ToString();
            lbMName.Content = XmlToDictionary.XmlToDictionary.GetValuesFromDictionary("lbName", dic).ToString();

            gbTableList.Header = XmlToDictionary.XmlToDictionary.GetValuesFromDictionary("gbTableList", dic).ToString();
            dgTableList.Columns[1].Header = XmlToDictionary.XmlToDictionary.GetValuesFromDictionary("dgTableList_id", dic).ToString();
            dgTableList.Columns[2].Header = XmlToDictionary.XmlToDictionary.GetValuesFromDictionary("dgTableList_tableno", dic).ToString();
            dgTableList.Columns[3].Header = XmlToDictionary.XmlToDictionary.GetValuesFromDictionary("dgTableList_tablename", dic).ToString();
            dgTableList.Columns[4].Header = XmlToDictionary.XmlToDictionary.GetValuesFromDictionary("dgTableList_memberid", dic).ToString();
            dgTableList.Columns[5].Header = XmlToDictionary.XmlToDictionary.GetValuesFromDictionary("dgTableList_membername", dic).ToString();

            lbMJobID.Content = XmlToDictionary.XmlToDictionary.GetValuesFromDictionary("lbRelJobnumber", dic).ToString();
            lbMName.Content = XmlToDictionary.XmlToDictionary.GetValuesFromDictionary("lbRelName", dic).ToString();
            btRelation.Content = XmlToDictionary.XmlToDictionary.GetValuesFromDictionary("btRel", dic).ToString();
            btCancelRel.Content = XmlToDictionary.XmlToDictionary.GetValuesFromDictionary("btCancelRel", dic).ToString();

            gbTableRel.Header = XmlToDictionary.XmlToDictionary.GetValuesFromDictionary("gbRelTableList", dic).ToString();
            dgTableRel.Columns[1].Header = XmlToDictionary.XmlToDictionary.GetValuesFromDictionary("dgRelTableList_id", dic).ToString();
            dgTableRel.Columns[2].Header = XmlToDictionary.XmlToDictionary.GetValuesFromDictionary("dgRelTableList_tablenumber", dic).ToString();
            dgTableRel.Columns[3].Header = XmlToDictionary.XmlToDictionary.GetValuesFromDictionary("dgRelTableList_tablename", dic).ToString();

            gbEditTable.Header = XmlToDictionary.XmlToDictionary.GetValuesFromDictionary("gbEditTable", dic).ToString();
            lbTBnumber.Content = XmlToDictionary.XmlToDictionary.GetValuesFromDictionary("lbETBnumber", dic).ToString();
            lbTBname.Content = XmlToDictionary.XmlToDictionary.GetValuesFromDictionary("lbETBname", dic).ToString();
            btEdit.Content = XmlToDictionary.XmlToDictionary.GetValuesFromDictionary("btEditTB", dic).ToString();

            CheckBoxC1.Content = XmlToDictionary.XmlToDictionary.GetValuesFromDictionary("CheckBoxC1", dic).ToString();
            CheckBoxC1999.Content = XmlToDictionary.XmlToDictionary.GetValuesFromDictionary("CheckBoxC1999", dic).ToString();      
            btInitData.Content = XmlToDictionary.XmlToDictionary.GetValuesFromDictionary("btInitData", dic).ToString();
        }

        /// <summary>
        /// nType 1 picks the _h dictionaries, and any other value picks the standard ones. For
        /// example, (1, 0) uses m_DictionaryLanguage_h[0].
        /// </summary>
        public void ChangeLanguage(Int32 nLanguage = 0, Int32 nType = 0)
        {
                        
            m_nLanguage = nLanguage;
            m_nMachineType = nType;
            // An index outside 0..2 throws here, and the empty catch absorbs it. m_dicLanguage and
            // the titles then stay as before, although m_nLanguage has already changed.
            try
            {
                if (1 == m_nMachineType)
                {
                    m_dicLanguage = m_DictionaryLanguage_h[m_nLanguage];
                }
                else
                {
                    m_dicLanguage = m_DictionaryLanguage[m_nLanguage];
                }
                
                ShowControlTitle(m_dicLanguage);
            }
            catch (Exception)
            {

            }

        }

        /// <summary>
        /// Reloads all members ordered by id into m_ItemMember, rebinds the member grid, then
        /// reloads the unassigned tables.
        /// </summary>
        public void GetMemberDataToList(string strOBJ = "")
        {
            Int32 nRecordCount = 0;
            DataTable dt = new DataTable();


            m_strSql = "select  [id],[jobnumber],[name],[sex]  from tb_member  order by id ";


            nRecordCount = m_io_db.exec_sql(ref dt, m_strSql);
            m_ItemMember.Clear();

            // exec_sql returns the row count. A count of 0 leaves the list empty, and the grid is
            // still rebound, so it shows no rows.
            if (nRecordCount > 0)
            {
                for (Int32 i = 0; i < nRecordCount; i++)
                {
                    CMember_Item ti = new CMember_Item();

                    // An empty id cell leaves ti.id at its default of 0 instead of calling
                    // Convert.ToInt32 on an empty string.
                    if ("" != dt.Rows[i][0].ToString())
                    {
                        ti.id = Convert.ToInt32(dt.Rows[i][0].ToString());
                    }
                    ti.jobnumber = dt.Rows[i][1].ToString();
                    ti.name = dt.Rows[i][2].ToString();
                    ti.sex = dt.Rows[i][3].ToString();
                    m_ItemMember.Add(ti);
                }
            }

            // List<T> raises no change events, so clearing ItemsSource and assigning it again
            // forces the grid to redraw the refilled list.
            dgMemberList.ItemsSource = null;
            dgMemberList.ItemsSource = m_ItemMember;

            GetTableDataToList();
        }
        /// <summary>
        /// Lists the tables whose memberid equals m_nMemberID, the member chosen in the member
        /// grid, into the relation grid.
        /// </summary>
        public void GetRelTableDataToList()
        {
            Int32 nRecordCount = 0;

            DataTable dt = new DataTable();

            m_strSql = string.Format( "select  a.[id],a.[tableno],a.[tablename]  from tb_tabledata as a  ,  tb_member as b  where b.id={0} and a.memberid=b.id   "+
                                         "order by a.id ", m_nMemberID);

            nRecordCount = m_io_db.exec_sql(ref dt, m_strSql);
            m_ItemsRelTable.Clear();

            // Every rebuilt row starts with IsChecked false, so earlier checks in this grid are
            // discarded on each reload.
            for (Int32 i = 0; i < nRecordCount; i++)
            {
                DataItem_Rel ti = new DataItem_Rel();

                if ("" != dt.Rows[i][0].ToString())
                {
                    ti.id = Convert.ToInt32(dt.Rows[i][0].ToString());
                }
                ti.tableno = dt.Rows[i][1].ToString();
                ti.tablename = dt.Rows[i][2].ToString();
                m_ItemsRelTable.Add(ti);
            }

            dgTableRel.ItemsSource = null;
            dgTableRel.ItemsSource = m_ItemsRelTable;

        }


        /// <summary>
        /// Makes a table from the relation grid the target of OnbtEdit and shows its number and
        /// name in the edit fields.
        /// </summary>
        private void OnDataGridRelSelect(object sender, RoutedEventArgs e)
        {
            // Reset first so that an empty selection leaves editing disabled rather than pointing
            // at the previous table.
            m_nTableID = -1;
            Object obj = dgTableRel.SelectedItem;
            DataItem_Rel data = obj as DataItem_Rel;
            if (data == null)
            {
                return;
            }

            m_nTableID = data.id;
            lbtablenumber.Content = data.tableno;
            textTBname.Text = data.tablename;

        }
        /// <summary>
        /// Fills the table grid with tables whose memberid is 0. The left join's member columns
        /// come back empty unless a member with id 0 exists.
        /// </summary>
        private void GetTableDataToList()
        {
            DataTable dt = new DataTable();

            m_strSql = "select  a.[id],a.[tableno],a.[tablename],b.[id] as memberid,b.[name] as membername   from (tb_tabledata as a) left join  (tb_member as b) on (a.memberid=b.id) where (a.memberid=0)  order by a.id ";


            m_io_db.exec_sql(ref dt, m_strSql);
            m_ItemsTable.Clear();

            // Unlike the other loaders, this one iterates dt.Rows.Count and ignores exec_sql's
            // return value.
            for (Int32 i = 0; i < dt.Rows.Count; i++)
            {
                DataItem_table ti = new DataItem_table();
                ti.IsChecked = false;
                ti.id = dt.Rows[i][0].ToString();
                ti.tableno = dt.Rows[i][1].ToString();
                ti.tablename = dt.Rows[i][2].ToString();
                ti.memberid = dt.Rows[i][3].ToString();
                ti.membername = dt.Rows[i][4].ToString();
                m_ItemsTable.Add(ti);
            }

            dgTableList.ItemsSource = null;
            dgTableList.ItemsSource = m_ItemsTable;

        }



        /// <summary>
        /// Replaces the table contents with ids 1 through 65535. Each failed insert is logged, and
        /// the loop continues with the next id.
        /// </summary>
        public void InitTableDataC1999()
        {
           
            for (int i = 1; i <= 65535; i++)
            {
                 // The name is the id in four uppercase hex digits. For example, i=255 gives
                 // '00FF' and i=65535 gives 'FFFF'.
                 m_strSql = string.Format("insert into tb_tabledata(id,tableno,tablename,memberid) values({0},{1},'{2:X4}',0)",i,i,i);

                 bool bOp_result = m_io_db.exec_command(m_strSql);

                 if (!bOp_result)
                 {
                     string strErr;

                     strErr = "insert error";
                     LogClass.G_WriteLogFile(strErr);

                 }
            }
        }


        /// <summary>
        /// Inserts ids 1 through 999. Insert results are not checked here.
        /// </summary>
        public void InitTableDataC1()
        {
            for (int i = 1; i < 1000; i++)
            {
               // The name is the id zero-padded to four decimal digits. For example, i=7 gives
               // '0007' and i=999 gives '0999'.
               m_strSql = string.Format("insert into tb_tabledata(id,tableno,tablename,memberid) values({0},{1},'{2:D4}',0)",i,i,i);

                m_io_db.exec_command(m_strSql);

            }
        }

        /// <summary>
        /// Removes every row in tb_tabledata. Both reset paths call it first, so the reinserted ids
        /// do not collide with existing rows.
        /// </summary>
        public void DelTableData()
        {
            m_strSql = "delete from tb_tabledata ";
            m_io_db.exec_command(m_strSql);

        }

        /// <summary>
        /// Records the chosen member, shows the job number and name, and loads that member's
        /// tables.
        /// </summary>
        private void OnDataGridMemberSelect(object sender, RoutedEventArgs e)
        {
            m_nMemberID = -1;
            Object obj = dgMemberList.SelectedItem;
            CMember_Item data = obj as CMember_Item;
            if (data == null)
            {
                return;
            }

            m_nMemberID = data.id;
            lbJobID.Content = data.jobnumber;
            lbName.Content = data.name;

            // The relation rows are rebuilt unchecked, so the header checkbox named hCKRel is
            // cleared to match when it is found.
            GetRelTableDataToList();
            CheckBox cb = GetVisualChild<CheckBox>(dgTableRel, v => v.Name == "hCKRel" );
            if (cb != null) cb.IsChecked = false;

        }


        /// <summary>
        /// Notifies the outside handler with a single null argument. It does nothing when no
        /// handler is set.
        /// </summary>
        private void RefTableData()
        {
            Object[] arrObj = new Object[1];
            arrObj[0] = null;

            if (m_GetTableListDataEv != null )
            {
                // Dispatcher.Invoke runs the handler on the UI thread and blocks until it returns.
                this.Dispatcher.Invoke(m_GetTableListDataEv, arrObj);
            } 
        }

        /// <summary>
        /// Clicking a row in the table grid both selects it for editing and flips its check mark.
        /// </summary>
        private void  OnDataGridTableSelect(object sender, RoutedEventArgs e)
        {
            
            DataGrid grid = sender as DataGrid;
            // An empty grid returns before m_nTableID is reset, so the previous edit target stays
            // in place.
            if (grid.Items.Count == 0)
            {
                return;
            }
            m_nTableID = -1;

            Object obj = dgTableList.SelectedItem;
            DataItem_table data = obj as DataItem_table;

            if (data == null)
            {
                return;
            }

            // The string id is converted because DataItem_table keeps ids as text.
            m_nTableID = Convert.ToInt32(data.id);
            lbtablenumber.Content = data.tableno;
            textTBname.Text = data.tablename;

            // Each selection event inverts the flag. For example, a checked row becomes unchecked
            // when it is selected again.
            data.IsChecked = ! data.IsChecked;
            
            // Rebinding makes the grid show the toggled check state.
            dgTableList.ItemsSource = null;
            dgTableList.ItemsSource = m_ItemsTable;



        }

        /// <summary>
        /// Searches the visual tree depth-first and returns the first child of type T that
        /// satisfies predicate, or null. A child of type T that fails the predicate is not searched
        /// further.
        /// </summary>
        public T GetVisualChild<T>(DependencyObject parent, Func<T, bool> predicate) where T : Visual
        {
            int childrenCount = VisualTreeHelper.GetChildrenCount(parent);
            for (int i = 0; i < childrenCount; i++)
            {
                var childAt = VisualTreeHelper.GetChild(parent, i);
                //子元素是否可以转换为T  
                var child = childAt as T;
                if (child == null)
                {
                    //不行的话就递归找子元素  
                    child = GetVisualChild(childAt, predicate);
                    if (child != null)
                        return child;
                    else
                        continue;
                }
                else
                {
                    if (predicate(child))
                        return child;
                }
            }
            return null;
        }

        /// <summary>
        /// Releases the checked relation rows from the current member by setting their memberid
        /// back to 0, then refreshes every view.
        /// </summary>
        private void OnbtCancelRelation(object sender, RoutedEventArgs e)
        {
            string strSelectID = "";
            bool bSelectEn = false;
            foreach (DataItem_Rel item in m_ItemsRelTable)
            {
                if (item.IsChecked)
                {
                    strSelectID += item.id.ToString();
                    strSelectID += ",";
                    bSelectEn = true;
                }
            }

            if (!bSelectEn)
            {
                return;
            }

            // A negative m_nMemberID means no member is selected, so nothing is updated.
            if (m_nMemberID < 0 )
            {
                return;
            }

            // This drops the trailing comma. For example, checked ids 3 and 7 build "3,7," and
            // then "3,7".
            strSelectID = strSelectID.Substring(0, strSelectID.Length - 1);

            // The memberid condition limits the update to rows still owned by this member.
            m_strSql = string.Format("update tb_tabledata set memberid=0 where id in({0}) and memberid={1}", strSelectID, m_nMemberID);
            if (m_io_db.exec_command(m_strSql))
            {
                // Reloads the unassigned tables, notifies the outside handler, reloads this
                // member's tables, then clears the relation header checkbox.
                GetTableDataToList();
                RefTableData();
                GetRelTableDataToList();
                CheckBox cb = GetVisualChild<CheckBox>(dgTableRel, v => v.Name == "hCKRel");
                if (cb != null) cb.IsChecked = false;
            }
            else
            {
                // The message text comes from the standard dictionary at m_nLanguage, even when
                // the machine type selected the _h dictionaries.
                MessageBox.Show(XmlToDictionary.XmlToDictionary.GetValuesFromDictionary("TABLE_msgFail", m_DictionaryLanguage[m_nLanguage]).ToString());
            }



        }

        /// <summary>
        /// These two handlers make the checkboxes behave as a radio pair: checking either one
        /// clears the other and sets which dataset the reset builds.
        /// </summary>
        private void OnCheckboxC1(object sender, RoutedEventArgs e)
        {
            CheckBoxC1.IsChecked = true;
            CheckBoxC1999.IsChecked = false;
            m_bCheckC1 = true;
        }

        private void OnCheckboxC1999(object sender, RoutedEventArgs e)
        {
            CheckBoxC1.IsChecked = false;
            CheckBoxC1999.IsChecked = true;
            m_bCheckC1 = false;
        }

        /// <summary>
        /// Runs on a worker thread. It deletes all tables, inserts the dataset chosen by
        /// m_bCheckC1, and reloads the grids.
        /// </summary>
        private void InitDataThread()
        {
            try
            {
                if (m_bCheckC1)
                {
                    DelTableData();
                    InitTableDataC1();
                    // GetMemberDataToList writes to the grids, so it is marshalled onto the UI
                    // thread.
                    this.Dispatcher.Invoke(new Action(() => GetMemberDataToList()));
                }
                else
                {
                    DelTableData();
                    InitTableDataC1999();
                    this.Dispatcher.Invoke(new Action(() => GetMemberDataToList()));
                }
            }
            catch (Exception ex)
            {
                String strErr = String.Format("{0}", ex.Message);
                LogClass.G_WriteLogFile(strErr);
            }
            finally
            {
                // The finally block re-enables the control even when deletion or insertion throws.
                this.Dispatcher.Invoke(new Action(() => this.IsEnabled = true));
            }
        }

        /// <summary>
        /// Asks for confirmation with localized texts and starts the reset thread only when the
        /// dialog returns true.
        /// </summary>
        private void OnbtInitData(object sender, RoutedEventArgs e)
        {
            bool bShow = false;
            try
            {
                DialogMessageBox dg = new DialogMessageBox();

                bShow = dg.Show(XmlToDictionary.XmlToDictionary.GetValuesFromDictionary("btInitDataAck", m_dicLanguage).ToString(),
                                 XmlToDictionary.XmlToDictionary.GetValuesFromDictionary("msg_dlgYes", m_dicLanguage).ToString(),
                                 XmlToDictionary.XmlToDictionary.GetValuesFromDictionary("msg_dlgNo", m_dicLanguage).ToString());

                if (bShow)
                {
                    this.IsEnabled = false;     //初始化线程独占数据库连接，完成前禁止操作
                    // The control stays disabled until InitDataThread's finally block re-enables
                    // it.
                    new Thread(InitDataThread) { Name = "NoParameterThread" }.Start();

                }
            }
            catch (Exception ex)
            {
                String strErr = String.Format("{0}", ex.Message);
                LogClass.G_WriteLogFile(strErr);
            }
        }


        /// <summary>
        /// Links every checked unassigned table to the selected member, then refreshes every view.
        /// </summary>
        private void OnbtRelation(object sender, RoutedEventArgs e)
        {

            string strSelectID="";
            bool bSelectEn = false;
            foreach (DataItem_table item in  m_ItemsTable)
            {
                if (item.IsChecked)
                {
                    // The string ids are joined unchanged. For example, ids "12" and "15" become
                    // "12,15" after the trailing comma is trimmed.
                    strSelectID += item.id;
                    strSelectID += ",";
                    bSelectEn = true;
                }
            }

            if (!bSelectEn)
            {
                return;
            }

            if (m_nMemberID < 0 )
            {
                return;
            }

            strSelectID = strSelectID.Substring(0, strSelectID.Length - 1);

            // The update has no memberid condition. Only checked rows from the memberid 0 grid
            // reach it.
            m_strSql = string.Format("update tb_tabledata set memberid={0} where id in({1})", m_nMemberID ,strSelectID);
            if (m_io_db.exec_command(m_strSql))
            {
                GetTableDataToList();
                RefTableData();
                GetRelTableDataToList();
                // The table rows are rebuilt unchecked, so the header checkbox named hCK is
                // cleared to match when it is found.
                CheckBox cb = GetVisualChild<CheckBox>(dgTableList, v => v.Name == "hCK");
                if (cb != null) cb.IsChecked = false;
            }
            else
            {
                // On failure the list and the check marks are left as they were.
                MessageBox.Show(XmlToDictionary.XmlToDictionary.GetValuesFromDictionary("TABLE_msgRelFail", m_DictionaryLanguage[m_nLanguage]).ToString());
            }

        }

        /// <summary>
        /// Marks every unassigned row as checked and rebinds the grid so the marks appear.
        /// </summary>
        void CheckAll()
        {
            foreach (var item in m_ItemsTable)
            {
                item.IsChecked = true;
            }

            dgTableList.ItemsSource = null;
            dgTableList.ItemsSource = m_ItemsTable;
        }
        void CancelCheckAll()
        {
            foreach (var item in m_ItemsTable)
            {
                item.IsChecked = false;
            }

            dgTableList.ItemsSource = null;
            dgTableList.ItemsSource = m_ItemsTable;
        }

        /// <summary>
        /// Renames the table chosen in either grid and reloads both table lists, then notifies the
        /// outside handler.
        /// </summary>
        private void OnbtEdit(object sender, RoutedEventArgs e)
        {
            if (m_nTableID < 0)
            {
                return;
            }

            // Single quotes are doubled so the text stays inside the SQL string literal. For
            // example, A'B becomes A''B.
            m_strSql = string.Format("update tb_tabledata set tablename='{0}' where id={1}",textTBname.Text.Replace("'", "''"),m_nTableID);
            if (m_io_db.exec_command(m_strSql))
            {
                GetTableDataToList();
                GetRelTableDataToList();
                RefTableData() ;
            }
        }

        /// <summary>
        /// Selects every grid row as well as setting each row's check mark, so both states match.
        /// </summary>
        private void ckbSelectedAll_Checked(object sender, RoutedEventArgs e)
        {
            dgTableList.SelectAll();
            CheckAll();
        }

        private void ckbSelectedAll_Unchecked(object sender, RoutedEventArgs e)
        {
            dgTableList.UnselectAll();
            CancelCheckAll();
        }

        /// <summary>
        /// Same as CheckAll, but for the relation rows that OnbtCancelRelation reads.
        /// </summary>
        void RelCheckAll()
        {
            foreach (var item in m_ItemsRelTable)
            {
                item.IsChecked = true;
            }

            dgTableRel.ItemsSource = null;
            dgTableRel.ItemsSource = m_ItemsRelTable;
        }
        void RelCancelCheckAll()
        {
            foreach (var item in m_ItemsRelTable)
            {
                item.IsChecked = false;
            }

            dgTableRel.ItemsSource = null;
            dgTableRel.ItemsSource = m_ItemsRelTable;
        }
        /// <summary>
        /// The header checkbox in the relation grid selects all rows and checks them for release.
        /// Unchecking clears both.
        /// </summary>
        private void ckbRelSelectedAll_Checked(object sender, RoutedEventArgs e)
        {
            dgTableRel.SelectAll();
            RelCheckAll();
        }

        private void ckbRelSelectedAll_Unchecked(object sender, RoutedEventArgs e)
        {
            dgTableRel.UnselectAll();
            RelCancelCheckAll();
        }

    }
}
