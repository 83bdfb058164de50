/*
 * Row model for the grid of tables already linked to the selected member. GetRelTableDataToList
 * fills these rows, and OnbtCancelRelation reads IsChecked to pick the rows to release. Each
 * setter raises OnPropertyChanged, inherited from BaseViewModel, so bound grid cells refresh.
 */
using IO_DB;

namespace TableManager
{
    public class DataItem_Rel : BaseViewModel
    {
        private int _id;
        public int id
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

        private bool _IsChecked;
        public bool IsChecked
        {
            set
            {
                // Notifying only on a real change means that check-all loops which set true on
                // already-checked rows raise no events for those rows.
                if (this._IsChecked != value)
                {
                    this._IsChecked = value; this.OnPropertyChanged("IsChecked");
                }
            }
            get { return this._IsChecked; }
        }
    }
}
