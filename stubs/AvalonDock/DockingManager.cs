/***************************************************/
// DockingManager.cs
// 替身（stand-in）：代替 AvalonDock 的 DockingManager，
// 把文档区（LayoutDocumentPane）的文档显示为可关闭的标签页。
/***************************************************/
using System;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using AvalonDock.Layout;

namespace AvalonDock
{
    public class DocumentClosingEventArgs : CancelEventArgs
    {
        public DocumentClosingEventArgs(LayoutDocument document)
        {
            Document = document;
        }

        public LayoutDocument Document { get; private set; }
    }

    /// <summary>
    /// Derives from TabControl and shows each document as a tab with a close button, unlike
    /// AvalonDock's DockingManager, which is a Control with its own docking layout.
    /// </summary>
    public class DockingManager : TabControl
    {
        private LayoutRoot m_layout;
        private LayoutDocumentPane m_pane;

        /// <summary>
        /// Only DocumentClosing is raised in this stub; AvalonDock also raises DocumentClosed after
        /// a document is removed.
        /// </summary>
        public event EventHandler<DocumentClosingEventArgs> DocumentClosing;

        public LayoutRoot Layout
        {
            get { return m_layout; }
            set
            {
                m_layout = value;
                // Only the first document pane of RootPanel is shown here, whereas AvalonDock
                // renders every pane in the layout.
                m_pane = value.RootPanel.Children[0];
                m_pane.Children.CollectionChanged += OnDocumentsChanged;
                m_pane.PropertyChanged += OnPaneChanged;
            }
        }

        private void OnDocumentsChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (null != e.OldItems)
            {
                for (int i = 0; i < e.OldItems.Count; i++)
                {
                    ((TabItem)Items[e.OldStartingIndex]).Content = null;
                    Items.RemoveAt(e.OldStartingIndex);
                }
            }
            if (null != e.NewItems)
            {
                for (int i = 0; i < e.NewItems.Count; i++)
                {
                    Items.Insert(e.NewStartingIndex + i, CreateTab((LayoutContent)e.NewItems[i]));
                }
            }
            m_pane.SelectedContentIndex = SelectedIndex;
        }

        private TabItem CreateTab(LayoutContent document)
        {
            TextBlock title = new TextBlock();
            title.SetBinding(TextBlock.TextProperty, new Binding("Title") { Source = document });
            title.VerticalAlignment = VerticalAlignment.Center;

            Button close = new Button();
            close.Content = "×";
            close.Margin = new Thickness(6, 0, 0, 0);
            close.Padding = new Thickness(3, 0, 3, 0);
            close.Click += (sender, e) => CloseDocument(document as LayoutDocument);

            StackPanel header = new StackPanel();
            header.Orientation = Orientation.Horizontal;
            header.Children.Add(title);
            header.Children.Add(close);

            TabItem tab = new TabItem();
            tab.Header = header;
            tab.SetBinding(ContentControl.ContentProperty, new Binding("Content") { Source = document });
            return tab;
        }

        private void CloseDocument(LayoutDocument document)
        {
            DocumentClosingEventArgs args = new DocumentClosingEventArgs(document);
            if (null != DocumentClosing)
            {
                DocumentClosing(this, args);
            }
            if (!args.Cancel)
            {
                m_pane.Children.Remove(document);
            }
        }

        private void OnPaneChanged(object sender, PropertyChangedEventArgs e)
        {
            SelectedIndex = m_pane.SelectedContentIndex;
        }

        protected override void OnSelectionChanged(SelectionChangedEventArgs e)
        {
            base.OnSelectionChanged(e);
            if (null != m_pane)
            {
                m_pane.SelectedContentIndex = SelectedIndex;
            }
        }
    }
}
