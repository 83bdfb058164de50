/***************************************************/
// Layout.cs
// 替身（stand-in）：代替 AvalonDock 的布局类，只有 MainWindow 用到的成员。
// LayoutRoot > LayoutPanel > LayoutDocumentPane > LayoutDocument
/***************************************************/
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows.Markup;

namespace AvalonDock.Layout
{
    /// <summary>
    /// Has only RootPanel here; AvalonDock's LayoutRoot also holds side panels and floating
    /// windows.
    /// </summary>
    [ContentProperty("RootPanel")]
    public class LayoutRoot
    {
        public LayoutPanel RootPanel { get; set; }
    }

    [ContentProperty("Children")]
    public class LayoutPanel
    {
        /// <summary>
        /// Holds only LayoutDocumentPane items in this stub, whereas AvalonDock's LayoutPanel also
        /// accepts nested panels and anchorable panes.
        /// </summary>
        private ObservableCollection<LayoutDocumentPane> m_children = new ObservableCollection<LayoutDocumentPane>();

        public ObservableCollection<LayoutDocumentPane> Children { get { return m_children; } }
    }

    /// <summary>
    /// 属性变化时通知（PropertyChanged）
    /// </summary>
    public abstract class LayoutElement : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string strName)
        {
            if (null != PropertyChanged)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(strName));
            }
        }
    }

    /// <summary>
    /// 文档（Content 为显示的控件，Title 为标签标题）
    /// </summary>
    public class LayoutContent : LayoutElement
    {
        private object m_content;
        private string m_strTitle;

        public object Content
        {
            get { return m_content; }
            set { m_content = value; OnPropertyChanged("Content"); }
        }

        public string Title
        {
            get { return m_strTitle; }
            set { m_strTitle = value; OnPropertyChanged("Title"); }
        }
    }

    public class LayoutDocument : LayoutContent
    {
    }

    /// <summary>
    /// 文档区：文档列表及当前选中的文档
    /// </summary>
    [ContentProperty("Children")]
    public class LayoutDocumentPane : LayoutElement
    {
        private ObservableCollection<LayoutContent> m_children = new ObservableCollection<LayoutContent>();
        private int m_nSelectedContentIndex = -1;

        public ObservableCollection<LayoutContent> Children { get { return m_children; } }

        public int SelectedContentIndex
        {
            get { return m_nSelectedContentIndex; }
            set
            {
                if (m_nSelectedContentIndex == value) return;
                m_nSelectedContentIndex = value;
                OnPropertyChanged("SelectedContentIndex");
            }
        }

        public LayoutContent SelectedContent
        {
            get
            {
                if (m_nSelectedContentIndex < 0 || m_nSelectedContentIndex >= m_children.Count) return null;
                return m_children[m_nSelectedContentIndex];
            }
        }
    }
}
