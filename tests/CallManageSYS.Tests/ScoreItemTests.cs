/*
 * Checks that CScore_Item's own ordering sorts grades by ntimemax ascending.
 */
using System.Collections.Generic;
using System.Linq;
using SYS_Library;
using Xunit;

namespace CallManageSYS.Tests
{
    // 评分等级按最大时间排序，呼叫结束时按总时长查找等级
    public class ScoreItemTests
    {
        [Fact]
        public void Sort_OrdersGradesByTheirUpperTime()
        {
            List<CScore_Item> listGrade = new List<CScore_Item>
            {
                new CScore_Item { id = 1, name = "差", ntimemax = 300 },
                new CScore_Item { id = 2, name = "优", ntimemax = 60 },
                new CScore_Item { id = 3, name = "良", ntimemax = 120 },
            };

            // With no comparer given, Sort uses CScore_Item's comparison. So ntimemax 300, 60, 120
            // becomes 60, 120, 300, which is ids 2, 3, 1.
            listGrade.Sort();

            Assert.Equal(new[] { "优", "良", "差" }, listGrade.Select(item => item.name));
        }
    }
}
