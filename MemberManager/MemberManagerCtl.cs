/***************************************************/
// MemberManagerCtl.cs
// 功能：人员管理，增加、修改、删除人员（tb_member）
/***************************************************/
using System;
using System.Data;
using System.Collections.Generic;

using System.Windows;
using System.Windows.Controls;

using SYS_Library;
using XmlToDictionary;
using IO_DB;
using CommonWindows;

namespace MemberManager
{
    /// <summary>
    /// MemberManager.xaml 的交互逻辑
    /// </summary>
    public partial class MemberManagerCtl : UserControl
    {
        /// <summary>
        /// 人员数据变更后通知（桌台管理重新获取人员列表）
        /// </summary>
        public delegate void GetMemberListDataEventHandler(string strObj);

        /// <summary>
        /// Three language slots are allocated, but LanguageKeys fills only index 0 from the zh.cn
        /// file and index 1 from the en.us file; index 2 stays an empty dictionary.
        /// </summary>
        private const Int32 m_nDictionaryCount = 3;

        string m_strDBType;
        string m_strConnection;
        io_db m_io_db;
        string m_strSql;

        Int32 m_nLanguage;
        private Dictionary<String, object>[] m_DictionaryLanguage;
        private Dictionary<String, object> m_dicLanguage;
        String m_strLanguageKeys;

        /// <summary>
        /// Replaced by a fresh table on every reload; the grid is bound to its DefaultView.
        /// </summary>
        private System.Data.DataTable m_datatbMember;
        /// <summary>
        /// Id of the member picked in the grid, or -1 when none is picked; edit and delete return
        /// at once while it is negative.
        /// </summary>
        private int m_nSelectID;

        /// <summary>
        /// Called with a null argument after every successful add, edit or delete; it stays null,
        /// and nothing is notified, until SetGetMemberListDataEventHandler is called.
        /// </summary>
        GetMemberListDataEventHandler m_GetMemberListDataEv;

        /// <summary>
        /// Builds a Jet OLEDB connection string for the given Access file, and Init loads the
        /// member grid at once, so the database must be reachable when the control is constructed.
        /// </summary>
        public MemberManagerCtl(string strAccessFileName)
        {
            m_strDBType = "access";
            m_strConnection = "Provider=Microsoft.Jet.OLEDB.4.0;Data Source=" + strAccessFileName + ";Persist Security Info=False";
            Init();
        }

        private void Init()
        {
            // Must run first because LanguageKeys and GetMemberDataToGrid use controls and the
            // grid that this call creates.
            InitializeComponent();

            m_nSelectID = -1;
            LanguageKeys();

            m_datatbMember = new System.Data.DataTable();
            m_io_db = new io_db(m_strConnection, m_strDBType);

            m_GetMemberListDataEv = null;
            GetMemberDataToGrid();
        }

        /// <summary>
        /// Delegates are immutable, so only the handler value held by the caller's variable at this
        /// moment is stored; later changes to that variable are not seen.
        /// </summary>
        public void SetGetMemberListDataEventHandler(ref GetMemberListDataEventHandler EvHandler)
        {
            m_GetMemberListDataEv = EvHandler;
        }

        /// <summary>
        /// Only the connection is switched and io_db's result is returned; the grid keeps showing
        /// the old data until the next refresh.
        /// </summary>
        public bool ChangeDBParam(string strAccessFileName)
        {
            m_strDBType = "access";
            m_strConnection = "Provider=Microsoft.Jet.OLEDB.4.0;Data Source=" + strAccessFileName + ";Persist Security Info=False";
            return m_io_db.ChangeDBParam(m_strConnection);
        }

        public void CloseConnect()
        {
            m_io_db.CloseConnect();
        }

        public void Fini()
        {
            m_io_db.CloseConnect();
        }

        private void LanguageKeys()
        {
            m_nLanguage = 0;

            // Only the keys listed here are loaded from the XML files, so any key that GetText or
            // ShowMessage uses must be added to this list; entries are split on ';'.
            m_strLanguageKeys = "gbMemberList;dgMemberList_id;dgMemberList_jobnumber;dgMemberList_name;dgMemberList_sex;dgMemberList_post;dgMemberList_phone;dgMemberList_address;";
            m_strLanguageKeys += "gbEditMember;lbJobNumber;lbName;lbSex;lbPost;lbPhone;lbAddress;btClean;btAdd;btEdit;btDel;";
            m_strLanguageKeys += "MSG_inputallinfo;MEMBER_msgAddFail;MEMBER_msgEditFail;MEMBER_msgDelMsg;MEMBER_msgDelFail;msg_dlgYes;msg_dlgNo";

            m_DictionaryLanguage = new Dictionary<String, object>[m_nDictionaryCount];
            for (int i = 0; i < m_nDictionaryCount; i++)
            {
                m_DictionaryLanguage[i] = new Dictionary<String, object>();
            }
            // Language 0 is active until ChangeLanguage selects another slot.
            m_dicLanguage = m_DictionaryLanguage[0];

            // Both files share one try, so if the Chinese file throws, the English file is never
            // read and slot 1 stays empty; the error is shown in a message box instead of being
            // thrown.
            try
            {
                string strXMLresPath = string.Format("{0}\\language\\MemberManager.zh.cn.xml", CSysCfg.GetModePath());
                XmlToDictionary.XmlToDictionary.GetResourceFromXML(strXMLresPath, m_strLanguageKeys, ref m_DictionaryLanguage[0], ';');
                strXMLresPath = string.Format("{0}\\language\\MemberManager.en.us.xml", CSysCfg.GetModePath());
                XmlToDictionary.XmlToDictionary.GetResourceFromXML(strXMLresPath, m_strLanguageKeys, ref m_DictionaryLanguage[1], ';');
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        private string GetText(string strKey)
        {
            return XmlToDictionary.XmlToDictionary.GetValuesFromDictionary(strKey, m_dicLanguage).ToString();
        }

        /// <summary>
        /// m_nLanguage is set before the try, so an index outside 0 to 2 throws inside it and is
        /// swallowed, leaving m_dicLanguage and every caption unchanged.
        /// </summary>
        public void ChangeLanguage(Int32 nLanguage = 0)
        {
            m_nLanguage = nLanguage;
            try
            {
                m_dicLanguage = m_DictionaryLanguage[m_nLanguage];

                gbMemberList.Header = GetText("gbMemberList");
                // Column indexes 0 to 6 must follow the column order defined in the markup, which
                // is the same order as the select in GetMemberDataToGrid.
                dgMemberList.Columns[0].Header = GetText("dgMemberList_id");
                dgMemberList.Columns[1].Header = GetText("dgMemberList_jobnumber");
                dgMemberList.Columns[2].Header = GetText("dgMemberList_name");
                dgMemberList.Columns[3].Header = GetText("dgMemberList_sex");
                dgMemberList.Columns[4].Header = GetText("dgMemberList_post");
                dgMemberList.Columns[5].Header = GetText("dgMemberList_phone");
                dgMemberList.Columns[6].Header = GetText("dgMemberList_address");

                gbEditMember.Header = GetText("gbEditMember");
                lbJobNumber.Content = GetText("lbJobNumber");
                lbName.Content = GetText("lbName");
                lbSex.Content = GetText("lbSex");
                lbPost.Content = GetText("lbPost");
                lbPhone.Content = GetText("lbPhone");
                lbAddress.Content = GetText("lbAddress");
                btClean.Content = GetText("btClean");
                btAdd.Content = GetText("btAdd");
                btEdit.Content = GetText("btEdit");
                btDel.Content = GetText("btDel");
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// 获取人员数据到表格
        /// </summary>
        private void GetMemberDataToGrid()
        {
            m_datatbMember = new System.Data.DataTable();
            // The column names chosen here are read back by name in OnDataGridSelect, so a renamed
            // column must be changed in both places.
            m_strSql = "select  [id],[jobnumber],[name],[sex],[post],[phone],[address]  from tb_member  order by id ";
            m_io_db.exec_sql(ref m_datatbMember, m_strSql);

            // Clearing ItemsSource first forces the grid to drop its old view before it binds to
            // the new table.
            dgMemberList.ItemsSource = null;
            dgMemberList.ItemsSource = m_datatbMember.DefaultView;
        }

        /// <summary>
        /// 人员数据变更：刷新表格并通知桌台管理
        /// </summary>
        private void RefMemberData()
        {
            // The selection is cleared because rebinding the grid loses it; Edit and Delete need a
            // new pick afterwards.
            m_nSelectID = -1;
            GetMemberDataToGrid();
            if (m_GetMemberListDataEv != null)
            {
                m_GetMemberListDataEv(null);
            }
        }

        private void ShowMessage(string strKey)
        {
            DialogMessageBox dlg = new DialogMessageBox();
            dlg.Show(GetText(strKey), GetText("msg_dlgYes"));
        }

        /// <summary>
        /// 输入的全部字段（单引号已转义），有空字段时提示并返回null
        /// </summary>
        private string[] GetInputFields()
        {
            // The field order must match placeholders {0} to {5} in the insert and update SQL. An
            // empty field stops the loop at once, while a field of only spaces passes; a single
            // quote is doubled, so O'Neil becomes O''Neil and stays inside the SQL string literal.
            string[] szFields = { textJobNumber.Text, textName.Text, textSex.Text, textPost.Text, textPhone.Text, textAddress.Text };
            for (int i = 0; i < szFields.Length; i++)
            {
                if ("" == szFields[i])
                {
                    ShowMessage("MSG_inputallinfo");
                    return null;
                }
                szFields[i] = szFields[i].Replace("'", "''");
            }
            return szFields;
        }

        private void OnDataGridSelect(object sender, RoutedEventArgs e)
        {
            DataRowView row = dgMemberList.SelectedItem as DataRowView;
            if (null == row)
            {
                return;
            }

            // Converted through its string form, so a null or non-numeric id would throw here.
            m_nSelectID = Convert.ToInt32(row["id"].ToString());
            textJobNumber.Text = row["jobnumber"].ToString();
            textName.Text = row["name"].ToString();
            textSex.Text = row["sex"].ToString();
            textPost.Text = row["post"].ToString();
            textPhone.Text = row["phone"].ToString();
            textAddress.Text = row["address"].ToString();
        }

        private void OnBtClean(object sender, RoutedEventArgs e)
        {
            textJobNumber.Text = "";
            textName.Text = "";
            textSex.Text = "";
            textPost.Text = "";
            textPhone.Text = "";
            textAddress.Text = "";
        }

        private void OnBtAdd(object sender, RoutedEventArgs e)
        {
            string[] szFields = GetInputFields();
            if (null == szFields)
            {
                return;
            }

            // A string[] converts to object[] by array covariance, so the six fields are used
            // directly as the format arguments {0} to {5}.
            m_strSql = string.Format("insert into tb_member([jobnumber],[name],[sex],[post],[phone],[address]) values('{0}','{1}','{2}','{3}','{4}','{5}')", szFields);
            if (m_io_db.exec_command(m_strSql))
            {
                RefMemberData();
            }
            else
            {
                ShowMessage("MEMBER_msgAddFail");
            }
        }

        private void OnBtEdit(object sender, RoutedEventArgs e)
        {
            if (m_nSelectID < 0)
            {
                return;
            }
            string[] szFields = GetInputFields();
            if (null == szFields)
            {
                return;
            }

            // The id is appended after formatting, so for id 12 the statement ends with "where
            // [id]=12".
            m_strSql = string.Format("update tb_member set [jobnumber]='{0}',[name]='{1}',[sex]='{2}',[post]='{3}',[phone]='{4}',[address]='{5}' where [id]=",
                szFields) + m_nSelectID;
            if (m_io_db.exec_command(m_strSql))
            {
                RefMemberData();
            }
            else
            {
                ShowMessage("MEMBER_msgEditFail");
            }
        }

        private void OnBtDel(object sender, RoutedEventArgs e)
        {
            if (m_nSelectID < 0)
            {
                return;
            }

            DialogMessageBox dlg = new DialogMessageBox();
            if (!dlg.Show(GetText("MEMBER_msgDelMsg"), GetText("msg_dlgYes"), GetText("msg_dlgNo")))
            {
                return;
            }

            // 删除人员前先释放其负责的桌台
            m_strSql = string.Format("update tb_tabledata set memberid=0 where memberid={0}", m_nSelectID);
            // The result of this update is not checked; the delete below runs whatever it returns.
            m_io_db.exec_command(m_strSql);
            m_strSql = string.Format("delete from tb_member where [id]={0}", m_nSelectID);
            if (m_io_db.exec_command(m_strSql))
            {
                // The inputs are cleared only after a successful delete, and RefMemberData then
                // resets the selection and notifies the listener.
                OnBtClean(null, null);
                RefMemberData();
            }
            else
            {
                ShowMessage("MEMBER_msgDelFail");
            }
        }
    }
}
