using System;
using System.Data.OleDb;

namespace VELLEREN
{
    /// <summary>
    /// db.Student 中学员表类（Student.cs、db.Student.cs）调用而未有的成员：修改学员与学员登录记录
    /// </summary>
    public partial class db
    {
        public partial class Student
        {
            /// <summary>
            /// 在调用方的命令（即其事务）上修改一个学员；照片为空时 ExistPhoto 为 false，与 InsertStudent 相同
            /// </summary>
            public static Boolean UpdateStudent
            (
                OleDbCommand Comm,
                String StudentName,
                String PYSimple,
                String Byname,
                String Appellation,
                int Sex,
                int StudentType,
                Object Birthday,
                int SchoolID,
                String SchoolName,
                Object Photo,
                String Password,
                int Points,
                String DateAndTime,
                String Tel,
                String Phone,
                String Tel1,
                String Tel2,
                String Tel3,
                String QQ,
                String Email,
                String HomeAddress,
                String PostCode,
                String School,
                String Grade,
                String Class,
                String Company,
                String Headship,
                String Diploma,
                Object VIPLastDate,
                int SignInSMS,
                String FatherName,
                String FatherPhone,
                String FatherUnit,
                String FatherHeadship,
                String MotherName,
                String MotherPhone,
                String MotherUnit,
                String MotherHeadship,
                String IDcard,
                String Custom1,
                String Custom2,
                String Custom3,
                String Custom4,
                String Custom5,
                String SignInID,
                Object ConsultantID,
                Object ConsultantName,
                int MediaID,
                String MediaName,
                String Remark,
                Object NextReplyDate,
                int FingerState,
                String FingerCode,
                int UserID,
                String TrueName,
                String Country,
                String Nation,
                String Province,
                String City,
                String Area,
                String Street,
                String Consignee,
                String ConsigneePhone,
                String WeiXin,
                int Height,
                int Weight,
                int LockState,
                int StudentID
            )
            {
                Comm.CommandText = @"Update Student set
                    StudentName = @StudentName,
                    PYSimple = @PYSimple,
                    Byname = @Byname,
                    Appellation = @Appellation,
                    Sex = @Sex,
                    StudentType = @StudentType,
                    Birthday = @Birthday,
                    SchoolID = @SchoolID,
                    SchoolName = @SchoolName,
                    Photo = @Photo,
                    ExistPhoto = @ExistPhoto,
                    [Password] = @Password,
                    Points = @Points,
                    DateAndTime = @DateAndTime,
                    Tel = @Tel,
                    Phone = @Phone,
                    Tel1 = @Tel1,
                    Tel2 = @Tel2,
                    Tel3 = @Tel3,
                    QQ = @QQ,
                    Email = @Email,
                    HomeAddress = @HomeAddress,
                    PostCode = @PostCode,
                    School = @School,
                    Grade = @Grade,
                    Class = @Class,
                    Company = @Company,
                    Headship = @Headship,
                    Diploma = @Diploma,
                    VIPLastDate = @VIPLastDate,
                    SignInSMS = @SignInSMS,
                    FatherName = @FatherName,
                    FatherPhone = @FatherPhone,
                    FatherUnit = @FatherUnit,
                    FatherHeadship = @FatherHeadship,
                    MotherName = @MotherName,
                    MotherPhone = @MotherPhone,
                    MotherUnit = @MotherUnit,
                    MotherHeadship = @MotherHeadship,
                    IDcard = @IDcard,
                    Custom1 = @Custom1,
                    Custom2 = @Custom2,
                    Custom3 = @Custom3,
                    Custom4 = @Custom4,
                    Custom5 = @Custom5,
                    SignInID = @SignInID,
                    ConsultantID = @ConsultantID,
                    ConsultantName = @ConsultantName,
                    MediaID = @MediaID,
                    MediaName = @MediaName,
                    Remark = @Remark,
                    NextReplyDate = @NextReplyDate,
                    FingerState = @FingerState,
                    FingerCode = @FingerCode,
                    UserID = @UserID,
                    TrueName = @TrueName,
                    Country = @Country,
                    Nation = @Nation,
                    Province = @Province,
                    City = @City,
                    Area = @Area,
                    Street = @Street,
                    Consignee = @Consignee,
                    ConsigneePhone = @ConsigneePhone,
                    WeiXin = @WeiXin,
                    Height = @Height,
                    Weight = @Weight,
                    LockState = @LockState
                    where StudentID = @StudentID";

                // OLE DB 按位置绑定参数，顺序须与语句中的占位符一致
                Comm.Parameters.Clear();
                Comm.Parameters.Add("@StudentName", OleDbType.VarChar, 50).Value = StudentName;
                Comm.Parameters.Add("@PYSimple", OleDbType.VarChar, 50).Value = PYSimple;
                Comm.Parameters.Add("@Byname", OleDbType.VarChar, 50).Value = Byname;
                Comm.Parameters.Add("@Appellation", OleDbType.VarChar, 50).Value = Appellation;
                Comm.Parameters.Add("@Sex", OleDbType.Integer).Value = Sex;
                Comm.Parameters.Add("@StudentType", OleDbType.Integer).Value = StudentType;
                Comm.Parameters.Add("@Birthday", OleDbType.DBTimeStamp).Value = Birthday;
                Comm.Parameters.Add("@SchoolID", OleDbType.Integer).Value = SchoolID;
                Comm.Parameters.Add("@SchoolName", OleDbType.VarChar, 50).Value = SchoolName;
                Comm.Parameters.Add("@Photo", OleDbType.VarBinary).Value = Photo;
                Comm.Parameters.Add("@ExistPhoto", OleDbType.Boolean).Value = Photo == Convert.DBNull ? false : true;
                Comm.Parameters.Add("@Password", OleDbType.VarChar, 50).Value = Password;
                Comm.Parameters.Add("@Points", OleDbType.Integer).Value = Points;
                Comm.Parameters.Add("@DateAndTime", OleDbType.DBTimeStamp).Value = DateAndTime;
                Comm.Parameters.Add("@Tel", OleDbType.VarChar, 50).Value = Tel;
                Comm.Parameters.Add("@Phone", OleDbType.VarChar, 50).Value = Phone;
                Comm.Parameters.Add("@Tel1", OleDbType.VarChar, 50).Value = Tel1;
                Comm.Parameters.Add("@Tel2", OleDbType.VarChar, 50).Value = Tel2;
                Comm.Parameters.Add("@Tel3", OleDbType.VarChar, 50).Value = Tel3;
                Comm.Parameters.Add("@QQ", OleDbType.VarChar, 15).Value = QQ;
                Comm.Parameters.Add("@Email", OleDbType.VarChar, 150).Value = Email;
                Comm.Parameters.Add("@HomeAddress", OleDbType.VarChar, 200).Value = HomeAddress;
                Comm.Parameters.Add("@PostCode", OleDbType.VarChar, 20).Value = PostCode;
                Comm.Parameters.Add("@School", OleDbType.VarChar, 50).Value = School;
                Comm.Parameters.Add("@Grade", OleDbType.VarChar, 50).Value = Grade;
                Comm.Parameters.Add("@Class", OleDbType.VarChar, 50).Value = Class;
                Comm.Parameters.Add("@Company", OleDbType.VarChar, 50).Value = Company;
                Comm.Parameters.Add("@Headship", OleDbType.VarChar, 50).Value = Headship;
                Comm.Parameters.Add("@Diploma", OleDbType.VarChar, 50).Value = Diploma;
                Comm.Parameters.Add("@VIPLastDate", OleDbType.DBTimeStamp).Value = swq.Data.GetDayMaxTime(VIPLastDate);
                Comm.Parameters.Add("@SignInSMS", OleDbType.Integer).Value = SignInSMS;
                Comm.Parameters.Add("@FatherName", OleDbType.VarChar, 50).Value = FatherName;
                Comm.Parameters.Add("@FatherPhone", OleDbType.VarChar, 50).Value = FatherPhone;
                Comm.Parameters.Add("@FatherUnit", OleDbType.VarChar, 150).Value = FatherUnit;
                Comm.Parameters.Add("@FatherHeadship", OleDbType.VarChar, 50).Value = FatherHeadship;
                Comm.Parameters.Add("@MotherName", OleDbType.VarChar, 50).Value = MotherName;
                Comm.Parameters.Add("@MotherPhone", OleDbType.VarChar, 50).Value = MotherPhone;
                Comm.Parameters.Add("@MotherUnit", OleDbType.VarChar, 150).Value = MotherUnit;
                Comm.Parameters.Add("@MotherHeadship", OleDbType.VarChar, 50).Value = MotherHeadship;
                Comm.Parameters.Add("@IDcard", OleDbType.VarChar, 20).Value = IDcard;
                Comm.Parameters.Add("@Custom1", OleDbType.VarChar, 255).Value = Custom1;
                Comm.Parameters.Add("@Custom2", OleDbType.VarChar, 255).Value = Custom2;
                Comm.Parameters.Add("@Custom3", OleDbType.VarChar, 255).Value = Custom3;
                Comm.Parameters.Add("@Custom4", OleDbType.VarChar, 255).Value = Custom4;
                Comm.Parameters.Add("@Custom5", OleDbType.VarChar, 255).Value = Custom5;
                Comm.Parameters.Add("@SignInID", OleDbType.VarChar, 20).Value = SignInID;
                Comm.Parameters.Add("@ConsultantID", OleDbType.Integer).Value = ConsultantID;
                Comm.Parameters.Add("@ConsultantName", OleDbType.VarChar, 50).Value = ConsultantName;
                Comm.Parameters.Add("@MediaID", OleDbType.Integer).Value = MediaID;
                Comm.Parameters.Add("@MediaName", OleDbType.VarChar, 50).Value = MediaName;
                Comm.Parameters.Add("@Remark", OleDbType.VarChar, 4000).Value = Remark;
                Comm.Parameters.Add("@NextReplyDate", OleDbType.DBTimeStamp).Value = NextReplyDate;
                Comm.Parameters.Add("@FingerState", OleDbType.Integer).Value = FingerState;
                Comm.Parameters.Add("@FingerCode", OleDbType.VarChar, -1).Value = FingerCode;
                Comm.Parameters.Add("@UserID", OleDbType.Integer).Value = UserID;
                Comm.Parameters.Add("@TrueName", OleDbType.VarChar, 50).Value = TrueName;
                Comm.Parameters.Add("@Country", OleDbType.VarChar, 200).Value = Country;
                Comm.Parameters.Add("@Nation", OleDbType.VarChar, 50).Value = Nation;
                Comm.Parameters.Add("@Province", OleDbType.VarChar, 150).Value = Province;
                Comm.Parameters.Add("@City", OleDbType.VarChar, 50).Value = City;
                Comm.Parameters.Add("@Area", OleDbType.VarChar, 50).Value = Area;
                Comm.Parameters.Add("@Street", OleDbType.VarChar, 255).Value = Street;
                Comm.Parameters.Add("@Consignee", OleDbType.VarChar, 50).Value = Consignee;
                Comm.Parameters.Add("@ConsigneePhone", OleDbType.VarChar, 50).Value = ConsigneePhone;
                Comm.Parameters.Add("@WeiXin", OleDbType.VarChar, 50).Value = WeiXin;
                Comm.Parameters.Add("@Height", OleDbType.Integer).Value = Height;
                Comm.Parameters.Add("@Weight", OleDbType.Integer).Value = Weight;
                Comm.Parameters.Add("@LockState", OleDbType.Integer).Value = LockState;
                Comm.Parameters.Add("@StudentID", OleDbType.Integer).Value = StudentID;

                Comm.ExecuteNonQuery();
                return true;
            }

            /// <summary>
            /// 记下学员登录：本次登录的 IP 与时间，登录次数加一
            /// </summary>
            public static void LoginLog(int StudentID)
            {
                string ip = System.Web.HttpContext.Current == null ? "" : System.Web.HttpContext.Current.Request.UserHostAddress;
                exc("Update Student set LastLoginIP = @LastLoginIP, LastLoginTime = @LastLoginTime, Logins = Logins + 1 where StudentID = @StudentID", true,
                    Param("@LastLoginIP", OleDbType.VarChar, ip ?? ""),
                    Param("@LastLoginTime", OleDbType.DBTimeStamp, cDateTime.Now),
                    Param("@StudentID", OleDbType.Integer, StudentID));
            }
        }
    }
}
