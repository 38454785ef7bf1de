using System;

namespace VELLEREN
{
    /// <summary>
    /// 系统时钟：程序中的当前时间都从这里取
    /// </summary>
    public static class cDateTime
    {
        /// <summary>
        /// 当前时间
        /// </summary>
        public static DateTime Now
        {
            get { return DateTime.Now; }
        }
    }

    /// <summary>
    /// 系统日志事件（值保存在 SysLog.SysLogType，0 表示全部；1～5 见 Rs.Items.GetLogType）
    /// </summary>
    public enum UserEvent
    {
        Login = 1,
        Update = 2,
        Delete = 3,
        Backup = 4,
        Add = 5,
        Search = 6
    }

    /// <summary>
    /// 带权限校验的记录所用的主键名
    /// </summary>
    public enum KeyName
    {
        StudentID,
        ClassID,
        StuClassID,
        LessonTimeID,
        LeaveID,
        BillID,
        BillItemID,
        ChangeID,
        PaymentID,
        StuCourseID,
        AttendID,
        StuFileID,
        PointExchangeID,
        StuPointID,
        IncomeID,
        SchoolID,
        TimecardID
    }

    /// <summary>
    /// 软件版本类型（授权决定）
    /// </summary>
    public enum VersionType
    {
        /// <summary>试用版</summary>
        Trial = 0,
        Local = 1,
        LAN = 2,
        Free = 3,
        Personal = 4,
        Standard = 5,
        Business = 6,
        Professional = 7,
        Advanced = 8,
        Cloud = 9,
        Enterprise = 10,
        Extended = 11,
        Orb = 12,
        Simple = 13,
        Vip = 14
    }

    /// <summary>
    /// 运行平台
    /// </summary>
    public enum SoftRunPlatform
    {
        /// <summary>电脑版</summary>
        PC,
        /// <summary>微信/手机版</summary>
        Micro
    }

    /// <summary>
    /// 访问者所在网络
    /// </summary>
    public enum UserNet
    {
        /// <summary>局域网</summary>
        Lan,
        /// <summary>互联网</summary>
        Internet
    }

    /// <summary>
    /// 凭证适用网络（swq.CertNet 的值）
    /// </summary>
    public enum CertNet
    {
        本地认证 = 1,
        网络认证 = 2,
        分区管理 = 3
    }

    public static partial class swq
    {
        /// <summary>
        /// 微信绑定用户类型
        /// </summary>
        public enum UserType
        {
            员工 = 3,
            学员 = 1
        }

        /// <summary>
        /// 学员微信绑定方式
        /// </summary>
        public enum WW
        {
            微信学员小助手扫描 = 1,
            学员登陆微信公众帐号 = 2
        }

        /// <summary>
        /// 微信模式（swq.wx 的值）
        /// </summary>
        public static class WX模式
        {
            /// <summary>关闭</summary>
            public const int 关闭 = 0;
            /// <summary>厂商平台</summary>
            public const int 厂商平台 = 1;
            /// <summary>学校自己的公众号（企业版）</summary>
            public const int 微信企业版 = 2;
        }

        /// <summary>
        /// 记录状态（锁定状态 LockState 的值）
        /// </summary>
        public enum State
        {
            Locked = 0,
            Normal = 1
        }
    }
}

namespace VELLEREN
{
    /// <summary>
    /// 外键校验方式（Kernel.JsonData.ExistForeignKey）：SQL 为查库核对，None 为不核对
    /// </summary>
    public enum ForeignKeyVerifyType
    {
        /// <summary>不核对</summary>
        None = 0,
        /// <summary>查库核对</summary>
        SQL = 1
    }

    /// <summary>
    /// 引起重算的数据操作（ProgressManager.Recount_PaymentToBill）
    /// </summary>
    public enum SqlAction
    {
        /// <summary>新增</summary>
        Insert = 1,
        /// <summary>修改</summary>
        Update = 2,
        /// <summary>删除</summary>
        Delete = 3
    }
}

namespace VELLEREN
{
    /// <summary>
    /// 消费明细的产品类别（BillItem.ProductType）
    /// </summary>
    public enum ProductType
    {
        /// <summary>课程</summary>
        课程 = 1,
        /// <summary>其它收费项</summary>
        收费项 = 2,
        /// <summary>商品</summary>
        商品 = 8
    }

    /// <summary>
    /// 选班类型（StuClass.StuType）：0 试听，1 正式，2 特训班（补课，上课计为补课）；旁听不从课时包扣课时
    /// </summary>
    public enum StuClassType
    {
        试听 = 0,
        正式 = 1,
        特训班 = 2,
        旁听 = 3
    }

    /// <summary>
    /// 考勤状态（Attend.AtStateID）：1 正常，2 迟到，3 早退，4 旷课，5 请假；免课与替班不扣课时费
    /// </summary>
    public enum AttendState
    {
        正常 = 1,
        迟到 = 2,
        早退 = 3,
        旷课 = 4,
        请假 = 5,
        免课 = 6,
        替班 = 7
    }

    /// <summary>
    /// 收支类别（Payment.PaymentTypeID），1～4、7～10 见 Rs.Items.GetPaymentType；5、6 为钱包的业务扣费与退费
    /// </summary>
    public enum CashFlowType
    {
        交费 = 1,
        退费 = 2,
        借款 = 3,
        扣除借款 = 4,
        业务扣费 = 5,
        业务退费 = 6,
        赠送 = 7,
        扣除赠送 = 8,
        外部扣费 = 9,
        外部退费 = 10
    }

    /// <summary>
    /// 收支的付款方式（PayMethodID）：钱包内的收支为 2
    /// </summary>
    public enum TradType
    {
        收支 = 2
    }

    /// <summary>
    /// 付款方式（PayMethod 表的编号）
    /// </summary>
    public enum PaymentMethods
    {
        现金 = 1,
        钱包支付 = 2,
        微信 = 3,
        支付宝 = 4,
        /// <summary>免费：不记收支（BillManager 中 3、5 不生成付款记录）</summary>
        免费 = 5,
        其它 = 6
    }

    /// <summary>
    /// 课时包的使用范围（StuCourse.UseScope）
    /// </summary>
    public enum StuCourseScope
    {
        /// <summary>只用于绑定的选班（独享）</summary>
        本班课程 = 0,
        /// <summary>只用于同一课程（同课享）</summary>
        指定课程 = 1,
        /// <summary>只用于单价相同的课程（同价享）</summary>
        指定单价 = 2,
        /// <summary>任何课程都可用（共享）</summary>
        全部课程 = 3
    }

    /// <summary>
    /// 课时包状态（StuCourse.LockState）
    /// </summary>
    public enum StuCourseState
    {
        锁定 = 0,
        正常 = 1
    }

    /// <summary>
    /// 课时包是否已被选班使用（StuCourse.UseState）
    /// </summary>
    public enum StuCourseUseState
    {
        未使用 = 0,
        已使用 = 1
    }

    /// <summary>
    /// 课时包类别（StuCourse.CourseType）
    /// </summary>
    public enum CourseCategory
    {
        课程 = 0,
        课程包 = 1
    }

    /// <summary>
    /// 班级类型（Class.ClassType）：1 为固定班（按排课上课）
    /// </summary>
    public enum ClassType
    {
        非固定班 = 0,
        固定班 = 1
    }

    /// <summary>
    /// 选班的课时状态（swq.Data.GetValidStuClass）
    /// </summary>
    public enum StudentClassState
    {
        /// <summary>剩余课时大于 0，且未过到期日</summary>
        未上完_课时未结束同时未过期 = 1
    }

    /// <summary>
    /// 排课的设定值
    /// </summary>
    public class LessonTimeConfig
    {
        /// <summary>
        /// 上课记录的课时类别（LessonTime.LessonType）：0 补课，1 计为已排课时
        /// </summary>
        public enum LessonTypeEnum
        {
            补课 = 0,
            计为已排 = 1
        }

        /// <summary>
        /// 上课记录的产生方式（LessonTime.CreateType）：1 排课，2 补课
        /// </summary>
        public enum CreateTypeEnum
        {
            排课 = 1,
            补课 = 2
        }
    }
}

namespace VELLEREN
{
    /// <summary>
    /// 收费页的产品类别（同 ProductType 的值）
    /// </summary>
    public enum PType
    {
        Course = 1,
        OtherFee = 2,
        Commodity = 8
    }

    /// <summary>
    /// 移动端收费页的产品类别（同 ProductType 的值）
    /// </summary>
    public enum ProductTypes
    {
        课程 = 1,
        其他费用 = 2,
        商品 = 8
    }

    /// <summary>
    /// 是否（存为 1/0 的选项）
    /// </summary>
    public enum OptionsOfEnum
    {
        否 = 0,
        是 = 1
    }

    /// <summary>
    /// 是否（存为 1/0 的选项）
    /// </summary>
    public enum NoYes
    {
        No = 0,
        Yes = 1
    }

    /// <summary>
    /// 指纹状态：学员表 FingerState 为 0（未定义）或 1（已录入）；指纹日志中 0 为删除（指纹码为空），1 为新添，2 为修改
    /// </summary>
    public enum FingerState
    {
        未定义 = 0,
        删除 = 0,
        新添 = 1,
        编辑指纹信息 = 2
    }

    /// <summary>
    /// 短信事件（SendEvent 表的编号）；事件的 LockState 为 1 时才发送
    /// </summary>
    public enum SMSEvent
    {
        签到 = 1,
        签退 = 2,
        录入学员信息后 = 3,
        录入选班信息后 = 4,
        录入充值信息后 = 5,
        录入消费信息后 = 6
    }

    /// <summary>
    /// 选班的结课方式（设置 MaxDateMaxLesson）：按课时、按有效期、两者都用
    /// </summary>
    public enum MaxDateMaxLesson
    {
        最大课时 = 0,
        最大日期 = 1,
        所有 = 2
    }

    /// <summary>
    /// 数据字典的类别（Dictionary.DictionaryType），输入框记忆的选项
    /// </summary>
    public enum DictionaryItems
    {
        班级上课规律记忆 = 1,
        年级列表 = 3,
        班级列表 = 4,
        职务 = 5,
        文化程度 = 6,
        父母单位名称 = 7,
        学校 = 8,
        班级学员评分项目记忆 = 9
    }

    /// <summary>
    /// 顾问的分配方式（设置 ConsultantGatherMode）：0 为由员工手工选择，其他为自动分配
    /// </summary>
    public static class ConsultantGatherMode
    {
        public const int Manual = 0;
        public const int OnlyStaff = 0;
    }

    /// <summary>
    /// 隐藏姓名、学号时保留的字数（PrivacyName 的 keep）
    /// </summary>
    public static class PrivacyMode
    {
        public const int 潜在 = 1;
        public const int 学号 = 3;
    }

    /// <summary>
    /// 学员资料页上按学员角色的 FieldStates 显示的栏目（自定义栏目的编号，0～57 为 tr_ 行号）
    /// </summary>
    public enum StudentContainer
    {
        自定义栏目1 = 101,
        自定义栏目2 = 102,
        自定义栏目3 = 103,
        自定义栏目4 = 104,
        自定义栏目5 = 105
    }

    /// <summary>
    /// 优惠券的状态（wx_Coupon.State）
    /// </summary>
    public enum StateType
    {
        未使用 = 0,
        已使用 = 1
    }

    /// <summary>
    /// 优惠券的发放方式（wx_Coupon.AddType）
    /// </summary>
    public enum AddType
    {
        自行领取 = 1,
        教务人员发放 = 2
    }

    /// <summary>
    /// 内置用户组编号（UserGroup 表）
    /// </summary>
    public static class GroupID
    {
        /// <summary>管理员组</summary>
        public const int Admin = 1;
    }

    /// <summary>
    /// 站内消息与推送的对象类型（AppSending.ToType、AppTopic.MyType）
    /// </summary>
    public enum OfUserType
    {
        学生 = 1,
        用户 = 3
    }

    /// <summary>
    /// 推送消息的类别：短信回复与系统消息推给用户（值同 OfUserType.用户）
    /// </summary>
    public static class AppType
    {
        public const int Sms = 3;
    }

    /// <summary>
    /// 接口与页面的错误码（JsonTools.GetError 的 errcode；Message.Show 显示其名称）
    /// </summary>
    public enum ErrorCode
    {
        成功 = 0,
        参数不正确 = 40002,
        权限不足 = 40003,
        数据不存在 = 40004
    }

    /// <summary>
    /// 消息的来源：Admin 为给员工的通知（短信的 DataLevel 为发送员工，推送的优先级），Eng 为推送对象是员工（同 OfUserType.用户）
    /// </summary>
    public enum SendFrom
    {
        Admin = 2,
        Eng = 3
    }

    /// <summary>
    /// 推送消息的发送方式
    /// </summary>
    public enum SendType
    {
        Default = 0
    }

    /// <summary>
    /// 微信用户的类型（Cookie usertype_ 与 wx_Binds.UserType 的值，同 swq.UserType 与 OfUserType：学生 1、教工 3；未绑定的关注者为 0）
    /// </summary>
    public static class MTenum
    {
        public enum MT用户类型
        {
            关注用户 = 0,
            教工 = 3,
            学生 = 1
        }
    }
}
