/*
 * Shows and recomputes the attendance prices of one student class. A StudentID, from the query
 * string or the textbox, lists that student's classes. A StuClassID in the query string drives
 * Analysis, which runs everything in one transaction: it reads the class's stored LessonPriceArray
 * and unit, optionally rebuilds the array, lists the unit price of each lesson, and binds
 * accAttendPrice's table of old against new price per attendance. On first load Analysis runs with
 * re false, and the page itself issues no updates. btnRe runs it with re true, which writes the
 * array and the changed Attend prices. btnAdjust moves to the batch page.
 */
using System;
using System.Data;
using System.Collections.Generic;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Data.OleDb;
using System.Web.Services;

namespace VELLEREN.Admin_Tools
{
    public partial class AttendPrice : autoUserInfo
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            CallPurviewGroup(PurviewGroup.系统设置权限);
            CallPurview(Purviews.系统_系统管理员_管理员工具);

            // Clicking the textbox calls the client-side StudentBox function.
            tbxStudentID.Attributes.Add("onclick", "javascript:void(StudentBox());");
            if (!IsPostBack)
            {
                // A StudentID in the query string preloads the class list without a click.
                if (!string.IsNullOrEmpty(Request.QueryString["StudentID"]))
                {
                    tbxStudentID.Text = Request.QueryString["StudentID"];
                    Bind();
                }
                // Analysis always runs on first load but does nothing unless StuClassID is in the
                // query string.
                Analysis(false);
            }
        }

        protected void gdv_RowDataBound(object sender, GridViewRowEventArgs e)
        {
            if (e.Row.RowType == DataControlRowType.DataRow)
            {
                e.Row.Attributes.Add("onmouseover", "currentClass = this.className; this.className='mousebg';");
                e.Row.Attributes.Add("onmouseout", "this.className = currentClass;");
            }
        }

        protected void btnShow_Click(object sender, EventArgs e)
        {
            // Blank input is skipped, but non-numeric text still reaches int.Parse in Bind and
            // throws.
            if (tbxStudentID.Text.Trim() != "")
            {
                Bind();
            }
        }

        /// <summary>
        /// 绑定数据
        /// </summary>
        private void Bind()
        {
            int i = int.Parse(tbxStudentID.Text);
            gdvStuClass.DataSource = db.StuClass.GetStuClass(i, KeyName.StudentID);
            gdvStuClass.DataBind();
        }

        private void Analysis(bool re)
        {
            if (!string.IsNullOrEmpty(Request.QueryString["StuClassID"]))
            {
                int StuClassID = int.Parse(Request.QueryString["StuClassID"]);
                using (OleDbConnection Conn = new OleDbConnection(db.ConnectionString))
                {
                    Conn.Open();
                    OleDbCommand Comm = new OleDbCommand();
                    Comm.Connection = Conn;
                    // The reads, the array rebuild and the price updates share one transaction, so
                    // a failure at any step rolls all of them back before the exception is
                    // rethrown.
                    OleDbTransaction Tran = Conn.BeginTransaction();
                    Comm.CommandTimeout = db.TranTimeOut;
                    Comm.Transaction = Tran;
                    try
                    {
                        string LessonPriceArray = "";
                        int UnitID = 0;
                        Comm.CommandText = "Select StuClass.LessonPriceArray,BillItem.UnitID from StuClass,BillItem where StuClass.LastBillItemID = BillItem.BillItemID and StuClass.StuClassID =" + StuClassID;
                        OleDbDataReader dr = Comm.ExecuteReader();
                        // If the join returns no row, LessonPriceArray stays "" and UnitID stays
                        // 0. If it returns several rows, the last one read wins.
                        while (dr.Read())
                        {
                            LessonPriceArray = swq.Data.GetString(dr[0]);
                            UnitID = (int)dr[1];
                        }
                        dr.Close();
                        if (re)
                        {
                            // An empty stored array is built with the true flag and that result is
                            // shown. A non-empty one is compared with the false-flag result and
                            // rebuilt only when they differ, and in that case the label keeps the
                            // value read from the row.
                            if (string.IsNullOrEmpty(LessonPriceArray))
                            {
                                LessonPriceArray = db.Attend.accLessonPriceArray(Comm, StuClassID, UnitID, true);
                            }
                            else
                            {
                                if (LessonPriceArray != db.Attend.accLessonPriceArray(Comm, StuClassID, UnitID, false))
                                {
                                    db.Attend.accLessonPriceArray(Comm, StuClassID, UnitID, true);
                                }
                            }
                        }
                        // GetString may give null here, which the label shows as the text "null".
                        labLessonPriceArray.Text = LessonPriceArray ?? "null";
                        lbxLessonPriceArray.Items.Clear();
                        var lpd = db.Attend.GetLessonPrice(Comm, StuClassID, UnitID, false);
                        int lessons = db.Attend.GetLessons(lpd);
                        // Lessons are numbered from 1, padded to width 3 and shown as currency
                        // with four decimals; each item's value keeps the plain decimal. Example:
                        // lesson 7 shows as "  7." followed by its price.
                        for (int i = 0; i < lessons; i++)
                        {
                            decimal unitPrice = db.Attend.GetUnitPrice(lpd, i + 1);
                            lbxLessonPriceArray.Items.Add(new ListItem((i + 1).ToString().PadLeft(3) + "." + unitPrice.ToString("c4"), unitPrice.ToString()));
                        }
                        // The shared command keeps this call inside the transaction. For a unit
                        // other than 1 or 2 it returns null and the grid gets a null source.
                        GridView1.DataSource = accAttendPrice(Comm, StuClassID, UnitID, re);
                        GridView1.DataBind();
                        Tran.Commit();
                    }
                    catch (Exception exp)
                    {
                        Tran.Rollback();
                        throw exp;
                    }
                    finally
                    {
                        Comm.Dispose();
                        Conn.Close();
                    }
                }
            }
        }

        /// <summary>
        /// Walks the attendances in lesson start order and gives each lesson a running index. Each
        /// attendance's new price is the sum of the unit prices for its lessons. Example: the first
        /// attendance has 2 lessons and the second has 1; the first gets unit prices 1+2 and the
        /// second gets price 3; a part lesson takes its part of the unit price (1.5 lessons: price 1 and
        /// half of price 2). Returns null for any unit other than 1 or 2.
        /// </summary>
        public DataTable accAttendPrice(OleDbCommand Comm, int StuClassID, int UnitID, bool re)
        {
            // Each row pairs an attendance's stored Price with the computed NewPrice, and Change
            // flags rows where they differ.
            DataTable dt = new DataTable();
            dt.Columns.Add("AttendID", Type.GetType("System.Int32"));
            dt.Columns.Add("Lessons", Type.GetType("System.Decimal"));
            dt.Columns.Add("Price", Type.GetType("System.Decimal"));
            dt.Columns.Add("NewPrice", Type.GetType("System.Decimal"));
            dt.Columns.Add("Change", Type.GetType("System.Boolean"));

            // A unit of 0 or less means the caller had none, so it is read again from the class's
            // last bill item.
            if (UnitID <= 0)
            {
                Comm.CommandText = "Select BillItem.UnitID from StuClass,BillItem where StuClass.LastBillItemID = BillItem.BillItemID and StuClass.StuClassID = " + StuClassID;
                UnitID = swq.Data.GetInt32(Comm.ExecuteScalar());
            }
            if (UnitID != 1 && UnitID != 2)
                return null;

            Dictionary<int, decimal> dicChange = new Dictionary<int, decimal>();
            var lpd = db.Attend.GetLessonPrice(Comm, StuClassID, UnitID, true);
            // ii is the running lesson index. TakePrice advances it by ref, so each attendance
            // starts taking lessons where the previous one stopped.
            int ii = 0;
            // Only attendances with positive Lessons are read, in lesson start order; that order
            // decides which price segments each attendance consumes.
            Comm.CommandText = "Select Attend.AttendID,Attend.Lessons,Attend.Price From Attend,LessonDegree where Attend.LessonDegreeID = LessonDegree.LessonDegreeID and Attend.StuClassID = @StuClassID and Attend.Lessons > 0 order by LessonDegree.StartDate asc";
            
            // The command is shared with earlier calls, so old parameters are cleared before the
            // single @StuClassID is added.
            Comm.Parameters.Clear();
            Comm.Parameters.Add("@StuClassID", OleDbType.Integer).Value = StuClassID;
            OleDbDataReader dr = Comm.ExecuteReader();
            while (dr.Read())
            {
                int AttendID = (int)dr[0];
                decimal OrigLessons = Convert.ToDecimal(dr[1]);
                decimal OldPrice = Convert.ToDecimal(dr[2]);
                // 依次占用课价段的课时，不足一课时的按所占部分计价，如点名重算；超出已购课时的部分为 0
                decimal NewPrice = Kernel.LessonPriceManger.TakePrice(lpd, ref ii, OrigLessons);
                DataRow newRow = dt.NewRow();
                newRow["AttendID"] = AttendID;
                newRow["Lessons"] = OrigLessons;
                newRow["Price"] = OldPrice;
                newRow["NewPrice"] = NewPrice;
                newRow["Change"] = false;
                // Decimals compare exactly, so any difference, even in the fourth decimal place,
                // marks the row as changed. A repeated AttendID would make Add throw and roll back
                // the caller's transaction.
                if (OldPrice != NewPrice)
                {
                    dicChange.Add(AttendID, NewPrice);
                    newRow["Change"] = true;
                }
                dt.Rows.Add(newRow);
            }
            // The reader must be closed before the same command and connection run the updates
            // below.
            dr.Close();
            if (re)
            {
                // UnitID can only be 1 or 2 by this point, so the shared branch always runs.
                switch (UnitID)
                {
                    // Each changed row is updated one by one with its own new price.
                    case 1:
                    case 2:
                        foreach (int AttendID in dicChange.Keys)
                        {
                            Comm.CommandText = "Update Attend set Price = " + dicChange[AttendID] + " where AttendID = " + AttendID;
                            Comm.ExecuteNonQuery();
                        }
                        break;
                }
            }
            return dt;
        }

        protected void btnRe_Click(object sender, EventArgs e)
        {
            // Unlike the first-load call, this one writes the rebuilt array and the changed
            // prices.
            Analysis(true);
        }

        protected void btnAdjust_Click(object sender, EventArgs e)
        {
            Response.Redirect("AdjustAttendPrice.aspx");
        }


    }
}
