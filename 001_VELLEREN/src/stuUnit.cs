/*
 * StuFieldData describes the student record fields. GetFields returns a DataTable of built-in
 * fields with IDs 0–58 and flags, plus five custom fields (IDs 101–105) whose names are read from
 * the "Student" custom-field table. CreateCurrentPurview returns a name-to-ID map of the same
 * built-in fields. Chl holds process-wide licence state: its static constructor runs
 * Initialization once per AppDomain, copying host, MAC, version and limit values from RTyutyter.
 * It then runs v, which checks serials against a computed serial and may set an expiry date.
 * Errors are logged and kept in GetError, and the defaults stay in place.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Xml.Linq;
using System.Collections.Generic;

namespace VELLEREN
{
    ///<summary>
    ///学员字段数据
    ///</summary>
    public class StuFieldData
    {
        public StuFieldData()
        {
        }


        #region 学员字段信息

        /// <summary>
        /// Convenience overload with name before ID; it always passes Required as false.
        /// </summary>
        static void Add(DataTable dt, string FieldName, int FieldID, bool Enabled, bool Selected)
        {
            Add(dt,FieldID, FieldName, Enabled, Selected, false);
        }

        /// <summary>
        /// Orders starts equal to FieldID, so an unsorted table follows ID order. Row values must
        /// fit the column types set up in GetFields.
        /// </summary>
        static void Add(DataTable dt, int FieldID, string FieldName, bool Enabled, bool Selected, bool Required)
        {
            DataRow dr = dt.NewRow();
            dr["FieldID"] = FieldID;
            dr["FieldName"] = FieldName;
            dr["Enabled"] = Enabled;
            dr["Selected"] = Selected;
            dr["Required"] = Required;
            dr["Orders"] = FieldID;

            dt.Rows.Add(dr);
        }

        ///<summary>
        ///得到学员字段信息
        ///</summary>
        public static DataTable GetFields()
        {
            // Read once and reused by every GetCFieldName call below.
            DataTable cfDt = db.CustomFields.GetCustomFields("Student");
            DataTable dt = new DataTable();
            dt.Columns.Add("FieldID", Type.GetType("System.Int32"));
            dt.Columns.Add("FieldName",Type.GetType("System.String"));
            dt.Columns.Add("Enabled", Type.GetType("System.Boolean"));
            dt.Columns.Add("Selected", Type.GetType("System.Boolean"));
            dt.Columns.Add("Required", Type.GetType("System.Boolean"));
            dt.Columns.Add("Orders", Type.GetType("System.Int32"));

            // Arguments are name, FieldID, Enabled, Selected. Enabled is false only for 学号, 姓名,
            // 类型, 性别, 校区, 手机 and 获知广告方式, and those rows also have Selected true.
            Add(dt,"头像", 0, true, false);
            Add(dt,"学号", 1, false, true);
            Add(dt,"姓名", 2, false, true);
            Add(dt,"拼音缩写", 3, true, true);
            Add(dt,"类型", 4, false, true);
            Add(dt,"别名", 5, true, false);
            Add(dt,"称呼", 6, true, false);
            Add(dt,"性别", 7, false, true);
            Add(dt,"出生", 8, true, false);
            Add(dt,"校区", 9, false, true);
            Add(dt,"密码", 10, true, false);
            Add(dt,"拥有积分", 11, true, false);
            Add(dt,"报名时间", 12, true, false);
            Add(dt,"电话", 13, true, false);
            Add(dt,"手机", 14, false, true);
            Add(dt,"其它电话1", 15, true, false);
            Add(dt,"其它电话2", 16, true, false);
            Add(dt,"其它电话3", 17, true, false);
            Add(dt,"QQ", 18, true, false);
            Add(dt,"微信号", 19, true, false);
            Add(dt,"电子邮箱", 20, true, false);
            Add(dt,"身高", 21, true, false);
            Add(dt,"体重", 22, true, false);
            Add(dt,"家庭地址", 23, true, false);
            Add(dt,"国家", 24, true, false);
            Add(dt,"民族", 25, true, false);
            Add(dt,"省份", 26, true, false);
            Add(dt,"城市", 27, true, false);
            Add(dt,"县区", 28, true, false);
            Add(dt,"街道", 29, true, false);
            Add(dt,"收件人", 30, true, false);
            Add(dt,"收件人电话", 31, true, false);
            Add(dt,"邮编", 32, true, false);
            Add(dt,"原学校", 33, true, false);
            Add(dt,"原年级", 34, true, false);
            Add(dt,"原班级", 35, true, false);
            Add(dt,"工作单位", 36, true, false);
            Add(dt,"工作职务", 37, true, false);
            Add(dt,"学历", 38, true, false);
            Add(dt,"VIP到期时间", 39, true, false);
            Add(dt,"父亲姓名", 40, true, false);
            Add(dt,"父亲手机", 41, true, false);
            Add(dt,"父亲单位", 42, true, false);
            Add(dt,"父亲职务", 43, true, false);
            Add(dt,"母亲姓名", 44, true, false);
            Add(dt,"母亲手机", 45, true, false);
            Add(dt,"母亲单位", 46, true, false);
            Add(dt,"母亲职务", 47, true, false);
            Add(dt,"身份证", 48, true, false);
            Add(dt,"ID卡号", 49, true, false);
            Add(dt,"接收考勤短信", 50, true, false);
            Add(dt,"咨询顾问", 51, true, false);
            Add(dt,"获知广告方式", 52, false, true);
            Add(dt,"备注", 53, true, false);
            Add(dt,"下次回访日期", 54, true, false);
            Add(dt,"指纹状态", 55, true, false);
            Add(dt,"指纹模板", 56, true, false);
            Add(dt,"录入员", 57, true, false);
            Add(dt,"状态", 58, true, false);
            // Custom slots 1–5 become IDs 101–105 with Enabled and Selected true. A slot with no
            // matching row gets an empty name but still produces a row.
            Add(dt,GetCFieldName(cfDt,1), 101, true, true);
            Add(dt,GetCFieldName(cfDt,2), 102, true, true);
            Add(dt,GetCFieldName(cfDt,3), 103, true, true);
            Add(dt,GetCFieldName(cfDt,4), 104, true, true);
            Add(dt,GetCFieldName(cfDt,5), 105, true, true);
            return dt;
        }

        ///<summary>
        ///自动生成数据库管理员当前权限
        ///</summary>
        public static Dictionary<string, int> CreateCurrentPurview()
        {
            // Holds the same names and IDs 0–58 as the built-in rows of GetFields, without the
            // custom fields. Dictionary.Add throws if a name is repeated, so each name must stay
            // unique.
            Dictionary<string, int> dic = new Dictionary<string, int>();
            dic.Add("头像", 0);
            dic.Add("学号", 1);
            dic.Add("姓名", 2);
            dic.Add("拼音缩写", 3);
            dic.Add("类型", 4);
            dic.Add("别名", 5);
            dic.Add("称呼", 6);
            dic.Add("性别", 7);
            dic.Add("出生", 8);
            dic.Add("校区", 9);
            dic.Add("密码", 10);
            dic.Add("拥有积分", 11);
            dic.Add("报名时间", 12);
            dic.Add("电话", 13);
            dic.Add("手机", 14);
            dic.Add("其它电话1", 15);
            dic.Add("其它电话2", 16);
            dic.Add("其它电话3", 17);
            dic.Add("QQ", 18);
            dic.Add("微信号", 19);
            dic.Add("电子邮箱", 20);
            dic.Add("身高", 21);
            dic.Add("体重", 22);
            dic.Add("家庭地址", 23);
            dic.Add("国家", 24);
            dic.Add("民族", 25);
            dic.Add("省份", 26);
            dic.Add("城市", 27);
            dic.Add("县区", 28);
            dic.Add("街道", 29);
            dic.Add("收件人", 30);
            dic.Add("收件人电话", 31);
            dic.Add("邮编", 32);
            dic.Add("原学校", 33);
            dic.Add("原年级", 34);
            dic.Add("原班级", 35);
            dic.Add("工作单位", 36);
            dic.Add("工作职务", 37);
            dic.Add("学历", 38);
            dic.Add("VIP到期时间", 39);
            dic.Add("父亲姓名", 40);
            dic.Add("父亲手机", 41);
            dic.Add("父亲单位", 42);
            dic.Add("父亲职务", 43);
            dic.Add("母亲姓名", 44);
            dic.Add("母亲手机", 45);
            dic.Add("母亲单位", 46);
            dic.Add("母亲职务", 47);
            dic.Add("身份证", 48);
            dic.Add("ID卡号", 49);
            dic.Add("接收考勤短信", 50);
            dic.Add("咨询顾问", 51);
            dic.Add("获知广告方式", 52);
            dic.Add("备注", 53);
            dic.Add("下次回访日期", 54);
            dic.Add("指纹状态", 55);
            dic.Add("指纹模板", 56);
            dic.Add("录入员", 57);
            dic.Add("状态", 58);

            return dic;
        }

        ///<summary>
        ///得到自定义字段名称
        ///</summary>
        public static string GetCFieldName(DataTable dt, int customIndex)
        {
            // Returns the CustomName of the first row whose CustomIndex equals customIndex, or ""
            // when none matches. The index is an int, so the filter string is always a plain
            // number comparison.
            string r="";
            DataRow[] drs = dt.Select("CustomIndex = "+customIndex);
            if (drs != null && drs.Length > 0)
            {
                r = drs[0]["CustomName"].ToString();
            }
            return r;
        }

        #endregion
    }

    ///<summary>
    ///控制类
    ///</summary>
    public class Chl
    {
        /// <summary>
        /// All fields are static, so one set of values is shared by every request in the AppDomain
        /// until it is unloaded.
        /// </summary>
        static string _MacAddress;
        static string _Error;
        static int _MacCode;
        static bool _IsSN = false;
        static int _VersionTypeID = 0;
        /// <summary>
        /// The limits start at 15 students and 5 classes, and these stay in force if Initialization
        /// fails before it copies values from RTyutyter.
        /// </summary>
        static int _MaxStudentCount = 15;
        static int _MaxClassCount =5;
        static object _AvailableDate;
        static string _Host = "";
        static string _HostAndPort = "";

        static bool _State = false;

        /// <summary>
        /// Runs once, on first use of Chl. Initialization already catches its own exceptions, so
        /// this outer catch only sees failures outside that try.
        /// </summary>
        static Chl()
        {
            try
            {
                Initialization();
            }
            catch (Exception exc)
            {
                swq.Web.SetLog(exc);
                _Error = exc.Message;
            }
        }

        ///<summary>
        ///运行状态
        ///</summary>
        public static bool State
        {
            get { return _State; }
        }

        ///<summary>
        ///初始化
        ///</summary>
        public static void Initialization()
        {
            try
            {
                // The value depends on the database type: 8 for Access, 9 for SqlServer, and 0 for
                // any other type. It is passed to RTyutyter as is.
                int _cType = 0;
                if (swq.DatabaseType == DatabaseType.Access)
                {
                    _cType = 8;
                }
                else if (swq.DatabaseType == DatabaseType.SqlServer)
                {
                    _cType = 9;
                }

                RTyutyter rt = new RTyutyter(_cType, swq.RegType, swq.IsPort, swq.SN, swq.VersionTypeID, swq.SchoolCount);
                _Host = rt.Host;
                _HostAndPort = rt.HostAndPort;

                _MacAddress = rt.MacAddress;
                _MacCode = rt.MacCode;
                _IsSN = rt.IsSN;
                _AvailableDate = rt.AvailableDate;
                _VersionTypeID = rt.VersionTypeID;
                _MaxStudentCount = rt.MaxStudentCount;
                _MaxClassCount = rt.MaxClassCount;
                // _State is set only after every value has been copied, so a throw while building
                // or reading rt leaves State false.
                _State = true;

                // Because _IsSN is passed as out, v writes the static field directly and replaces
                // the value just copied from rt.IsSN.
                v(rt, out _IsSN);

            }
            catch (Exception exc)
            {
                swq.Web.SetLog(exc);
                _Error = exc.Message;
            }
        }

        /// <summary>
        /// When rt.Physical is false the result is false at once. Otherwise a serial is computed
        /// from rt.MacCode minus swq.SchoolCount and matched against rt.Sns.
        /// </summary>
        static void v(RTyutyter rt, out bool Is)
        {
            if (rt.Physical)
            {
                // Trimming and upper-casing the computed serial means the comparisons do not
                // depend on spaces or letter case from GetSN.
                string _sn = rt.GetSN(rt.MacCode - swq.SchoolCount).Trim().ToUpper();

                if (rt.Sns.Contains(_sn))
                {
                    Is = true;
                }
                else
                {
                    // For each stored serial, the eight characters at odd indexes (DecompSn) are
                    // compared with the first eight characters of the computed serial. On a match,
                    // the even-index characters are decoded into a date, which is stored in
                    // _AvailableDate. A decode that fails is swallowed by the empty catch, so that
                    // serial is skipped.
                    foreach (string sn in rt.Sns)
                    {
                        if (DecompSn(sn) == _sn.Substring(0, 8))
                        {
                            try
                            {
                                DateTime dt = GetDate(DecompDate(sn));
                                _AvailableDate = dt;
                                if (dt < cDateTime.Now)
                                {
                                    Is = false;
                                }
                                else
                                {
                                    Is = true;
                                }
                            }
                            catch { }
                        }
                    }
                    Is = false;
                }
            }
            else
            {
                Is = false;
            }
        }

        /// <summary>
        /// Reads "yyyyMMdd" as year, month and day and sets the time to 23:59:59, so the whole last
        /// day still counts. Input shorter than 8 characters or with non-digits throws.
        /// </summary>
        static DateTime GetDate(string date)
        {
            DateTime dt = new DateTime(int.Parse(date.Substring(0, 4)), int.Parse(date.Substring(4, 2)), int.Parse(date.Substring(6, 2)), 23, 59, 59);
            return dt;
        }

        /// <summary>
        /// Takes the characters at indexes 0, 2, …, 14 of a 16-character serial and decodes them
        /// with DecodeDate; any other length yields "".
        /// </summary>
        static string DecompDate(string sn)//分解信息
        {
            return DecodeDate(GetOdd(sn));
        }

        static string DecompSn(string sn)//分解
        {
            return GetEven(sn);
        }

        /// <summary>
        /// The digit at position i becomes the letter at index i+digit. For example, "01234567"
        /// maps to A, C, E, G, I, K, M, O. The highest index is 7+9=16, inside A–Z. Input that is
        /// not 8 characters gives "", and a non-digit character throws.
        /// </summary>
        static string EncodeDate(string x8)//编码
        {
            string r = "";
            if (x8.Length == 8)
            {
                char[] cs = x8.ToCharArray();
                List<char> chars = A_Z();

                int i = 0;
                foreach (char c in cs)
                {
                    int j = Convert.ToInt16(c.ToString());
                    r += chars[i + j];
                    i++;
                }
            }
            return r;
        }

        /// <summary>
        /// Reverses EncodeDate: each letter's index minus its position gives a digit, so "ACEGIKMO"
        /// gives "01234567". A character outside A–Z has index -1 and produces a negative number,
        /// which GetDate then cannot parse.
        /// </summary>
        static string DecodeDate(string code)//解码
        {
            string r = "";
            if (code.Length == 8)
            {
                char[] cs = code.ToCharArray();
                List<char> chars = A_Z();

                int i = 0;
                foreach (char c in cs)
                {
                    int j = chars.IndexOf(c);
                    r += (j - i).ToString();
                    i++;
                }
            }
            return r;
        }

        /// <summary>
        /// Collects the characters at indexes 0, 2, …, 14, so eight characters come from a
        /// 16-character code. Any other length gives "".
        /// </summary>
        static string GetOdd(string code)//奇数
        {
            string r = "";

            if (code.Length == 16)
            {
                char[] cs = code.ToCharArray();
                for (int i = 0; i < 16; i += 2)
                {
                    r += cs[i];
                }
            }
            return r;
        }

        /// <summary>
        /// Collects the characters at indexes 1, 3, …, 15, the complement of GetOdd. Any other
        /// length gives "".
        /// </summary>
        static string GetEven(string code)//偶数
        {
            string r = "";

            if (code.Length == 16)
            {
                char[] cs = code.ToCharArray();
                for (int i = 1; i < 16; i += 2)
                {
                    r += cs[i];
                }
            }
            return r;
        }

        /// <summary>
        /// Returns a new list each call, with 'A' at index 0 through 'Z' at index 25. EncodeDate
        /// and DecodeDate use these indexes as letter values.
        /// </summary>
        static List<char> A_Z()
        {
            List<char> chars = new List<char>();
            chars.Add('A');
            chars.Add('B');
            chars.Add('C');
            chars.Add('D');
            chars.Add('E');
            chars.Add('F');
            chars.Add('G');
            chars.Add('H');
            chars.Add('I');
            chars.Add('J');
            chars.Add('K');
            chars.Add('L');
            chars.Add('M');
            chars.Add('N');
            chars.Add('O');
            chars.Add('P');
            chars.Add('Q');
            chars.Add('R');
            chars.Add('S');
            chars.Add('T');
            chars.Add('U');
            chars.Add('V');
            chars.Add('W');
            chars.Add('X');
            chars.Add('Y');
            chars.Add('Z');
            return chars;
        }

        ///<summary>
        ///返回错误
        ///</summary>
        public static string GetError
        {
            get { return _Error; }
        }

        ///<summary>
        ///服务器地址
        ///</summary>
        public static string Host
        {
            get { return _Host; }
        }
        ///<summary>
        ///服务器地址和端口
        ///</summary>
        public static string HostAndPort
        {
            get { return _HostAndPort; }
        }




        ///<summary>
        ///MAC地址
        ///</summary>
        public static string MacAddress
        {
            get { return _MacAddress; }
        }
        ///<summary>
        ///MAC地址编码
        ///</summary>
        public static int MacCode
        {
            get { return _MacCode; }
        }
        ///<summary>
        ///是否序列号
        ///</summary>
        public static bool IsSN
        {
            get { return _IsSN; }
        }
        ///<summary>
        ///返回版本类型值，尚未分配返回0
        ///</summary>
        public static int VersionTypeID
        {
            get
            {
                return _VersionTypeID;
            }
        }

        ///<summary>
        ///返回版本类型
        ///</summary>
        public static VersionType VersionType
        {
            // The IDs map as 1 Local, 2 LAN, 6 Business, 7 Professional, 8 Advanced and 9 Cloud.
            // Every other value, including the default 0 and 3–5, maps to Trial.
            get
            {
                if (_VersionTypeID == 1)
                {
                    return VersionType.Local;
                }
                else if (_VersionTypeID == 2)
                {
                    return VersionType.LAN;
                }
                else if (_VersionTypeID == 6)
                {
                    return VersionType.Business;
                }
                else if (_VersionTypeID == 7)
                {
                    return VersionType.Professional;
                }
                else if (_VersionTypeID == 8)
                {
                    return VersionType.Advanced;
                }
                else if (_VersionTypeID == 9)
                {
                    return VersionType.Cloud;
                }
                else
                {
                    return VersionType.Trial;
                }
            }
        }

        ///<summary>
        ///返回注册有效期，试用，未注册返回0
        ///</summary>
        public static object AvailableDate
        {
            // Null until Initialization copies rt.AvailableDate. v may later replace it with a
            // DateTime decoded from a matching serial.
            get { return _AvailableDate; }
        }

        ///<summary>
        ///始学员最大数量，试用版限制15人
        ///</summary>
        public static int MaxStudentCount
        {
            get
            {
                return _MaxStudentCount;
            }
        }
        ///<summary>
        ///班级最大数量，试用版限制5个班
        ///</summary>
        public static int MaxClassCount
        {
            get
            {
                return _MaxClassCount;
            }
        }
    }
}
