/*
 * Restores files from a packed backup into a target folder. SetRestoreConfig takes the target
 * folder and pack file from two arguments, or else from the restore section of CallManageSYS.ini
 * in the current directory. It then sets the title from the language setting, kills any
 * CallManageSYS process, reads every resource from the pack and starts a 500 ms timer. Each tick
 * writes one resource to disk and lists its name or its error. After the last resource, a tick
 * reports the outcome, records the database path in the target folder's ini file and stops the
 * timer.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Resources;
using System.Windows;
using System.Text;
using System.Runtime.InteropServices;
using System.Diagnostics;
using System.Threading;
using System.Windows.Threading;
using System.Windows.Controls;
using System.Linq;
using SYS_Library;

namespace Restore
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        [DllImport("kernel32")]
        private static extern long WritePrivateProfileString(string section, string key, string val, string settingIniPath);

        [DllImport("kernel32")]
        private static extern int GetPrivateProfileString(string section, string key, string def, StringBuilder retVal, int size, string settingIniPath);

        /// <summary>
        /// Resource names from the pack, in the order the timer writes them; m_nIndex is the
        /// position of the next one to write.
        /// </summary>
        private List<String> m_listFileName;
        private string m_strModePath;
        private string m_strBackFile;
        /// <summary>
        /// Name of the last resource whose name contains .mdb after its first character; it stays
        /// null when none matches, and UpdateSysDBFileName then falls back to a default name.
        /// </summary>
        private string m_strDBFileName;
        //1.0没用
        private string m_strLanguage = "";
        private Dictionary<string, object> m_dicRcv;
        private int m_nIndex;
        /// <summary>
        /// Set when any file fails and never reset, so a single failure makes the final message
        /// report failure.
        /// </summary>
        private bool m_bRestoreFail = false;
        private DispatcherTimer m_dtGetDataTimer;
        
        public MainWindow()
        {
            InitializeComponent();

            m_listFileName = new List<string>();
            m_nIndex = 0;
            m_dtGetDataTimer = new DispatcherTimer();
            WindowStartupLocation = WindowStartupLocation.CenterScreen;
        }
        public void SetRestoreConfig(string[] szConfig)
        {
            //	更新系统配置
            //	< modepath >还原的目标路径 </ modepath>
		    //	<packfile>备份打包文件的完整文件名</ packfile>

            string strSettingIni = string.Format("{0}\\CallManageSYS.ini", Directory.GetCurrentDirectory());

            StringBuilder sbStr = new StringBuilder(200);
            // Any argument count other than exactly two is replaced by ini values; if either value
            // is empty the method returns before killing the process, reading the pack or starting
            // the timer, so nothing is restored.
            if (szConfig.Length != 2)
            {//防止输入异常
                szConfig = new string[2];
                //指定读取modepath
                GetPrivateProfileString("restore", "modepath", "", sbStr, 200, strSettingIni);
                if ("" == sbStr.ToString()) { return; }

                szConfig[0] = sbStr.ToString();

                //指定读取packfile
                GetPrivateProfileString("restore", "packfile", "", sbStr, 200, strSettingIni);
                if ("" == sbStr.ToString()) { return; }

                szConfig[1] = sbStr.ToString();
            }
            //指定读取language语言
            GetPrivateProfileString("language", "type", "", sbStr, 200, strSettingIni);
            string strLanguage = sbStr.ToString();
            // Only "0" and "1" change the title; any other value keeps the existing title.
            if ("0" == strLanguage)//中文
            {
                this.Title = "还原系统";
            }
            else if ("1" == strLanguage)//英文
            {
                this.Title = "Restore";
            }
            m_strLanguage = strLanguage;
            //退出服务程序
            KillProcess("CallManageSYS");
            // The pause comes before any file is written, giving the killed process a second to
            // exit.
            Thread.Sleep(1000);

            m_strModePath = szConfig[0];
            m_strBackFile = szConfig[1];

            m_dicRcv = ResPacker.GetAllResources(m_strBackFile);
            foreach (string key in m_dicRcv.Keys)
            {
                m_listFileName.Add(key);
                // IndexOf returns 0 for a name that starts with .mdb, so such a name is not taken;
                // when several names match, the last one wins.
                if (key.IndexOf(".mdb") > 0)
                {
                    m_strDBFileName = key;
                }
            }


            m_dtGetDataTimer.Tick += new EventHandler(this.TimerTick);
            m_dtGetDataTimer.Interval = new TimeSpan(0, 0, 0, 0, 500);
            m_dtGetDataTimer.Start();
            m_nIndex = 0;


        }
        private bool RestoreSysFile(string strKey)
        {
            try
            {
                
                if ("" != strKey)
                {

                    string strCurWriteFile = m_strModePath + "\\" + strKey;
                    
                    object objVal = m_dicRcv[strKey];



                    Stream st = objVal as Stream;
                    // Resources that are not streams are skipped but still return true, so they
                    // appear in the list as restored.
                    if (st == null) { return true; }

                    //将流读入到字节数组中
                    Byte[] byts = new Byte[st.Length];
                    st.Read(byts, 0, byts.Length);

                    //将字节数组中的每一个元素按照指定的路径写入磁盘
                    using (FileStream fsWriteFile = new FileStream(strCurWriteFile, FileMode.Create))
                    {
                        BinaryWriter bWrite = new BinaryWriter(fsWriteFile);
                        bWrite.Write(byts);
                        bWrite.Close();
                        fsWriteFile.Close();
                    }
                }
            
            
            
            }
            catch (Exception e)
            {
                // The error line goes into the same list as the restored names, and the false
                // return makes TimerTick set m_bRestoreFail.
                listBoxFile.Items.Add(strKey + " : " + e.Message);
                return false;
            }
            return true;
        }
        private void UpdateSysDBFileName()
        {
            // 更新系统配置   更新mdb目标路径 CallManageSYS.ini
            // keyDB = "accessfilename"
            // DB Path = "D:\callmanagesys\CallManageSYS.mdb"
            string strSettingIni = m_strModePath + "\\CallManageSYS.ini";
            string strDBName="";
            if (!string.IsNullOrEmpty(m_strDBFileName))
            {
                // For example, target D:\data with database name CallManageSYS.mdb gives
                // D:\data\CallManageSYS.mdb.
                strDBName = m_strModePath + "\\" + m_strDBFileName;

                

            }
            else {
                strDBName = m_strModePath + "\\CallManageSYS.mdb";
            
            }

            // The path is written into the ini file in the target folder, not the one in the
            // current directory that SetRestoreConfig reads.
            WritePrivateProfileString("db", "accessfilename", strDBName, strSettingIni);
            
        }
        private void TimerTick(object sender, EventArgs e)
        {           
            
            
            // One file is written per tick, so with 500 ms ticks ten files take about five seconds
            // before the final message.
            if (m_nIndex < m_listFileName.Count)
            {

                
                if (RestoreSysFile(m_listFileName[m_nIndex]))
                {
                    listBoxFile.Items.Add(m_listFileName[m_nIndex]);
                }
                else
                {
                    m_bRestoreFail = true;
                }
                ++m_nIndex;
                return;

            }
            else
            {
                string strInfo = m_bRestoreFail ? "Restore failed..." : "Restore OK...";

                listBoxFile.Items.Add(strInfo);

                // 设置系统参数mdb路径
                UpdateSysDBFileName();
                // Stopping the timer here keeps the summary and the ini update from running again
                // on later ticks.
                m_dtGetDataTimer.Stop();
            }
        }
        /// <summary>
        /// 根据进程名称来杀进程
        /// </summary>
        /// <param name="processName"></param>
        private void KillProcess(string processName)
        {
            Process[] myproc = Process.GetProcesses();
            foreach (Process item in myproc)
            {
                // Matching is by exact process name, and every process with that name is killed,
                // not just the first.
                if (item.ProcessName == processName)
                {
                    item.Kill();
                }
            }
        }
    }
}
