/*
 * Builds the product list for a sales form as a two-column table (ProductID, ProductName), filled
 * from courses, other fees or commodities depending on ProductType. Courses come from the cached
 * school course table. The other two kinds come from database queries, and the first two columns
 * of each result are copied across by position.
 */
using System.Data;
using System.Data.OleDb;

namespace VELLEREN
{
    public partial class db
    {
        #region 产品
        /// <summary>
        /// 销售单可选的产品：ProductType 1 课程、2 费用（辅料）、8 商品，统一为 ProductID、ProductName 两列
        /// </summary>
        public class Product
        {
            /// <summary>
            /// 某类产品中未锁定的各项：课程按类别并限于校区开设的课程，商品按商品类别；TypeID 为 0 时不分类别
            /// </summary>
            public static DataTable GetProduct(int ProductType, int TypeID, int SchoolID)
            {
                DataTable dt = new DataTable();
                dt.Columns.Add("ProductID", typeof(int));
                dt.Columns.Add("ProductName", typeof(string));
                // Course rows are copied by column name and returned early. TypeID 5, for example,
                // becomes the filter text "CourseTypeID = 5", while 0 gives an empty filter.
                if (ProductType == 1)
                {
                    foreach (DataRow dr in swq.Cache.FillSchoolCourses(SchoolID, TypeID > 0 ? "CourseTypeID = " + TypeID : "", "").Rows)
                    {
                        dt.Rows.Add(dr["CourseID"], dr["CourseName"]);
                    }
                    return dt;
                }
                DataTable src = null;
                if (ProductType == 2)
                {
                    src = Query("Select OtherFeeID, OtherFeeName from OtherFee where LockState = 1 order by Orders");
                }
                else if (ProductType == 8)
                {
                    src = TypeID > 0
                        ? Query("Select CommodityID, CommodityName from Commodity where LockState = 1 and CommodityTypeID = @CommodityTypeID order by Orders", Param("@CommodityTypeID", OleDbType.Integer, TypeID))
                        : Query("Select CommodityID, CommodityName from Commodity where LockState = 1 order by Orders");
                }
                // Any ProductType other than 1, 2 or 8 leaves src null, so the caller gets the
                // empty two-column table.
                if (src != null)
                {
                    foreach (DataRow dr in src.Rows) dt.Rows.Add(dr[0], dr[1]);
                }
                return dt;
            }
        }
        #endregion
    }
}
