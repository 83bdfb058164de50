/*
 * Row model for the grid of tables not yet linked to any member, beside an empty partial
 * declaration of TableManagerCtl. GetTableDataToList fills one DataItem_table per query row, and
 * the relate handler reads IsChecked to collect the ids to link. Every setter calls
 * OnPropertyChanged from BaseViewModel so bound cells update.
 */
using System.Xml.XPath;
using System.Windows;
using System.Windows.Controls;
using XmlToDictionary;



using SYS_Library;
using IO_DB;
using CommonWindows;


namespace TableManager    
{
    /// <summary>
    /// TableManager.xaml 的交互逻辑
    /// </summary>
    public partial class TableManagerCtl : UserControl
    {
    }

    /// <summary>
    /// Unlike DataItem_Rel, id and memberid are strings copied straight from the query result.
    /// Callers convert id with Convert.ToInt32 when they need a number, and memberid stays empty
    /// text when the joined member column is null.
    /// </summary>
    public class DataItem_table : BaseViewModel
    {
        /// <summary>
        /// Holds the table id as text. It is concatenated unchanged into the comma list of the
        /// relate update, so it must stay numeric text.
        /// </summary>
        private string _id;
        public string id
        {
            get
            {
                return _id;
            }
            set
            {
                _id = value;
                OnPropertyChanged("id");
            }
        }
        private string _tableno;
        public string tableno
        {
            get
            {
                return _tableno;
            }
            set
            {
                _tableno = value;
                OnPropertyChanged("tableno");
            }
        }

        private string _tablename;
        public string tablename
        {
            get
            {
                return _tablename;
            }
            set
            {
                _tablename = value;
                OnPropertyChanged("tablename");
            }
        }

        private string _memberid;
        public string memberid
        {
            get
            {
                return _memberid;
            }
            set
            {
                _memberid = value;
                OnPropertyChanged("memberid");
            }
        }

        private string _membername;
        public string membername
        {
            get
            {
                return _membername;
            }
            set
            {
                _membername = value;
                OnPropertyChanged("membername");
            }
        }
      

        private bool _IsChecked;
        public bool IsChecked
        {
            set
            {
                // A value equal to the current one raises nothing. Toggling through
                // OnDataGridTableSelect always differs, so that path always notifies.
                if (this._IsChecked != value)
                {
                    this._IsChecked = value; this.OnPropertyChanged("IsChecked");
                }
            }
            get { return this._IsChecked; }
        }
    }
}
