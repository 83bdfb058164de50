/*
 * Shows a centered window that lists CTreatMSG records in the dgDetailList grid. ShowDataList
 * binds the given list to the grid. ChangeLanguage takes the four column headers and the title
 * from a language dictionary.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Threading;

namespace CallMode
{
    /// <summary>
    /// 继续处理详情 WPF 窗口
    /// </summary>
    public partial class CTreatDetail : Window
    {
        public CTreatDetail()
        {
            Init();
        }

        /// <summary>
        /// 切换语言
        /// </summary>
        /// <param name="dictionaryLanguage"></param>
        public void ChangeLanguage(Dictionary<string, object> dictionaryLanguage)
        {
            // Column indexes 0 to 3 assume the grid defines at least four columns. Unlike
            // Report.ChangeLanguage, nothing here catches exceptions, so a failure reaches the
            // caller.
            dgDetailList.Columns[0].Header = XmlToDictionary.XmlToDictionary.GetValuesFromDictionary("DG_Treat_tableno", dictionaryLanguage).ToString();
            dgDetailList.Columns[1].Header = XmlToDictionary.XmlToDictionary.GetValuesFromDictionary("DG_Treat_tablename", dictionaryLanguage).ToString();
            dgDetailList.Columns[2].Header = XmlToDictionary.XmlToDictionary.GetValuesFromDictionary("DG_Treat_calldemand", dictionaryLanguage).ToString();
            dgDetailList.Columns[3].Header = XmlToDictionary.XmlToDictionary.GetValuesFromDictionary("DG_Treat_calltime", dictionaryLanguage).ToString();
            Title                          =  XmlToDictionary.XmlToDictionary.GetValuesFromDictionary("TreatDetailed", dictionaryLanguage).ToString();
        }

        /// <summary>
        /// 初始化
        /// </summary>
        private void Init()
        {
            InitializeComponent();
            WindowStartupLocation = WindowStartupLocation.CenterScreen;
        }

        /// <summary>
        /// 显示数据
        /// </summary>
        /// <param name="listMSG"></param>
        public void ShowDataList(List<CTreatMSG> listMSG)
        {
            // Clearing ItemsSource first makes the grid rebind even when the same list instance is
            // passed again. That shows changes to a plain List, which raises no change
            // notifications.
            dgDetailList.ItemsSource = null;
            dgDetailList.ItemsSource = listMSG;
        }

    }
}
