/*
 * Edits the serial port, six key texts and speech settings, stored in sections of the INI file at
 * CSysCfg.GetINIPath(). The constructor lists the machine's COM ports and then fills the controls
 * from the file through GetParamData. The three speech checkboxes act as one exclusive choice, and
 * each click writes the speech type to the file at once. Port, sound file, volume and speed are
 * written only by SaveParamData when OK is pressed, so closing the window any other way keeps only
 * the speech type change.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Runtime.InteropServices;

using SYS_Library;
using Microsoft.Win32;

namespace CallManageSYS
{
    /// <summary>
    /// SetComParam.xaml 的交互逻辑
    /// </summary>
    public partial class SetComParam : Window
    {
        /// <summary>
        /// Writes one key=value pair into a section of the INI file, creating the file, section or
        /// key as needed.
        /// </summary>
        [DllImport("kernel32")]
        private extern static long WritePrivateProfileString(string section, string key, string val, string settingIniPath);

        /// <summary>
        /// Reads a key from an INI section into retVal, copying def when the key is missing; size
        /// caps the characters copied, terminator included.
        /// </summary>
        [DllImport("kernel32")]
        private extern static int GetPrivateProfileString(string section, string key, string def, System.Text.StringBuilder retVal, int size,string settingIniPath);


        /// <summary>
        /// Port names in the same order as comboboxCOM's items, so an index into this array is also
        /// a combobox index.
        /// </summary>
        private string[] m_szStrPortName;
        private string m_strDlgMsg;             //消息对话框
        private string m_strKey1DFValue;        //按键1默认值
        private string m_strKey2DFValue;        //按键2默认值
        private string m_strKey3DFValue;        //按键3默认值
        private string m_strKey4DFValue;        //按键4默认值
        private string m_strKey5DFValue;        //按键5默认值
        private string m_strKey6DFValue;        //按键6默认值
        /// <summary>
        /// Holds the values read by GetParamData before they are copied into the controls.
        /// </summary>
        private CSysCfg m_syscfg;
        //==============分地区配置语音模式============================
        private int m_nSpeechType;                              //语音播报类型： 0--文本播报  1--文件播报  2--静音模式
        /// <summary>
        /// Sound file path used when the speech type is 1.
        /// </summary>
        private string m_strSoundFile;
        private int m_nVolume;                                  //语音音量
        private int m_nSpeed;                                   //语音语速
 
        /// <summary>
        /// The port list must be filled before GetParamData, which looks up the saved port in
        /// m_szStrPortName. The m_strKeyNDFValue fields are still null here, so the key defaults
        /// GetParamData passes are null and a missing key reads back empty.
        /// </summary>
        public SetComParam()
        {
            InitializeComponent();
            m_nSpeechType = 0;
            m_nVolume = 100;
            m_nSpeed = 0;
            m_syscfg = new CSysCfg();
            GetAllComPort();
            //从配置文件中取出COM配置参数
            GetParamData();
            WindowStartupLocation = WindowStartupLocation.CenterScreen;
        }


        /// <summary>
        /// Keeps the array and the combobox items in step; with no ports, both stay empty.
        /// </summary>
        private void GetAllComPort()
        {
            //获得系统所有COM口号
            m_szStrPortName = System.IO.Ports.SerialPort.GetPortNames();
            for (int i = 0; i < m_szStrPortName.Length; i++)
            {
                comboboxCOM.Items.Add(m_szStrPortName[i]);
            }

        }

        /// <summary>
        /// Fills captions, the key default texts and the speed choices from a language dictionary.
        /// Everything runs inside one try block with an empty catch, so a lookup that throws leaves
        /// that control and every later one unchanged. Each call appends four more speed items and
        /// resets the selection to the first, replacing any index GetParamData set.
        /// </summary>
        public void ChangeLanguage(Dictionary<string, object> dictionary)
        {
            try
            {
                m_strDlgMsg = (XmlToDictionary.XmlToDictionary.GetValuesFromDictionary("DB_msgSaveSuccess", dictionary)).ToString();

                groupboxCOM.Header = (XmlToDictionary.XmlToDictionary.GetValuesFromDictionary("COM_groupboxCOM", dictionary)).ToString();
                groupboxKey.Header = (XmlToDictionary.XmlToDictionary.GetValuesFromDictionary("COM_groupboxKey", dictionary)).ToString();
                groupboxKey1.Header = (XmlToDictionary.XmlToDictionary.GetValuesFromDictionary("COM_groupboxKey1", dictionary)).ToString();
                groupboxKey2.Header = (XmlToDictionary.XmlToDictionary.GetValuesFromDictionary("COM_groupboxKey2", dictionary)).ToString();
                groupboxKey3.Header = (XmlToDictionary.XmlToDictionary.GetValuesFromDictionary("COM_groupboxKey3", dictionary)).ToString();
                groupboxKey4.Header = (XmlToDictionary.XmlToDictionary.GetValuesFromDictionary("COM_groupboxKey4", dictionary)).ToString();
                groupboxKey5.Header = (XmlToDictionary.XmlToDictionary.GetValuesFromDictionary("COM_groupboxKey5", dictionary)).ToString();
                groupboxKey6.Header = (XmlToDictionary.XmlToDictionary.GetValuesFromDictionary("COM_groupboxKey6", dictionary)).ToString();
                groupboxKey1.Header = (XmlToDictionary.XmlToDictionary.GetValuesFromDictionary("COM_groupboxKey1", dictionary)).ToString();

                // These defaults only reach the key boxes if GetParamData runs again after this
                // method.
                m_strKey1DFValue = (XmlToDictionary.XmlToDictionary.GetValuesFromDictionary("DF_key1_value", dictionary)).ToString();
                m_strKey2DFValue = (XmlToDictionary.XmlToDictionary.GetValuesFromDictionary("DF_key2_value", dictionary)).ToString();
                m_strKey3DFValue = (XmlToDictionary.XmlToDictionary.GetValuesFromDictionary("DF_key3_value", dictionary)).ToString();
                m_strKey4DFValue = (XmlToDictionary.XmlToDictionary.GetValuesFromDictionary("DF_key4_value", dictionary)).ToString();
                m_strKey5DFValue = (XmlToDictionary.XmlToDictionary.GetValuesFromDictionary("DF_key5_value", dictionary)).ToString();
                m_strKey6DFValue = (XmlToDictionary.XmlToDictionary.GetValuesFromDictionary("DF_key6_value", dictionary)).ToString();

                this.Title = (XmlToDictionary.XmlToDictionary.GetValuesFromDictionary("COM_setparam", dictionary)).ToString();
                btOk.Content = (XmlToDictionary.XmlToDictionary.GetValuesFromDictionary("COM_btOk", dictionary)).ToString();

                //定制功能
                groupboxSpeech.Header = (XmlToDictionary.XmlToDictionary.GetValuesFromDictionary("COM_groupboxSpeech", dictionary)).ToString();
                checkboxTextSpeech.Content = (XmlToDictionary.XmlToDictionary.GetValuesFromDictionary("COM_checkboxTextSpeech", dictionary)).ToString();
                checkboxRemind.Content = (XmlToDictionary.XmlToDictionary.GetValuesFromDictionary("COM_checkboxFileSpeech", dictionary)).ToString();
                checkboxMute.Content = (XmlToDictionary.XmlToDictionary.GetValuesFromDictionary("COM_checkboxMute", dictionary)).ToString();
                btSelectFile.Content = (XmlToDictionary.XmlToDictionary.GetValuesFromDictionary("COM_btSoundFile", dictionary)).ToString();
                lbVolume.Content = (XmlToDictionary.XmlToDictionary.GetValuesFromDictionary("SoundVolume", dictionary)).ToString();
                lbSpeed.Content = (XmlToDictionary.XmlToDictionary.GetValuesFromDictionary("SoundSpeed", dictionary)).ToString();

                comboxSpeed.Items.Add((XmlToDictionary.XmlToDictionary.GetValuesFromDictionary("ComboxSpeed1", dictionary)).ToString());
                comboxSpeed.Items.Add((XmlToDictionary.XmlToDictionary.GetValuesFromDictionary("ComboxSpeed2", dictionary)).ToString());
                comboxSpeed.Items.Add((XmlToDictionary.XmlToDictionary.GetValuesFromDictionary("ComboxSpeed3", dictionary)).ToString());
                comboxSpeed.Items.Add((XmlToDictionary.XmlToDictionary.GetValuesFromDictionary("ComboxSpeed4", dictionary)).ToString());

                comboxSpeed.SelectedIndex = 0;
            }
            catch (Exception)
            {

            }

        }

        //勾选文本播报
        private void OnCheckboxTextSpeech(object sender, RoutedEventArgs e)
        {
            // Type 0 is text speech; the other two boxes are cleared by hand so that only one
            // stays checked.
            m_nSpeechType = 0;
            checkboxRemind.IsChecked = false;
            checkboxMute.IsChecked = false;
            //隐藏文件播报选项
            this.HiddenSoundFile();
            this.SaveSpeechType();
        }

        //勾选提示播报
        private void OnCheckboxRemind(object sender, RoutedEventArgs e)
        {
            // Type 1 plays a sound file, so the file path label and browse button become visible.
            m_nSpeechType = 1;
            checkboxTextSpeech.IsChecked = false;
            checkboxMute.IsChecked = false;
            //显示播报文件选项
            this.HiddenSoundFile(true);
            this.SaveSpeechType();
        }
        
        //隐藏\显示播报文件选项                                 
        private void HiddenSoundFile(bool bFlag = false)
        {
            // Hidden rather than Collapsed, so the controls keep their space in the layout.
            if (bFlag)
            {
                lbSoundFile.Visibility = Visibility.Visible;
                btSelectFile.Visibility = Visibility.Visible;
            }
            else
            {
                lbSoundFile.Visibility = Visibility.Hidden;
                btSelectFile.Visibility = Visibility.Hidden;
            }
        }
        //勾选静音模式
        private void OnCheckboxMute(object sender, RoutedEventArgs e)
        {
            // Type 2 is mute; the file controls are hidden as for text speech.
            m_nSpeechType = 2;
            checkboxTextSpeech.IsChecked = false;
            checkboxRemind.IsChecked = false;
            //隐藏文件播报选项
            this.HiddenSoundFile();
            this.SaveSpeechType();
        }

        /// <summary>
        /// Stores the current type as text under [speech] type; GetParamData reads it back with
        /// Convert.ToInt32.
        /// </summary>
        private void SaveSpeechType()
        {
            string strSpeechType = m_nSpeechType.ToString();
            WritePrivateProfileString("speech","type", strSpeechType, CSysCfg.GetINIPath());
        }
        
        /// <summary>
        /// Only shows the chosen path in lbSoundFile; it reaches the file through SaveParamData,
        /// and only when the type is 1. Cancelling the dialog leaves the label unchanged.
        /// </summary>
        private void OnSoundFileSelect(object sender, RoutedEventArgs e)
        {
            OpenFileDialog openFileDlg = new OpenFileDialog();
            openFileDlg.Filter = "wav|*.wav";
            openFileDlg.InitialDirectory = CSysCfg.GetModePath();
            // ShowDialog returns a nullable bool, so it is compared with true.
            if (openFileDlg.ShowDialog() == true)
            {
                lbSoundFile.Text = openFileDlg.FileName;
            }
        }

        /// <summary>
        /// Save comes before Close, which is the only point where port, volume, speed and sound
        /// file are written.
        /// </summary>
        private void OnOkClick(object sender, RoutedEventArgs e)
        {
            this.SaveParamData();
            this.Close();
        }

        /// <summary>
        /// Returns the index of the last name that matches exactly, or -1, e.g. "COM3" in
        /// {"COM1","COM3"} gives 1.
        /// </summary>
        private int GetComIndex(string strName)
        {
            int nIndex = -1;

            for (int i = 0; i < m_szStrPortName.Length; i++)
            {
                if (m_szStrPortName[i] == strName)
                {
                    nIndex = i;
                }
            }

            return nIndex;
        }

        /// <summary>
        /// Reads every setting, then pushes them into the controls. The buffer holds 256
        /// characters, but the port and key reads pass 50, so those values are cut to 49
        /// characters. The sound file read passes 256.
        /// </summary>
        public void GetParamData()
        {
            int nIndex = -1;

            System.Text.StringBuilder strName = new System.Text.StringBuilder(256);

            //从配置文件读取COM端口值
            GetPrivateProfileString("com", "port", "", strName, 50, CSysCfg.GetINIPath());
            // An empty default means a missing port key reads back as an empty string, which
            // GetComIndex does not find.
            m_syscfg.m_strComPort = strName.ToString();
            //从配置文件读取按键1的默认值
            GetPrivateProfileString("machine_C1", "key1", m_strKey1DFValue, strName, 50, CSysCfg.GetINIPath());
            m_syscfg.m_strKey1Word = strName.ToString();
            //从配置文件读取按键2的默认值
            GetPrivateProfileString("machine_C1", "key2", m_strKey2DFValue, strName, 50, CSysCfg.GetINIPath());
            m_syscfg.m_strKey2Word = strName.ToString();
            //从配置文件读取按键3的默认值
            GetPrivateProfileString("machine_C1", "key3", m_strKey3DFValue, strName, 50, CSysCfg.GetINIPath());
            m_syscfg.m_strKey3Word = strName.ToString();
            //从配置文件读取按键4的默认值
            GetPrivateProfileString("machine_C1", "key4", m_strKey4DFValue, strName, 50, CSysCfg.GetINIPath());
            m_syscfg.m_strKey4Word = strName.ToString();
            //从配置文件读取按键5的默认值
            GetPrivateProfileString("machine_C1", "key5", m_strKey5DFValue, strName, 50, CSysCfg.GetINIPath());
            m_syscfg.m_strKey5Word = strName.ToString();
            //从配置文件读取按键6的默认值
            GetPrivateProfileString("machine_C1", "key6", m_strKey6DFValue, strName, 50, CSysCfg.GetINIPath());
            m_syscfg.m_strKey6Word = strName.ToString();
            //=============================================

            nIndex = GetComIndex(m_syscfg.m_strComPort);

            //定制     从配置文件读取语音播报类型
            GetPrivateProfileString("speech", "type", "", strName, 100, CSysCfg.GetINIPath());
            // Only a non-empty value is parsed, so a missing key keeps the constructor's value
            // (type 0, volume 100, speed 0). A value that is not a number makes Convert.ToInt32
            // throw.
            if ("" != strName.ToString())
            {
                m_nSpeechType = Convert.ToInt32(strName.ToString());
            }

            //从配置文件读取提示音播放文件
            string strFilePath = string.Format("{0}\\msg.wav", CSysCfg.GetModePath());
            GetPrivateProfileString("speech", "soundfile", strFilePath, strName, 256, CSysCfg.GetINIPath());
            m_strSoundFile = strName.ToString();

            //读取音量配置
            GetPrivateProfileString("speech", "volume", "", strName, 100, CSysCfg.GetINIPath());
            if ("" != strName.ToString())
            {
                m_nVolume = Convert.ToInt32(strName.ToString());
            }

            //读取语速配置
            GetPrivateProfileString("speech", "speed", "", strName, 100, CSysCfg.GetINIPath());
            if ("" != strName.ToString())
            {
                m_nSpeed = Convert.ToInt32(strName.ToString());
            }
            //===============================================

            if (nIndex < 0)
            {
                // An unknown or missing saved port falls back to the first listed port.
                nIndex = 0;
            }

            comboboxCOM.SelectedIndex = nIndex;
            textKey1.Text = m_syscfg.m_strKey1Word;
            textKey2.Text = m_syscfg.m_strKey2Word;
            textKey3.Text = m_syscfg.m_strKey3Word;
            textKey4.Text = m_syscfg.m_strKey4Word;
            textKey5.Text = m_syscfg.m_strKey5Word;
            textKey6.Text = m_syscfg.m_strKey6Word;

            lbSoundFile.Text = m_strSoundFile;

            sliderVolume.Value = m_nVolume;
            textVolume.Text = m_nVolume.ToString();

            // The stored speed is used directly as a combobox index.
            comboxSpeed.SelectedIndex = m_nSpeed;

            //设置语音按钮
            if (0 == m_nSpeechType)
            {
                checkboxTextSpeech.IsChecked = true;
            }
            else
            {
                 if(1 == m_nSpeechType)
                 {
                     checkboxRemind.IsChecked = true;
                     //显示播放文件
                     this.HiddenSoundFile(true);

                 }
                 else
                 {
                     if(2 == m_nSpeechType)
                     {
                         checkboxMute.IsChecked = true;
                     }
                 }
            }
        }

        private void OnSliderValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            int    nVolume;

            // The cast drops the fraction, e.g. 57.8 shows as 57.
            nVolume = (int)e.NewValue;
            textVolume.Text = nVolume.ToString();
        }

        //控制輸入數字為0--100
        private void OnTextVolumeChange(object sender, EventArgs e)
        {
            int nValue = 0;

            // Keeps digits only, which also strips pasted text that PreviewTextInput never sees.
            textVolume.Text = System.Text.RegularExpressions.Regex.Replace(textVolume.Text, "[^0-9]", "");

            if (textVolume.Text == "")
            {
                nValue = 0;
            }
            else
            {
                // Parsing then printing removes leading zeros, e.g. "007" becomes "7".
                nValue = int.Parse(textVolume.Text);
                textVolume.Text = nValue.ToString();
                // Placing the caret at the end keeps it after the last digit once Text has been
                // replaced.
                if (nValue <= 100)
                {
                    textVolume.Select(textVolume.Text.Length, 0);
                    nValue = int.Parse(textVolume.Text);
                }
                else
                {
                    // A value above 100 loses its last typed digit, e.g. "101" becomes "10" and
                    // "1005" becomes "100".
                    textVolume.Text = textVolume.Text.Substring(0, textVolume.Text.Length - 1);
                    nValue = int.Parse(textVolume.Text);
                }
            }

            // The box drives the slider here and the slider drives the box in
            // OnSliderValueChanged, so both show the same number.
            sliderVolume.Value = nValue;
            textVolume.Select(textVolume.Text.Length, 0);
        }

        private void textVolume_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // Rejects any typed text containing a non-digit before it reaches the box, leaving
            // OnTextVolumeChange to handle pasted text.
            System.Text.RegularExpressions.Regex re = new System.Text.RegularExpressions.Regex("[^0-9]");
            e.Handled = re.IsMatch(e.Text);
        }
        
        /// <summary>
        /// Saves on OK, apart from the speech type, which the checkbox handlers have already
        /// written.
        /// </summary>
        private void SaveParamData()
        {
            string strValue;

            //保存COM端口选择
            strValue = comboboxCOM.Text;
            WritePrivateProfileString("com", "port", strValue, CSysCfg.GetINIPath());

            //保存播报文件
            if (1 == m_nSpeechType)
            {
                strValue = lbSoundFile.Text;
                WritePrivateProfileString("speech", "soundfile", strValue, CSysCfg.GetINIPath());
            }

            //保存音量
            strValue = textVolume.Text;
            // The volume is stored as the box text, which OnTextVolumeChange has limited to
            // digits.
            WritePrivateProfileString("speech", "volume", strValue, CSysCfg.GetINIPath());

            //保存语速配置
            strValue = comboxSpeed.SelectedIndex.ToString();
            WritePrivateProfileString("speech", "speed", strValue, CSysCfg.GetINIPath());
        }

    }
}
