namespace VELLEREN
{
    /// <summary>
    /// 单据返回状态
    /// </summary>
    public enum BillReturnState
    {
        Normal,
        StockShortage,
        MoneyShortage
    }


    /// <summary>
    /// 浏览器类型
    /// </summary>
    public enum BrowserType
    {
        /// <summary>
        /// IE浏览器
        /// </summary>
        IE,
        /// <summary>
        /// 360浏览器
        /// </summary>
        se360,
        /// <summary>
        /// 搜狗浏览器
        /// </summary>
        SouGou,
        /// <summary>
        /// 其它浏览器
        /// </summary>
        Other

    }


    /// <summary>
    /// 默认当前页
    /// </summary>
    public enum CurrentPageDefalut
    {
        Start,
        Last,
        Today
    }


    /// <summary>
    /// 数据级别
    /// </summary>
    public enum DataLevel
    {
        /// <summary>
        /// Members take values from 0 upward in written order, so inserting or reordering changes
        /// every stored number after that point.
        /// </summary>
        未知,
        事件短信,
        发送员工,
        正式学员,
        潜在学员,
        导入发送,
        SQL查询,
        回复短信
    }


    /// <summary>
    /// 数据库类型
    /// </summary>
    public enum DatabaseType
    {
        Access,
        SqlServer,
        MySql
    }


    /// <summary>
    /// 异常类型
    /// </summary>
    public enum ExceptionType
    {
        /// <summary>
        /// Numbering starts at 1 and the next three members follow as 2, 3 and 4, so no member has
        /// the default value 0.
        /// </summary>
        Error = 1,
        Warning,
        Tips,
        Reminder
    }


    /// <summary>
    /// 历史记录键
    /// </summary>
    public enum HistoryKeys
    {
        /// <summary>
        /// Members get implicit values by position, so new keys belong at the end to keep existing
        /// saved numbers valid.
        /// </summary>
        UserID,
        SchoolID,
        CourseID,
        CourseTypeID,
        ClassroomID,
        MediaID,
        PotCourseID,
        CommodityTypeID,
        StoreroomID,
        ProviderID,
        StatusID,
        StatusReasonID,
        PayMethodName,
        PeriodTimeGroupID,
        Add,
        StuCourseID,
        UseScope,
        PayMethodID
    }


    /// <summary>
    /// 导入类型
    /// </summary>
    public enum ImportType
    {
        潜在学员,
        正式学员,
        正式学员带班级,
        班级,
        收费项目
    }


    public enum MagazineClip
    {
        /// <summary>
        /// Explicit values put Unavailable below None at -1, so code that tests for a value greater
        /// than zero counts only Available.
        /// </summary>
        None = 0,
        Unavailable = -1,
        Available = 1
    }


    /// <summary>
    /// 消息模式
    /// </summary>
    public enum MessageMode
    {
        Script,
        Redirect,
        Transfer,
        /// <summary>
        /// 提示框，关闭后留在本页（同 Script）
        /// </summary>
        InformationClose,
        /// <summary>
        /// 提示框，由用户自行点击关闭（同 Script）
        /// </summary>
        SelfClick
    }


    public enum MicroLevel
    {
        /// <summary>
        /// MicroB and MicroC take 2 and 3 from MicroA's explicit 1.
        /// </summary>
        MicroA = 1,
        MicroB,
        MicroC
    }


    public enum MicroMode
    {
        Phone = 0,
        PC = 1,
        /// <summary>
        /// Unknown is -1, so a default-initialized value of 0 reads as Phone, not Unknown.
        /// </summary>
        Unknown = -1
    }


    /// <summary>
    /// 消息发送类型
    /// </summary>
    public enum MsgSendType
    {
        /// <summary>
        /// The implicit values 0 to 5 depend on this order, so any stored values rely on it staying
        /// unchanged.
        /// </summary>
        Auto,
        SMS,
        App,
        SMSorApp,
        ApporSMS,
        SMSAndApp
    }


    /// <summary>
    /// 分页模式
    /// </summary>
    public enum PagerMode
    {
        NextPrev,
        NumericPages
    }


    /// <summary>
    /// 付款单创建类型
    /// </summary>
    public enum PaymentCreateType
    {
        默认,
        消费单,
        考勤,
        退课时,
        服务
    }


    /// <summary>
    /// 手机用户类型
    /// </summary>
    public enum PhoneUserType
    {
        Unknown,
        Student,
        User,
        Potential
    }


    /// <summary>
    /// 提交模式
    /// </summary>
    public enum PostMode
    {
        Insert,
        Edit
    }


    /// <summary>
    /// 用户权限类型
    /// </summary>
    public enum PurviewGroup
    {
        /// <summary>
        /// 咨询报名权限
        /// </summary>
        咨询报名权限 = 1,
        /// <summary>
        /// 老师工作台权限
        /// </summary>
        老师工作台权限,
        /// <summary>
        /// 教务管理权限
        /// </summary>
        教务管理权限,
        /// <summary>
        /// 财务管理权限
        /// </summary>
        财务管理权限,
        /// <summary>
        /// 仓库管理权限
        /// </summary>
        仓库管理权限,
        /// <summary>
        /// 人事管理权限
        /// </summary>
        人事管理权限,
        /// <summary>
        /// 行政管理权限
        /// </summary>
        行政管理权限,
        /// <summary>
        /// 媒体管理权限
        /// </summary>
        媒体管理权限,
        /// <summary>
        /// 系统设置权限
        /// </summary>
        系统设置权限,
        /// <summary>
        /// 其它权限
        /// </summary>
        其它权限,
        /// <summary>
        /// 客服（同咨询报名权限）
        /// </summary>
        客服 = 咨询报名权限,
        /// <summary>
        /// 教师（同老师工作台权限）
        /// </summary>
        教师 = 老师工作台权限,
        /// <summary>
        /// 教务管理（同教务管理权限）
        /// </summary>
        教务管理 = 教务管理权限,
        /// <summary>
        /// 财务管理（同财务管理权限）
        /// </summary>
        财务管理 = 财务管理权限,
        /// <summary>
        /// 校长（同行政管理权限）
        /// </summary>
        校长 = 行政管理权限
    };


    /// <summary>
    /// 用户角色
    /// </summary>
    public enum PurviewRole
    {
        /// <summary>
        /// Roles are numbered from 1, for example 决策者 is 11 and 普通用户 is 16; appending keeps
        /// existing numbers, inserting shifts them.
        /// </summary>
        顾问 = 1,
        前台文员,
        顾问管理者,
        教师,
        教务,
        排课专员,
        考勤专员,
        财务,
        仓管,
        人事,
        决策者,
        报表开发者,
        媒体用户,
        媒体管理员,
        系统管理员,
        普通用户
    }
}
