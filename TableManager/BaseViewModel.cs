/*
 * Gives data items a PropertyChanged event that WPF bindings listen to; a derived class calls
 * OnPropertyChanged with the property's name after changing its value.
 */
using System.ComponentModel;

namespace TableManager
{
    /// <summary>
    /// 数据项基类，属性变化时通知界面刷新
    /// </summary>
    public class BaseViewModel : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyName)
        {
            // When nothing is subscribed the event is null and nothing is raised.
            if (null != PropertyChanged)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
