/*
 * A settings window that loads six key words, an attention text, three order values and a type
 * index from section machine_C1 of the INI file at CSysCfg.GetINIPath(), shows them in its
 * controls, and writes them back when OK is clicked. ChangeLanguage fills the captions and caches
 * two sets of default texts, one from each dictionary it is given. GetParamData uses the first set
 * as INI fallbacks, and comboboxType_SelectionChanged copies the set for the chosen type into the
 * text boxes. ChangeLanguage should therefore run before GetParamData, because until then the
 * fallback fields are null. Order values are stored as zero-based combo box indexes.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Runtime.InteropServices;
using SYS_Library;
using XmlToDictionary;

namespace CallMode
{
    public partial class ParamSetting : Window
    {
        /// <summary>
        /// Win32 profile functions that read or write one key of one section in an INI file; every
        /// call in this class passes the path from CSysCfg.GetINIPath().
        /// </summary>
        [DllImport("kernel32")]
        extern static long WritePrivateProfileString(string section, string key, string val, string settingIniPath);
        [DllImport("kernel32")]
        extern static int GetPrivateProfileString(string section, string key, string def, StringBuilder retVal, int size, string settingIniPath);

        /// <summary>
        /// Sizes both default arrays; indexes 0 to 5 correspond to textKey1 through textKey6.
        /// </summary>
        private const int m_nKeyCount = 6;

        /// <summary>
        /// Fallback texts that GetParamData uses when a key is absent from the INI file; they stay
        /// null until ChangeLanguage assigns them.
        /// </summary>
        private string m_strKey1DFValue;
        private string m_strKey2DFValue;
        private string m_strKey3DFValue;
        private string m_strKey4DFValue;
        private string m_strKey5DFValue;
        private string m_strKey6DFValue;
        /// <summary>
        /// Per-type defaults: the plain array and fields come from the first dictionary and serve
        /// type index 0, while the _h versions come from the second dictionary and serve type index
        /// 1.
        /// </summary>
        private string[] m_strKeyDFValue;
        private string[] m_strKeyDFValue_h;
        private string m_strTableOrder;
        private string m_strTableOrder_h;
        private string m_strAttentionDFValue;
        private string m_strAttentionDFValue_h;
        /// <summary>
        /// Receives the values read by GetParamData before they are copied into the controls.
        /// </summary>
        CSysCfg m_syscfg;
        private Dictionary<string, object> m_DictionaryMessageBox;

        public ParamSetting()
        {
            Init();
        }

        /// <summary>
        /// Fills the three order boxes with items 1 to 3 and preselects a different item in each
        /// (indexes 0, 1 and 2), so a fresh window shows a distinct position for attention, table
        /// name and demand.
        /// </summary>
        private void InitComboBox()
        {
            comboboxAttentionOrder.Items.Add("1");
            comboboxAttentionOrder.Items.Add("2");
            comboboxAttentionOrder.Items.Add("3");
            comboboxAttentionOrder.SelectedIndex = 0;
            comboboxTableNameOrder.Items.Add("1");
            comboboxTableNameOrder.Items.Add("2");
            comboboxTableNameOrder.Items.Add("3");
            comboboxTableNameOrder.SelectedIndex = 1;
            comboboxDemandOrder.Items.Add("1");
            comboboxDemandOrder.Items.Add("2");
            comboboxDemandOrder.Items.Add("3");
            comboboxDemandOrder.SelectedIndex = 2;
        }

        private void Init()
        {
            // Must run first, because it creates the controls that InitComboBox and the rest of
            // the class use.
            this.InitializeComponent();
            m_strKeyDFValue = new string[m_nKeyCount];
            m_strKeyDFValue_h = new string[m_nKeyCount];
            m_syscfg = new CSysCfg();
            m_DictionaryMessageBox = new Dictionary<string, object>();
            InitComboBox();
            WindowStartupLocation = System.Windows.WindowStartupLocation.CenterScreen;
        }

        /// <summary>
        /// Reads every setting into m_syscfg and then pushes it into the controls. A key that is
        /// absent yields the matching default field. A key that is present with an empty value
        /// yields an empty string, not the default.
        /// </summary>
        public void GetParamData()
        {
            // One 100-character buffer is reused for every read, so a value longer than 99
            // characters comes back truncated.
            StringBuilder temp = new StringBuilder(100);
            GetPrivateProfileString("machine_C1", "key1", m_strKey1DFValue, temp, 100, CSysCfg.GetINIPath());
            m_syscfg.m_strKey1Word = temp.ToString();
            GetPrivateProfileString("machine_C1", "key2", m_strKey2DFValue, temp, 100, CSysCfg.GetINIPath());
            m_syscfg.m_strKey2Word = temp.ToString();
            GetPrivateProfileString("machine_C1", "key3", m_strKey3DFValue, temp, 100, CSysCfg.GetINIPath());
            m_syscfg.m_strKey3Word = temp.ToString();
            GetPrivateProfileString("machine_C1", "key4", m_strKey4DFValue, temp, 100, CSysCfg.GetINIPath());
            m_syscfg.m_strKey4Word = temp.ToString();
            GetPrivateProfileString("machine_C1", "key5", m_strKey5DFValue, temp, 100, CSysCfg.GetINIPath());
            m_syscfg.m_strKey5Word = temp.ToString();
            GetPrivateProfileString("machine_C1", "key6", m_strKey6DFValue, temp, 100, CSysCfg.GetINIPath());
            m_syscfg.m_strKey6Word = temp.ToString();
            GetPrivateProfileString("machine_C1", "attention", m_strAttentionDFValue, temp, 100, CSysCfg.GetINIPath());
            m_syscfg.m_strAttention = temp.ToString();
            // Numeric keys use an empty default, so a missing key leaves the m_syscfg value as it
            // was. Text that is not a whole number makes Convert.ToInt32 throw FormatException.
            GetPrivateProfileString("machine_C1", "attentionorder", "", temp, 100, CSysCfg.GetINIPath());
            if ("" != temp.ToString())
            {
                m_syscfg.m_nAttentionOrder = Convert.ToInt32(temp.ToString());
            }
            GetPrivateProfileString("machine_C1", "tablenameorder", "", temp, 100, CSysCfg.GetINIPath());
            if ("" != temp.ToString())
            {
                m_syscfg.m_nTableNameOrder = Convert.ToInt32(temp.ToString());
            }
            GetPrivateProfileString("machine_C1", "demandorder", "", temp, 100, CSysCfg.GetINIPath());
            if ("" != temp.ToString())
            {
                m_syscfg.m_nDemandOrder = Convert.ToInt32(temp.ToString());
            }
            GetPrivateProfileString("machine_C1", "type", "", temp, 100, CSysCfg.GetINIPath());
            if ("" != temp.ToString())
            {
                m_syscfg.m_nType = Convert.ToInt32(temp.ToString());
            }
            // The type is selected before the text boxes are filled. Changing the index raises
            // comboboxType_SelectionChanged, which overwrites the boxes with defaults, and the
            // lines below then replace those with the stored values. Reversing the order would
            // leave defaults showing instead of the saved text.
            comboboxType.SelectedIndex = m_syscfg.m_nType;
            textKey1.Text = m_syscfg.m_strKey1Word;
            textKey2.Text = m_syscfg.m_strKey2Word;
            textKey3.Text = m_syscfg.m_strKey3Word;
            textKey4.Text = m_syscfg.m_strKey4Word;
            textKey5.Text = m_syscfg.m_strKey5Word;
            textKey6.Text = m_syscfg.m_strKey6Word;
            TextAttention.Text = m_syscfg.m_strAttention;
            // The stored order values are indexes, so a saved 1 selects the item labelled 2, and a
            // saved -1 leaves the box with no selection.
            comboboxAttentionOrder.SelectedIndex = m_syscfg.m_nAttentionOrder;
            comboboxTableNameOrder.SelectedIndex = m_syscfg.m_nTableNameOrder;
            comboboxDemandOrder.SelectedIndex = m_syscfg.m_nDemandOrder;
        }

        /// <summary>
        /// Writes every control value to section machine_C1, creating the file, section or key as
        /// needed. Text is saved exactly as typed, so a box left empty later reads back as empty
        /// rather than falling back to a default.
        /// </summary>
        private void SaveParamData()
        {
            string temp = textKey1.Text;
            WritePrivateProfileString("machine_C1", "key1", temp, CSysCfg.GetINIPath());
            temp = textKey2.Text;
            WritePrivateProfileString("machine_C1", "key2", temp, CSysCfg.GetINIPath());
            temp = textKey3.Text;
            WritePrivateProfileString("machine_C1", "key3", temp, CSysCfg.GetINIPath());
            temp = textKey4.Text;
            WritePrivateProfileString("machine_C1", "key4", temp, CSysCfg.GetINIPath());
            temp = textKey5.Text;
            WritePrivateProfileString("machine_C1", "key5", temp, CSysCfg.GetINIPath());
            temp = textKey6.Text;
            WritePrivateProfileString("machine_C1", "key6", temp, CSysCfg.GetINIPath());
            temp = TextAttention.Text;
            WritePrivateProfileString("machine_C1", "attention", temp, CSysCfg.GetINIPath());
            // The zero-based index is saved, not the item text: choosing item 3 writes 2, which
            // GetParamData later feeds straight back into SelectedIndex.
            temp = comboboxAttentionOrder.SelectedIndex.ToString();
            WritePrivateProfileString("machine_C1", "attentionorder", temp, CSysCfg.GetINIPath());
            temp = comboboxTableNameOrder.SelectedIndex.ToString();
            WritePrivateProfileString("machine_C1", "tablenameorder", temp, CSysCfg.GetINIPath());
            temp = comboboxDemandOrder.SelectedIndex.ToString();
            WritePrivateProfileString("machine_C1", "demandorder", temp, CSysCfg.GetINIPath());
            temp = comboboxType.SelectedIndex.ToString();
            WritePrivateProfileString("machine_C1", "type", temp, CSysCfg.GetINIPath());
            
        }

        /// <summary>
        /// Saves every field before closing the window.
        /// </summary>
        private void OnOkClick(object sender, RoutedEventArgs e)
        {
            SaveParamData();
            Close();

        }

        /// <summary>
        /// Relabels the window from dictionary and caches two sets of defaults, one from each
        /// dictionary, for the type combo box. Everything runs inside one try block, so the first
        /// lookup that throws skips every later assignment. The exception is discarded, and those
        /// captions and defaults keep their earlier values.
        /// </summary>
        public void ChangeLanguage(int nLanguage, Dictionary<string, object> dictionary, Dictionary<string, object> dictionary_h)
        {
            try
            {
                this.Title = XmlToDictionary.XmlToDictionary.GetValuesFromDictionary("ParamSettingTitle", dictionary).ToString();
                lbAttention.Content = XmlToDictionary.XmlToDictionary.GetValuesFromDictionary("lbAttention", dictionary).ToString();
                lbAttentionOrder.Content = XmlToDictionary.XmlToDictionary.GetValuesFromDictionary("lbAttentionOrder", dictionary).ToString();
                lbTableNameOrder.Content = XmlToDictionary.XmlToDictionary.GetValuesFromDictionary("lbTableNameOrder", dictionary).ToString();
                lbDemandOrder.Content = XmlToDictionary.XmlToDictionary.GetValuesFromDictionary("lbDemandOrder", dictionary).ToString();
                gbAttention.Header = XmlToDictionary.XmlToDictionary.GetValuesFromDictionary("gbAttention", dictionary).ToString();
                gbKeyParam.Header = XmlToDictionary.XmlToDictionary.GetValuesFromDictionary("COM_groupboxKey", dictionary).ToString();
                groupboxKey1.Header = XmlToDictionary.XmlToDictionary.GetValuesFromDictionary("COM_groupboxKey1", dictionary).ToString();
                groupboxKey2.Header = XmlToDictionary.XmlToDictionary.GetValuesFromDictionary("COM_groupboxKey2", dictionary).ToString();
                groupboxKey3.Header = XmlToDictionary.XmlToDictionary.GetValuesFromDictionary("COM_groupboxKey3", dictionary).ToString();
                groupboxKey4.Header = XmlToDictionary.XmlToDictionary.GetValuesFromDictionary("COM_groupboxKey4", dictionary).ToString();
                groupboxKey5.Header = XmlToDictionary.XmlToDictionary.GetValuesFromDictionary("COM_groupboxKey5", dictionary).ToString();
                groupboxKey6.Header = XmlToDictionary.XmlToDictionary.GetValuesFromDictionary("COM_groupboxKey6", dictionary).ToString();
                lbType.Content = XmlToDictionary.XmlToDictionary.GetValuesFromDictionary("lbType", dictionary).ToString();
                btOK.Content = XmlToDictionary.XmlToDictionary.GetValuesFromDictionary("COM_btOk", dictionary).ToString();
                gbDisplayOrder.Header = XmlToDictionary.XmlToDictionary.GetValuesFromDictionary("gbTextOrder", dictionary).ToString();
                // These individual fields supply GetParamData's INI fallbacks, and the array below
                // holds the same texts for comboboxType_SelectionChanged.
                m_strKey1DFValue = XmlToDictionary.XmlToDictionary.GetValuesFromDictionary("DF_key1_value", dictionary).ToString();
                m_strKey2DFValue = XmlToDictionary.XmlToDictionary.GetValuesFromDictionary("DF_key2_value", dictionary).ToString();
                m_strKey3DFValue = XmlToDictionary.XmlToDictionary.GetValuesFromDictionary("DF_key3_value", dictionary).ToString();
                m_strKey4DFValue = XmlToDictionary.XmlToDictionary.GetValuesFromDictionary("DF_key4_value", dictionary).ToString();
                m_strKey5DFValue = XmlToDictionary.XmlToDictionary.GetValuesFromDictionary("DF_key5_value", dictionary).ToString();
                m_strKey6DFValue = XmlToDictionary.XmlToDictionary.GetValuesFromDictionary("DF_key6_value", dictionary).ToString();
                m_strKeyDFValue[0] = XmlToDictionary.XmlToDictionary.GetValuesFromDictionary("DF_key1_value", dictionary).ToString();
                m_strKeyDFValue[1] = XmlToDictionary.XmlToDictionary.GetValuesFromDictionary("DF_key2_value", dictionary).ToString();
                m_strKeyDFValue[2] = XmlToDictionary.XmlToDictionary.GetValuesFromDictionary("DF_key3_value", dictionary).ToString();
                m_strKeyDFValue[3] = XmlToDictionary.XmlToDictionary.GetValuesFromDictionary("DF_key4_value", dictionary).ToString();
                m_strKeyDFValue[4] = XmlToDictionary.XmlToDictionary.GetValuesFromDictionary("DF_key5_value", dictionary).ToString();
                m_strKeyDFValue[5] = XmlToDictionary.XmlToDictionary.GetValuesFromDictionary("DF_key6_value", dictionary).ToString();
                m_strKeyDFValue_h[0] = XmlToDictionary.XmlToDictionary.GetValuesFromDictionary("DF_key1_value", dictionary_h).ToString();
                m_strKeyDFValue_h[1] = XmlToDictionary.XmlToDictionary.GetValuesFromDictionary("DF_key2_value", dictionary_h).ToString();
                m_strKeyDFValue_h[2] = XmlToDictionary.XmlToDictionary.GetValuesFromDictionary("DF_key3_value", dictionary_h).ToString();
                m_strKeyDFValue_h[3] = XmlToDictionary.XmlToDictionary.GetValuesFromDictionary("DF_key4_value", dictionary_h).ToString();
                m_strKeyDFValue_h[4] = XmlToDictionary.XmlToDictionary.GetValuesFromDictionary("DF_key5_value", dictionary_h).ToString();
                m_strKeyDFValue_h[5] = XmlToDictionary.XmlToDictionary.GetValuesFromDictionary("DF_key6_value", dictionary_h).ToString();
                // The table-name-order caption also differs by type, so the versions from both
                // dictionaries are kept for the selection handler to swap in.
                m_strTableOrder = XmlToDictionary.XmlToDictionary.GetValuesFromDictionary("lbTableNameOrder", dictionary).ToString();
                m_strTableOrder_h = XmlToDictionary.XmlToDictionary.GetValuesFromDictionary("lbTableNameOrder", dictionary_h).ToString();
                m_strAttentionDFValue = XmlToDictionary.XmlToDictionary.GetValuesFromDictionary("DF_Attention", dictionary).ToString();
                m_strAttentionDFValue_h = XmlToDictionary.XmlToDictionary.GetValuesFromDictionary("DF_Attention", dictionary_h).ToString();
                // The type list is rebuilt only after the defaults above are cached. Clearing it
                // and then selecting index 0 raises the selection handler, which needs those
                // arrays filled to load the type-0 defaults into the text boxes.
                comboboxType.Items.Clear();
                comboboxType.Items.Add(XmlToDictionary.XmlToDictionary.GetValuesFromDictionary("comboboxType1", dictionary).ToString());
                comboboxType.Items.Add(XmlToDictionary.XmlToDictionary.GetValuesFromDictionary("comboboxType2", dictionary).ToString());
                comboboxType.SelectedIndex = 0;
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// Replaces all six key texts, the attention text and the table-order caption with the
        /// defaults cached for the chosen type, discarding whatever the user had typed. Any other
        /// index, such as -1 after Items.Clear, leaves the controls untouched.
        /// </summary>
        private void comboboxType_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            int selectedIndex = comboboxType.SelectedIndex;
            if (0 == selectedIndex)
            {
                textKey1.Text = m_strKeyDFValue[0];
                textKey2.Text = m_strKeyDFValue[1];
                textKey3.Text = m_strKeyDFValue[2];
                textKey4.Text = m_strKeyDFValue[3];
                textKey5.Text = m_strKeyDFValue[4];
                textKey6.Text = m_strKeyDFValue[5];
                lbTableNameOrder.Content = m_strTableOrder;
                TextAttention.Text = m_strAttentionDFValue;
            }
            else if (1 == selectedIndex)
            {
                textKey1.Text = m_strKeyDFValue_h[0];
                textKey2.Text = m_strKeyDFValue_h[1];
                textKey3.Text = m_strKeyDFValue_h[2];
                textKey4.Text = m_strKeyDFValue_h[3];
                textKey5.Text = m_strKeyDFValue_h[4];
                textKey6.Text = m_strKeyDFValue_h[5];
                lbTableNameOrder.Content = m_strTableOrder_h;
                TextAttention.Text = m_strAttentionDFValue_h;
            }
        }

    }

}
