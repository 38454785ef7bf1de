/*
 * Finds which school a record belongs to, and reads and writes the AppTopic and AppMsg tables.
 * Each SchoolSource lookup builds a query for a single value, sometimes through a join, and passes
 * it to db.getInt. VSchool picks a lookup by KeyName and compares its result with a given school,
 * with school 0 matching everything. In App, the readers fill DataTables with one topic, a user's
 * latest topics or a topic's latest messages. InsertLocalMsgTran works out avatar file names, then
 * updates the topic and inserts the message on one command under a single transaction.
 */
using System.Data.OleDb;
using System.Data;


namespace VELLEREN
{
    public partial class db
    {
        #region SchoolSource 数据校区类
        public class SchoolSource
        {
            #region 根据编号获取校区




            /// <summary>
            /// 获取选课编号对应的校区编号
            /// </summary>
            /// <param name="ChangeID"></param>
            /// <returns></returns>
            public static int ChangeSchoolID(int ChangeID)
            {
                // Change rows carry no school here. The school is taken from the StuClass row that
                // the Change row points to.
                string s = "Select StuClass.SchoolID from Change,StuClass where Change.StuClassID = StuClass.StuClassID and Change.ChangeID = " + ChangeID;
                return db.getInt(s);
            }

            /// <summary>
            /// 获取学生编号对应的校区编号
            /// </summary>
            /// <param name="StudentID"></param>
            /// <returns></returns>
            public static int StudentSchoolID(int StudentID)
            {
                // Reads SchoolID directly from the Student row. The ID is formatted into the SQL
                // text.
                string s = "Select Student.SchoolID from Student where Student.StudentID = " + StudentID;
                return db.getInt(s);
            }

            /// <summary>
            /// 获取班级编号对应的校区编号
            /// </summary>
            /// <param name="ClassID"></param>
            /// <returns></returns>
            public static int ClassSchoolID(int ClassID)
            {
                // Reads SchoolID directly from the Class row.
                string s = "Select Class.SchoolID from Class where Class.ClassID = " + ClassID;
                return db.getInt(s);
            }

            /// <summary>
            /// 获取班级编号对应的校区编号
            /// </summary>
            /// <param name="StuClassID"></param>
            /// <returns></returns>
            public static int StuClassSchoolID(int StuClassID)
            {
                // Reads SchoolID directly from the StuClass row, without going through Class.
                string s = "Select StuClass.SchoolID from StuClass where StuClass.StuClassID = " + StuClassID;
                return db.getInt(s);
            }

            /// <summary>
            /// 获取课表编号对应的校区编号
            /// </summary>
            /// <param name="LessonTimeID"></param>
            /// <returns></returns>
            public static int LessonTimeSchoolID(int LessonTimeID)
            {
                // A LessonTime has the school of its Class, which is found through the ClassID
                // join.
                string s = "Select Class.SchoolID from LessonTime,Class where LessonTime.ClassID = Class.ClassID and LessonTime.LessonTimeID = " + LessonTimeID;
                return db.getInt(s);
            }

            /// <summary>
            /// 获取请假编号对应的校区编号
            /// </summary>
            /// <param name="LeaveID"></param>
            /// <returns></returns>
            public static int LeaveSchoolID(int LeaveID)
            {
                // A Leave row gets its school through the StuClass row it references.
                string s = "Select StuClass.SchoolID from Leave,StuClass where Leave.StuClassID = StuClass.StuClassID and Leave.LeaveID = " + LeaveID;
                return db.getInt(s);
            }

            #endregion

            #region 判断当前编号以及记录是否属于当前控制的校区
            /// <summary>
            /// 判断当前编号以及记录是否属于当前控制的校区，如果是则返回true。
            /// </summary>
            /// <param name="SchoolID"></param>
            /// <param name="kn"></param>
            /// <param name="id"></param>
            /// <returns></returns>
            public static bool VSchool(int SchoolID, KeyName kn, int id)
            {
                // SchoolID 0 passes every record before any query runs.
                if (SchoolID == 0) return true;
                // f stays 0 for a KeyName with no case, so the result is then false for any
                // nonzero SchoolID.
                int f = 0;
                switch (kn)
                {
                    case KeyName.ChangeID:
                        f = ChangeSchoolID(id);
                        break;
                    case KeyName.LeaveID:
                        f = LeaveSchoolID(id);
                        break;
                    case KeyName.StuClassID:
                        f = StuClassSchoolID(id);
                        break;
                    case KeyName.StudentID:
                        f = StudentSchoolID(id);
                        break;
                    case KeyName.ClassID:
                        f = ClassSchoolID(id);
                        break;
                    case KeyName.LessonTimeID:
                        f = LessonTimeSchoolID(id);
                        break;
                }
                // Requires an exact match. Example: SchoolID 3 with kn ClassID returns true for a
                // class in school 3 and false for one in school 5.
                if (SchoolID == f)
                {
                    return true;
                }
                else return false;
            }
            #endregion

        }



        #endregion

        #region 手机应用相关

        /// <summary>
        /// 手机应用相关核心代码
        /// </summary>
        public partial class App
        {
            /// <summary>
            /// 获取应用主题表
            /// </summary>
            /// <param name="AppTopicID"></param>
            /// <returns></returns>
            public static DataTable GetAppTopic(int AppTopicID)
            {
                // Returns the single topic with this ID, or an empty table when none matches. Fill
                // opens and closes the connection.
                using (OleDbConnection Cn = new OleDbConnection(connectionString))
                {
                    string sql = string.Format("Select * from AppTopic where  AppTopicID = {0}", AppTopicID);
                    OleDbCommand Comm = new OleDbCommand(sql, Cn);
                    OleDbDataAdapter Da = new OleDbDataAdapter();
                    Da.SelectCommand = Comm;
                    DataSet Ds = new DataSet();
                    Da.Fill(Ds);
                    DataTable Dt = Ds.Tables[0];
                    return Dt;
                }
            }

            /// <summary>
            /// 获取某个用户最近的ikow聊天主题
            /// </summary>
            /// <param name="MyID"></param>
            /// <param name="MyType"></param>
            /// <returns></returns>
            public static DataTable GetAppTopic(int MyID,int MyType)
            {
                using (OleDbConnection Cn = new OleDbConnection(connectionString))
                {
                    // Returns the 20 most recent topics for one owner, identified by the pair MyID
                    // and MyType. They are sorted newest LastPostTime first, with AppTopicID
                    // breaking ties.
                    string sql = string.Format("Select top 20 * from AppTopic where  MyID = {0} and MyType = {1} order by LastPostTime desc , AppTopicID", MyID, MyType);
                    OleDbCommand Comm = new OleDbCommand(sql, Cn);
                    OleDbDataAdapter Da = new OleDbDataAdapter();
                    Da.SelectCommand = Comm;
                    DataSet Ds = new DataSet();
                    Da.Fill(Ds);
                    DataTable Dt = Ds.Tables[0];
                    return Dt;
                }
            }


            /// <summary>
            /// 获取应用内容交互表
            /// </summary>
            /// <param name="AppTopicID"></param>
            /// <returns></returns>
            public static DataTable GetAppMsg(int AppTopicID)
            {
                using (OleDbConnection Cn = new OleDbConnection(connectionString))
                {
                    // The inner query takes the 20 newest messages by PostTime. The outer query
                    // sorts those same rows oldest first, with AppMsgID breaking equal times.
                    // Example: with 50 messages in time order, messages 31 to 50 come back,
                    // starting with 31.
                    string sql = string.Format("select * from " +
 "(Select top 20 * from AppMsg where AppTopicID = {0} order by PostTime desc) as mtb " +
 "order by PostTime asc , AppMsgID", AppTopicID);

                    OleDbCommand Comm = new OleDbCommand(sql, Cn);
                    OleDbDataAdapter Da = new OleDbDataAdapter();
                    Da.SelectCommand = Comm;
                    DataSet Ds = new DataSet();
                    Da.Fill(Ds);
                    DataTable Dt = Ds.Tables[0];
                    return Dt;
                }
            }

            /// <summary>
            /// 对本机通讯软件进行数据保存
            /// </summary>
            /// <param name="AppTopicID"></param>
            /// <param name="FriendID"></param>
            /// <param name="FriendName"></param>
            /// <param name="FriendType"></param>
            /// <param name="MyID"></param>
            /// <param name="MyName"></param>
            /// <param name="MyType"></param>
            /// <param name="PostTime"></param>
            /// <param name="PostContent"></param>
            /// <returns>成功返回true</returns>
            public static bool InsertLocalMsgTran(int AppTopicID, int FriendID, string FriendName, int FriendType, int MyID, string MyName, int MyType, string PostTime, string PostContent)
            {
                // Both avatar names are worked out before the connection opens, each through
                // separate db.GetValue calls. A type outside 0 to 3 leaves the name as an empty
                // string.
                string FriendFace = "";
                string MyFace = "";
                //三种面孔，系统，用户，教职工（学生取性别头像）
                switch (FriendType)
                {
                    case 0://系统
                        FriendFace = "sys.gif";//系统头像
                        break;
                    case 1://学生
                        // The cast needs Student.Sex to come back as a boxed int. For example, Sex
                        // 1 gives the name stu_1.gif.
                        int Sex = (int)db.GetValue("Student", "Sex", "StudentID", FriendID);
                        FriendFace = "stu_" + Sex + ".gif";//根据学生性别取相应头像
                        break;
                    case 2://教职工
                        FriendFace = "sys.gif";
                        break;
                    case 3://用户
                        // Uses the user's stored UserFace value, converted with ToString.
                        FriendFace = db.GetValue("Users", "UserFace", "UserID", FriendID).ToString();//用户自选头像
                        break;
                }
                switch (MyType)
                {
                    case 0:
                        MyFace = "sys.gif";//系统头像
                        break;
                    case 1:
                        // Sex here is a new variable scoped to this switch and unrelated to the
                        // one above. The same int cast applies.
                        int Sex = (int)db.GetValue("Student", "Sex", "StudentID", MyID); //学生取学生性别头像
                        MyFace = "stu_" + Sex + ".gif";//本地讯息中，学生取性别头像
                        break;
                    case 2://教职工
                        MyFace = "sys.gif";
                        break;
                    case 3:
                        MyFace = db.GetValue("Users", "UserFace", "UserID", MyID).ToString();//用户自选头像
                        break;
                }
                using (OleDbConnection Cn = new OleDbConnection(connectionString))
                {
                    Cn.Open();
                    OleDbCommand Comm = new OleDbCommand();
                    Comm.Connection = Cn;
                    OleDbTransaction Tran = Cn.BeginTransaction();
                    Comm.CommandTimeout = TranTimeOut;
                    Comm.Transaction = Tran;
                    // Both writes share one command and transaction, so the topic summary and the
                    // new message commit together or roll back together. The topic's NewCount is
                    // reset to 0, and it receives the two face names worked out above.
                    try
                    {
                        //Friend可能用户，学生，教职工
                        UpdateAppTopic(Comm, 0, FriendFace, MyFace, PostTime, PostContent, AppTopicID);
                        // The message row gets empty strings for both faces, ReadState 0 and
                        // MsgType 1. Only the topic row stores the computed avatars.
                        InsertAppMsg(Comm, AppTopicID,
    FriendID, FriendName, FriendType, "",
     MyID, MyName, MyType, "", PostTime,
        PostContent, 0, 1);


                        Tran.Commit();
                        return true;
                    }
                    catch (OleDbException Ex)
                    {
                        Tran.Rollback();
                        throw Ex;
                    }
                    finally
                    {
                        Comm.Dispose();
                        Cn.Close();
                    }
                }
            }

            /// <summary>
            /// 在调用者的事务中记下会话的最新消息：未读数、双方头像、最后时间与内容
            /// </summary>
            internal static void UpdateAppTopic(OleDbCommand Comm, int NewCount, string FriendFace, string MyFace, string LastPostTime, string LastContent, int AppTopicID)
            {
                // Null strings become empty strings before binding. LastPostTime is parsed with
                // DateTime.Parse under the current culture, so unparseable text throws
                // FormatException before the statement runs. The parameters are listed in the same
                // order as the placeholders, which OLE DB binding by position depends on.
                exc(Comm, "Update AppTopic set NewCount = @NewCount, FriendFace = @FriendFace, MyFace = @MyFace, LastPostTime = @LastPostTime, LastContent = @LastContent where AppTopicID = @AppTopicID", true,
                    Param("@NewCount", OleDbType.Integer, NewCount), Param("@FriendFace", OleDbType.VarWChar, FriendFace ?? ""), Param("@MyFace", OleDbType.VarWChar, MyFace ?? ""),
                    Param("@LastPostTime", OleDbType.DBTimeStamp, System.DateTime.Parse(LastPostTime)), Param("@LastContent", OleDbType.VarWChar, LastContent ?? ""),
                    Param("@AppTopicID", OleDbType.Integer, AppTopicID));
            }

            /// <summary>
            /// 在调用者的事务中插入一条消息
            /// </summary>
            internal static void InsertAppMsg(OleDbCommand Comm, int AppTopicID, int FriendID, string FriendName, int FriendType, string FriendFace, int MyID, string MyName, int MyType, string MyFace, string PostTime, string PostContent, int ReadState, int MsgType)
            {
                // There are thirteen column names and thirteen values, in matching order. PostTime
                // is parsed into a DateTime before it is passed.
                InsertRow(Comm, "AppMsg", "AppTopicID,FriendID,FriendName,FriendType,FriendFace,MyID,MyName,MyType,MyFace,PostTime,PostContent,ReadState,MsgType",
                    AppTopicID, FriendID, FriendName, FriendType, FriendFace, MyID, MyName, MyType, MyFace, System.DateTime.Parse(PostTime), PostContent, ReadState, MsgType);
            }

        }
        #endregion
    }
}
