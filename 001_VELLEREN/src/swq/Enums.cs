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
    /// 系统日志事件（值保存在 SysLog.SysLogType，0 表示全部）
    /// </summary>
    public enum UserEvent
    {
        Add = 1,
        Update = 2,
        Delete = 3,
        Login = 4,
        Search = 5,
        Backup = 6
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
            员工 = 1,
            学员 = 2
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
