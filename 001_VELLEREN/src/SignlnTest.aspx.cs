/*
 * Test page that, on each load, looks up sign-in data for fixed arguments inside a database
 * transaction and writes matching start and end times to the response. Show gets a
 * SelfSignInManager, copies its items into a SignInRows collection and asks FoundStart for the
 * items matching the parsed time. The transaction is committed on success; on failure it is rolled
 * back and the exception rethrown.
 */
using System;
using System.Data.OleDb;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using static VELLEREN.swq;
using static VELLEREN.db;

namespace VELLEREN
{
    public partial class SignlnTest : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            Show(0, -1, "2016-7-21 18:34", 201600002);
        }

        public void Show(int SchoolID, int ClassType, string DateAndTime, int StudentID)
        {
            // Parsed once for FoundStart; the original string is passed separately to the manager.
            DateTime _Test = DateTime.Parse(DateAndTime);

            using (OleDbConnection oc = new OleDbConnection(db.ConnectionString))
            {
                oc.Open();
                OleDbCommand cmd = new OleDbCommand();
                cmd.Connection = oc;
                // Command is bound to the transaction, so the manager's queries run inside it.
                OleDbTransaction otran = oc.BeginTransaction();
                cmd.CommandTimeout = db.TranTimeOut;
                cmd.Transaction = otran;
                try
                {
                    VELLEREN.Kernel.SelfSignInManager SD = VELLEREN.Kernel.SignInClass.GetSignInManager(cmd, SchoolID, 0, ClassType, DateAndTime, StudentID);


                    if (SD.Items.Count > 0)
                    {
                        SignInRows LD = new SignInRows();
                        foreach (SignInRows.Item i in SD.Items) LD.Items.Add(i);
                        SignInRows.ItemCollection ii = LD.FoundStart(_Test);

                        foreach(SignInRows.Item i in ii){
                            Response.Write(i.StartDate + " " + i.EndDate + "<br />");
                        }

                    }
                    otran.Commit();
                }
                catch (Exception ex)
                {
                    otran.Rollback();
                    throw ex;
                }
                finally
                {
                    cmd.Dispose();
                    oc.Close();
                }
            }

        }

    }
}
