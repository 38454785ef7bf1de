/*
 * Gathers the distinct class, course and payment IDs that appear in one lesson time's attendance
 * rows, then recalculates the totals that depend on them. Ready fills three ID sets from the
 * Attend table, and Recount walks those sets. Ready must therefore run on the same instance before
 * Recount, and several Ready calls before a single Recount merge their IDs into one pass.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data.OleDb;
using VELLEREN.Kernel;

namespace VELLEREN
{
    public class DelLessonTime
    {
        /// <summary>
        /// Each set holds distinct IDs, because Ready checks Contains before adding, so a class,
        /// course or payment shared by several attendance rows is processed only once.
        /// </summary>
        private StringID sStuClassID = new StringID();
        private StringID sStuCourseID = new StringID();
        private StringID sPaymentID = new StringID();

        public void Ready(OleDbCommand Comm, int LessonTimeID)
        {
            List<object> rowsx = pi.db.getRows(Comm, string.Format("Select StuClassID,StuCourseID,PaymentID From Attend where LessonTimeID = {0}", LessonTimeID), true, new OleDbParameter[0]);
            foreach (List<object> rows in rowsx)
            {
                // The casts assume each of the three columns holds a non-null integer.
                int StuClassID = (int)rows[0];
                int StuCourseID = (int)rows[1];
                int PaymentID = (int)rows[2];
                if (!sStuClassID.Items.Contains(StuClassID)) sStuClassID.Items.Add(StuClassID);
                if (!sStuCourseID.Items.Contains(StuCourseID)) sStuCourseID.Items.Add(StuCourseID);
                if (!sPaymentID.Items.Contains(PaymentID)) sPaymentID.Items.Add(PaymentID);
            }
        }

        public void Recount(OleDbCommand Comm)
        {
            foreach (int PaymentID in sPaymentID.Items)
            {
                // Zero or negative payment IDs are skipped, so only positive IDs reach
                // DeletePayment.
                if (PaymentID > 0)
                {
                    PaymentManager.DeletePayment(Comm, PaymentID);
                }
            }
            // Consumed lessons are recounted once per distinct student course, after the linked
            // payments are deleted.
            foreach (int StuCourseID in sStuCourseID.Items)
            {
                StuCourseManager.Recount_StuCourse_ConsumeLessons(Comm, StuCourseID);
            }
            foreach (int StuClassID in sStuClassID.Items)
            {
                ProgressManager.Recount_StuClassProgress(Comm, StuClassID);
                ProgressManager.Recount_LastAttendDate(Comm, StuClassID);
            }
        }
    }
}
