/*
 * Counts failed logins per user name in a shared static dictionary, and decides whether that user
 * may try again. It also provides lookups that raise exceptions when a database record is missing.
 * AddError counts a user's remaining attempts down. LoginTesting refuses the user once the count
 * reaches zero, until errorLockMinutes have passed since the last failure. GetErrorInfo and
 * LoginErrorInfo.Remaining let a caller report that state. The lookup helpers run a parameterized
 * query on the caller's OleDbCommand, so they join whatever transaction that command carries, and
 * they report a missing record through Throw, which tags the exception with a Send flag in its
 * Data.
 */
using System;
using System.Collections.Generic;
using System.Data.OleDb;

namespace VELLEREN.Kernel
{
    /// <summary>
    /// 异常管理器
    /// </summary>
    public class ErrorManger
    {
        /// <summary>
        /// 登录错误信息
        /// </summary>
        public class LoginErrorInfo
        {
            /// <summary>
            /// 错误次数
            /// </summary>
            public int Errors = 0;
            /// <summary>
            /// 错误时间
            /// </summary>
            public DateTime Time = DateTime.MinValue;
            /// <summary>
            /// 登录错误信息
            /// </summary>
            /// <param name="errors"></param>
            /// <param name="time"></param>
            public LoginErrorInfo(int errors,DateTime time)
            {
                // Errors holds the attempts still allowed, not the failures so far; AddError
                // starts it at errorMaxCount - 1. Time is the moment of the latest failure.
                Errors = errors;
                Time = time;
            }
            /// <summary>
            /// 距离可登录时间剩余多少分钟
            /// </summary>
            /// <returns></returns>
            public int Remaining()
            {
                // Adds the lock length to the last failure time and subtracts now. It returns only
                // the Minutes component of that span: with 4 min 50 s left it gives 4, with 30 s
                // left it gives 0, and once the lock is over it is zero or negative.
                return Time.AddMinutes(Login.errorLockMinutes).Subtract(cDateTime.Now).Minutes;
            }
        }
        /// <summary>
        /// 登录
        /// </summary>
        public class Login
        {
            /// <summary>
            /// 错误用户
            /// </summary>
            public static Dictionary<string, LoginErrorInfo> ErrorUsers = new Dictionary<string, LoginErrorInfo>();
            /// <summary>
            /// 连续登录错误的次数
            /// </summary>
            public static int errorMaxCount = 5;
            /// <summary>
            /// 登录错误后的锁定分钟
            /// </summary>
            public static int errorLockMinutes = 5;
            /// <summary>
            /// 添加登录错误次数
            /// </summary>
            /// <param name="UserName"></param>
            public static void AddError(string UserName)
            {
                // The lock covers the whole if/else. A first failure stores errorMaxCount - 1,
                // which is 4 with the default of 5. Each later failure decrements the count and
                // refreshes Time, so the fifth failure reaches 0. Further failures keep going
                // below 0 and keep pushing the unlock time forward.
                lock (ErrorUsers)
                if (!ErrorUsers.ContainsKey(UserName)) { ErrorUsers.Add(UserName, new LoginErrorInfo(errorMaxCount - 1, cDateTime.Now)); }
                else { ErrorUsers[UserName].Errors--; ErrorUsers[UserName].Time = cDateTime.Now; }
            }
            /// <summary>
            /// 登录检测
            /// </summary>
            /// <returns></returns>
            public static bool LoginTesting(string UserName)
            {
                // A user with no entry, or with Errors above 0, may log in. At 0 or below, login
                // is refused until Time is more than errorLockMinutes old. With a last failure at
                // 10:00 and 5 minutes, a check at 10:06 removes the entry and allows login, while
                // a check at 10:04 refuses it.
                lock (ErrorUsers)
                if (ErrorUsers.ContainsKey(UserName))
                {
                    LoginErrorInfo info = ErrorUsers[UserName];
                    if (info.Errors <= 0)
                    {
                        if (info.Time < cDateTime.Now.AddMinutes(-errorLockMinutes))
                        {
                            // Removing the entry restarts the count, so the next failure begins
                            // again at errorMaxCount - 1.
                            ErrorUsers.Remove(UserName);
                            return true;
                        }
                        else { return false; }
                    }
                    else { return true;}
                }              
                else { return true; }
            }
            /// <summary>
            /// 取得用户错误信息
            /// </summary>
            /// <param name="UserName"></param>
            /// <returns></returns>
            public static LoginErrorInfo GetErrorInfo(string UserName)
            {
                // Returns the stored instance itself, so a caller who changes it changes the
                // shared state, and any later reads happen outside the lock. Null means no failure
                // is recorded.
                lock (ErrorUsers)
                if (ErrorUsers.ContainsKey(UserName)) { return ErrorUsers[UserName]; }
                return null;
            }
        }
        /// <summary>
        /// 抛出异常
        /// </summary>
        /// <param name="message"></param>
        public static void Throw(string message)
        {
            // The one-argument form sets the Send flag to false.
            Throw(message, false);
        }
        /// <summary>
        /// 抛出异常
        /// </summary>
        /// <param name="message"></param>
        /// <param name="send"></param>
        public static void Throw(string message, bool send)
        {
            // The message goes into a plain Exception whose Data holds the key Send with the given
            // flag, so a handler can read it from exception.Data.
            Exception exception = new Exception(message);
            exception.Data.Add("Send", send);
            throw exception;
        }
        /// <summary>
        /// 取得员工姓名
        /// </summary>
        /// <param name="Comm"></param>
        /// <param name="UserID"></param>
        /// <returns></returns>
        public static string GetTrueName(OleDbCommand Comm, int UserID)
        {
            // When the lookup gives null, Throw raises, so ToString is never reached with null.
            // The message carries the requested ID.
            object result = pi.db.getValue(Comm, "Select TrueName from Users where UserID = @UserID", true, pi.db.Param("@UserID", OleDbType.Integer, UserID));
            if (result == null) { Throw(string.Format("工号为{0}的员工不存在。", UserID)); };
            return result.ToString();
        }
        /// <summary>
        /// 取得教室名称
        /// </summary>
        /// <param name="Comm"></param>
        /// <param name="ClassroomID"></param>
        /// <returns></returns>
        public static string GetClassroomName(OleDbCommand Comm, int ClassroomID)
        {
            // Same pattern on the Classroom table: a null result raises through Throw with the
            // classroom ID in the message.
            object result = pi.db.getValue(Comm, "Select ClassroomName from Classroom where ClassroomID = @ClassroomID", true, pi.db.Param("@ClassroomID", OleDbType.Integer, ClassroomID));
            if (result == null) { Throw(string.Format("编号为{0}的教室不存在。", ClassroomID)); };
            return result.ToString();
        }
        /// <summary>
        /// 取得班级名称
        /// </summary>
        /// <param name="Comm"></param>
        /// <param name="ClassID"></param>
        /// <returns></returns>
        public static string GetClassName(OleDbCommand Comm, int ClassID)
        {
            // Same pattern on the Class table, keyed by ClassID.
            object result = pi.db.getValue(Comm, "Select ClassName from Class where ClassID = @ClassID", true, pi.db.Param("@ClassID", OleDbType.Integer, ClassID));
            if (result == null) { Throw(string.Format("编号为{0}的班级不存在。", ClassID)); };
            return result.ToString();
        }

        /// <summary>
        /// 教室是否存在
        /// </summary>
        /// <param name="Comm"></param>
        /// <param name="ClassroomID"></param>
        public static void ExistClassroom(OleDbCommand Comm, int ClassroomID)
        {
            // The existence helpers return nothing. They either finish quietly or raise through
            // Throw with the ID in the message. They use the caller's command, so they run inside
            // its transaction.
            bool bl = pi.db.isExist(Comm, "Select Count(*) from Classroom where ClassroomID = @ClassroomID", true, pi.db.Param("@ClassroomID", OleDbType.Integer, ClassroomID));
            if (!bl) { Throw(string.Format("编号为{0}的教室不存在。", ClassroomID)); }
        }
        /// <summary>
        /// 班级是否存在
        /// </summary>
        /// <param name="Comm"></param>
        /// <param name="ClassID"></param>
        public static void ExistClass(OleDbCommand Comm, int ClassID)
        {
            bool bl = pi.db.isExist(Comm, "Select Count(*) from Class where ClassID = @ClassID", true, pi.db.Param("@ClassID", OleDbType.Integer, ClassID));
            if (!bl) { Throw(string.Format("编号为{0}的班级不存在。", ClassID)); }
        }
        /// <summary>
        /// 学生是否存在
        /// </summary>
        /// <param name="Comm"></param>
        /// <param name="StudentID"></param>
        public static void ExistStudent(OleDbCommand Comm, int StudentID)
        {
            bool bl = pi.db.isExist(Comm, "Select Count(*) from Student where StudentID = @StudentID", true, pi.db.Param("@StudentID", OleDbType.Integer, StudentID));
            if (!bl) { Throw(string.Format("学号为{0}的学号不存在。", StudentID)); }
        }
        /// <summary>
        /// 老师是否存在
        /// </summary>
        /// <param name="Comm"></param>
        /// <param name="TeacherID"></param>
        public static void ExistTeacher(OleDbCommand Comm, int TeacherID)
        {
            // ExistTeacher, ExistUser and ExistAssistant all check the Users table by UserID. They
            // differ only in the wording of the message.
            bool bl = pi.db.isExist(Comm, "Select Count(*) from Users where UserID = @UserID", true, pi.db.Param("@UserID", OleDbType.Integer, TeacherID));
            if (!bl) { Throw(string.Format("工号为{0}的老师不存在。", TeacherID)); }
        }
        /// <summary>
        /// 员工是否存在
        /// </summary>
        /// <param name="Comm"></param>
        /// <param name="UserID"></param>
        public static void ExistUser(OleDbCommand Comm, int UserID)
        {
            bool bl = pi.db.isExist(Comm, "Select Count(*) from Users where UserID = @UserID", true, pi.db.Param("@UserID", OleDbType.Integer, UserID));
            if (!bl) { Throw(string.Format("工号为{0}的员工不存在。", UserID)); }
        }
        /// <summary>
        /// 助教是否存在
        /// </summary>
        /// <param name="Comm"></param>
        /// <param name="AssistantID"></param>
        public static void ExistAssistant(OleDbCommand Comm, int AssistantID)
        {
            bool bl = pi.db.isExist(Comm, "Select Count(*) from Users where UserID = @UserID", true, pi.db.Param("@UserID", OleDbType.Integer, AssistantID));
            if (!bl) { Throw(string.Format("工号为{0}的助教不存在。", AssistantID)); }
        }
        /// <summary>
        /// 课程是否存在
        /// </summary>
        /// <param name="Comm"></param>
        /// <param name="CourseID"></param>
        public static void ExistCourse(OleDbCommand Comm, int CourseID)
        {
            bool bl = pi.db.isExist(Comm, "Select Count(*) from Course where CourseID = @CourseID", true, pi.db.Param("@CourseID", OleDbType.Integer, CourseID));
            if (!bl) { Throw(string.Format("编号为{0}的课程不存在。", CourseID)); }
        }
        /// <summary>
        /// 校区是否存在
        /// </summary>
        /// <param name="Comm"></param>
        /// <param name="SchoolID"></param>
        public static void ExistSchool(OleDbCommand Comm, int SchoolID)
        {
            // Checks the School table by SchoolID in the same way.
            bool bl = pi.db.isExist(Comm, "Select Count(*) from School where SchoolID = @SchoolID", true, pi.db.Param("@SchoolID", OleDbType.Integer, SchoolID));
            if (!bl) { Throw(string.Format("编号为{0}的校区不存在。", SchoolID)); }
        }


    }
}
