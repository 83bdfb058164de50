/*
 * Implements a WPF queue-calling panel that turns fixed seven-byte frames into an on-screen label,
 * a history grid row, a database row, a floating-window message and speech. The host passes raw
 * bytes to OnHandleMsg, which picks the C1 or C1999 handler by the first byte. That handler
 * decodes the number and the extra byte, builds the text from the three configured fragments, and
 * sets the m_bHaveEv/m_uTimes pair. TimerTick then reads that pair every 500 ms to blink the
 * label, refresh the grid once, sync the floating window and trim old rows. The constructors must
 * set the connection string before Init runs, and ChangeLanguage must run before GetParamConfig
 * can pick up localized defaults.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Threading;
using System.Runtime.InteropServices;
using CallMode;

namespace QueueMode
{
///<summary>
/// 呼叫引擎规约队列叫号模式说话模块
/// </summary>
    public partial class QueueMode : UserControl
    {
        #region 头尾及常量
        /// <summary>
        /// Full 16-bit header of a C1 frame. OnHandleMsg first matches only its high byte
        /// (HEAD_DATA_C1), then OnC1ProtocolData compares bytes 0–1 against the whole value.
        /// </summary>
        const UInt16 HEAD_DATA = 0xC108;
        /// <summary>
        /// Tail expected in bytes 5–6 of every frame, for both C1 and C1999.
        /// </summary>
        const UInt16 TAIL_DATA = 0x0D0A;
        const UInt16 HEAD_DATA_C1 = 0xC1;
        const UInt16 HEAD_DATA_C1999 = 0x99;
        const UInt16 HEAD_DATA_QUEUE_C1999 = 0x9908;  // C1999排队帧头：C1999标志 + 排队命令
        #endregion

        #region 显示结果

        /// <summary>
        /// Set by a frame handler to start the blink sequence, and cleared by TimerTick once
        /// m_uTimes reaches 10.
        /// </summary>
        bool m_bHaveEv;
        /// <summary>
        /// Blink phase. On each blinking tick, true shows m_lbText and false blanks the label, and
        /// it then flips.
        /// </summary>
        bool m_bShow;
        /// <summary>
        /// Last decoded message text, reused by TimerTick for every blink and for the final steady
        /// display.
        /// </summary>
        string m_lbText;
        /// <summary>
        /// Tick counter that drives blinking. Handlers reset it to 1, and TimerTick increments it
        /// each tick and wraps it once it exceeds 10.
        /// </summary>
        UInt16 m_uTimes;
        #endregion

        #region 数据库相关

        /// <summary>
        /// Backs gridMessage. New rows go in at index 0, so the newest message is always row 0.
        /// </summary>
        private System.Data.DataTable m_datatbGrid;
        private IO_DB.io_db m_io_db;
        private string m_strConnection;
        private string m_strSql;
        private string m_dbtype;
        #endregion

        #region 多语言

        /// <summary>
        /// Three dictionary slots are allocated, but InitDictionaryKeys fills only index 0
        /// (Chinese) and index 1 (English).
        /// </summary>
        const int m_nDictionaryCount = 3;
        Dictionary<string, object>[] m_DictionaryLanguage;
        string m_strLanguageKeys;

        #endregion
        #region 浮动窗口
        FloatMSGWindow m_FloatShowMSG;
        Boolean m_bCKFloating;
        #endregion

        #region 语言及说话
        int m_nLanguage;
        DotNetSpeech.SpVoice m_SpVoice;
        DotNetSpeech.SpeechVoiceSpeakFlags m_svsf;
        /// <summary>
        /// 0 speaks the composed text and 1 plays m_strSoundFile. Any other value produces no
        /// sound.
        /// </summary>
        int m_nSpeechType;
        string m_strSoundFile;
        int m_nVolume;
        /// <summary>
        /// Maps the configured speed index 0..3 to the voice rates 0, -3, -6 and -9. m_nSpeed must
        /// stay inside that range.
        /// </summary>
        int[] m_szSpeed;
        int m_nSpeed;
        string[] m_szShowText;
        string[] m_szDF_ShowText;
        const int m_nShowTextSize = 3;        // 格式修正为3行
        #endregion

        private int m_nDeleteDatagrid;
        #region TIMER相关

        System.Windows.Threading.DispatcherTimer m_dtGetDataTimer;

        
        ///<summary>
        ///初始化参数
        /// </summary>

        private void InitParam()
        {
            // Both arrays must exist before ShowControlTitle fills the defaults and GetParamConfig
            // fills the active texts.
            m_szShowText = new string[m_nShowTextSize];
            m_szDF_ShowText = new string[m_nShowTextSize];
                             
            m_FloatShowMSG = new FloatMSGWindow();
            m_bCKFloating = false;
            m_SpVoice = new DotNetSpeech.SpVoice();
 
            m_bHaveEv = false;

            // This single timer drives blinking, grid refresh, floating-window sync and row
            // trimming, with a tick every 500 ms.
            m_dtGetDataTimer = new System.Windows.Threading.DispatcherTimer();
            m_dtGetDataTimer.Tick += new System.EventHandler(TimerTick);
            m_dtGetDataTimer.Interval = new System.TimeSpan(0,0,0,0,500);
            m_dtGetDataTimer.Start();

            m_uTimes = 0;
            m_bShow = true;

            m_datatbGrid = new System.Data.DataTable();
            // Uses whatever m_strConnection and m_dbtype the calling constructor set. Every
            // constructor assigns them before calling Init.
            m_io_db = new IO_DB.io_db(m_strConnection, m_dbtype);

            m_datatbGrid.Columns.Add(new System.Data.DataColumn("msg", typeof(String)));
            m_datatbGrid.Columns.Add(new System.Data.DataColumn("msgtime", typeof(String)));
            m_datatbGrid.Columns.Add(new System.Data.DataColumn("msgdata", typeof(String)));
            // Loads only the 10 newest stored messages, newest first, which matches the
            // newest-at-row-0 order used later for live rows.
            m_strSql = "select top 10 msg,Format(a.msgtime,'yyyy-MM-dd HH:mm:SS') as msgtime,msgdata from tb_queuemessage as a "
                + " order by a.msgtime desc";
            m_io_db.exec_sql(ref m_datatbGrid, m_strSql);

            // gridMessage comes from InitializeComponent, so Init must call InitializeComponent
            // before this method.
            gridMessage.ItemsSource = m_datatbGrid.DefaultView;
        }

        public void CloseConnect()
        {
            m_io_db.CloseConnect();
        }


        ///<summary>
        /// 悬浮窗口的显示和关闭
        ///</summary>
        private void SetVisibleFloating()
        {
            if(m_bCKFloating)
            {
                m_FloatShowMSG.Visibility = Visibility.Visible;
            }
            else
            {
                m_FloatShowMSG.Visibility = Visibility.Hidden;
            }
            // Keeps the window's own flag in step, because TimerTick copies m_bVisible back into
            // m_bCKFloating on every tick.
            m_FloatShowMSG.m_bVisible = m_bCKFloating;
        }

         //统计报表 
        private void OnbtReportClick(object sender, RoutedEventArgs e)
        {
            // Opens a modeless report window on the same database, using the dictionary of the
            // current language.
            report queue_report = new report(m_strConnection, m_dbtype);
            queue_report.ChangeLanguage(m_nLanguage, m_DictionaryLanguage[m_nLanguage]);
            queue_report.Show();
        }

        private void OnbtSettingClick(object sender, RoutedEventArgs e)
        {
            QueueSetting queue_setting = new QueueSetting();
            //获取菜单数据项传入SetWindow
            queue_setting.ChangeLanguage(m_nLanguage, m_DictionaryLanguage[m_nLanguage]);
            queue_setting.GetParamData();
            // Modal, so GetParamConfig runs only after the dialog closes and then picks up
            // whatever it saved to the INI file.
            queue_setting.ShowDialog();
            GetParamConfig();
        }

        private void OnCheckBoxClick(object sender, RoutedEventArgs e)
        {
            // Toggles local state instead of reading the checkbox, then forces the checkbox to
            // match.
            m_bCKFloating = !m_bCKFloating;

            checkFloat.IsChecked = m_bCKFloating;
            // Recreates the floating window if it has been released, so the calls below always
            // have a target.
            if(null== this.m_FloatShowMSG)
            {
                m_FloatShowMSG = new FloatMSGWindow();
            }

            SetVisibleFloating();

            this.m_FloatShowMSG.ShowMSG();
        }

        ///<summary>
        /// 窗体关闭函数，关掉连接并返回
        /// </summary>
        public void Fini()
        {
            //停止TIMER
            m_dtGetDataTimer.Stop();

            // The timer is stopped first, so no further ticks update the label, grid or floating
            // window after shutdown.
            m_io_db.CloseConnect();
        }
        #endregion

        #region 配置表

        public void GetParamConfig()
        {
            // One buffer is reused for every key. Each call overwrites its contents, so each value
            // is read straight after its call.
            System.Text.StringBuilder sbGet = new System.Text.StringBuilder(256);

            GetPrivateProfileString("speech", "type", "", sbGet, 50, SYS_Library.CSysCfg.GetINIPath());
            // An empty result leaves the current value in place, such as the defaults of 100
            // volume and speed 0 set in Init. A non-numeric value makes Convert.ToInt32 throw;
            // ChangeLanguage discards that exception, while Init and OnbtSettingClick let it
            // propagate.
            if ("" != sbGet.ToString())
            {
                m_nSpeechType = Convert.ToInt32(sbGet.ToString());
            }

            GetPrivateProfileString("speech", "soundfile", "", sbGet, 256, SYS_Library.CSysCfg.GetINIPath());
            if ("" != sbGet.ToString())
            {
                m_strSoundFile = sbGet.ToString();
            }

            GetPrivateProfileString("speech", "volume", "", sbGet, 100, SYS_Library.CSysCfg.GetINIPath());
            if ("" != sbGet.ToString())
            {
                m_nVolume = Convert.ToInt32(sbGet.ToString());
            }

            GetPrivateProfileString("speech", "speed", "", sbGet, 100, SYS_Library.CSysCfg.GetINIPath());
            if ("" != sbGet.ToString())
            {
                m_nSpeed = Convert.ToInt32(sbGet.ToString());
            }

            // The localized default texts from ShowControlTitle act as fallbacks, so a missing key
            // shows the language's default wording. Unlike the speech keys, these three are always
            // overwritten.
            GetPrivateProfileString("queue", "text1", m_szDF_ShowText[0], sbGet, 100, SYS_Library.CSysCfg.GetINIPath());
            m_szShowText[0] = sbGet.ToString();
            GetPrivateProfileString("queue", "text2", m_szDF_ShowText[1], sbGet, 100, SYS_Library.CSysCfg.GetINIPath());
            m_szShowText[1] = sbGet.ToString();
            GetPrivateProfileString("queue", "text3", m_szDF_ShowText[2], sbGet, 100, SYS_Library.CSysCfg.GetINIPath());
            m_szShowText[2] = sbGet.ToString();

        }

        #endregion
        public bool ChangeDBParam(string strAccessFileName)
        {
            m_dbtype = "access";
            m_strConnection = "Provider=Microsoft.Jet.OLEDB.4.0;Data Source=" + strAccessFileName + ";Persist Security Info=False";
            // Changes only the connection settings. The grid keeps the rows it already loaded.
            return m_io_db.ChangeDBParam(m_strConnection);
        }

        #region TIMER数据处理

        private void TimerTick(object sender, EventArgs e)
        {
            if(m_bHaveEv)
            {
                // Blink phase: after a handler sets m_uTimes to 1, ticks at counts 1 through 9
                // alternate the label between the text and blank.
                if(m_uTimes<10)
                {
                    if(m_bShow)
                    {
                        lbMessageShow.Content = m_lbText;
                    }
                    else
                    {
                        lbMessageShow.Content = "";
                    }
                    m_bShow = !m_bShow; 
                }
                else
                {
                    // At count 10 the text is left showing steadily and the event ends. m_uTimes
                    // returns to 0 and becomes 1 at the end of this tick.
                    lbMessageShow.Content = m_lbText;
                    m_bHaveEv = false; 
                    m_uTimes = 0;
                }
                lbMessageShow.FontWeight=FontWeights.Bold;
            }

            // With no event pending, the counter keeps running and is wrapped here so that it
            // cannot overflow.
            if(m_uTimes>10)
            {
                m_uTimes = 0;
            }
            // True only on the first tick after a new frame (count 1). Rebinding ItemsSource
            // through null makes the grid re-read the view that now holds the new row.
            if(m_uTimes<2 && m_bHaveEv)
            { 
                gridMessage.ItemsSource = null;
                gridMessage.ItemsSource = m_datatbGrid.DefaultView;
            }
            m_uTimes++;
            // Pulls visibility from the floating window, so closing that window also clears the
            // checkbox.
            m_bCKFloating = m_FloatShowMSG.m_bVisible;
            SetVisibleFloating();
            checkFloat.IsChecked = m_bCKFloating;

            // The counter passes 10 once every 11 ticks, roughly every 5.5 s. Only then is the
            // table size checked.
            if (m_nDeleteDatagrid > 10)
            {
                if (m_datatbGrid.Rows.Count > 5000)
                {
                    // Rows are inserted at index 0, so deleting from the end down to index 500
                    // drops the oldest rows and keeps the newest 500.
                    for (int i=m_datatbGrid.Rows.Count-1;i>=500;i-- )
                        m_datatbGrid.Rows.RemoveAt(i);
                }
                m_nDeleteDatagrid = 0;
            }
            m_nDeleteDatagrid++;
        }
        #endregion

        #region 语言相关函数

        /// <summary>
        /// nIndex selects the dictionary, but the font choice below reads m_nLanguage.
        /// ChangeLanguage passes the same value to both.
        /// </summary>
        void ShowControlTitle( int nIndex=0)
        {
            btReport.Content = XmlToDictionary.XmlToDictionary.GetValuesFromDictionary("Report", m_DictionaryLanguage[nIndex]).ToString();
            messagebox.Header = XmlToDictionary.XmlToDictionary.GetValuesFromDictionary("messagebox", m_DictionaryLanguage[nIndex]).ToString();
            messageboxHIS.Header = XmlToDictionary.XmlToDictionary.GetValuesFromDictionary("messageboxHIS", m_DictionaryLanguage[nIndex]).ToString();

            // Columns 1 and 2 are the time and data columns. Column 0 keeps its header from the
            // markup.
            gridMessage.Columns[1].Header = XmlToDictionary.XmlToDictionary.GetValuesFromDictionary("calltime", m_DictionaryLanguage[nIndex]).ToString();
            gridMessage.Columns[2].Header = XmlToDictionary.XmlToDictionary.GetValuesFromDictionary("callmessagedata", m_DictionaryLanguage[nIndex]).ToString();

            checkFloat.Content = XmlToDictionary.XmlToDictionary.GetValuesFromDictionary("checkBoxFloat", m_DictionaryLanguage[nIndex]).ToString();


            // These localized texts are only defaults. GetParamConfig uses them when the INI file
            // has no text1..text3.
            m_szDF_ShowText[0] = XmlToDictionary.XmlToDictionary.GetValuesFromDictionary("DF_Text1", m_DictionaryLanguage[nIndex]).ToString();
            m_szDF_ShowText[1] = XmlToDictionary.XmlToDictionary.GetValuesFromDictionary("DF_Text2", m_DictionaryLanguage[nIndex]).ToString();
            m_szDF_ShowText[2] = XmlToDictionary.XmlToDictionary.GetValuesFromDictionary("DF_Text3", m_DictionaryLanguage[nIndex]).ToString();

            btSetting.Content= XmlToDictionary.XmlToDictionary.GetValuesFromDictionary("btSetting", m_DictionaryLanguage[nIndex]).ToString();

            // Only Chinese switches the label font. Other languages keep whatever font the label
            // already has.
            if(0==m_nLanguage)//中文
            {
                lbMessageShow.FontFamily = new FontFamily("SimSun");

            }
        }
        ///<summary>
        /// 调用引擎UI中语言切换操作
        /// </summary>
        public void ChangeLanguage(int nLanguage=0,int nType=0)
        {
            try
            {
                {
                    // The order matters: ShowControlTitle refreshes the default texts before
                    // GetParamConfig reads them as INI fallbacks. Any exception from either call
                    // is discarded.
                    this.m_nLanguage = nLanguage;
                    ShowControlTitle(nLanguage);
                    GetParamConfig();
                }
            }
            catch(Exception)
            {
            }
        }
        #endregion

        #region 多语言数据表
        ///<summary>
        ///多语言数据表
        /// </summary>
        private void InitDictionaryKeys()
        {
            // Semicolon-separated key list. GetResourceFromXML looks up each key in every language
            // file.
            m_strLanguageKeys = "messagebox;messageboxHIS;calltime;callmessagedata;checkBoxFloat;"
                                + "lbbegintime;lbendtime;btSearch;btExport;dgMsgtime;dgMsgData;Report;"
                                + "SettingTitle;lbText1;lbText2;lbText3;btOK;lbExampleRest;lbExampleHosp;"
                                + "DF_Text1;DF_Text2;DF_Text3;gbTextParam;btSetting";

            m_DictionaryLanguage = new Dictionary<string, object>[m_nDictionaryCount];

            for (int i = 0; i < m_nDictionaryCount; i++)
            {
                this.m_DictionaryLanguage[i] = new Dictionary<string, object>();
            }

            try
            {
                // Index 0 is filled from the Chinese file and index 1 from the English file, both
                // under the module path's language folder.
                String szFilePath = String.Format("{0}\\language\\queuemode.zh.cn.xml", SYS_Library.CSysCfg.GetModePath());

                XmlToDictionary.XmlToDictionary.GetResourceFromXML(szFilePath, m_strLanguageKeys, ref m_DictionaryLanguage[0], ';');

                szFilePath = String.Format("{0}\\language\\queuemode.en.us.xml", SYS_Library.CSysCfg.GetModePath());

                XmlToDictionary.XmlToDictionary.GetResourceFromXML(szFilePath, m_strLanguageKeys, ref m_DictionaryLanguage[1], ';');

             
            }
            catch (Exception e)
            {
                // A load failure is only shown to the user. Dictionaries that were not filled stay
                // empty, and later lookups read from them.
                MessageBox.Show(e.Message);
            }

        }
        #endregion

        #region 初始化及其他
        void Init()
        { 
            //初始化语言等信息
            InitializeComponent();

            // Must follow InitializeComponent because it binds gridMessage. It also starts the
            // timer and runs the first database query.
            InitParam();

            m_nLanguage = 0;

            InitDictionaryKeys();

            // These defaults are set before GetParamConfig, so INI values override them and absent
            // keys keep them.
            m_nVolume = 100;
            m_nSpeed = 0;

            m_szSpeed = new int[4];
            m_szSpeed[0] = 0;
            m_szSpeed[1] = -3;
            m_szSpeed[2] = -6;
            m_szSpeed[3] = -9;

            m_nDeleteDatagrid = 0;
            GetParamConfig();
        }

        public QueueMode()
        {
            m_strConnection = "Data Source=192.168.1.161\\SQL2005;Initial Catalog=CallManageSYS;User ID=sa;password=your_password;Integrated Security=True";
            Init();
        }
        public QueueMode(string strAccessFileName)
        {
            // Creates an Access-backed panel; the file path is embedded directly in a Jet OLE DB
            // connection string.
            m_dbtype = "access";
            m_strConnection = "Provider=Microsoft.Jet.OLEDB.4.0;Data Source=" + strAccessFileName + ";Persist Security Info=False";
           
            Init();
        }
        public QueueMode(string strDBServer,string strDBName,string strUser,string strPassword)
        {
            // Builds a SQL Server connection string from the four arguments with SQL
            // authentication.
            m_dbtype = "sqlserver";
            m_strConnection = "Data Source="+strDBServer+";Initial Catalog="+strDBName
                              +";User ID="+strUser+";password="+strPassword+";Integrated Security=False";
            Init();
        }

        //将数据添加到表中
        private void AddDataToDataGrid(string strData)
        {
            System.Data.DataRow dr = m_datatbGrid.NewRow();
            string strTime;
            // Produces the same yyyy-MM-dd HH:mm:ss layout as the SQL query, for example 2-digit
            // padding gives "09:05:03".
            strTime = String.Format("{0:D4}-{1:D2}-{2:D2} {3:D2}:{4:D2}:{5:D2}",
                        DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day,
                        DateTime.Now.Hour, DateTime.Now.Minute, DateTime.Now.Second);
            dr[0] = "";
            dr[1] = strTime;
            dr[2] = strData;
            // Inserting at 0 keeps the newest message on top, which matches the descending order
            // of the initial query.
            m_datatbGrid.Rows.InsertAt(dr,0);
            // Each single quote in the data is doubled so the text stays one SQL string literal,
            // for example A'B becomes 'A''B'.
            m_strSql = String.Format("insert into tb_queuemessage(msg,msgtime,msgdata) values('','{0}','{1}')", strTime, strData.Replace("'", "''"));
            m_io_db.exec_command(m_strSql);

        }

        ///<summary>
        ///首先获得语音文本朗读
        ///</summary>
        ///<param name="strText">要朗读的文本</param>
        private void SpeakTextSound(string strText)
        {
            try
            {
                // The async flag makes Speak return at once instead of blocking the UI thread
                // until speech ends. Errors are written to the log rather than rethrown.
                m_svsf = DotNetSpeech.SpeechVoiceSpeakFlags.SVSFlagsAsync;
                m_SpVoice.Volume = m_nVolume;
                m_SpVoice.Rate = m_szSpeed[m_nSpeed];
                m_SpVoice.Speak(strText, m_svsf);
            }
            catch (Exception ex)
            {
                string strLogShow=string.Format("SpeakTextSound error:{0}",ex.Message);
                SYS_Library.LogClass.G_WriteLogFile(strLogShow);
            }
        }

        ///<summary>
        ///首先获得语音文件朗读
        ///</summary>
        ///<param name="strFile">要朗读的语音文件名</param>
        private void SpeakSoundfile(string strFile)
        {
            try
            {
                // This flag makes the voice treat the argument as the path of a sound file rather
                // than as text to read.
                m_svsf = DotNetSpeech.SpeechVoiceSpeakFlags.SVSFIsFilename;
                m_SpVoice.Volume = m_nVolume;
                m_SpVoice.Rate = m_szSpeed[m_nSpeed];
                m_SpVoice.Speak(strFile, m_svsf);
            }
            catch (Exception ex)
            {
                string strLogShow = string.Format("SpeakTextSound error:{0}", ex.Message);
                SYS_Library.LogClass.G_WriteLogFile(strLogShow);
            }

        }
        //处理C1协议数据
        private void OnC1ProtocolData(byte[] pData, int nDataLen)
        {
            string strSpeakText = "";

            UInt16 uHeadData;
            UInt16 uTailData;
            // The header is read big-endian from bytes 0–1. For example, C1 08 gives 0xC108.
            uHeadData = pData[0];
            uHeadData <<= 8;
            uHeadData |= pData[1];

            uTailData = pData[5];
            uTailData <<= 8;
            uTailData |= pData[6];

            if (HEAD_DATA != uHeadData || TAIL_DATA != uTailData)
            {
                return;
            }

            UInt16 uNumber;
            byte cAddInfo;
            // Bytes 2–3 form a big-endian number. For frame C1 08 00 2A 03 0D 0A, uNumber is 42
            // and cAddInfo is 3.
            uNumber = (UInt16)(pData[2] << 8 | pData[3]);
            cAddInfo = pData[4];

            // Display text is text1 + 4-digit number + text2 + 2-digit extra byte + text3, so the
            // example frame gives text1 "0042" text2 "03" text3.
            m_lbText = string.Format("{0}{1:D4}{2}{3:D2}{4}",m_szShowText[0],uNumber,m_szShowText[1],
                                                             cAddInfo, m_szShowText[2]);


            string szNumber;
            string szcAddInfo;
            szNumber = string.Format("{0:D4}", uNumber);
            // The digits are spelled one by one. "0042" becomes " ZeroZeroFourTwo ", and the extra
            // byte 3, unpadded, becomes " Three ".
            szNumber = DecimalStringToEnglish(szNumber);

            szcAddInfo = string.Format("{0}", cAddInfo);
            szcAddInfo = DecimalStringToEnglish(szcAddInfo);

            // English (language 1) speaks the spelled-out digits. Every other language speaks the
            // zero-padded numerals as shown.
            if (1 == m_nLanguage)
            {
                strSpeakText = string.Format("{0}{1}{2}{3}{4}", m_szShowText[0], szNumber, m_szShowText[1],
                              szcAddInfo, m_szShowText[2]);
            }
            else
            {
                strSpeakText = string.Format("{0}{1:D4}{2}{3:D2}{4}", m_szShowText[0], uNumber, m_szShowText[1],
                              cAddInfo, m_szShowText[2]);
            }
            // This arms TimerTick: count 1 with the flag set triggers one grid refresh and then
            // nine blink ticks.
            m_uTimes = 1;
            m_bHaveEv = true;

            // The row goes into the grid and the database before the speech call, so a failure in
            // speech still leaves the message recorded.
            AddDataToDataGrid(m_lbText);

            if(null!=this.m_FloatShowMSG)
            {
                SYS_Library.CFloatingMSG mymsg = new SYS_Library.CFloatingMSG();
                mymsg.tableno = uNumber;
                mymsg.message = m_lbText;
                mymsg.cEvent = (byte)SYS_Library.CFloatingMSG.EventType.etNormal;
                this.m_FloatShowMSG.AddMSG(mymsg);
                this.m_FloatShowMSG.ShowMSG();

            }

            //进行说话
            if (0 == m_nSpeechType)
            {
                // m_nSpeed outside 0..3 throws IndexOutOfRangeException here. OnHandleMsg then
                // catches and logs it, after the display and record steps have already run.
                SYS_Library.CSoundTTS.SpeakTextSound(strSpeakText, m_nVolume, m_szSpeed[m_nSpeed]);
            }
            else if (1 == m_nSpeechType)
            {
                // With speech type 1 and no configured file, nothing is played.
                if ("" != m_strSoundFile)
                {
                    SYS_Library.CSoundTTS.SpeakSoundfile(m_strSoundFile, m_nVolume, m_szSpeed[m_nSpeed]);
                }
            }
        }

        //处理C1999协议数据
        private void OnC1999ProtocolData(byte[] pData, int nDataLen)
        {
            string strSpeakText = "";

            UInt16 uHeadData;
            UInt16 uTailData;
            uHeadData = pData[0];
            uHeadData <<= 8;
            uHeadData |= pData[1];

            uTailData = pData[5];
            uTailData <<= 8;
            uTailData |= pData[6];

            // Same decoding as OnC1ProtocolData, except that bytes 0–1 must equal
            // HEAD_DATA_QUEUE_C1999 instead of HEAD_DATA.
            if (HEAD_DATA_QUEUE_C1999 != uHeadData || TAIL_DATA != uTailData)
            {
                return;
            }

            UInt16 uNumber;
            byte cAddInfo;
            uNumber = (UInt16)(pData[2] << 8 | pData[3]);
            cAddInfo = pData[4];

            m_lbText = string.Format("{0}{1:D4}{2}{3:D2}{4}", m_szShowText[0], uNumber, m_szShowText[1],
                                                             cAddInfo, m_szShowText[2]);


            string szNumber;
            string szcAddInfo;
            szNumber = string.Format("{0:D4}", uNumber);
            szNumber = DecimalStringToEnglish(szNumber);

            szcAddInfo = string.Format("{0}", cAddInfo);
            szcAddInfo = DecimalStringToEnglish(szcAddInfo);

            if (1 == m_nLanguage)
            {
                strSpeakText = string.Format("{0}{1}{2}{3}{4}", m_szShowText[0], szNumber, m_szShowText[1],
                              szcAddInfo, m_szShowText[2]);
            }
            else
            {
                strSpeakText = string.Format("{0}{1:D4}{2}{3:D2}{4}", m_szShowText[0], uNumber, m_szShowText[1],
                              cAddInfo, m_szShowText[2]);
            }
            m_uTimes = 1;
            m_bHaveEv = true;

            AddDataToDataGrid(m_lbText);

            if (null != this.m_FloatShowMSG)
            {
                SYS_Library.CFloatingMSG mymsg = new SYS_Library.CFloatingMSG();
                mymsg.tableno = uNumber;
                mymsg.message = m_lbText;
                mymsg.cEvent = (byte)SYS_Library.CFloatingMSG.EventType.etNormal;
                this.m_FloatShowMSG.AddMSG(mymsg);
                this.m_FloatShowMSG.ShowMSG();

            }

            //进行说话
            if (0 == m_nSpeechType)
            {
                SYS_Library.CSoundTTS.SpeakTextSound(strSpeakText, m_nVolume, m_szSpeed[m_nSpeed]);
            }
            else if (1 == m_nSpeechType)
            {
                if ("" != m_strSoundFile)
                {
                    SYS_Library.CSoundTTS.SpeakSoundfile(m_strSoundFile, m_nVolume, m_szSpeed[m_nSpeed]);
                }
            }
        }

        public void OnHandleMsg(byte []pData,int nDataLen)
        {
            // Frames are fixed at seven bytes: header in 0–1, number in 2–3, extra byte in 4, tail
            // in 5–6. Any bytes beyond index 6 are ignored.
            if (nDataLen < 7)
            {
                return;
            }

            try
            {
                UInt16 uHeadData;
                UInt16 uTailData;
                uHeadData = pData[0];
                uHeadData <<= 8;
                uHeadData |= pData[1];

                uTailData = pData[5];
                uTailData <<= 8;
                uTailData |= pData[6];

                // This early filter checks only the first byte and the tail. Each handler then
                // rechecks the full two-byte header.
                if ( (HEAD_DATA_C1 != pData[0] && HEAD_DATA_C1999 != pData[0]) || TAIL_DATA != uTailData)
                {
                    return;
                }

                if (HEAD_DATA_C1 == pData[0])
                {
                    OnC1ProtocolData(pData, nDataLen);
                }
                else if (HEAD_DATA_C1999 == pData[0])
                {
                    OnC1999ProtocolData(pData, nDataLen);
                }
 
            }
            catch(Exception e)
            {

                // Exceptions from either handler, including speech or database errors, are logged
                // here and never reach the caller.
                string strLogShow = "call error "+e.Message;
                SYS_Library.LogClass.G_WriteLogFile(strLogShow);
            }
        }

        #endregion
    
        #region 语言转换
        private string DecimalToEnglish(string strDecimal)
        {
            string szText = "";

            // An empty input becomes a space, which matches no case, so the result is an empty
            // string.
            if ("" == strDecimal)
                strDecimal = " ";

            // Only the first character is examined. Non-digit characters fall through every case
            // and yield "".
            strDecimal = strDecimal.Substring(0, 1);

            switch (strDecimal) 
            { 
               case "0":
                szText += "Zero";
                break;

               case "1":
                szText += "One";
                break;

               case "2":
                szText += "Two";
                break;


               case "3":
                szText += "Three";
                break;


               case "4":
                szText += "Four";
                break;


               case "5":
                szText += "Five";
                break;


               case "6":
                szText += "Six";
                break;


               case "7":
                szText += "Seven";
                break;


               case "8":
                szText += "Eight";
                break;


               case "9":
                szText += "Nine";
                break;
            }

            return szText;
        }

        private string DecimalStringToEnglish(string strDecimal)
        {
            // Digit words are joined with no separator, and the whole result is padded with one
            // leading and one trailing space, for example "12" becomes " OneTwo ".
            string szText = " ";

            for (int i = 0; i < strDecimal.Length; i++)
            {
                szText += DecimalToEnglish(strDecimal.Substring(i, 1));
            }

            szText += " ";
            return szText;
        } 
        #endregion

        [DllImport("kernel32")]
        private static extern long WritePrivateProfileString(string section, string key,string val, string settingIniPath);

        /// <summary>
        /// Win32 INI reader. The value is copied into retVal, truncated to at most size characters,
        /// and def is returned when the key is absent.
        /// </summary>
        [DllImport("kernel32")]
        private static extern int GetPrivateProfileString(string section, string key,
            string def, System.Text.StringBuilder retVal, int size, string settingIniPath);
    }
}
