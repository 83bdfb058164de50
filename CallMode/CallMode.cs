/*
 * A WPF user control that turns raw call-button frames into on-screen, spoken and stored service
 * calls. OnHandleMsg checks a frame's header and tail and hands it to one of three decoders. Each
 * decoder builds a CTreatMSG, drops a repeat of the same key within five seconds, and passes it
 * through AddTreatMessage into the treat grid list and tb_treatmessage, then through
 * GenerateCallMessage into the open-call list and tb_callmessage, where a KEY5 event closes the
 * table's open call and scores its duration. A 500 ms DispatcherTimer blinks and rotates the
 * status label, rebinds both grids and fires reminders, and a 3 s timer recolours rows. Init must
 * run its steps in order, because later loaders need the database helper, lists and language
 * dictionaries that earlier steps create.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Input;
using System.Windows.Documents;
using System.Windows.Controls.Primitives;
using System.Windows.Threading;
using System.IO.Ports;
using System.Data;
using System.Data.SqlClient;
using System.Data.OleDb;
using System.Threading;
using IO_DB;
using System.Runtime.InteropServices;
using XmlToDictionary;

namespace CallMode
{
    /// <summary>
    /// CallMode.xaml 的交互逻辑
    /// </summary>
    public partial class CallMode : System.Windows.Controls.UserControl
    {
        #region C1机型PROTOCOL
        private const ushort HEAD_DATA = 0xc107;         // 数据帧头
        /// <summary>
        /// Two-byte tail that OnHandleMsg accepts, compared with the last two bytes of the frame
        /// read big-endian.
        /// </summary>
        private const ushort TAIL_DATA = 0x0d0a;        //  数据帧尾
        /// <summary>
        /// OnHandleMsg compares this with the first byte alone; a match routes the frame to
        /// OnC1ProtocolData.
        /// </summary>
        private const ushort HEAD_DATA_C1 = 0xc1;        //  数据帧头
        #endregion

        /// <summary>
        /// Second tail value that OnHandleMsg accepts; either tail is valid with any of the three
        /// headers.
        /// </summary>
        const ushort TAIL_DATA_CHAR = 0x4441; //数据帧尾
        #region C1999机型
        /// <summary>
        /// First-byte header that routes a frame to OnC1999ProtocolData; it is tested after
        /// HEAD_DATA_C1.
        /// </summary>
        private const ushort HEAD_DATA_C1999 = 0x99;        //  数据帧头
        /// <summary>
        /// Compared with the first two bytes combined big-endian; it routes to
        /// OnC1999CharProtocolData only when neither single-byte header matched byte 0.
        /// </summary>
        private const ushort HEAD_DATA_CHAR_C1999 = 0x3939;
        #endregion

        #region 键值
        /// <summary>
        /// The decoders map any received code from 1 to 6 to m_keycfg.m_strKeyWord[code - 1], so
        /// code 3 reads the third configured key text.
        /// </summary>
        private const byte KEY1_COMMAND = 0x01;          //  KEY1键
        private const byte KEY2_COMMAND = 0x02;          //  KEY2键
        private const byte KEY3_COMMAND = 0x03;          //  KEY3键
        private const byte KEY4_COMMAND = 0x04;          //  KEY4键
        /// <summary>
        /// Code that closes a table's open call instead of adding a demand; it lies outside the 1
        /// to 6 lookup range, so a KEY5 frame carries no demand text. It is public and also used by
        /// RemoveMessage to build its closing message.
        /// </summary>
        public const byte KEY5_COMMAND = 0x08;					//  KEY5键
        private const byte KEY6_COMMAND = 0x05;          //  KEY6键
        #endregion

        // 字典数
        private const int m_nDictionaryCount = 3;
        /// <summary>
        /// Size of m_listTreatTableMSG: one history list per table number, indexed as number minus
        /// one, so every non-zero 16-bit table number from 1 to 65535 has a slot and table 0 has
        /// none.
        /// </summary>
        private const int m_nTableCOUNT = 65535;

        /// <summary>
        /// Key texts, attention text, the three order ranks, the derived slot order and the machine
        /// type, all filled by GetKeyShowTextParam from the key INI file.
        /// </summary>
        private CKeyCfg m_keycfg;
        /// <summary>
        /// Set when the status label has an event to show; TimerTick clears it at the end of the
        /// blink window, and ReminderMessage only announces while it is false.
        /// </summary>
        private Boolean m_bHaveEv;
        /// <summary>
        /// Blink phase flipped on each blinking tick; TimerTick also checks it before picking new
        /// rotating text.
        /// </summary>
        private bool m_bShow;
        /// <summary>
        /// Text the status label blinks and then holds; decoders, reminders, rotation and
        /// RemoveMessage all overwrite it.
        /// </summary>
        private string m_lbText;
        /// <summary>
        /// Counts 500 ms ticks within the label cycle; TimerTick resets it after it passes 10, and
        /// decoders set it to 9 to force a short blink.
        /// </summary>
        private ushort m_uTimes;

        System.Data.DataTable m_datatbTreatGrid;
        System.Data.DataTable m_datatbMessageGrid;

        /// <summary>
        /// Connection string built by the constructors; handed to io_db in InitParam and to the
        /// report window.
        /// </summary>
        string m_strConnection;

        /// <summary>
        /// Database helper created in InitParam; every query and command this class runs goes
        /// through it, so nothing that reads the database may run before InitParam.
        /// </summary>
        io_db m_io_db;
        /// <summary>
        /// Either sqlserver or access as set by the constructors; the parameterless constructor
        /// leaves it null.
        /// </summary>
        string m_strDBType;
        /// <summary>
        /// Scratch field holding the SQL text most recently built by any method.
        /// </summary>
        string m_strSql;
        /// <summary>
        /// Access database path given to the member and table management dialogs.
        /// </summary>
        string m_strAccessFileName;

        //  更改时间
        DispatcherTimer m_dtGetDataTimer;
        /// <summary>
        /// Fires every 3 s and runs both recolour handlers; m_dtGetDataTimer fires every 500 ms and
        /// runs TimerTick.
        /// </summary>
        DispatcherTimer m_dtRefTreatColorTimer;

        //  字典
        Dictionary<string, object>[] m_DictionaryLanguage;
        /// <summary>
        /// Label dictionaries used when ChangeLanguage receives machine type 1; like
        /// m_DictionaryLanguage it is indexed by language number.
        /// </summary>
        Dictionary<string, object>[] m_DictionaryLanguage_h;

        /// <summary>
        /// Semicolon-separated keys that LanguageKeys asks the XML loader to fetch into each
        /// dictionary.
        /// </summary>
        string m_strLanguageKeys;
        /// <summary>
        /// 0 selects the zh.cn XML files and 1 the en.us files; it also indexes both dictionary
        /// arrays.
        /// </summary>
        int m_nLanguage;

        /// <summary>
        /// Attention text placed into the spoken sentence; every decoder overwrites it from
        /// m_keycfg.m_strAttention.
        /// </summary>
        string m_strWaiterNote;
        string m_strNO;

        /// <summary>
        /// Floating message window created near the end of Init; it calls back into RemoveMessage
        /// through m_removeMessage.
        /// </summary>
        FloatMSGWindow m_FloatShowMSG;
        /// <summary>
        /// Mirror of the float checkbox; TimerTick copies the window's m_bVisible into it on every
        /// tick.
        /// </summary>
        Boolean m_bCKFloating;
        /// <summary>
        /// Voice used only by this class's own SpeakTextSound and SpeakSoundfile; the decoders and
        /// reminders speak through SYS_Library.CSoundTTS.
        /// </summary>
        DotNetSpeech.SpVoice m_SpVoice;
        DotNetSpeech.SpeechVoiceSpeakFlags m_svsf;
        /// <summary>
        /// Seconds read from tb_sysparam; a treat row older than this is flagged Y, and an open
        /// call whose last reminder is older than this is announced again.
        /// </summary>
        int m_nReminderTime;

        //macheine type 
        List<CallMessageItem> m_listCallMessageItem;
        /// <summary>
        /// Open calls still waiting; it holds the same CallMessageItem objects as
        /// m_listCallMessageItem, so field edits through one list show in the other, while removals
        /// and sorting affect only the list they are done on.
        /// </summary>
        List<CallMessageItem> m_listReminder;
        /// <summary>
        /// Flipped after every column sort, so the next click reverses direction.
        /// </summary>
        bool m_bcallMessageSortType;
        bool m_bTreatSortType;
        /// <summary>
        /// True while gridMessage_Sorting reorders the list; both refresh methods return early
        /// while it is set.
        /// </summary>
        bool m_bIsSorting;

        /// <summary>
        /// Counts 500 ms ticks; TimerTick runs ReminderMessage when it exceeds 5, that is on every
        /// sixth tick, about every 3 s.
        /// </summary>
        ushort m_uReminderTime;

        /// <summary>
        /// Score bands from tb_grade, chained into contiguous ranges by GetGradeList and searched
        /// by GetGrade.
        /// </summary>
        List<SYS_Library.CScore_Item> m_listGradeItem;
        /// <summary>
        /// Rows of tb_tabledata with member details, searched linearly by table number.
        /// </summary>
        List<TableItem> m_listTableItem;

        /// <summary>
        /// One row per table with an active call, bound to gridMessageTreat; AddTreatDataToList
        /// keeps a table from getting a second row.
        /// </summary>
        List<CTreatMSG> m_listTreatDataGrid;
        /// <summary>
        /// Per-table history of treat messages, capped at 100 entries each, shown by the detail
        /// dialog.
        /// </summary>
        List<CTreatMSG>[] m_listTreatTableMSG;

        // speech param
        int m_nSpeechType;
        /// <summary>
        /// File played instead of text-to-speech when m_nSpeechType is 1; when it is empty nothing
        /// plays.
        /// </summary>
        string m_strSoundFile;
        int m_nVolume;
        /// <summary>
        /// Rate table indexed by m_nSpeed: 0, -3, -6, -9, so a configured speed of 2 gives rate -6.
        /// </summary>
        int[] m_szSpeed;
        /// <summary>
        /// Index into m_szSpeed read from the INI; a value outside 0 to 3 throws wherever speech is
        /// started.
        /// </summary>
        int m_nSpeed;
        /// <summary>
        /// Three slots written in the positions given by m_keycfg.m_szOrder and joined into the
        /// spoken sentence.
        /// </summary>
        string[] m_szTextSound;

        /// <summary>
        /// Callback signature the floating window uses to ask this control to end a table's call.
        /// </summary>
        public delegate void delegateRemoveMsg(int ntableno);
        delegateRemoveMsg m_removeMessage;
        /// <summary>
        /// Dictionary in use, chosen by ChangeLanguage from language and machine type; most
        /// captions and button texts read from it.
        /// </summary>
        Dictionary<string, object> m_dicLanguage;
        /// <summary>
        /// Set by ChangeLanguage and by the INI type in GetKeyShowTextParam; passed on to the table
        /// dialog and the report.
        /// </summary>
        int m_nMachineType;

        /// <summary>
        /// Tick counter that schedules TimerTick's periodic removal of closed calls.
        /// </summary>
        int m_nDeleteDatagrid;
        /// <summary>
        /// Callback passed by reference to the table management dialog; Init sets it to null.
        /// </summary>
        private SYS_Library.GetTableListDataEventHandler m_GetTableListDataEv;

        /// <summary>
        /// Sets no connection string or database type, so InitParam passes null for both to io_db.
        /// </summary>
        public CallMode()
        {
            Init();
        }
        public CallMode(string strDBServer, string strDBName, string strUser, string strPassword)
        {
            m_strDBType = "sqlserver";
            // SQL Server login with Integrated Security off, so the given user and password are
            // used.
            m_strConnection = "Data Source=" + strDBServer + ";Initial Catalog=" + strDBName + ";User ID=" + strUser + ";password=" + strPassword + ";Integrated Security=False";
            Init();
        }
        public CallMode(string strAccessFileName)
        {
            m_strDBType = "access";
            // Jet 4.0 OLE DB provider for an Access file; the path is also kept for the management
            // dialogs.
            m_strConnection = @"Provider=Microsoft.Jet.OLEDB.4.0;Data Source=" + strAccessFileName + @";Persist Security Info=False";
            m_strAccessFileName = strAccessFileName;
            Init();

        }
        // 获取超时时间
        void GetReminderTime()
        {
            // Reads the first row of tb_sysparam; with no rows m_nReminderTime keeps its current
            // value, which is 0 on first load.
            System.Data.DataTable datatbTable = new System.Data.DataTable();
            m_strSql = "select top 1 remindertime from  tb_sysparam ";
            m_io_db.exec_sql(ref datatbTable, m_strSql);

            if (datatbTable.Rows.Count > 0)
            {
                // The column must hold an integer; Convert.ToInt32 throws on other text.
                m_nReminderTime = Convert.ToInt32(datatbTable.Rows[0][0].ToString());
            }
        }


        //  设置access数据路径
        public Boolean ChangeDBParam(string strAccessFileName)
        {
            // Rewrites the connection fields first, then asks io_db to reconnect and returns
            // io_db's own result.
            m_strDBType = "access";
            m_strConnection = @"Provider=Microsoft.Jet.OLEDB.4.0;Data Source=" + strAccessFileName + @";Persist Security Info=False";
            m_strAccessFileName = strAccessFileName;

            return m_io_db.ChangeDBParam(m_strConnection);
        }
       
        //  关闭数据库连接
        public void CloseConnect()
        {
            m_io_db.CloseConnect();
        }
        // 从table列表中获取<table>对象
        TableItem GetTableItemFromList(int nTableNO)
        {
            // Linear search where the first match wins; null means the number is not configured,
            // and callers then go on without name or member.
            foreach(TableItem item in m_listTableItem )
            {
                if(item.tableno == nTableNO )
                {
                    return item;
                }
            }
            return null;
        }
        //  获取桌台表数据到list
        public void GetTableListData(string strObj="")
        {
            // Cleared first, so a reload replaces the list instead of appending to it.
            m_listTableItem.Clear();
            System.Data.DataTable datatable = new System.Data.DataTable();
            // The left join keeps tables without a member; membername then comes back empty.
            m_strSql = "select a.id,a.tableno,a.tablename,a.memberid,b.name as membername  from  (tb_tabledata as a) left join ( tb_member as b) on ( a.memberid = b.id)  order by a.id ";
            // The returned row count drives the loop, so it has to match the rows filled into
            // datatable.
            int nCount = m_io_db.exec_sql(ref datatable, m_strSql);

            if (datatable.Rows.Count > 0)
            {
                for (int i = 0; i < nCount; i++)
                {
                    TableItem item = new TableItem();
                    item.id = Convert.ToInt32(datatable.Rows[i][0].ToString());
                    item.tableno = Convert.ToInt32(datatable.Rows[i][1].ToString());
                    item.tablename = datatable.Rows[i][2].ToString();
                    // A null memberid prints as an empty string, so the field is left unset for
                    // tables without a member.
                    if ("" != datatable.Rows[i][3].ToString())
                    {
                        item.memberid = Convert.ToInt32(datatable.Rows[i][3].ToString());
                    }
                    item.membername = datatable.Rows[i][4].ToString();

                    m_listTableItem.Add(item);
                }
            }
        }

        // 获取语音设置
        public void GetSpeechConfig()
        {
            // Reads four keys from the [speech] section of the system INI into one shared buffer;
            // an empty result leaves the field as it is, so Init's defaults of type 0, volume 100
            // and speed 0 survive a missing key.
            StringBuilder Value = new StringBuilder(256);
            GetPrivateProfileString("speech", "type", "", Value, 50, SYS_Library.CSysCfg.GetINIPath());
            if ("" != Value.ToString())
            {
                m_nSpeechType = Convert.ToInt32(Value.ToString());
            }
            GetPrivateProfileString("speech", "soundfile", "", Value, 256, SYS_Library.CSysCfg.GetINIPath());
            if ("" != Value.ToString())
            {
                m_strSoundFile = Value.ToString();
            }

            GetPrivateProfileString("speech", "volume", "", Value, 100, SYS_Library.CSysCfg.GetINIPath());
            if ("" != Value.ToString())
            {
                m_nVolume = Convert.ToInt32(Value.ToString());
            }
            GetPrivateProfileString("speech", "speed", "", Value, 100, SYS_Library.CSysCfg.GetINIPath());
            if ("" != Value.ToString())
            {
                m_nSpeed = Convert.ToInt32(Value.ToString());
            }
        }
        
                   
        //获取语音文字键参数
        public void GetKeyShowTextParam()
        {
            // Reads the six key texts and the attention text from the key INI, using localized XML
            // values as defaults, then the three order ranks and the machine type, and finally
            // derives the slot order for the spoken sentence.
            StringBuilder Value = new StringBuilder(100);
            Dictionary<string, object> dictemp = new Dictionary<string, object> { };

            // Any failure, such as a missing XML file or non-numeric INI value, is swallowed,
            // keeping whatever was read before it.
            try
            {
                string strfile = "";
                // Only languages 0 and 1 have a file; any other value leaves strfile empty.
                if (0 == m_nLanguage)
                {
                    strfile = String.Format(@"{0}\language\callmode.zh.cn.xml", SYS_Library.CSysCfg.GetModePath());
                }
                else if (1 == m_nLanguage)
                {
                    strfile = String.Format(@"{0}\language\callmode.en.us.xml", SYS_Library.CSysCfg.GetModePath());
                }

                XmlToDictionary.XmlToDictionary.GetResourceFromXML(strfile, "DF_key1_value;DF_key2_value;DF_key3_value;DF_key4_value;DF_key5_value;DF_key6_value;DF_Attention", ref dictemp, ';');

                // The XML value is the GetPrivateProfileString default, so a key missing from the
                // INI falls back to the localized text.
                GetPrivateProfileString("machine_C1", "key1", XmlToDictionary.XmlToDictionary.GetValuesFromDictionary("DF_key1_value", dictemp).ToString(), Value, 100, CKeyCfg.FILENAME);
                m_keycfg.m_strKeyWord[0] = Value.ToString();
                GetPrivateProfileString("machine_C1", "key2", XmlToDictionary.XmlToDictionary.GetValuesFromDictionary("DF_key2_value", dictemp).ToString(), Value, 100, CKeyCfg.FILENAME);
                m_keycfg.m_strKeyWord[1] = Value.ToString();
                GetPrivateProfileString("machine_C1", "key3", XmlToDictionary.XmlToDictionary.GetValuesFromDictionary("DF_key3_value", dictemp).ToString(), Value, 100, CKeyCfg.FILENAME);
                m_keycfg.m_strKeyWord[2] = Value.ToString();
                GetPrivateProfileString("machine_C1", "key4", XmlToDictionary.XmlToDictionary.GetValuesFromDictionary("DF_key4_value", dictemp).ToString(), Value, 100, CKeyCfg.FILENAME);
                m_keycfg.m_strKeyWord[3] = Value.ToString();
                GetPrivateProfileString("machine_C1", "key5", XmlToDictionary.XmlToDictionary.GetValuesFromDictionary("DF_key5_value", dictemp).ToString(), Value, 100, CKeyCfg.FILENAME);
                m_keycfg.m_strKeyWord[4] = Value.ToString();
                GetPrivateProfileString("machine_C1", "key6", XmlToDictionary.XmlToDictionary.GetValuesFromDictionary("DF_key6_value", dictemp).ToString(), Value, 100, CKeyCfg.FILENAME);
                m_keycfg.m_strKeyWord[5] = Value.ToString();
                GetPrivateProfileString("machine_C1", "attention", XmlToDictionary.XmlToDictionary.GetValuesFromDictionary("DF_Attention", dictemp).ToString(), Value, 100, CKeyCfg.FILENAME);
                m_keycfg.m_strAttention = Value.ToString();
                // The order and type keys have no default; an empty read keeps the previous
                // number.
                GetPrivateProfileString("machine_C1", "attentionorder", "", Value, 100, CKeyCfg.FILENAME);
                if ("" != Value.ToString())
                {
                    m_keycfg.m_nAttentionOrder = Convert.ToInt32(Value.ToString());
                }
                GetPrivateProfileString("machine_C1", "tablenameorder", "", Value, 100, CKeyCfg.FILENAME);
                if ("" != Value.ToString())
                {
                    m_keycfg.m_nTableNameOrder = Convert.ToInt32(Value.ToString());
                }
                GetPrivateProfileString("machine_C1", "demandorder", "", Value, 100, CKeyCfg.FILENAME);
                if ("" != Value.ToString())
                {
                    m_keycfg.m_nDemandOrder = Convert.ToInt32(Value.ToString());
                }
                GetPrivateProfileString("machine_C1", "type", "", Value, 100, CKeyCfg.FILENAME);
                if ("" != Value.ToString())
                {
                    // The INI type also sets m_nMachineType, which overrides whatever
                    // ChangeLanguage stored before this call.
                    m_keycfg.m_nType = Convert.ToInt32(Value.ToString());
                    m_nMachineType = m_keycfg.m_nType;
                }

                // For any three ranks the three Order methods return a permutation of 0, 1, 2, so
                // every m_szTextSound slot gets written. Ranks 1, 2, 3 give slots 0, 1, 2;
                // attention 3, table name 1, demand 2 give 2, 0, 1.
                m_keycfg.m_szOrder[0] = OrderONE(m_keycfg.m_nAttentionOrder, m_keycfg.m_nTableNameOrder, m_keycfg.m_nDemandOrder);
                m_keycfg.m_szOrder[1] = OrderTWO(m_keycfg.m_nAttentionOrder, m_keycfg.m_nTableNameOrder, m_keycfg.m_nDemandOrder);
                m_keycfg.m_szOrder[2] = OrderTHREE(m_keycfg.m_nAttentionOrder, m_keycfg.m_nTableNameOrder, m_keycfg.m_nDemandOrder);
            }
            catch (Exception)
            {
            }
        }

        //  获取机器类型
        public int GetMachineType()
        {
            return m_nMachineType;
        }
        /// <summary>
        /// Slot of the attention text: 0 when it is smallest or tied for smallest, 2 when strictly
        /// largest, otherwise 1.
        /// </summary>
        int OrderONE(int nAttention, int nTableName, int nDemand) 
        {
            int nRet = -1;
            if(nAttention <= nTableName && nAttention <= nDemand )
            {
                nRet = 0;
            }
            else if(nAttention > nTableName && nAttention > nDemand )
            {
                nRet = 2;
            }
            else
            {
                nRet = 1;
            }
	
	    return nRet;
        }
        /// <summary>
        /// Slot of the table name: 0 when strictly below attention and not above demand, 2 when not
        /// below attention and strictly above demand, otherwise 1. The mix of strict and non-strict
        /// tests breaks ties, so 1, 1, 1 gives 0, 1, 2 across the three methods.
        /// </summary>
        int OrderTWO(int nAttention, int nTableName, int nDemand) 
        {
            int nRet = -1;
            if ( nTableName < nAttention && nTableName <= nDemand )
            {
                nRet = 0;
            }
            else if ( nTableName >= nAttention && nTableName > nDemand )
            {
                nRet = 2;
            }
            else
            {
                nRet = 1;
            }
            return nRet;
        }
         /// <summary>
         /// Slot of the demand text: 0 only when strictly below both others, 2 when not below
         /// either, otherwise 1.
         /// </summary>
         int OrderTHREE(int nAttention, int nTableName, int nDemand)  
        {
            int nRet = -1;
            if ( nDemand < nAttention && nDemand < nTableName )
            {
                nRet = 0;
            }
            else if ( nDemand >= nAttention && nDemand >= nTableName )
            {
                nRet = 2;
            }
            else
            {
                nRet = 1;
            }
            return nRet;
        }
        /// <summary>
        /// Win32 INI access; GetPrivateProfileString copies the stored value, or the default when
        /// the key is missing, into the buffer, truncated to fit size.
        /// </summary>
        [DllImport("kernel32")]
        private static extern long WritePrivateProfileString(string section, string key, string val, string settingIniPath);
        [DllImport("kernel32")]
        private static extern int GetPrivateProfileString(string section, string key, string def, StringBuilder retVal, int size, string settingIniPath); 

        /// <summary>
        /// Sets captions from m_DictionaryLanguage[nIndex]; ChangeLanguage uses the dictionary
        /// overload below, which also labels btMember and btTable.
        /// </summary>
        void ShowControlTitle(int nIndex = 0)
        {
            m_strWaiterNote = XmlToDictionary.XmlToDictionary.GetValuesFromDictionary("SP_Service_Message", m_DictionaryLanguage[nIndex]).ToString();
            m_strNO = XmlToDictionary.XmlToDictionary.GetValuesFromDictionary("SP_Service_NO", m_DictionaryLanguage[nIndex]).ToString();
            string strText = XmlToDictionary.XmlToDictionary.GetValuesFromDictionary("btMenu", m_DictionaryLanguage[nIndex]).ToString();
            btMenu.Content = strText; 
            strText = XmlToDictionary.XmlToDictionary.GetValuesFromDictionary("btUp", m_DictionaryLanguage[nIndex]).ToString();
            btUp.Content = strText;
            strText = XmlToDictionary.XmlToDictionary.GetValuesFromDictionary("btDown", m_DictionaryLanguage[nIndex]).ToString();
            btDown.Content = strText;
            strText = XmlToDictionary.XmlToDictionary.GetValuesFromDictionary("btBack", m_DictionaryLanguage[nIndex]).ToString();
            btBack.Content = strText;
            strText = XmlToDictionary.XmlToDictionary.GetValuesFromDictionary("btGrade", m_DictionaryLanguage[nIndex]).ToString();
            btGrade.Content = strText;
            strText = XmlToDictionary.XmlToDictionary.GetValuesFromDictionary("btReport", m_DictionaryLanguage[nIndex]).ToString();
            btReport.Content = strText;

            strText = XmlToDictionary.XmlToDictionary.GetValuesFromDictionary("GB_Treat", m_DictionaryLanguage[nIndex]).ToString();
            groupBoxTreat.Header = strText;

            groupBoxTreat.Header = XmlToDictionary.XmlToDictionary.GetValuesFromDictionary("GB_Treat", m_DictionaryLanguage[nIndex]).ToString();
            // Column 0 of each grid gets no header here; headers start at index 1, so the XAML
            // column order must match these keys.
            gridMessageTreat.Columns[1].Header = XmlToDictionary.XmlToDictionary.GetValuesFromDictionary("DG_Treat_tableno", m_DictionaryLanguage[nIndex]).ToString();
            gridMessageTreat.Columns[2].Header = XmlToDictionary.XmlToDictionary.GetValuesFromDictionary("DG_Treat_tablename", m_DictionaryLanguage[nIndex]).ToString();
            gridMessageTreat.Columns[3].Header = XmlToDictionary.XmlToDictionary.GetValuesFromDictionary("DG_Treat_calltimes", m_DictionaryLanguage[nIndex]).ToString();
            gridMessageTreat.Columns[4].Header = XmlToDictionary.XmlToDictionary.GetValuesFromDictionary("DG_Treat_calldemand", m_DictionaryLanguage[nIndex]).ToString();
            gridMessageTreat.Columns[5].Header = XmlToDictionary.XmlToDictionary.GetValuesFromDictionary("DG_Treat_begintime", m_DictionaryLanguage[nIndex]).ToString();
            gridMessageTreat.Columns[6].Header = XmlToDictionary.XmlToDictionary.GetValuesFromDictionary("DG_Treat_calltime", m_DictionaryLanguage[nIndex]).ToString();
            gridMessageTreat.Columns[7].Header = XmlToDictionary.XmlToDictionary.GetValuesFromDictionary("DG_Treat_waiter", m_DictionaryLanguage[nIndex]).ToString();

            groupBoxMessage.Header = XmlToDictionary.XmlToDictionary.GetValuesFromDictionary("GB_Message", m_DictionaryLanguage[nIndex]).ToString();
            gridMessage.Columns[1].Header = XmlToDictionary.XmlToDictionary.GetValuesFromDictionary("DG_Message_tableno", m_DictionaryLanguage[nIndex]).ToString();
            gridMessage.Columns[2].Header = XmlToDictionary.XmlToDictionary.GetValuesFromDictionary("DG_Message_tablename", m_DictionaryLanguage[nIndex]).ToString();
            gridMessage.Columns[3].Header = XmlToDictionary.XmlToDictionary.GetValuesFromDictionary("DG_Message_demandnow", m_DictionaryLanguage[nIndex]).ToString();
            gridMessage.Columns[4].Header = XmlToDictionary.XmlToDictionary.GetValuesFromDictionary("DG_Message_calltimes", m_DictionaryLanguage[nIndex]).ToString();
            gridMessage.Columns[5].Header = XmlToDictionary.XmlToDictionary.GetValuesFromDictionary("DG_Message_begintime", m_DictionaryLanguage[nIndex]).ToString();
            gridMessage.Columns[6].Header = XmlToDictionary.XmlToDictionary.GetValuesFromDictionary("DG_Message_lasttime", m_DictionaryLanguage[nIndex]).ToString();
            gridMessage.Columns[7].Header = XmlToDictionary.XmlToDictionary.GetValuesFromDictionary("DG_Message_overtime", m_DictionaryLanguage[nIndex]).ToString();
            gridMessage.Columns[8].Header = XmlToDictionary.XmlToDictionary.GetValuesFromDictionary("DG_Message_totaltime", m_DictionaryLanguage[nIndex]).ToString();
            gridMessage.Columns[9].Header = XmlToDictionary.XmlToDictionary.GetValuesFromDictionary("DG_Message_score", m_DictionaryLanguage[nIndex]).ToString();
            gridMessage.Columns[10].Header = XmlToDictionary.XmlToDictionary.GetValuesFromDictionary("DG_Message_grade", m_DictionaryLanguage[nIndex]).ToString();
            gridMessage.Columns[11].Header = XmlToDictionary.XmlToDictionary.GetValuesFromDictionary("DG_Message_membername", m_DictionaryLanguage[nIndex]).ToString();

            checkFloat.Content = XmlToDictionary.XmlToDictionary.GetValuesFromDictionary("checkBoxFloat", m_DictionaryLanguage[nIndex]).ToString();
            btSetting.Content = XmlToDictionary.XmlToDictionary.GetValuesFromDictionary("ParamSetting", m_DictionaryLanguage[nIndex]).ToString();
            checkFloat.IsChecked = m_bCKFloating;

            if (0 == m_nLanguage)
            {
                // Only language 0 switches the label font; other languages keep the font already
                // set.
                lbMessage.FontFamily = new FontFamily("SimSun");
            }
        }
        /// <summary>
        /// Same captions as the index overload but taken from the given dictionary, so the
        /// machine-type specific set can be used.
        /// </summary>
        void ShowControlTitle(Dictionary<string, object> dic)
        {
            m_strWaiterNote = XmlToDictionary.XmlToDictionary.GetValuesFromDictionary("SP_Service_Message", dic).ToString();
            m_strNO = XmlToDictionary.XmlToDictionary.GetValuesFromDictionary("SP_Service_NO", dic).ToString();
            string strText = XmlToDictionary.XmlToDictionary.GetValuesFromDictionary("btMenu", dic).ToString();
            btMenu.Content = strText;
            strText = XmlToDictionary.XmlToDictionary.GetValuesFromDictionary("btUp", dic).ToString();
            btUp.Content = strText;
            strText = XmlToDictionary.XmlToDictionary.GetValuesFromDictionary("btDown", dic).ToString();
            btDown.Content = strText;
            strText = XmlToDictionary.XmlToDictionary.GetValuesFromDictionary("btBack", dic).ToString();
            btBack.Content = strText;
            strText = XmlToDictionary.XmlToDictionary.GetValuesFromDictionary("btGrade", dic).ToString();
            btGrade.Content = strText;
            strText = XmlToDictionary.XmlToDictionary.GetValuesFromDictionary("btReport", dic).ToString();
            btReport.Content = strText;

            strText = XmlToDictionary.XmlToDictionary.GetValuesFromDictionary("GB_Treat", dic).ToString();
            groupBoxTreat.Header = strText;

            groupBoxTreat.Header = XmlToDictionary.XmlToDictionary.GetValuesFromDictionary("GB_Treat", dic).ToString();
            gridMessageTreat.Columns[1].Header = XmlToDictionary.XmlToDictionary.GetValuesFromDictionary("DG_Treat_tableno", dic).ToString();
            gridMessageTreat.Columns[2].Header = XmlToDictionary.XmlToDictionary.GetValuesFromDictionary("DG_Treat_tablename", dic).ToString();
            gridMessageTreat.Columns[3].Header = XmlToDictionary.XmlToDictionary.GetValuesFromDictionary("DG_Treat_calltimes", dic).ToString();
            gridMessageTreat.Columns[4].Header = XmlToDictionary.XmlToDictionary.GetValuesFromDictionary("DG_Treat_calldemand", dic).ToString();
            gridMessageTreat.Columns[5].Header = XmlToDictionary.XmlToDictionary.GetValuesFromDictionary("DG_Treat_begintime", dic).ToString();
            gridMessageTreat.Columns[6].Header = XmlToDictionary.XmlToDictionary.GetValuesFromDictionary("DG_Treat_calltime", dic).ToString();
            gridMessageTreat.Columns[7].Header = XmlToDictionary.XmlToDictionary.GetValuesFromDictionary("DG_Treat_waiter", dic).ToString();

            groupBoxMessage.Header = XmlToDictionary.XmlToDictionary.GetValuesFromDictionary("GB_Message", dic).ToString();
            gridMessage.Columns[1].Header = XmlToDictionary.XmlToDictionary.GetValuesFromDictionary("DG_Message_tableno", dic).ToString();
            gridMessage.Columns[2].Header = XmlToDictionary.XmlToDictionary.GetValuesFromDictionary("DG_Message_tablename", dic).ToString();
            gridMessage.Columns[3].Header = XmlToDictionary.XmlToDictionary.GetValuesFromDictionary("DG_Message_demandnow", dic).ToString();
            gridMessage.Columns[4].Header = XmlToDictionary.XmlToDictionary.GetValuesFromDictionary("DG_Message_calltimes", dic).ToString();
            gridMessage.Columns[5].Header = XmlToDictionary.XmlToDictionary.GetValuesFromDictionary("DG_Message_begintime", dic).ToString();
            gridMessage.Columns[6].Header = XmlToDictionary.XmlToDictionary.GetValuesFromDictionary("DG_Message_lasttime", dic).ToString();
            gridMessage.Columns[7].Header = XmlToDictionary.XmlToDictionary.GetValuesFromDictionary("DG_Message_overtime", dic).ToString();
            gridMessage.Columns[8].Header = XmlToDictionary.XmlToDictionary.GetValuesFromDictionary("DG_Message_totaltime", dic).ToString();
            gridMessage.Columns[9].Header = XmlToDictionary.XmlToDictionary.GetValuesFromDictionary("DG_Message_score", dic).ToString();
            gridMessage.Columns[10].Header = XmlToDictionary.XmlToDictionary.GetValuesFromDictionary("DG_Message_grade", dic).ToString();
            gridMessage.Columns[11].Header = XmlToDictionary.XmlToDictionary.GetValuesFromDictionary("DG_Message_membername", dic).ToString();

            checkFloat.Content = XmlToDictionary.XmlToDictionary.GetValuesFromDictionary("checkBoxFloat", dic).ToString();
            btSetting.Content = XmlToDictionary.XmlToDictionary.GetValuesFromDictionary("ParamSetting", dic).ToString();
            checkFloat.IsChecked = m_bCKFloating;

            // Only this overload labels the member and table buttons.
            btMember.Content = XmlToDictionary.XmlToDictionary.GetValuesFromDictionary("btMember", dic).ToString();
            btTable.Content = XmlToDictionary.XmlToDictionary.GetValuesFromDictionary("btTable", dic).ToString();

            if (0 == m_nLanguage)
            {
                lbMessage.FontFamily = new FontFamily("SimSun");
            }
        }
        /// <summary>
        /// Machine type 1 selects the _h dictionary set and any other type the standard set; the
        /// control is relabelled and key texts reloaded, because their defaults depend on the
        /// language. A language index outside the arrays throws inside the try and is swallowed,
        /// with m_nLanguage and m_nMachineType already changed but the old captions kept.
        /// </summary>
        public void ChangeLanguage(int nLanguage = 0, int nType = 0)
        {
            try
            {
                m_nLanguage = nLanguage;
                m_nMachineType = nType;

                if( 1 == nType)
                {
                    m_dicLanguage = m_DictionaryLanguage_h[m_nLanguage]; 
                }
                else
                {
                    m_dicLanguage = m_DictionaryLanguage[m_nLanguage]; 
                }

                ShowControlTitle(m_dicLanguage);

                // This may reset m_nMachineType from the INI type, overriding nType.
                GetKeyShowTextParam();
            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// Builds the key list and fills slots 0 and 1 of both dictionary arrays from the zh.cn and
        /// en.us files, standard and _h; slot 2 of each stays empty.
        /// </summary>
        void LanguageKeys()
        {
            m_nLanguage = 0;
            m_strLanguageKeys = "btMenu;btUp;btDown;btBack;btGrade;btReport;GB_Treat;"
                + "DG_Treat_tableno;DG_Treat_calldemand;DG_Treat_calltime;"
                + "GB_Message;DG_Message_tableno;DG_Message_demandnow;DG_Message_calltimes;DG_Message_begintime;DG_Message_lasttime;"
                + "DG_Message_overtime;DG_Message_totaltime;DG_Message_grade;"
                + "SP_Service_Message;SP_Service_NO;"
                + "SET_SCORE_lbName;"
                + "SET_SCORE_lbMinTime;"
                + "SET_SCORE_lbMaxTime;"
                + "SET_SCORE_lbScore;"
                + "SET_SCORE_btClean;"
                + "SET_SCORE_btAdd;"
                + "SET_SCORE_btEdit;"
                + "SET_SCORE_btDel;"
                + "SET_SCORE_dgId;"
                + "SET_SCORE_dgName;"
                + "SET_SCORE_dgMinTime;"
                + "SET_SCORE_dgMaxTime;"
                + "SET_SCORE_dgScore;"
                + "SET_SCORE_gbList;"
                + "SET_SCORE_msgAddSuccess;"
                + "SET_SCORE_msgAddFail;"
                + "SET_SCORE_msgEditSuccess;"
                + "SET_SCORE_msgEditFail;"
                + "SET_SCORE_msgDelMsg;"
                + "SET_SCORE_msgDelSuccess;"
                + "SET_SCORE_msgDelFail;"
                + "gbReminderTime;"
                + "lbReminderTime;"
                + "btSetReminderTime;DG_Message_score;"
                + "btReportDetailed;btReportSummary;"
                + "DG_Message_membername;"
                + "checkBoxFloat;DG_Treat_tablename;"
                + "DG_Treat_calltimes;DG_Treat_begintime;"
                + "DG_Message_tablename;TreatDetailed;"
                + "DG_Treat_waiter;DG_Treat_btDetailed;"
                + "ScoreGrade;Report;"
                + "MSG_inputallinfo;msg_dlgYes;msg_dlgNo;"
                + "ParamSetting;ParamSettingTitle;gbAttention;lbAttention;"
                + "COM_groupboxKey;COM_groupboxKey1;COM_groupboxKey2;COM_groupboxKey3;"
                + "COM_groupboxKey4;COM_groupboxKey5;COM_groupboxKey6;COM_btOk;"
                + "DF_key1_value;DF_key2_value;DF_key3_value;DF_key4_value;DF_key5_value;DF_key6_value;"
                + "lbAttentionOrder;lbTableNameOrder;lbDemandOrder;lbType;comboboxType1;comboboxType2;DF_Attention;"
                + "gbTextOrder;btMember;btTable;btRemove"
                ;

            // Every slot gets an empty dictionary first, so a failed load leaves lookups against
            // an empty dictionary, not a null one.
            m_DictionaryLanguage = new Dictionary<string, object>[m_nDictionaryCount];
            m_DictionaryLanguage_h = new Dictionary<string, object>[m_nDictionaryCount];

            for (int i = 0; i < m_nDictionaryCount; i++)
            {
                m_DictionaryLanguage[i] = new Dictionary<string, object> { };
                m_DictionaryLanguage_h[i] = new Dictionary<string, object> { };
            }
            m_dicLanguage = m_DictionaryLanguage[0];
            m_nMachineType = 0;
            // A failure shows its message and skips the files after it.
            try
            {
                string strfile;
                //  0 标准
                strfile = String.Format(@"{0}\language\callmode.zh.cn.xml", SYS_Library.CSysCfg.GetModePath());
                XmlToDictionary.XmlToDictionary.GetResourceFromXML(strfile, m_strLanguageKeys, ref m_DictionaryLanguage[0], ';');

                //  1 标准
                strfile = String.Format(@"{0}\language\callmode.en.us.xml", SYS_Library.CSysCfg.GetModePath());
                XmlToDictionary.XmlToDictionary.GetResourceFromXML(strfile, m_strLanguageKeys, ref m_DictionaryLanguage[1], ';');

                //  0 畅
                strfile = String.Format(@"{0}\language\callmode_h.zh.cn.xml", SYS_Library.CSysCfg.GetModePath());
                XmlToDictionary.XmlToDictionary.GetResourceFromXML(strfile, m_strLanguageKeys, ref m_DictionaryLanguage_h[0], ';');

                //  1 畅
                strfile = String.Format(@"{0}\language\callmode_h.en.us.xml", SYS_Library.CSysCfg.GetModePath());
                XmlToDictionary.XmlToDictionary.GetResourceFromXML(strfile, m_strLanguageKeys, ref m_DictionaryLanguage_h[1], ';');
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }
        public void Fini()
        {
            // Both timers stop before the connection closes, so no later tick reaches a closed
            // connection through the handlers.
            m_dtGetDataTimer.Stop();
            m_dtRefTreatColorTimer.Stop();
            //  关闭数据库连接
            m_io_db.CloseConnect();
        }
        /// <summary>
        /// Creates the voice, both timers, the database helper and the two DataTables.
        /// </summary>
        void InitParam()
        {
            m_SpVoice = new DotNetSpeech.SpVoice();
            m_bHaveEv = false;

            //  初始化更新时间
            m_dtGetDataTimer = new DispatcherTimer();
            m_dtGetDataTimer.Tick += new EventHandler(TimerTick);
            m_dtGetDataTimer.Interval = new TimeSpan(0, 0, 0, 0, 500);

            // The helper is created before the timer starts; ticks are raised on the dispatcher
            // that is running Init, so they wait until Init returns.
            m_io_db = new io_db(m_strConnection, m_strDBType);

            m_dtGetDataTimer.Start();
            m_uTimes = 0;
            m_bShow = true;

            //  datagrid 颜色更新时间
            m_dtRefTreatColorTimer = new DispatcherTimer();
            // One timer drives both recolour handlers, the treat grid first and then the message
            // grid.
            m_dtRefTreatColorTimer.Tick += new EventHandler(dgTreatMessageRefColorTimerTick);
            m_dtRefTreatColorTimer.Tick += new EventHandler(dgMessageRefColorTimerTick);
            m_dtRefTreatColorTimer.Interval = new TimeSpan(0, 0, 0, 0, 3000);
            m_dtRefTreatColorTimer.Start();

            // Column layout of the two DataTables, all typed as string.
            m_datatbTreatGrid = new System.Data.DataTable();
            m_datatbTreatGrid.Columns.Add(new DataColumn("msg", typeof(string)));
            m_datatbTreatGrid.Columns.Add(new DataColumn("tableno", typeof(string)));
            m_datatbTreatGrid.Columns.Add(new DataColumn("calldemand", typeof(string)));
            m_datatbTreatGrid.Columns.Add(new DataColumn("calltime", typeof(string)));

            m_datatbMessageGrid = new System.Data.DataTable();
            m_datatbMessageGrid.Columns.Add(new DataColumn("msg", typeof(string)));
            m_datatbMessageGrid.Columns.Add(new DataColumn("tableno", typeof(string)));
            m_datatbMessageGrid.Columns.Add(new DataColumn("demandnow", typeof(string)));
            m_datatbMessageGrid.Columns.Add(new DataColumn("calltimes", typeof(string)));
            m_datatbMessageGrid.Columns.Add(new DataColumn("begintime", typeof(string)));
            m_datatbMessageGrid.Columns.Add(new DataColumn("lasttime", typeof(string)));
            m_datatbMessageGrid.Columns.Add(new DataColumn("overtime", typeof(string)));
            m_datatbMessageGrid.Columns.Add(new DataColumn("totaltime", typeof(string)));
            m_datatbMessageGrid.Columns.Add(new DataColumn("grade", typeof(string)));
        }

        // 转义SQL字符串中的单引号
        static string SqlText(string strValue)
        {
            // Doubles single quotes so a value can sit inside a quoted SQL literal: it's becomes
            // it''s. Null stays null, and string.Format then prints it as empty.
            return null == strValue ? null : strValue.Replace("'", "''");
        }

        //  添加来呼消息
        void AddCallMessage(CCallMessage msg, TableItem tableitem)
        {
            // Copies a call into a new item, adds member data when the table is known, and puts
            // that one object at the front of the display list, newest first, and at the end of
            // the reminder list.
            CallMessageItem item = new CallMessageItem();

            item.msg = msg.strmsg;
            item.tableno = msg.strtableno;
            item.demandnow = msg.demandnow;
            item.calltimes = msg.calltimes;
            item.begintime = msg.begintime;
            item.lasttime = msg.lasttime;
            item.overtime = msg.overtime;
            item.totaltime = msg.totaltime;
            // Reminder timing starts at the call time, so the first reminder can come
            // m_nReminderTime seconds after the call.
            item.lastremindertime = msg.lastremindertime;
            item.score = msg.score;
            item.grade = msg.grade;
            item.tablename = msg.strtablename;
            item.remindertimes = 0;
            item.strSoundText = msg.strSoundText;
            item.ntableno = msg.ntableno;
            item.nEvent = msg.nEvent;
            if (null != tableitem)
            {
                item.memberid = tableitem.memberid;
                item.membername = tableitem.membername;
            }

            m_listCallMessageItem.Insert(0,item);	// 添加到最前
            m_listReminder.Add(item);
        }

        //  添加来呼消息
        void AddCallMessage(CTreatMSG msg, TableItem tableitem)
        {
            // Builds a new open call with calltimes 1, inserts it into tb_callmessage with oflag
            // 0, then adds it to the in-memory lists through the other overload.
            CCallMessage item = new CCallMessage();
            
            item.ntableno = msg.ntableno;
            item.strtableno = msg.strtableno;
            item.demandnow = msg.strcalldemand;
            item.begintime = msg.strcalltime;
            item.lasttime = msg.strcalltime;
            item.lastremindertime = msg.strcalltime;
            item.strtablename = msg.strtablename;
            item.strSoundText = msg.strSoundText;
            item.overtime = "";

            item.calltimes = 1;
            item.totaltime = "";
            item.grade = "";
            item.ntableno = msg.ntableno;
            item.nEvent = msg.nEvent;

            if (null != tableitem)
            {
                // With a table record the insert also stores memberid, membername and tablenumber;
                // score is 0, and overtime and totaltime are null until the call closes.
                m_strSql = string.Format("insert into tb_callmessage([msg] ,[tableno],[demandnow],[calltimes],[begintime],[lasttime] ,[overtime] ,[totaltime] ,[grade],[memberid],[membername] ,[oflag],[tablenumber],[score],[soundtext] )  values('{0}','{1}','{2}',{3},'{4}','{5}',null,null,'{6}',{7},'{8}',{9},{10},0,'{11}')",
               "", SqlText(item.strtableno), SqlText(item.demandnow), item.calltimes, SqlText(item.begintime), SqlText(item.lasttime), SqlText(item.grade), tableitem.memberid, SqlText(tableitem.membername), 0, tableitem.tableno, SqlText(item.strSoundText));
            }
            else
            {
                // Without a table record memberid and oflag are 0, membername is the text 0 and
                // tablenumber is left out.
                m_strSql = string.Format("insert into tb_callmessage([msg] ,[tableno],[demandnow],[calltimes],[begintime],[lasttime] ,[overtime] ,[totaltime] ,[grade],[memberid],[membername] ,[oflag],[score],[soundtext] )  values('{0}','{1}','{2}',{3},'{4}','{5}',null,null,'{6}',{7},'{8}',{9},0,'{10}')",
                "", SqlText(item.strtableno), SqlText(item.demandnow), item.calltimes, SqlText(item.begintime), SqlText(item.lasttime), SqlText(item.grade), 0, 0, 0, SqlText(item.strSoundText));
            }
            // The database row is written before the in-memory item is added.
            m_io_db.exec_command(m_strSql);

            AddCallMessage(item, tableitem);
        }
        /// <summary>
        /// Setting ItemsSource to null and back makes the grid re-read the List, which raises no
        /// change notifications of its own; then the UI thread sleeps 10 ms.
        /// </summary>
        void RefreshDataGridData()
        {
            // Skipped while a column sort runs, so the grid is not rebound mid-sort.
            if (m_bIsSorting) return;
            gridMessageTreat.ItemsSource = null;
            gridMessageTreat.ItemsSource = m_listTreatDataGrid;
            Thread.Sleep(10);
        }

        // 删除消息
        void DeleteTreatMSG( int nTableNO )
        {
            // Walks backward so RemoveAt does not shift entries not yet visited; every row for the
            // table goes, not just the first.
            for( int i = m_listTreatDataGrid.Count - 1; i >=0; i-- )
            {
                CTreatMSG item = m_listTreatDataGrid[i];
                if( nTableNO == item.ntableno )
                {
                    m_listTreatDataGrid.RemoveAt(i);
                }
            }
            // Table 0 has no history slot, so only a positive number clears one.
            if (nTableNO > 0)
            {
                m_listTreatTableMSG[nTableNO - 1].Clear();
            }  
        }

        // 更新来呼消息的颜色
        void UpdateMessageFontColor()
        {
            // List item i is matched to grid row i, which holds only while the grid is bound to
            // this list in its current order; open calls with empty overtime turn red and closed
            // ones black.
            int i = 0;
            foreach (CallMessageItem item in m_listCallMessageItem)
            {
                string strOverTime = item.overtime;
                // ContainerFromItem returns null for rows not yet generated, such as rows scrolled
                // out of view, and those are skipped; if the grid has fewer items than the list,
                // Items[i] throws and the timer handler swallows it.
                DataGridRow row = gridMessage.ItemContainerGenerator.ContainerFromItem(gridMessage.Items[i]) as DataGridRow;
                SolidColorBrush brush;
                if ("" != strOverTime)
                {
                    brush = new SolidColorBrush(Colors.Black);
                }
                else
                {
                    brush = new SolidColorBrush(Colors.Red);
                }

                if (null != row)
                {
                    row.Foreground = brush;
                }

                i++;
            }
        }
        // 计算消息时差
        string CalculateTime(string strBeginTime, string strEndTime)
        {
            // Parses both strings as dates and returns the difference in whole seconds as text,
            // truncated toward zero: 12:00:00 to 12:01:30 gives 90. A reversed pair gives a
            // negative number, and an unparseable string throws.
            string strDifference = "";

            DateTime datetimeBeginTime = Convert.ToDateTime(strBeginTime);
            DateTime datetimeEndTime = Convert.ToDateTime(strEndTime);

            TimeSpan ts = datetimeEndTime - datetimeBeginTime;
            strDifference = ((int)ts.TotalSeconds).ToString();

            return strDifference;
        }
        /// <summary>
        /// Returns the score of the first band containing nSeconds, with min exclusive and max
        /// inclusive and 0 on either end meaning unbounded. With bands chained to 0-60 and 60-0, 60
        /// seconds falls in the first band and 61 in the second. With no match it returns 0 and
        /// leaves strName unchanged.
        /// </summary>
        int GetGrade( int nSeconds, ref string strName )
        {
            int nRet = 0;

            foreach( SYS_Library.CScore_Item item in m_listGradeItem)
            {
                if ((nSeconds > item.ntimemin || 0 == item.ntimemin) && (item.ntimemax >= nSeconds || 0 == item.ntimemax))
                {
                    nRet = item.score;
                    strName = item.name;
                    break;
                }
            }
            return nRet;
        }
        // 更新消息到数据库，oflag = 1时同时写入结束信息
        void UpdateCallMessageData(CCallMessage callmsg)
        {
            // Rows are matched on table number text, begin time and oflag 0, so only the
            // still-open record is updated; once oflag becomes 1 that row no longer matches.
            // Closing also writes overtime, totaltime, grade and score, while an open update
            // changes only demand, count, times, flag and sound text.
            if (1 == callmsg.oflag)
            {
                // The begin time appears twice: quoted as a value and wrapped in # as a Jet date
                // literal for the match.
                m_strSql = string.Format("update tb_callmessage set [demandnow]='{0}',[calltimes]={1},[begintime]='{2}',[lasttime]='{3}',[overtime]='{4}',[totaltime]='{5}',[grade]='{6}',[oflag]={7},[score]={8},[soundtext]='{9}' where tableno = '{10}' and begintime=#{11}# and oflag = 0 ",
                        SqlText(callmsg.demandnow), callmsg.calltimes, SqlText(callmsg.begintime), SqlText(callmsg.lasttime), SqlText(callmsg.overtime), SqlText(callmsg.totaltime), SqlText(callmsg.grade), callmsg.oflag, callmsg.score, SqlText(callmsg.strSoundText), SqlText(callmsg.strtableno), callmsg.begintime);
            }
            else
            {
                m_strSql = string.Format("update tb_callmessage set [demandnow]='{0}',[calltimes]={1},[begintime]='{2}',[lasttime]='{3}',[oflag]={4},[soundtext]='{5}' where tableno = '{6}' and begintime=#{7}# and oflag = 0 ",
                        SqlText(callmsg.demandnow), callmsg.calltimes, SqlText(callmsg.begintime), SqlText(callmsg.lasttime), callmsg.oflag, SqlText(callmsg.strSoundText), SqlText(callmsg.strtableno), callmsg.begintime);
            }
            m_io_db.exec_command(m_strSql);
        }
        /// <summary>
        /// Copies demand, count and last time onto every reminder entry whose table number text
        /// matches.
        /// </summary>
        void UpdateReminderMessage(CallMessageItem item)
        {
            foreach(CallMessageItem tempitem in m_listReminder)
            {
                if(tempitem.tableno == item.tableno )
                {
                    tempitem.demandnow = item.demandnow;
                    tempitem.calltimes = item.calltimes;
                    tempitem.lasttime = item.lasttime;
                }
            }
        }
        /// <summary>
        /// Works on the first open call for the table, matched by numeric number. Another key
        /// counts one more call; KEY5 closes it, computes and scores the duration, drops its
        /// reminder and clears the table's treat rows and history. Either way the list item and its
        /// tb_callmessage row are rewritten. With no open call KEY5 is ignored and any other key
        /// starts a new call.
        /// </summary>
        void ModCallMessage(CTreatMSG msg, TableItem tableitem)
        {
            CCallMessage item = new CCallMessage();
            item.nEvent = msg.nEvent;
            foreach (CallMessageItem callitem in m_listCallMessageItem)
            {
                // Closed calls stay in the list with oflag true and are skipped here.
                if (callitem.ntableno == msg.ntableno && false == callitem.oflag)
                {
                    item.calltimes = callitem.calltimes;
                    // The begin time comes from the list entry and is what UpdateCallMessageData
                    // uses to find the database row.
                    item.begintime = callitem.begintime;
                    item.demandnow = msg.strcalldemand;
                    item.lasttime = msg.strcalltime;
                    // The table number text stays as first recorded, not as in the incoming
                    // message.
                    item.strtableno = callitem.tableno;
                    item.strtablename = msg.strtablename;
                    item.strSoundText = msg.strSoundText;

                    // A call at 12:00:00 repeated twice has calltimes 3; a KEY5 at 12:02:05 keeps
                    // 3, sets totaltime to 125 and scores 125 seconds.
                    if (KEY5_COMMAND != msg.cEvent)
                    {
                        item.calltimes++;
                    }
                    else
                    {
                        callitem.oflag = true;
                        item.grade = "";
                        item.oflag = 1;
                        item.overtime = msg.strcalltime;
                        item.totaltime = CalculateTime(item.begintime, item.overtime);
                        // totaltime is whole-second text from CalculateTime, parsed back for
                        // GetGrade, which fills grade by reference.
                        item.score = GetGrade(Convert.ToInt32(item.totaltime), ref item.grade);

                        // 清除提醒
                        foreach (CallMessageItem reminder in m_listReminder)
                        {
                            if (reminder.tableno == item.strtableno)
                            {
                                // Removing inside the foreach works only because the loop breaks
                                // straight after; just the first reminder with that table text
                                // goes.
                                m_listReminder.Remove(reminder);
                                break;
                            }
                        }

                        // Without a table record the table's treat rows stay in
                        // m_listTreatDataGrid.
                        if (null != tableitem)
                        {
                            DeleteTreatMSG(tableitem.tableno);
                        }
                    }

                    // These writes land on the object shared with the reminder list and shown by
                    // the grid; the grid picks them up on its next rebind.
                    callitem.calltimes = item.calltimes;
                    callitem.demandnow = item.demandnow;
                    callitem.lasttime = item.lasttime;
                    callitem.overtime = item.overtime;
                    callitem.totaltime = item.totaltime;
                    callitem.grade = item.grade;
                    callitem.score = item.score;
                    callitem.tablename = item.strtablename;
                    callitem.strSoundText = item.strSoundText;
                    callitem.nEvent = item.nEvent;
                    UpdateCallMessageData(item);

                    return;
                }
            }

            if (KEY5_COMMAND == msg.cEvent)
            {//  第一次的结束呼叫不处理
                return;
            }

            item.strtableno = msg.strtableno;
            item.demandnow = msg.strcalldemand;
            item.begintime = msg.strcalltime;
            item.lasttime = msg.strcalltime;
            item.strSoundText = msg.strSoundText;

            item.overtime = "";
            item.calltimes = 1;
            item.totaltime = "";
            item.grade = "";
            item.ntableno = msg.ntableno;
            AddCallMessage(msg, tableitem);
        }
        void GenerateCallMessage(CTreatMSG msg, TableItem tableitem)
        {
            //  当前为空时直接添加
            if (m_listCallMessageItem.Count <= 0)
            {
                if (KEY5_COMMAND != msg.cEvent)
                {
                    AddCallMessage(msg, tableitem);
                }
            }
            else
            {
                ModCallMessage(msg, tableitem);
            }
        }   

        /// <summary>
        /// Keeps one grid row per table: a repeat updates that row and adds one to its count, a new
        /// table appends msg itself with count 1. Each non-KEY5 event also appends a copy to the
        /// table's history, dropping the oldest beyond 100; a KEY5 changes nothing here.
        /// </summary>
        void AddTreatDataToList(CTreatMSG msg)
        {
            Boolean bIsExits = false;

            // The history gets a separate copy, so later edits to the grid row do not alter past
            // entries.
            CTreatMSG item = new CTreatMSG();
            item.ntableno = msg.ntableno;
            item.calltimes = msg.calltimes;
            item.cEvent = msg.cEvent;
            item.strbegintime = msg.strbegintime;
            item.strbtname = msg.strbtname;
            item.strcalldemand = msg.strcalldemand;
            item.strcalltime = msg.strcalltime;
            item.strmsg = msg.strmsg;
            item.strtablename = msg.strtablename;
            item.strtableno = msg.strtableno;
            item.strbtname = msg.strbtname;

            if (KEY5_COMMAND != msg.cEvent)
            {
                foreach (CTreatMSG temp in m_listTreatDataGrid)
                {
                    if (temp.ntableno == msg.ntableno)
                    {
                        // strbegintime is kept, so the row still shows when the table first
                        // called.
                        temp.strtablename = msg.strtablename;
                        temp.strcalltime = msg.strcalltime;
                        temp.strcalldemand = msg.strcalldemand;
                        temp.cEvent = msg.cEvent;
                        temp.calltimes = temp.calltimes + 1;
                        bIsExits = true;
                        break;
                    }
                }

                if (false == bIsExits)
                {
                    // msg itself becomes the grid row, so the caller's object is changed here.
                    msg.calltimes = 1;
                    msg.strbegintime = msg.strcalltime;
                    m_listTreatDataGrid.Add(msg);
                }

                if (msg.ntableno > 0)
                {
                    m_listTreatTableMSG[msg.ntableno - 1].Add(item);
                    // The 101st entry evicts the oldest at index 0.
                    if (m_listTreatTableMSG[msg.ntableno - 1].Count > 100)
                    {
                        m_listTreatTableMSG[msg.ntableno - 1].RemoveAt(0);
                    }
                }
                bIsExits = false;
            }
        }
        // 添加接待消息
        void AddTreatMessage(CTreatMSG msg, TableItem tableitem)
        {
            // A configured table replaces the table number and waiter with stored values before
            // anything is recorded.
            if (null != tableitem)
            {
                msg.ntableno = tableitem.tableno;
                msg.strWaiter = tableitem.membername;
            }

            // Grid and history are updated first, then tb_treatmessage, then the call list; a KEY5
            // also gets a tb_treatmessage row.
            AddTreatDataToList(msg);

            // ntableno is written unquoted as a number; the text fields go through SqlText.
            m_strSql = string.Format("insert into tb_treatmessage(msg,tableno,tablename,calldemand,calltime) values('{0}',{1},'{2}','{3}','{4}')",
                SqlText(msg.strmsg),
                msg.ntableno,
                SqlText(msg.strtablename),
                SqlText(msg.strcalldemand),
                SqlText(msg.strcalltime)
                );

            m_io_db.exec_command(m_strSql);

            GenerateCallMessage(msg, tableitem);
        }
        /// <summary>
        /// Exceptions from recolouring, such as a grid shorter than the list, are swallowed.
        /// </summary>
        void dgMessageRefColorTimerTick(object sender, EventArgs e)
        {
            try
            {
                UpdateMessageFontColor();
            }
            catch (Exception)
            {

            }
        }
        /// <summary>
        /// Flags a treat row Y when more than m_nReminderTime seconds have passed since its first
        /// call and N otherwise, and refreshes its detail button caption in the current language;
        /// the grid is rebound only when some row is Y. With a 60 s setting, a row begun 61 s ago
        /// gets Y.
        /// </summary>
        void UpdateTreatFontColor()
        {
            DateTime datetimeNow = DateTime.Now;
            int nSeconds = 0;
            bool bRed = false;

            foreach (CTreatMSG item in m_listTreatDataGrid)
            {
                // An unparseable begin time throws and ends the loop, leaving later rows
                // unflagged.
                DateTime datetimeBegin = Convert.ToDateTime(item.strbegintime);

                TimeSpan ts = datetimeNow - datetimeBegin;
                nSeconds = (int)ts.TotalSeconds;

                item.strbtname = XmlToDictionary.XmlToDictionary.GetValuesFromDictionary("DG_Treat_btDetailed", m_dicLanguage).ToString();

                if (nSeconds > m_nReminderTime)
                {
                    item.strOflag = "Y";
                    bRed = true;

                }
                else
                {
                    item.strOflag = "N";
                }
            }
            if (bRed)
            {
                RefreshDataGridData();
            }

        }
        
        /// <summary>
        /// Exceptions from the treat recolour are swallowed, like in the message handler.
        /// </summary>
        void dgTreatMessageRefColorTimerTick(object sender, EventArgs e)
        {
            try
            {
                UpdateTreatFontColor();
            }
            catch (Exception)
            {

            }
        }
        /// <summary>
        /// Rotation index into m_listTreatDataGrid for the status label, shared with RemoveMessage.
        /// </summary>
        int m_nIdx = 0;
        /// <summary>
        /// Runs every 500 ms. With an event active and m_uTimes below 10 it alternates the label
        /// between text and blank; at 10 it shows the text steadily and ends the event. Once
        /// m_uTimes passes 10 it resets, picks the next table's text if m_bShow is set, and starts
        /// a new event, so one cycle is 11 ticks. Decoders set m_uTimes to 9, giving one blink step
        /// and then steady text.
        /// </summary>
        void TimerTick(object sender, EventArgs e)
        {
            if (m_bHaveEv)
            {
                if (m_uTimes < 10)
                {
                    if (m_bShow)
                    {
                        lbMessage.Content = m_lbText;
                    }
                    else
                    {
                        lbMessage.Content = "";
                    }
                    m_bShow = !m_bShow;
                }
                else
                {
                    lbMessage.Content = m_lbText;
                    // Ending the event here lets ReminderMessage announce again.
                    m_bHaveEv = false;
                }

                lbMessage.FontWeight = FontWeights.Bold;
            }
            // m_uTimes keeps counting with no event active, so a reset happens every 11 ticks
            // whatever else is going on.
            if (m_uTimes > 10)
            {
                m_uTimes = 0;

                if (m_bShow)
                {
                    if (m_listTreatDataGrid.Count > 0)
                    {
                        m_nIdx++;
                        // Increment then wrap: with three active tables the label cycles through
                        // indexes 1, 2, 0.
                        m_nIdx = m_nIdx % m_listTreatDataGrid.Count;
                        m_lbText = string.Format("{0}{1}", m_listTreatDataGrid[m_nIdx].strtableno, m_listTreatDataGrid[m_nIdx].strcalldemand);
                    }
                    else
                    {
                        m_lbText = "";
                    }
                }

                m_bHaveEv = true;
            }
            // Grids rebind when m_uTimes is 0 or 1 with an event active, which follows each reset
            // and each reminder; decoders do not trigger it, because they set m_uTimes to 9.
            if (m_uTimes < 2 && m_bHaveEv)
            {
                RefreshDataGridData();
                RefreshCallMessageDataGridData();
            }

            m_uTimes++;
            m_uReminderTime++;
            if (m_uReminderTime > 5)
            {
                ReminderMessage();
                m_uReminderTime = 0;
            }

            // The window's flag leads and the checkbox follows it on every tick.
            m_bCKFloating = m_FloatShowMSG.m_bVisible;
            checkFloat.IsChecked = m_bCKFloating;

            // About every 11 ticks, and only when the list holds more than 5000 calls, closed
            // calls leave the display list; open calls stay however many there are.
            if( m_nDeleteDatagrid > 10 )
            { //  定期检查，超过5000条清除oflag=1
                int nCount = m_listCallMessageItem.Count;

                if( nCount > 5000 )
                {
                    // Walking backward keeps the indexes valid while removing.
                    for( int i = nCount - 1; i >= 0; i-- )
                    {
                        if (m_listCallMessageItem[i].oflag)
                        {
                            m_listCallMessageItem.RemoveAt(i);
                        }
                    }
                }

                m_nDeleteDatagrid = 0;
            }
            m_nDeleteDatagrid++;
        }
        // 提醒
        void ReminderMessage()
        {
            // Announces at most one call per run: the first reminder entry whose last reminder is
            // more than m_nReminderTime seconds old, and only while no label event is active. Its
            // lastremindertime moves to now, so with 60 s a waiting table is announced about every
            // 60 s, and several overdue tables take turns over successive runs.
            int ntime = 0;
            DateTime now = System.DateTime.Now;

            foreach (CallMessageItem item in m_listReminder)
            {
                DateTime dateTime = Convert.ToDateTime(item.lastremindertime);
                TimeSpan t = now - dateTime;
                ntime = (int)t.TotalSeconds;

                if (m_nReminderTime < ntime && false == m_bHaveEv)
                {
                    m_lbText = item.tablename + item.demandnow;
                    m_bHaveEv = true;
                    // m_uTimes 0 starts a full blink cycle and makes the next two ticks rebind the
                    // grids.
                    m_uTimes = 0;

                    // Stored in the same yyyy-MM-dd HH:mm:ss layout the decoders use, so
                    // Convert.ToDateTime reads it back.
                    item.lastremindertime = string.Format("{0:D4}-{1:D2}-{2:D2} {3:D2}:{4:D2}:{5:D2}", DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, DateTime.Now.Hour, DateTime.Now.Minute, DateTime.Now.Second);

                    // Type 0 speaks the stored sentence, type 1 plays the configured file, and any
                    // other type is silent.
                    if (0 == m_nSpeechType)
                    {
                        SYS_Library.CSoundTTS.SpeakTextSound(item.strSoundText, m_nVolume, m_szSpeed[m_nSpeed]);
                    }
                    else if (1 == m_nSpeechType)
                    {
                        if ("" != m_strSoundFile)
                        {
                            SYS_Library.CSoundTTS.SpeakSoundfile(m_strSoundFile, m_nVolume, m_szSpeed[m_nSpeed]);
                        } 
                    }

                    if( null != m_FloatShowMSG )
                    {
                        SYS_Library.CFloatingMSG floatshow = new SYS_Library.CFloatingMSG();
                        floatshow.tableno = item.ntableno;
                        floatshow.message = item.tablename + item.demandnow;
                        // nEvent must fit in a byte; Convert.ToByte throws otherwise.
                        floatshow.cEvent = Convert.ToByte(item.nEvent);
                        m_FloatShowMSG.AddMSG(floatshow);
                        m_FloatShowMSG.ShowMSG();
                    }


                    break;
                }
            }
        }
        void GetNoFinishCallMessage()
        {
            // Queries rows still open (oflag 0) into m_datatbMessageGrid, then rebinds both grids
            // to their lists.
            m_strSql = "select [msg],[tableno],[demandnow],[calltimes],[begintime],[lasttime],[overtime],[totaltime],[grade]  from  tb_callmessage where oflag=0";
            m_io_db.exec_sql(ref m_datatbMessageGrid, m_strSql);

            RefreshDataGridData();
            RefreshCallMessageDataGridData();
        }
        //  设置floating可见性
        void SetVisibleFloating()
        {
            // Shows or hides the window and writes the flag back, so TimerTick, which copies
            // m_bVisible into the checkbox, keeps the new state.
            if (m_bCKFloating)
            {
                m_FloatShowMSG.Visibility = System.Windows.Visibility.Visible;
            }
            else
            {
                m_FloatShowMSG.Visibility = System.Windows.Visibility.Hidden;
            }

            m_FloatShowMSG.m_bVisible = m_bCKFloating;
        }
        /// <summary>
        /// Order matters: controls before anything that labels them; the lists and key arrays
        /// before GetKeyShowTextParam fills them; InitParam before any database read;
        /// ChangeLanguage before GetLastMessage, which reads captions from m_dicLanguage; the float
        /// window before GetLastMessage, which posts restored calls to it.
        /// </summary>
        void Init()
        {
            m_removeMessage = RemoveMessage;
            m_GetTableListDataEv = null;
            m_nSpeechType = 0;
            m_uReminderTime = 0;
            m_bTreatSortType = false;
            m_bcallMessageSortType = false;
            m_bIsSorting = false;
            InitializeComponent();
            m_szTextSound = new string[3];

            m_keycfg = new CKeyCfg();
            m_keycfg.m_strKeyWord = new string[6];
            m_listCallMessageItem = new List<CallMessageItem>();
            m_listReminder = new List<CallMessageItem>();
            m_listGradeItem = new List<SYS_Library.CScore_Item>();
            m_listTableItem = new List<TableItem>();
            m_listTreatDataGrid = new List<CTreatMSG>();
            // All 65535 history lists are allocated up front, so any table number from 1 to 65535
            // indexes directly.
            m_listTreatTableMSG = new List<CTreatMSG>[m_nTableCOUNT];

            for( int i = 0; i < m_nTableCOUNT; i++ )
            {
                m_listTreatTableMSG[i] = new List<CTreatMSG>();
            }

            m_nVolume = 100;
            m_nSpeed = 0;
            m_szSpeed = new int[4];
            m_szSpeed[0] = 0;
            m_szSpeed[1] = -3;
            m_szSpeed[2] = -6;
            m_szSpeed[3] = -9;

            m_nDeleteDatagrid = 0;

            LanguageKeys();
            GetKeyShowTextParam();
            InitParam();
            GetNoFinishCallMessage();
            // Forces language 0 and machine type 0 after the INI type was read, although the
            // GetKeyShowTextParam call inside may set the type again.
            ChangeLanguage(0, 0);
            GetReminderTime();
            GetGradeList();
            GetTableListData("");
            GetSpeechConfig();

            m_bCKFloating = false;
            m_FloatShowMSG = new FloatMSGWindow();
            m_FloatShowMSG.SetRemoveDelegate(m_removeMessage);

            // Runs after the window exists, so restored open calls also appear in it.
            GetLastMessage();
        }

        // 获取最后的数据
        void GetLastDetailMessage()
        {
            // For each restored treat row, loads up to ten tb_treatmessage records for that table
            // since its begin time, newest first, and inserts each at the front of the table's
            // history, so the history ends up oldest first.
            int ncount = m_listTreatDataGrid.Count;

            for (int i = 0; i < ncount; i++)
            {
                string strTime = m_listTreatDataGrid[i].strbegintime;
                int ntableno = m_listTreatDataGrid[i].ntableno;
                DataTable datatbTable = new System.Data.DataTable();
                m_strSql = string.Format("select top 10  tableno,tablename,calldemand,Format(a.calltime,'yyyy-MM-dd HH:mm:SS') as calltime from tb_treatmessage as a where a.calltime>=#{0}#  and tableno={1} order by a.calltime desc", strTime, ntableno);
                int ncount1 = m_io_db.exec_sql(ref datatbTable, m_strSql);

                if (ncount1 > 0)
                {
                    for (int j = 0; j < ncount1; j++)
                    {
                        CTreatMSG item = new CTreatMSG();
                        item.strtableno = datatbTable.Rows[j][0].ToString();
                        if ("" != item.strtableno)
                        {
                            // A numeric table number is padded to three digits, so 7 becomes 007.
                            item.strtableno = string.Format("{0:D3}", Convert.ToInt32(item.strtableno));
                        }
                        item.strtablename = datatbTable.Rows[j][1].ToString();
                        item.strcalldemand = datatbTable.Rows[j][2].ToString();
                        item.strcalltime = datatbTable.Rows[j][3].ToString();

                        // Table 0 has no history slot.
                        if (ntableno > 0)
                        {
                            m_listTreatTableMSG[ntableno - 1].Insert(0, item);
                        }
                    }
                }

            }
        }

        // 获取最后数据，关闭前的数据
        void GetLastMessage()
        {
            // Restores calls still open after a restart, in begin-time order: each row becomes a
            // treat grid row, a call entry shared with the reminder list and a float window
            // message; then recent history is loaded and the rows recoloured.
            DataTable datatbTable = new System.Data.DataTable();
            // The join on tablenumber supplies the current table name; rows without a matching
            // table get no name.
            m_strSql = "select  a.msg,a.tablenumber,a.tableno,b.tablename,a.demandnow,a.calltimes ,Format(a.begintime,'yyyy-MM-dd HH:mm:SS') as begintime,Format(a.lasttime,'yyyy-MM-dd HH:mm:SS') as lasttime,a.memberid,a.membername,a.oflag,a.soundtext from (tb_callmessage as a) left join (tb_tabledata as b) on (a.tablenumber=b.tableno)  where oflag=0  order by begintime ";
            int ncount = m_io_db.exec_sql(ref datatbTable, m_strSql);

            if( ncount > 0 )
            {
                for (int j = 0; j < ncount; j++)
                {
                    CTreatMSG item = new CTreatMSG();
                    CallMessageItem calltemp = new CallMessageItem();

                    int nmemberid = 0;

                    // An empty tablenumber leaves ntableno unset, so the row gets no history slot.
                    if ("" != datatbTable.Rows[j][1].ToString())
                    {
                        item.ntableno = Convert.ToInt32(datatbTable.Rows[j][1].ToString());
                    }
                    item.strtableno = datatbTable.Rows[j][2].ToString();
                    item.strtablename = datatbTable.Rows[j][3].ToString();
                    item.strcalldemand = datatbTable.Rows[j][4].ToString();
                    if ("" != datatbTable.Rows[j][5].ToString())
                    {
                        item.calltimes = Convert.ToInt32(datatbTable.Rows[j][5].ToString());
                    }
                    if ("" != datatbTable.Rows[j][8].ToString())
                    {
                        nmemberid = Convert.ToInt32(datatbTable.Rows[j][8].ToString());
                    }
                    item.strbtname = XmlToDictionary.XmlToDictionary.GetValuesFromDictionary("DG_Treat_btDetailed", m_dicLanguage).ToString();
                    item.strbegintime = datatbTable.Rows[j][6].ToString();
                    item.strcalltime = datatbTable.Rows[j][7].ToString();
                    item.strWaiter = datatbTable.Rows[j][9].ToString();
                    item.strSoundText =datatbTable.Rows[j][11].ToString(); 

                    m_listTreatDataGrid.Add(item);

                    calltemp.begintime = item.strbegintime;
                    calltemp.calltimes = item.calltimes;
                    calltemp.demandnow = item.strcalldemand;
                    // Reminder timing restarts from the last call time, so an old open call can be
                    // announced on the first reminder pass.
                    calltemp.lastremindertime = item.strcalltime;
                    calltemp.lasttime = item.strcalltime;
                    calltemp.overtime = "";
                    calltemp.memberid = nmemberid;
                    calltemp.membername = item.strWaiter;
                    calltemp.tableno = item.strtableno;
                    calltemp.tablename = item.strtablename;
                    calltemp.strSoundText = item.strSoundText;
                    calltemp.ntableno = item.ntableno;

                    m_listCallMessageItem.Add(calltemp);
                    m_listReminder.Add(calltemp);

                    if( null != m_FloatShowMSG )
                    {
                        SYS_Library.CFloatingMSG  floatshow = new SYS_Library.CFloatingMSG();
                        floatshow.tableno = item.ntableno;
                        floatshow.message = item.strtablename + item.strcalldemand;
                        // Restored messages use event 0, since the query returns no key code.
                        floatshow.cEvent = 0;
                        m_FloatShowMSG.AddMSG(floatshow);
                        m_FloatShowMSG.ShowMSG();
                    }
                }
                GetLastDetailMessage();
            }

            // Runs even when nothing was restored.
            UpdateTreatFontColor();

            return;
        }

        Boolean CheckMSG_ISINLIST(CTreatMSG msg)
        {
            // True when the treat grid already has a row for the same table and key whose last
            // call is at most 5 seconds before this one: 12:00:00 then 12:00:04 is a repeat,
            // 12:00:06 is not. A negative gap also counts as a repeat.
            Boolean bRet = false;

            foreach(CTreatMSG item in m_listTreatDataGrid)
            {
                if( item.ntableno == msg.ntableno && item.cEvent == msg.cEvent )
                {
                    string str = CalculateTime(item.strcalltime, msg.strcalltime);
                    if( "" != str )
                    {
                        if( Convert.ToInt32(str) <= 5 )
                        {
                            bRet = true;
                            break;
                        }
                    }
                }
            }

            return bRet;
        }

        #region 告诉C1处理协议
        void OnC1ProtocolData(byte[] pData, int nDataLen)
        {
            // Fixed 7-byte layout: header in bytes 0-1, table number big-endian in bytes 2-3, key
            // in byte 4, tail in bytes 5-6; OnHandleMsg has already tested header and tail.
            ushort head, tail, cID;
            byte bCommand;
            string show;

            head = pData[0];
            head <<= 8;
            head |= pData[1];

            tail = pData[5];
            tail <<= 8;
            tail |= pData[6];
            // Bytes 0x00 0x0C give table 12.
            cID = (ushort)((pData[2] << 8) | (pData[3]));

            bCommand = pData[4];

            CTreatMSG item = new CTreatMSG();
            item.strbtname = XmlToDictionary.XmlToDictionary.GetValuesFromDictionary("DG_Treat_btDetailed", m_dicLanguage).ToString();
            item.strbtremove = XmlToDictionary.XmlToDictionary.GetValuesFromDictionary("btRemove", m_dicLanguage).ToString();

            // Codes 1 to 6 take configured demand text; any other code, KEY5 included, leaves
            // strcalldemand null.
            if ( bCommand > 0 && bCommand < 7 )
            {
                item.strcalldemand = m_keycfg.m_strKeyWord[bCommand-1];
            }

            item.cEvent = bCommand;

            // Number text is padded to three decimal digits, so 12 becomes 012; a configured table
            // name replaces only the displayed and spoken text.
            show = string.Format("{0:D3}", cID);
            TableItem tableitem = GetTableItemFromList(cID);

            // This timestamp layout is what CalculateTime and the date literals in later SQL
            // parse.
            item.strcalltime = string.Format("{0:D4}-{1:D2}-{2:D2} {3:D2}:{4:D2}:{5:D2}", DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, DateTime.Now.Hour, DateTime.Now.Minute, DateTime.Now.Second);
            item.strtableno = string.Format("{0:D3}", cID);
            if (null != tableitem)
            {
                show = tableitem.tablename;
                item.strtablename = tableitem.tablename;
            }
            m_lbText = string.Format("{0}{1}", show, item.strcalldemand);
            m_strWaiterNote = m_keycfg.m_strAttention;
            // Slots follow m_szOrder: order 2, 0, 1 speaks table, then demand, then attention.
            m_szTextSound[m_keycfg.m_szOrder[0]] = m_strWaiterNote;
            m_szTextSound[m_keycfg.m_szOrder[1]] = show;
            m_szTextSound[m_keycfg.m_szOrder[2]] = item.strcalldemand;
            string strspText = m_szTextSound[0] + m_szTextSound[1] + m_szTextSound[2];
            item.strSoundText = strspText;
            item.nEvent = bCommand;
            item.ntableno = cID;

            //  重复呼叫不处理
            if (KEY5_COMMAND != bCommand && true == CheckMSG_ISINLIST(item))
            {
                // A repeat within 5 s gets no database row, float message or sound, though
                // m_lbText has already changed.
                return;
            }

            // KEY5 skips the repeat test and always goes on to close the call.
            AddTreatMessage(item, tableitem);

            // Each accepted frame, KEY5 included, is posted to the float window.
            if (null != m_FloatShowMSG)
            {
                SYS_Library.CFloatingMSG floatshow = new SYS_Library.CFloatingMSG();
                floatshow.tableno = cID;
                floatshow.message = m_lbText;
                floatshow.cEvent = bCommand;
                m_FloatShowMSG.AddMSG(floatshow);
                m_FloatShowMSG.ShowMSG();
            }
            //  结束呼叫
            if( KEY5_COMMAND != item.cEvent )
            {
                if (0 == m_nSpeechType)
                {
                    SYS_Library.CSoundTTS.SpeakTextSound(strspText, m_nVolume, m_szSpeed[m_nSpeed]);
                }
                else if (1 == m_nSpeechType)
                {
                    if ("" != m_strSoundFile)
                    {
                        SYS_Library.CSoundTTS.SpeakSoundfile(m_strSoundFile, m_nVolume, m_szSpeed[m_nSpeed]);
                    }
                }  
            }
            else
            {
                // KEY5 blanks the label instead of speaking.
                m_lbText = "";
                lbMessage.Content = "";
            }
            m_bHaveEv = true;
            // With m_uTimes at 9 the next tick blinks once and the one after shows the text
            // steadily, then the normal 11-tick cycle resumes.
            m_uTimes = 10 - 1;
        }
        #endregion

        #region 告诉C1999机器处理协议
        /// <summary>
        /// Same layout and flow as the C1 decoder, but the number text is four uppercase hex
        /// digits, so table 26 shows as 001A.
        /// </summary>
        void OnC1999ProtocolData(byte[] pData, int nDataLen)
        {
            ushort head, tail, cID;
            byte bCommand;
            string show;
            string strspText;

            head = pData[0];
            head <<= 8;
            head |= pData[1];

            tail = pData[5];
            tail <<= 8;
            tail |= pData[6];
            cID = (ushort)((pData[2] << 8) | (pData[3]));

            bCommand = pData[4];

            CTreatMSG item = new CTreatMSG();
            item.strbtname = XmlToDictionary.XmlToDictionary.GetValuesFromDictionary("DG_Treat_btDetailed", m_dicLanguage).ToString();
            item.strbtremove = XmlToDictionary.XmlToDictionary.GetValuesFromDictionary("btRemove", m_dicLanguage).ToString();

            if ( bCommand > 0 && bCommand < 7 )
            {
                item.strcalldemand = m_keycfg.m_strKeyWord[bCommand-1];
            }

            item.cEvent = bCommand;

            show = string.Format("{0:X4}", cID);
            TableItem tableitem = GetTableItemFromList(cID);

            item.strcalltime = string.Format("{0:D4}-{1:D2}-{2:D2} {3:D2}:{4:D2}:{5:D2}", DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, DateTime.Now.Hour, DateTime.Now.Minute, DateTime.Now.Second);
            item.strtableno = string.Format("{0:X4}", cID);
            if (null != tableitem)
            {
                show = tableitem.tablename;
                item.strtablename = tableitem.tablename;
            }
            m_lbText = string.Format("{0}{1}", show, item.strcalldemand);
            m_strWaiterNote = m_keycfg.m_strAttention;
            m_szTextSound[m_keycfg.m_szOrder[0]] = m_strWaiterNote;
            m_szTextSound[m_keycfg.m_szOrder[1]] = show;
            m_szTextSound[m_keycfg.m_szOrder[2]] = item.strcalldemand;
            strspText = m_szTextSound[0] + m_szTextSound[1] + m_szTextSound[2];
            item.strSoundText = strspText;
            item.nEvent = bCommand;
            item.ntableno = cID;

            //  重复呼叫不处理
            if (KEY5_COMMAND != bCommand && true == CheckMSG_ISINLIST(item))
            {
                return;
            }

            AddTreatMessage(item, tableitem);
            if (null != m_FloatShowMSG)
            {
                SYS_Library.CFloatingMSG floatshow = new SYS_Library.CFloatingMSG();
                floatshow.tableno = cID;
                floatshow.message = m_lbText;
                floatshow.cEvent = bCommand;
                m_FloatShowMSG.AddMSG(floatshow);
                m_FloatShowMSG.ShowMSG();
            }

            //  结束呼叫
            if( KEY5_COMMAND != item.cEvent )
            {
                if (0 == m_nSpeechType)
                {
                    SYS_Library.CSoundTTS.SpeakTextSound(strspText, m_nVolume, m_szSpeed[m_nSpeed]);
                }
                else if (1 == m_nSpeechType)
                {
                    if ("" != m_strSoundFile)
                    {
                        SYS_Library.CSoundTTS.SpeakSoundfile(m_strSoundFile, m_nVolume, m_szSpeed[m_nSpeed]);
                    }
                }
            }
            else
            {
                m_lbText = "";
                lbMessage.Content = "";
            }

            m_bHaveEv = true;
            m_uTimes = 10 - 1;
        }
        #endregion

        #region 告诉C1999Char机器处理协议
        /// <summary>
        /// Text frame: bytes 2-5 hold the table number as four hex characters and byte 6 the key as
        /// a character; the tail is read from the last two bytes wherever the frame ends.
        /// </summary>
        void OnC1999CharProtocolData(byte[] pData, int nDataLen)
        {
            ushort head, tail;
            byte[] szTableNO = new byte[4];
            int nKey = 0;
            byte bCommand;
			string strspText;

			head = pData[0];
            head <<= 8;
            head |= pData[1];

            tail = pData[nDataLen-2];
            tail <<= 8;
            tail |= pData[nDataLen - 1];

            szTableNO[0] = pData[2];
            szTableNO[1] = pData[3];
            szTableNO[2] = pData[4];
            szTableNO[3] = pData[5];

            bCommand = pData[6];
            // Subtracting 48 turns a byte of 49 into key 1, and a byte of 56 into 8, the KEY5
            // code.
            nKey = bCommand - 48;

            CTreatMSG item = new CTreatMSG();
            item.strbtname = XmlToDictionary.XmlToDictionary.GetValuesFromDictionary("DG_Treat_btDetailed", m_dicLanguage).ToString();
            item.strbtremove = XmlToDictionary.XmlToDictionary.GetValuesFromDictionary("btRemove", m_dicLanguage).ToString();

            if (nKey > 0 && nKey < 7)
            {
                item.strcalldemand = m_keycfg.m_strKeyWord[nKey - 1];
            }

            item.cEvent = (byte)nKey;
            // Decoded with the system default code page.
            string strtemp = System.Text.Encoding.Default.GetString(szTableNO);
            // Dashes count as zeros before hex parsing, so -01A parses as 0x001A, table 26; the
            // display and stored text keep the dashes. Characters that are not hex throw, and
            // OnHandleMsg logs the error.
            string strtableno = strtemp.Replace('-','0');
            int ntableno = Convert.ToInt32(strtableno, 16);

            TableItem tableitem = GetTableItemFromList(ntableno);

            item.strcalltime = string.Format("{0:D4}-{1:D2}-{2:D2} {3:D2}:{4:D2}:{5:D2}", DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, DateTime.Now.Hour, DateTime.Now.Minute, DateTime.Now.Second);
            // Unlike the binary decoders, a configured table name does not replace the displayed
            // or spoken number.
            item.strtableno = strtemp;
            if (null != tableitem)
            {
                item.strtablename = tableitem.tablename;
            }
            m_lbText = string.Format("{0}{1}", strtemp, item.strcalldemand);
            m_strWaiterNote = m_keycfg.m_strAttention;
            m_szTextSound[m_keycfg.m_szOrder[0]] = m_strWaiterNote;
            m_szTextSound[m_keycfg.m_szOrder[1]] = strtemp;
            m_szTextSound[m_keycfg.m_szOrder[2]] = item.strcalldemand;
            strspText = m_szTextSound[0] + m_szTextSound[1] + m_szTextSound[2];
            item.strSoundText = strspText;

            item.nEvent = nKey;
            item.ntableno = ntableno;

            //  重复呼叫不处理
            if (KEY5_COMMAND != nKey && true == CheckMSG_ISINLIST(item))
            {
                return;
            }
            AddTreatMessage(item, tableitem);

            if (null != m_FloatShowMSG)
            {
                SYS_Library.CFloatingMSG floatshow = new SYS_Library.CFloatingMSG();
                floatshow.tableno = ntableno;
                floatshow.message = m_lbText;
                floatshow.cEvent = (byte)nKey;
                m_FloatShowMSG.AddMSG(floatshow);
                m_FloatShowMSG.ShowMSG();
            }

            //  结束呼叫
            if( KEY5_COMMAND != item.cEvent )
            {
                if (0 == m_nSpeechType)
                {
                    SYS_Library.CSoundTTS.SpeakTextSound(strspText, m_nVolume, m_szSpeed[m_nSpeed]);
                }
                else if (1 == m_nSpeechType)
                {
                    if ("" != m_strSoundFile)
                    {
                        SYS_Library.CSoundTTS.SpeakSoundfile(m_strSoundFile, m_nVolume, m_szSpeed[m_nSpeed]);
                    }
                }
            }
            else
            {
                m_lbText = "";
                lbMessage.Content = "";
            }

            m_bHaveEv = true;
            m_uTimes = 10 - 1;
        }
        #endregion
        /// <summary>
        /// Entry point for every received frame; any exception, including those from the decoders
        /// and the database calls beneath them, is logged here and not rethrown.
        /// </summary>
        public void OnHandleMsg(byte[] pData, int nDataLen)
        {
            ushort head, tail;
            string strError;
            try
            {
                head = pData[0];
                head <<= 8;
                head |= pData[1];
                // With fewer than two bytes these reads throw and the catch below logs it.
                tail = pData[nDataLen - 2];
                tail <<= 8;
                tail |= pData[nDataLen - 1];
                if (nDataLen < 7)
                {
                    return;
                }
                //  C1机器
                if (!((HEAD_DATA_C1 == pData[0] || HEAD_DATA_C1999 == pData[0] || HEAD_DATA_CHAR_C1999 == head) && (TAIL_DATA == tail || TAIL_DATA_CHAR == tail)))
                {
                    // Any header is accepted with either tail, so the tail plays no part in
                    // choosing the decoder.
                    return;
                }
                // The single-byte headers are tested first, so a frame whose first byte matches
                // one of them never reaches the two-byte header test.
                if (HEAD_DATA_C1 == pData[0])
                {
                    OnC1ProtocolData(pData, nDataLen);
                }
                else if (HEAD_DATA_C1999 == pData[0])
                {
                    OnC1999ProtocolData(pData, nDataLen);
                }
                else if (HEAD_DATA_CHAR_C1999 == head)
                {
                    OnC1999CharProtocolData(pData, nDataLen);
                }
            }
            catch (System.Exception ex)
            {
                strError = "call error " + ex.Message;
                SYS_Library.LogClass.G_WriteLogFile(strError);
            }
        }
        /// <summary>
        /// Speaks asynchronously, so the call returns while speech goes on; errors are logged, not
        /// raised.
        /// </summary>
        void SpeakTextSound(string strText)
        {
            try
            {
                m_svsf = DotNetSpeech.SpeechVoiceSpeakFlags.SVSFlagsAsync;
                m_SpVoice.Volume = m_nVolume;
                m_SpVoice.Rate = m_szSpeed[m_nSpeed];
                m_SpVoice.Speak(strText, m_svsf);
            }
            catch (Exception ex)
            {
                string error = "SpeakTextSound error:" + ex.Message;
                SYS_Library.LogClass.G_WriteLogFile(error);
            }
        }
        /// <summary>
        /// The flag makes the voice read the string as a file path instead of text to speak.
        /// </summary>
        void SpeakSoundfile(string strFile)
        {
            try
            {
                m_svsf = DotNetSpeech.SpeechVoiceSpeakFlags.SVSFIsFilename;
                m_SpVoice.Volume = m_nVolume;
                m_SpVoice.Rate = m_szSpeed[m_nSpeed];
                m_SpVoice.Speak(strFile, m_svsf);
            }
            catch (Exception ex)
            {
                string error = "SpeakTextSound error:" + ex.Message;
                SYS_Library.LogClass.G_WriteLogFile(error);
            }
        }
        void OnbtMenuClick(object sender, RoutedEventArgs e)
        {
        }
        /// <summary>
        /// Toggles the stored state instead of reading the checkbox, and recreates the float window
        /// if it is missing.
        /// </summary>
        void OnCheckBoxClick(object sender, RoutedEventArgs e)
        {
            m_bCKFloating = !m_bCKFloating;
            checkFloat.IsChecked = m_bCKFloating;

            if (null == m_FloatShowMSG)
            {
                m_FloatShowMSG = new FloatMSGWindow();
                m_FloatShowMSG.SetRemoveDelegate(m_removeMessage);
            }
            SetVisibleFloating();
        }
        #region 获取积分表数据
        /// <summary>
        /// Loads score bands, sorts them, then chains them: each band's min becomes the previous
        /// band's max, the first starts at 0, and the last band, found by id, gets max 0, meaning
        /// unbounded. Sorted maxima 60, 120, 300 become 0-60, 60-120 and 120-unbounded for
        /// GetGrade.
        /// </summary>
        void GetGradeList()
        {
            m_listGradeItem.Clear();
            System.Data.DataTable datatable = new System.Data.DataTable();
            m_strSql = "select id,name,ntimemin,ntimemax,score from  tb_grade ";
            int nCount = m_io_db.exec_sql(ref datatable, m_strSql);

            if (nCount > 0)
            {
                for (int i = 0; i < nCount; i++)
                {
                    SYS_Library.CScore_Item item = new SYS_Library.CScore_Item();
                    item.id = Convert.ToInt32(datatable.Rows[i][0].ToString());
                    item.name = datatable.Rows[i][1].ToString();
                    if ("" != datatable.Rows[i][2].ToString())
                    {
                        item.ntimemin = Convert.ToInt32(datatable.Rows[i][2].ToString());
                    }
                    if ("" != datatable.Rows[i][3].ToString())
                    {
                        item.ntimemax = Convert.ToInt32(datatable.Rows[i][3].ToString());
                    }
                    if ("" != datatable.Rows[i][4].ToString())
                    {
                        item.score = Convert.ToInt32(datatable.Rows[i][4].ToString());
                    }

                    m_listGradeItem.Add(item);
                }

                // Sort uses CScore_Item's default comparison; the chaining below takes the
                // resulting order as the band order.
                m_listGradeItem.Sort();
                int nMinTime = 0;
                int nID = 0;

                foreach (SYS_Library.CScore_Item item in m_listGradeItem)
                {
                    item.ntimemin = nMinTime;
                    nMinTime = item.ntimemax;
                    nID = item.id;

                    // strtime is built before the last max is cleared, so the last band's text
                    // still shows its stored maximum.
                    item.strtime = item.ntimemin.ToString() + " - " + item.ntimemax.ToString();
                }
                // Every band sharing the last band's id gets max 0.
                foreach (SYS_Library.CScore_Item item in m_listGradeItem)
                {
                    if (nID == item.id)
                    {
                        item.ntimemax = 0;
                    }
                }
            }
        }
        #endregion

        /// <summary>
        /// The modal dialog shares this control's io_db; after it closes, the reminder time and
        /// bands are reloaded so edits take effect at once.
        /// </summary>
        void OnbtScoreGradeClick(object sender, RoutedEventArgs e)
        {
            scoregrade scoregradewindow = new scoregrade();
            scoregradewindow.ChangeLanguage(m_nLanguage, m_dicLanguage);
            scoregradewindow.SetDBPoit(m_io_db);
            scoregradewindow.GetDataToDataGrid();
            scoregradewindow.ShowDialog();

            GetReminderTime();
            GetGradeList();
        }
        /// <summary>
        /// After the modal dialog closes, key texts, order and machine type are read again from the
        /// INI.
        /// </summary>
        void OnbtSettingClick(object sender, RoutedEventArgs e)
        {
            ParamSetting paramSetting = new ParamSetting();
            paramSetting.ChangeLanguage(m_nLanguage, m_DictionaryLanguage[m_nLanguage],m_DictionaryLanguage_h[m_nLanguage]);
            paramSetting.GetParamData();
            paramSetting.ShowDialog();

            GetKeyShowTextParam();
        }
        void OnbtMemberClick(object sender, RoutedEventArgs e)
        {
            // Modal member dialog working on the same Access file.
            MemberManagement member = new MemberManagement(m_strAccessFileName);
            member.ChangeLanguage(m_nLanguage);
            member.Title = XmlToDictionary.XmlToDictionary.GetValuesFromDictionary("btMember", m_dicLanguage).ToString();
            member.ShowDialog();
        }
        /// <summary>
        /// Passes m_GetTableListDataEv by reference, then reloads the table list so new names and
        /// members apply to the next call.
        /// </summary>
        void OnbtTableClick(object sender, RoutedEventArgs e)
        {
            TableManagement tableManagement = new TableManagement(m_strAccessFileName);
            tableManagement.ChangeLanguage(m_nLanguage, m_nMachineType);
            tableManagement.SetGetTableListDataEv(ref m_GetTableListDataEv);
            tableManagement.Title = XmlToDictionary.XmlToDictionary.GetValuesFromDictionary("btTable", m_dicLanguage).ToString();
            tableManagement.ShowDialog();

            GetTableListData("");
        }
        void OnbtReportClick(object sender, RoutedEventArgs e)
        {
            // Modeless report window that gets the connection string and type, not io_db.
            Report report = new Report(m_strConnection, m_strDBType);
            report.ChangeLanguage(m_nLanguage, m_dicLanguage, m_nMachineType);
            report.Show();
        }
        /// <summary>
        /// The button Tag holds the table number, turned into a history index by subtracting 1: tag
        /// 12 opens m_listTreatTableMSG[11], and tag 0 gives -1 and opens nothing.
        /// </summary>
        void OnbtDetailClick(object sender, RoutedEventArgs e)
        {
            Button btn = (Button)sender;
            string btnTag = btn.Tag.ToString();
            int ntableno = 0;
            if ("" != btnTag)
            {
                ntableno = Convert.ToInt32(btnTag);
                ntableno = ntableno - 1;
            }

            if (ntableno >= 0)
            {
                CTreatDetail treatDetail = new CTreatDetail();
                treatDetail.ShowDataList(m_listTreatTableMSG[ntableno]);
                treatDetail.ChangeLanguage(m_dicLanguage);
                treatDetail.ShowDialog();
            }
        }
        private void Grid_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Escape only hides this control; the timers and frame handling keep running.
            if (e.Key == Key.Escape)
            {
                this.Visibility = Visibility.Hidden;
            }
        }

        #region 设置获取数据回调
        //  更新数据
        public void SetGetTableListDataEv(ref SYS_Library.GetTableListDataEventHandler EvHandler)
        {
            // Stores the delegate the caller passed; assigning a new delegate to the caller's
            // variable later does not reach this field.
            m_GetTableListDataEv = EvHandler;
        }
        #endregion

        //  来呼datagrid排序
        void CallMessageDataGridSort( int nIndex = 0 )
        {
            // Sorts the list in place by the clicked column's display index, 1 to 11 as labelled
            // in ShowControlTitle, then flips the direction flag. One flag serves all columns, so
            // direction alternates on every click whatever column is clicked; index 0 or above 11
            // only flips it. Times compare as strings and order correctly because of their
            // zero-padded layout.
            if( 1 == nIndex )
            {
                m_listCallMessageItem.Sort(delegate(CallMessageItem a, CallMessageItem b)
                {
                    if (m_bcallMessageSortType) return a.tableno.CompareTo(b.tableno);
                    else return b.tableno.CompareTo(a.tableno);
                });
            }
            else if (2 == nIndex)
            {
                m_listCallMessageItem.Sort(delegate(CallMessageItem a, CallMessageItem b)
                {
                    if (m_bcallMessageSortType) return a.tablename.CompareTo(b.tablename);
                    else return b.tablename.CompareTo(a.tablename);
                });
            }
            else if (3 == nIndex)
            {
                m_listCallMessageItem.Sort(delegate(CallMessageItem a, CallMessageItem b)
                {
                    if (m_bcallMessageSortType) return a.demandnow.CompareTo(b.demandnow);
                    else return b.demandnow.CompareTo(a.demandnow);
                });
            }
            else if (4 == nIndex)
            {
                m_listCallMessageItem.Sort(delegate(CallMessageItem a, CallMessageItem b)
                {
                    if (m_bcallMessageSortType) return a.calltimes.CompareTo(b.calltimes);
                    else return b.calltimes.CompareTo(a.calltimes);
                });
            }
            else if (5 == nIndex)
            {
                m_listCallMessageItem.Sort(delegate(CallMessageItem a, CallMessageItem b)
                {
                    if (m_bcallMessageSortType) return a.begintime.CompareTo(b.begintime);
                    else return b.begintime.CompareTo(a.begintime);
                });
            }
            else if (6 == nIndex)
            {
                m_listCallMessageItem.Sort(delegate(CallMessageItem a, CallMessageItem b)
                {
                    if (m_bcallMessageSortType) return a.lasttime.CompareTo(b.lasttime);
                    else return b.lasttime.CompareTo(a.lasttime);
                });
            }
            else if (7 == nIndex)
            {
                m_listCallMessageItem.Sort(delegate(CallMessageItem a, CallMessageItem b)
                {
                    if (m_bcallMessageSortType) return a.overtime.CompareTo(b.overtime);
                    else return b.overtime.CompareTo(a.overtime);
                });
            }
            else if (8 == nIndex)
            {
                m_listCallMessageItem.Sort(delegate(CallMessageItem a, CallMessageItem b)
                {
                    if (m_bcallMessageSortType) return a.totaltime.CompareTo(b.totaltime);
                    else return b.totaltime.CompareTo(a.totaltime);
                });
            }
            else if (9 == nIndex)
            {
                m_listCallMessageItem.Sort(delegate(CallMessageItem a, CallMessageItem b)
                {
                    if (m_bcallMessageSortType) return a.score.CompareTo(b.score);
                    else return b.score.CompareTo(a.score);
                });
            }
            else if (10 == nIndex)
            {
                m_listCallMessageItem.Sort(delegate(CallMessageItem a, CallMessageItem b)
                {
                    if (m_bcallMessageSortType) return a.grade.CompareTo(b.grade);
                    else return b.grade.CompareTo(a.grade);
                });
            }
            else if (11 == nIndex)
            {
                m_listCallMessageItem.Sort(delegate(CallMessageItem a, CallMessageItem b)
                {
                    if (m_bcallMessageSortType) return a.membername.CompareTo(b.membername);
                    else return b.membername.CompareTo(a.membername);
                });
            }

            m_bcallMessageSortType = !m_bcallMessageSortType;
        }

        // 刷新datagrid
        void RefreshCallMessageDataGridData()
        {
            // Skipped while sorting; otherwise rebinds the message grid the same way
            // RefreshDataGridData does.
            if (m_bIsSorting) return;

            gridMessage.ItemsSource = null;
            gridMessage.ItemsSource = m_listCallMessageItem;
            Thread.Sleep(10);
        }

        /// <summary>
        /// Sorts the list itself and rebinds, instead of relying on the grid's view sort;
        /// m_bIsSorting blocks refreshes only for the duration of the sort call.
        /// </summary>
        private void gridMessage_Sorting(object sender, DataGridSortingEventArgs e)
        {
            m_bIsSorting = true;
            int nIndex = e.Column.DisplayIndex;
            CallMessageDataGridSort(nIndex);
            m_bIsSorting = false;
            RefreshCallMessageDataGridData();
            Thread.Sleep(300);
        }

        // 删除接待
        private void RemoveMessage(int nTableNO)
        {
            // Ends a table's call for the float window or the remove button by building a KEY5
            // message and sending it through GenerateCallMessage, so the call closes, is scored
            // and its treat rows cleared, while nothing is written to tb_treatmessage.
            CTreatMSG item = new CTreatMSG();

            TableItem tableitem = GetTableItemFromList(nTableNO);
            if (null == tableitem)
            {
                // An unknown table gets a blank TableItem so DeleteTreatMSG still runs for
                // nTableNO; it is not added to m_listTableItem.
                tableitem = new TableItem();
            }
            item.ntableno = nTableNO;
            // Four uppercase hex digits: 26 becomes 00001A, trimmed to the last four, 001A.
            // ModCallMessage matches on ntableno, so this text does not affect which call closes.
            item.strtableno = "0000" + Convert.ToString(nTableNO, 16).ToUpper();
            item.strtableno = item.strtableno.Substring(item.strtableno.Length - 4);

            item.strcalltime = string.Format("{0:D4}-{1:D2}-{2:D2} {3:D2}:{4:D2}:{5:D2}", DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, DateTime.Now.Hour, DateTime.Now.Minute, DateTime.Now.Second);
            tableitem.tableno = nTableNO;
            item.cEvent = KEY5_COMMAND;
            item.strtablename = tableitem.tablename;

            m_lbText = "";
            // The label text moves to the next active table before the call is removed, so it can
            // still name the table being closed.
            if (m_listTreatDataGrid.Count > 0)
            {
                m_nIdx++;
                m_nIdx = m_nIdx % m_listTreatDataGrid.Count;
                m_lbText = string.Format("{0}{1}", m_listTreatDataGrid[m_nIdx].strtableno, m_listTreatDataGrid[m_nIdx].strcalldemand);
            }

            if (null != m_FloatShowMSG)
            {
                SYS_Library.CFloatingMSG floatshow = new SYS_Library.CFloatingMSG();
                floatshow.tableno = nTableNO;
                floatshow.message = m_lbText;
                floatshow.cEvent = KEY5_COMMAND;
                // The message is posted to the window without calling ShowMSG.
                m_FloatShowMSG.AddMSG(floatshow);
            }

            GenerateCallMessage(item, tableitem);
            RefreshDataGridData();
            RefreshCallMessageDataGridData();

            lbMessage.Content = "";

            // Starts a blink on the next tick, the same way the decoders do.
            m_bHaveEv = true;
            m_uTimes = 10 - 1;
        }

        /// <summary>
        /// The Tag is passed as the table number without subtracting 1, unlike the detail button;
        /// an empty tag becomes 0.
        /// </summary>
        void btRemoveMsg_Click(object sender, RoutedEventArgs e)
        {
            Button btnRemoveMsg = (Button)sender;
            string btnTag = btnRemoveMsg.Tag.ToString();
            int ntableno = 0;
            if ("" != btnTag)
            {
                ntableno = Convert.ToInt32(btnTag);
            }

            if (ntableno >= 0)
            {
                RemoveMessage(ntableno);
            }
        }

    }
}
