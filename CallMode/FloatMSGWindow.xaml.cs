/*
 * Keeps a queue of floating messages, at most one per table number, and shows the last four of
 * them full-screen in four labels, scrolling any text too wide for the screen. AddMSG replaces
 * older entries for the same table and rebuilds the display strings through Init_ShowText, which
 * sets the label layout for the current count and pads wide text. A one-second DispatcherTimer
 * runs textMoveShow on every tick, which rotates wide strings by one character and writes them to
 * the labels through ShowMSG. After enough ticks the timer also moves the first record to the end
 * when more than four are queued. Clicking a label passes that record's tableno to the callback
 * given to SetRemoveDelegate, and m_objLock guards the list on all these paths.
 */
using SYS_Library;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Threading;

namespace CallMode
{
    public partial class FloatMSGWindow : Window
    {
        #region 变量信息

        /// <summary>
        /// Called with a record's tableno when its label is clicked. While it is null, a click only
        /// redraws and rotates.
        /// </summary>
        private CallMode.delegateRemoveMsg m_removeMsg = null;

        /// <summary>
        /// Number of label slots. It sizes m_szStrMSG and m_nMSG and caps how many records are
        /// shown at once.
        /// </summary>
        private const int MAXSIZE = 4;
        /// <summary>
        /// The timer rotates once the tick counter exceeds this value. That is first on the 12th
        /// tick, then every 11 ticks after.
        /// </summary>
        private const int TIME_SPAN = 10;
        /// <summary>
        /// Queued records. Every access in this class that changes the list holds m_objLock.
        /// </summary>
        private List<CFloatingMSG> m_listMSG;
        private DispatcherTimer m_dtGetDataTimer = null;

        /// <summary>
        /// Set to false each time the window hides itself.
        /// </summary>
        public bool m_bVisible = false;

        private DateTime m_timeMouseDown;

        /// <summary>
        /// Tick counter compared against TIME_SPAN and reset after each rotation.
        /// </summary>
        private int m_nTimeSpan;
        /// <summary>
        /// Text for lbMSG1 to lbMSG4 by slot, possibly padded and rotated. Labels only receive it
        /// when ShowMSG runs.
        /// </summary>
        private string[] m_szStrMSG;

        /// <summary>
        /// For each slot, the m_listMSG index its text came from. The click handlers use it to find
        /// the clicked record.
        /// </summary>
        private int[] m_nMSG;
        private object m_objLock;

        #endregion

        public FloatMSGWindow()
        {
            Init();
        }

        public void SetRemoveDelegate(CallMode.delegateRemoveMsg fnRemoveCallBack)
        {
            m_removeMsg = fnRemoveCallBack;
        }

        /// <summary>
        /// 插入一条新记录
        /// </summary>
        /// <param name="MSG">CFloatingMSG 对象</param>
        /// <returns></returns>
        public bool AddMSG(CFloatingMSG MSG)
        {
            // Always returns true.
            bool bResult = true;
            int nCount = 0;
            CFloatingMSG newMSG;

            lock (m_objLock)
            {
                nCount = m_listMSG.Count;
                // Only cEvent, message and tableno are copied, so later changes to the caller's
                // object do not reach the queue.
                newMSG = new CFloatingMSG();
                newMSG.cEvent = MSG.cEvent;
                newMSG.message = MSG.message;
                newMSG.tableno = MSG.tableno;
                // Walks backwards so that RemoveAt does not shift entries not yet checked. Every
                // earlier entry with the same tableno is dropped.
                for (int i = nCount - 1; i >= 0; i--)
                {
                    if (MSG.tableno == m_listMSG[i].tableno)
                    {
                        m_listMSG.RemoveAt(i);
                    }
                }

                // A KEY5_COMMAND event still clears the table's earlier entry but adds nothing. In
                // effect it removes that table's message.
                if (CallMode.KEY5_COMMAND != MSG.cEvent) // 如果是忙碌，则可不必要显示
                {
                    m_listMSG.Add(newMSG);
                }
            }

            // The labels are blanked here and only get the new text on the next timer tick, up to
            // a second later.
            Init_ShowText();
            return bResult;
        }

        #region 计算汉字个数的辅助计算


        /// <summary>
        /// Counts characters that do not encode to two bytes under Encoding.Default. A double-byte
        /// character counts as wide and everything else as narrow. Null gives 0. For example, under
        /// a double-byte code page "A1中" gives 2.
        /// </summary>
        private int GetAsciiCount(string strData)
        {
            if (null == strData)
            {
                return 0;
            }
            int nCount = 0;
            for (int i = 0; i < strData.Length; i++)
            {
                // Each UTF-16 unit is encoded on its own, so both halves of a surrogate pair are
                // judged separately.
                byte[] newBytes = System.Text.Encoding.Default.GetBytes(strData.Substring(i, 1));
                if (2 != newBytes.Length) //  汉字所占字节是2
                {
                    nCount++;
                }
            }

            return nCount;
        }
        #endregion
        /// <summary>
        /// 显示内容
        /// </summary>
        public void ShowMSG()
        {
            // The window is as wide as the screen and 95% as tall, and tmp is a quarter of that
            // height. On a 1080-high screen the window is 1026, tmp is 256.5, and a lone label is
            // 342 high with font 302 and top margin 256.5. Unlike SetWindowSize, this also sets
            // Content and moves unused labels off-screen.
            double nWidth = SystemParameters.PrimaryScreenWidth;
            double nHeight = SystemParameters.PrimaryScreenHeight;
            double tmp = 0;

            this.Width = nWidth;
            this.Height = nHeight * 0.95;

            tmp = nHeight * 0.95 / 4;
            lbMSG1.Content = m_szStrMSG[0];
            lbMSG2.Content = m_szStrMSG[1];
            lbMSG3.Content = m_szStrMSG[2];
            lbMSG4.Content = m_szStrMSG[3];

            if (1 == m_listMSG.Count)
            {
                lbMSG1.Height = nHeight * 0.95 / 3;
                lbMSG1.Margin = new Thickness(0, tmp, 0, 0);
                lbMSG1.FontSize = lbMSG1.Height - 40;
                // A top margin of the full screen height pushes unused labels below the window.
                lbMSG2.Margin = new Thickness(0, nHeight, 0, 0);
                lbMSG3.Margin = new Thickness(0, nHeight, 0, 0);
                lbMSG4.Margin = new Thickness(0, nHeight, 0, 0);
            }
            else if (2 == m_listMSG.Count)
            {
                lbMSG1.Height = nHeight * 0.95 / 3;
                lbMSG1.Margin = new Thickness(0, 0, 0, 0);
                lbMSG1.FontSize = lbMSG1.Height - 40;
                lbMSG2.Height = nHeight * 0.95 / 3;
                // The second label starts at 2*tmp, which is half the window, so two labels split
                // it in halves.
                lbMSG2.Margin = new Thickness(0, 2 * tmp, 0, 0);
                lbMSG2.FontSize = lbMSG2.Height - 40;
                lbMSG3.Margin = new Thickness(0, nHeight, 0, 0);
                lbMSG4.Margin = new Thickness(0, nHeight, 0, 0);
            }
            else if (3 == m_listMSG.Count)
            {
                lbMSG1.Height = nHeight * 0.95 / 3;
                lbMSG1.Margin = new Thickness(0, 0, 0, 0);
                lbMSG1.FontSize = lbMSG1.Height - 38;
                lbMSG2.Height = nHeight * 0.95 / 3;
                // 4*tmp/3 equals a third of the window height, so three labels sit at 0, 1/3 and
                // 2/3 of it.
                lbMSG2.Margin = new Thickness(0, 4 * tmp / 3, 0, 0);
                lbMSG2.FontSize = lbMSG2.Height - 38;
                lbMSG3.Height = nHeight * 0.95 / 3;
                lbMSG3.Margin = new Thickness(0, 8 * tmp / 3, 0, 0);
                lbMSG3.FontSize = lbMSG3.Height - 38;
                lbMSG4.Margin = new Thickness(0, nHeight, 0, 0);
            }
            else
            {
                lbMSG1.Width = nWidth;
                lbMSG1.Height = nHeight * 0.95 / 4;
                lbMSG1.Margin = new Thickness(0, 0, 0, 0);
                lbMSG1.FontSize = lbMSG1.Height - 35;
                lbMSG2.Width = nWidth;
                lbMSG2.Height = nHeight * 0.95 / 4;
                lbMSG2.Margin = new Thickness(0, tmp, 0, 0);
                lbMSG2.FontSize = lbMSG2.Height - 35;
                lbMSG3.Width = nWidth;
                lbMSG3.Height = nHeight * 0.95 / 4;
                lbMSG3.Margin = new Thickness(0, 2 * tmp, 0, 0);
                lbMSG3.FontSize = lbMSG3.Height - 35;
                lbMSG4.Width = nWidth;
                lbMSG4.Height = nHeight * 0.95 / 4;
                lbMSG4.Margin = new Thickness(0, 3 * tmp, 0, 0);
                lbMSG4.FontSize = lbMSG4.Height - 35;
            }
        }

        /// <summary>
        /// 调整窗口大小，按照包含的元素个数计算每个 label 的长度
        /// </summary>
        private void SetWindowSize()
        {
            // Same geometry as ShowMSG without touching Content or unused labels. Callers rely on
            // it to leave lbMSG1.FontSize matching the current count before text width is
            // measured.
            double nWidth = SystemParameters.PrimaryScreenWidth;
            double nHeight = SystemParameters.PrimaryScreenHeight;
            double tmp = 0;

            this.Width = nWidth;
            this.Height = nHeight * 0.95;

            tmp = nHeight * 0.95 / 4;

            if (1 == m_listMSG.Count)
            {
                lbMSG1.Height = nHeight * 0.95 / 3;
                lbMSG1.Margin = new Thickness(0, tmp, 0, 0);
                lbMSG1.FontSize = lbMSG1.Height - 40;
            }
            else if (2 == m_listMSG.Count)
            {
                lbMSG1.Height = nHeight * 0.95 / 3;
                lbMSG1.Margin = new Thickness(0, 0, 0, 0);
                lbMSG1.FontSize = lbMSG1.Height - 40;
                lbMSG2.Height = nHeight * 0.95 / 3;
                lbMSG2.Margin = new Thickness(0, 2 * tmp, 0, 0);
                lbMSG2.FontSize = lbMSG2.Height - 40;
            }
            else if (3 == m_listMSG.Count)
            {
                lbMSG1.Height = nHeight * 0.95 / 3;
                lbMSG1.Margin = new Thickness(0, 0, 0, 0);
                lbMSG1.FontSize = lbMSG1.Height - 38;
                lbMSG2.Height = nHeight * 0.95 / 3;
                lbMSG2.Margin = new Thickness(0, 4 * tmp / 3, 0, 0);
                lbMSG2.FontSize = lbMSG2.Height - 38;
                lbMSG3.Height = nHeight * 0.95 / 3;
                lbMSG3.Margin = new Thickness(0, 8 * tmp / 3, 0, 0);
                lbMSG3.FontSize = lbMSG3.Height - 38;
            }
            else
            {
                lbMSG1.Width = nWidth;
                lbMSG1.Height = nHeight * 0.95 / 4;
                lbMSG1.Margin = new Thickness(0, 0, 0, 0);
                lbMSG1.FontSize = lbMSG1.Height - 35;
                lbMSG2.Width = nWidth;
                lbMSG2.Height = nHeight * 0.95 / 4;
                lbMSG2.Margin = new Thickness(0, tmp, 0, 0);
                lbMSG2.FontSize = lbMSG2.Height - 35;
                lbMSG3.Width = nWidth;
                lbMSG3.Height = nHeight * 0.95 / 4;
                lbMSG3.Margin = new Thickness(0, 2 * tmp, 0, 0);
                lbMSG3.FontSize = lbMSG3.Height - 35;
                lbMSG4.Width = nWidth;
                lbMSG4.Height = nHeight * 0.95 / 4;
                lbMSG4.Margin = new Thickness(0, 3 * tmp, 0, 0);
                lbMSG4.FontSize = lbMSG4.Height - 35;
            }
        }

        /// <summary>
        /// 初始化
        /// </summary>
        public void Init()
        {
            // Must run before any label or gridWinMain is touched.
            InitializeComponent();
            m_objLock = new object();
            m_timeMouseDown = DateTime.Now;

            m_bVisible = false;
            m_listMSG = new List<CFloatingMSG>();
            // The list is still empty here, so the four-row layout applies.
            SetWindowSize();
            m_szStrMSG = new string[MAXSIZE];
            m_nMSG = new int[MAXSIZE];
            // 事件初始化
            gridWinMain.PreviewKeyDown += new KeyEventHandler(Grid_PreviewKeyDown);

            // 定时器初始化
            m_dtGetDataTimer = new DispatcherTimer();
            // DispatcherTimer ticks run on the window's dispatcher thread, so TimerTick can touch
            // the labels directly.
            m_dtGetDataTimer.Tick += new EventHandler(TimerTick);
            m_dtGetDataTimer.Interval = new TimeSpan(0, 0, 0, 0, 1000); // 1000 ms
            m_dtGetDataTimer.Start();
            m_nTimeSpan = 0;
        }

        /// <summary>
        /// windows 双击事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Windows_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Hides rather than closes the window. The list and the timer keep running, so it can
            // be shown again with current data.
            if (2 == e.ClickCount)
            {
                m_bVisible = false;
                this.Visibility = System.Windows.Visibility.Hidden;
            }
        }

        private void OnKeyDown(object sender, KeyEventArgs keyEventArgs)
        {
            if (keyEventArgs.Key == Key.Escape)
            {
                m_bVisible = false;
                this.Visibility = System.Windows.Visibility.Hidden;
            }
        }

        /// <summary>
        /// grid ESC Event 
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Grid_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
            {
                m_bVisible = false;
                this.Visibility = System.Windows.Visibility.Hidden;

            }
        }

        /// <summary>
        /// 显示信息(显示前 4 条信息并将所有信息往前移动)
        /// </summary>
        private void textMoveShow()
        {
            // Width is estimated with lbMSG1's font for every slot. Narrow characters count as
            // half width, rounded up, and wide ones as full width. With font 100, five narrow and
            // three wide characters give (3+3)*100 = 600, which fits a 1920-wide window and does
            // not scroll.
            double nFontSize = lbMSG1.FontSize;
            double nSize = this.Width;
            double nTextWidth = 0;

            int size = m_listMSG.Count;
            int n = m_listMSG.Count - MAXSIZE;
            if (n < 0)
            {
                n = 0;
            }
            for (int i = 0; i < MAXSIZE && i < size; n++, i++)
            {
                // Guards against slots never filled, since m_szStrMSG starts as an array of nulls.
                if (null == m_szStrMSG[i])
                {
                    continue;
                }
                int nEnCount = GetAsciiCount(m_szStrMSG[i]);
                int nCnCount = m_szStrMSG[i].Length - nEnCount;

                if (0 == (nEnCount % 2))
                {
                    nEnCount = nEnCount / 2;
                }
                else
                {
                    nEnCount = nEnCount / 2 + 1;
                }

                nTextWidth = nFontSize * (nEnCount + nCnCount);
                if (nSize < nTextWidth) // 滚动
                {
                    // Rotates left by one character, so "abcd" becomes "bcda". The trailing spaces
                    // added in Init_ShowText show as a gap between repeats. Text that fits is
                    // never rotated, so empty strings are safe.
                    m_szStrMSG[i] = m_szStrMSG[i].Substring(1, m_szStrMSG[i].Length - 1) + m_szStrMSG[i].Substring(0, 1);
                }
            }

            // Reapplies layout and pushes the current strings into the labels on every call.
            ShowMSG();
        }

        /// <summary>
        /// 向左滚动,将第一条数据移动到最后，将后面的依次往前移动
        /// </summary>
        private void Record_First_to_Last()
        {
            // Only acts when more than MAXSIZE records are queued. Moving the head to the tail
            // then shifts which last four are shown.
            int nSize = 0;

            CFloatingMSG msg = new CFloatingMSG();

            lock (m_objLock)
            {
                nSize = m_listMSG.Count;
                if (nSize <= MAXSIZE)
                {
                    return;
                }

                // The head is copied into a new object before it is removed from the list.
                msg.CopyObject(m_listMSG[0]);
                m_listMSG.RemoveAt(0); // 删除第一条信息
                // A record whose cEvent is KEY5_COMMAND is dropped instead of being moved to the
                // end.
                if (CallMode.KEY5_COMMAND != msg.cEvent) // 如果是忙碌状态，不必要加在最后
                {
                    m_listMSG.Add(msg);
                }

            }
            Init_ShowText();
        }

        /// <summary>
        /// 初始化显示数据
        /// </summary>
        private void Init_ShowText()
        {
            lock (m_objLock)
            {
                int n = 0;
                // Labels are blanked first, and SetWindowSize then fixes the font size that the
                // measurements below use.
                ClearData();
                SetWindowSize();

                n = 0;
                double nWidth = this.Width; // 计算窗口的宽度
                double nFontSize = lbMSG1.FontSize;
                double nTextWidth = 0;

                // Number of space characters that span the window at the current font size. For
                // example, 1920 / 221.5 gives 8 on a 1080-high screen in the four-row layout.
                int nCount = (int)(nWidth / nFontSize);  // 按英文字的数目进行计数
                string strData = "";

                n = m_listMSG.Count;

                for (int i = 0; i < nCount; i++)
                {
                    strData += " ";
                }

                m_szStrMSG[0] = "";
                m_szStrMSG[1] = "";
                m_szStrMSG[2] = "";
                m_szStrMSG[3] = "";

                // Starts at Count - MAXSIZE, floored at 0, so the last four records are shown in
                // list order.
                int count = m_listMSG.Count - MAXSIZE;
                if (count < 0)
                {
                    count = 0;
                }
                for (int i = 0; i < MAXSIZE && i < n; count++, i++)
                {
                    m_szStrMSG[i] = m_listMSG[count].message;

                    // Lets a click on this slot find its record after the strings were built.
                    m_nMSG[i] = count; // 记录信息的顺序

                    int nEnCount = GetAsciiCount(m_szStrMSG[i]);
                    int nCnCount = m_szStrMSG[i].Length - nEnCount;

                    if (0 == (nEnCount % 2))
                    {
                        nEnCount = nEnCount / 2;
                    }
                    else
                    {
                        nEnCount = nEnCount / 2 + 1;
                    }

                    nTextWidth = nFontSize * (nCnCount + nEnCount);

                    if (nWidth < nTextWidth)
                    {
                        // Only text wider than the window gets two leading spaces and a
                        // screen-width run of spaces. This gives textMoveShow a blank stretch to
                        // scroll through between repeats.
                        m_szStrMSG[i] = "  " + m_szStrMSG[i] + strData;
                    }
                }
            }
        }

        /// <summary>
        /// 定时器方法
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void TimerTick(object sender, EventArgs e)
        {
            // With the check before the increment, the first rotation runs on tick 12 and later
            // ones every 11 ticks.
            if (m_nTimeSpan > TIME_SPAN)
            {
                Record_First_to_Last();
                m_nTimeSpan = 0;
            }
            textMoveShow();
            // Moves keyboard focus to textMSG on every tick.
            textMSG.Focus();

            m_nTimeSpan++;
        }

        /// <summary>
        /// 鼠标左键单击事件(获取该条信息)
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void lbMSG1_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            lock (m_objLock)
            {
                // Labels are blanked, and textMoveShow below refills them from m_szStrMSG.
                ClearData();
                int n = m_nMSG[0];
                // The bounds check covers a list that shrank after m_nMSG was filled. The record
                // itself is not removed here, so any removal must come through the callback.
                if (n < m_listMSG.Count && null != m_removeMsg)
                {
                    m_removeMsg(m_listMSG[n].tableno);
                }

            }
            // The list only changes here when more than four records are queued. Otherwise the
            // same strings are redrawn.
            Record_First_to_Last();
            textMoveShow();
        }

        /// <summary>
        /// Blanks the four labels only. m_szStrMSG and the list are left as they are.
        /// </summary>
        private void ClearData()
        {
            lbMSG1.Content = "";
            lbMSG2.Content = "";
            lbMSG3.Content = "";
            lbMSG4.Content = "";
        }

        /// <summary>
        /// 鼠标左键单击事件(获取该条信息)
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void lbMSG2_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            lock (m_objLock)
            {

                ClearData();
                // Same as the lbMSG1 handler, for slot 1.
                int n = m_nMSG[1];
                if (n < m_listMSG.Count && null != m_removeMsg)
                {
                    m_removeMsg(m_listMSG[n].tableno);
                }
            }
            Record_First_to_Last();
            textMoveShow();
        }

        /// <summary>
        /// 鼠标左键单击事件(获取该条信息)
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void lbMSG3_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            lock (m_objLock)
            {
                ClearData();
                // Same as the lbMSG1 handler, for slot 2.
                int n = m_nMSG[2];
                if (n < m_listMSG.Count && null != m_removeMsg)
                {
                    m_removeMsg(m_listMSG[n].tableno);
                }
            }
            Record_First_to_Last();
            textMoveShow();
        }

        /// <summary>
        /// 鼠标左键单击事件(获取该条信息)
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void lbMSG4_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            lock (m_objLock)
            {

                ClearData();
                // Same as the lbMSG1 handler, for slot 3.
                int n = m_nMSG[3];
                if (n < m_listMSG.Count && null != m_removeMsg)
                {
                    m_removeMsg(m_listMSG[n].tableno);
                }
            }
            Record_First_to_Last();
            textMoveShow();
        }
    }
}
