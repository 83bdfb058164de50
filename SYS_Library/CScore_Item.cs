/***************************************************/
// CScore_Item.cs
// 功能：评分等级（tb_grade），按最大时间排序
/***************************************************/
using System;

namespace SYS_Library
{
    /// <summary>
    /// Implementing IComparable lets a list of grades be sorted by its upper time bound.
    /// </summary>
    public class CScore_Item : IComparable<CScore_Item>
    {
        public int id { set; get; }
        public string name { set; get; }
        public int ntimemin { set; get; }
        public int ntimemax { set; get; }
        public int score { set; get; }
        public string strtime { set; get; }
        public bool IsChecked { set; get; }

        /// <summary>
        /// 按最大时间 ntimemax 从小到大排序
        /// </summary>
        public int CompareTo(CScore_Item other)
        {
            // Grades with equal ntimemax compare as 0, so this method does not fix their order; a
            // null other throws NullReferenceException.
            return ntimemax.CompareTo(other.ntimemax);
        }
    }
}
