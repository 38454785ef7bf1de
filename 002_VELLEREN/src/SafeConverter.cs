/*
 * Turns raw database values into Chinese display text and reads Excel workbooks through OLE DB.
 * GetInt32 is the shared first step for the code-to-label methods in Items: each one converts its
 * argument with a default of 0 and switches on the integer, returning either one of Items' own
 * properties or an inline literal. The Strings, Messages and Items properties each pass a fixed
 * Chinese literal through their own class's GetValue, which returns it unchanged. Data builds the
 * same Excel connection string in three methods, so a table name found with GetOleDbTableNames can
 * be given to GetOleDbSchemaTable or placed in the SQL for GetOleDbData.
 */
using System;
using System.Data;
using System.Data.OleDb;

namespace VELLEREN
{
	/// <summary>
	/// Holds no state; every member is static, and the nested classes call GetInt32 by its
	/// qualified name.
	/// </summary>
	public class SafeConverter
	{
		/// <summary>
		/// Returns defaultValue only for DBNull.Value; every other input goes to Convert.ToInt32. A
		/// C# null therefore yields 0 rather than defaultValue, and a numeric string such as "12"
		/// yields 12. A non-numeric string throws FormatException, and a value outside the Int32
		/// range throws OverflowException. A double is rounded to the nearest even integer at a
		/// tie, so 2.5 gives 2 and 3.5 gives 4.
		/// </summary>
		public static int GetInt32(object sourceValue, int defaultValue)
		{
			// Convert.IsDBNull matches only DBNull, which ADO.NET readers and DataRow indexers use
			// for SQL NULL; it does not match a C# null.
			if (Convert.IsDBNull(sourceValue))
			{
				return defaultValue;
			}
			else
			{
				// Convert.ToInt32 also accepts bool, giving 1 for true and 0 for false, so a bit
				// column read as bool lines up with the 0/1 codes used by GetYN and GetLockState.
				return Convert.ToInt32(sourceValue);
			}
		}

		/// <summary>
		/// Page label texts. Each property returns the literal it passes to GetValue, so the value
		/// equals the property's Chinese name except where the literal adds brackets, markup or
		/// extra text.
		/// </summary>
		public class Strings
		{
			public static string 所有校区 {
				get {
					return GetValue("所有校区");
				}
			}
			public static string 全选 {
				get {
					return GetValue("全选");
				}
			}
			public static string 取消 {
				get {
					return GetValue("取消");
				}
			}
			public static string 否 {
				get {
					return GetValue("否");
				}
			}
			public static string 是 {
				get {
					return GetValue("是");
				}
			}
			public static string 自定义 {
				get {
					return GetValue("自定义");
				}
			}
			public static string 组权限 {
				get {
					return GetValue("组权限");
				}
			}
			public static string 启用 {
				get {
					return GetValue("启用");
				}
			}
			public static string 禁用 {
				get {
					return GetValue("禁用");
				}
			}
			public static string 请选择 {
				get {
					return GetValue("请选择");
				}
			}
			public static string 选择用户组 {
				get {
					return GetValue("选择用户组");
				}
			}
			public static string 更新 {
				get {
					return GetValue("更新");
				}
			}
			public static string 明细 {
				get {
					return GetValue("明细");
				}
			}
			public static string 选班导航 {
				get {
					return GetValue("选班导航");
				}
			}
			public static string 加入班级 {
				get {
					return GetValue("加入班级");
				}
			}
			public static string 查看班级 {
				get {
					return GetValue("查看班级");
				}
			}
			public static string 异动办理 {
				get {
					return GetValue("异动办理");
				}
			}
			/// <summary>
			/// The returned text keeps the square brackets, so 首页 yields "[首页]" rather than the
			/// bare name; 上页, 下页 and 尾页 follow the same pattern.
			/// </summary>
			public static string 首页 {
				get {
					return GetValue("[首页]");
				}
			}
			public static string 上页 {
				get {
					return GetValue("[上页]");
				}
			}
			public static string 下页 {
				get {
					return GetValue("[下页]");
				}
			}
			public static string 尾页 {
				get {
					return GetValue("[尾页]");
				}
			}
			public static string 每页 {
				get {
					return GetValue("每页");
				}
			}
			public static string 条 {
				get {
					return GetValue("条");
				}
			}
			/// <summary>
			/// The result is a composite format string with embedded HTML. Going by its text, {2}
			/// is the total record count, {3} the count on this page, {0} the current page shown in
			/// red, and {1} the page total. A String.Format call over it needs at least four
			/// arguments, or it throws FormatException.
			/// </summary>
			public static string 分页数据统计 {
				get {
					return GetValue("共<b>{2}</b>条记录 本页<b>{3}</b>条 第<b><font color=ff0000>{0}</font></b>/<b>{1}</b>页");
				}
			}
			/// <summary>
			/// Returns "导出(EXCEL)", not just 导出.
			/// </summary>
			public static string 导出 {
				get {
					return GetValue("导出(EXCEL)");
				}
			}
			public static string 学号 {
				get {
					return GetValue("学号");
				}
			}
			public static string 学员姓名 {
				get {
					return GetValue("学员姓名");
				}
			}
			public static string 手机 {
				get {
					return GetValue("手机");
				}
			}

			/// <summary>
			/// 获取语言配置
			/// </summary>
			public static string GetValue(string name)
			{
				// Returns name unchanged, so no lookup happens and a null argument comes back as
				// null. Every Strings property passes through here, so a change to this method
				// changes all of them at once.
				return name;
			}
		}

		/// <summary>
		/// 消息提示语言定义类
		/// </summary>
		public class Messages
		{
			/// <summary>
			/// Messages properties return full sentences, including their trailing full-width
			/// punctuation. They pass through Messages.GetValue, which is separate from
			/// Strings.GetValue.
			/// </summary>
			public static string 发送成功 {
				get {
					return GetValue("发送成功！");
				}
			}
			/// <summary>
			/// This text is a JavaScript expression rather than a plain message: because it starts
			/// with return, its value is whatever delete_confirm returns for the element and the
			/// Chinese prompt. 一对一班确定删除 and 确定执行 have the same shape with other prompts.
			/// </summary>
			public static string 确定删除 {
				get {
					return GetValue("javascript:return delete_confirm(this,'你是否确定删除这条记录？');");
				}
			}
			public static string 一对一班确定删除 {
				get {
					return GetValue("javascript:return delete_confirm(this,'一对一班删除学员班级自动也被删除，你确定执行此操作？');");
				}
			}
			public static string 确定执行 {
				get {
					return GetValue("javascript:return delete_confirm(this,'你确定执行此操作？执行后将无法撤销。');");
				}
			}
			public static string 当前在线 {
				get {
					// {0} takes the number of people online.
					return GetValue("当前在线：{0}人");
				}
			}
			public static string 操作成功 {
				get {
					return GetValue("操作成功！");
				}
			}
			public static string 请输入主题 {
				get {
					return GetValue("请输入主题！");
				}
			}
			public static string 请选择发送对象 {
				get {
					return GetValue("请选择发送对象！");
				}
			}
			public static string 最大符数 {
				get {
					// {0} takes the maximum character count.
					return GetValue("最大接受字符{0}。");
				}
			}
			public static string 登录名存在 {
				get {
					return GetValue("登录名已存在！");
				}
			}
			public static string 设置成功 {
				get {
					return GetValue("设置成功！");
				}
			}
			public static string 请输入班号 {
				get {
					return GetValue("请输入班号！");
				}
			}
			public static string 请输入班名 {
				get {
					return GetValue("请输入班级名称！");
				}
			}
			public static string 请选择主讲老师 {
				get {
					return GetValue("请选择主讲老师！");
				}
			}
			public static string 请输入计划人数 {
				get {
					return GetValue("请输入计划人数！");
				}
			}
			public static string 请选择教室 {
				get {
					return GetValue("请选择教室！");
				}
			}
			public static string 请输入总课时 {
				get {
					return GetValue("请输入总课时！");
				}
			}
			public static string 请输入课时分钟数 {
				get {
					return GetValue("请输入课时分钟数！");
				}
			}
			public static string 请输入每课时提成 {
				get {
					return GetValue("请输入每课时提成！");
				}
			}
			public static string 请选择开课日期 {
				get {
					return GetValue("请选择开课日期！");
				}
			}
			public static string 结束不小于开始日期 {
				get {
					return GetValue("结束不小于开始日期！");
				}
			}
			public static string 班级数超 {
				get {
					return GetValue("对不起，班级人数超出试用版范围！");
				}
			}
			public static string 您的控件版本过时 {
				get {
					return GetValue("对不起，您的控件版本已过时！");
				}
			}
			public static string 您没有安装客户端控件 {
				get {
					return GetValue("对不起，您没有安装客户端控件！");
				}
			}
			public static string 是否打印凭据 {
				get {
					return GetValue("是否打印凭据？");
				}
			}
			public static string 确定打印单号 {
				get {
					return GetValue("确定打印单号{0}？");
				}
			}
			public static string 登录状态标题 {
				get {
					// Formatting needs five arguments, {0} to {4}. {4} appears three times as the
					// separator between fields, so the same value is inserted at each of those
					// spots.
					return GetValue("工号：{0} {4}  IP：{1} {4}状态：{2} {4}来时：{3}");
				}
			}
			public static string 缓存总计约 {
				get {
					return GetValue("缓存总计约：");
				}
			}
			public static string 只有管理员才可以此操作 {
				get {
					return GetValue("只有管理员才可以此操作！");
				}
			}
			public static string 您已退出 {
				get {
					return GetValue("系统提示：您已经退出系统！");
				}
			}
			public static string 成功退出 {
				get {
					// {0} lands inside a red font tag, so the result is HTML and must be rendered
					// as such to show as intended.
					return GetValue("成功退出，欢迎<font color=red>{0}</font>下次再来！");
				}
			}
			public static string 权限不足 {
				get {
					// {0} takes the name of the permission the user lacks.
					return GetValue("对不起，您没有{0}的权限。");
				}
			}
			public static string 校区权限不足 {
				get {
					return GetValue("对不起，您不能操作其它校区数据！");
				}
			}
			public static string 用户组权限不足 {
				get {
					return GetValue("用户组权限不足，不可以操作他人数据！");
				}
			}
			public static string 备份成功 {
				get {
					return GetValue("备份成功！");
				}
			}
			public static string 路径不存在 {
				get {
					return GetValue("路径不存在！");
				}
			}
			public static string 恢复成功 {
				get {
					return GetValue("恢复成功！");
				}
			}
			public static string 非法的日期或时间格式 {
				get {
					return GetValue("非法的日期或时间格式！");
				}
			}
			public static string 没找到配置文件 {
				get {
					return GetValue("没找到配置文件。");
				}
			}
			public static string 请创建课程分类 {
				get {
					return GetValue("请先创建课程分类！");
				}
			}
			public static string 名称不能空 {
				get {
					return GetValue("名称不能为空！");
				}
			}
			public static string 保留禁删 {
				get {
					return GetValue("系统保留数据，禁止删除！");
				}
			}
			public static string 名称已存在 {
				get {
					return GetValue("名称已存在！");
				}
			}
			public static string 类型或金额不能空 {
				get {
					return GetValue("类型或金额不能空！");
				}
			}
			public static string 日期格式错 {
				get {
					return GetValue("日期格式错误！");
				}
			}
			public static string 名称日期不能空 {
				get {
					return GetValue("名称日期不能为空！");
				}
			}
			public static string 姓名不能空 {
				get {
					return GetValue("姓名不能为空！");
				}
			}
			public static string 保留帐号无权编辑 {
				get {
					return GetValue("对不起，系统保留帐号您无权编辑！");
				}
			}
			public static string 登录名与姓名不能空 {
				get {
					return GetValue("登录名与姓名不能空！");
				}
			}
			public static string 请勿输入特殊字符 {
				get {
					// The text is about a leading “*” in a book name, not about special characters
					// in general.
					return GetValue("请勿在书本名称开头输入“*”字符！");
				}
			}
			public static string 库存不足 {
				get {
					return GetValue("库存不足！");
				}
			}
			public static string 请选择提供教材的员工 {
				get {
					return GetValue("请选择提供教材的员工！");
				}
			}
			public static string 在线讨论人数 {
				get {
					return GetValue("在线讨论{0}人");
				}
			}
			public static string 在线讨论 {
				get {
					return GetValue("在线讨论");
				}
			}
			public static string 课时不允许小于等于零 {
				get {
					// The text says the chosen time span is shorter than one lesson period, which
					// is a wider case than the property name's zero-or-less.
					return GetValue("时间段选择错误，时间间隔小于一课时！");
				}
			}
			public static string 请选择上课类型 {
				get {
					return GetValue("请选择上课类型！");
				}
			}
			public static string 请录入上课时间 {
				get {
					return GetValue("请录入上课时间！");
				}
			}
			public static string 课时不能为零 {
				get {
					return GetValue("对不起，课时不能为零！");
				}
			}
			public static string 请选择讲师 {
				get {
					return GetValue("请选择讲师！");
				}
			}
			public static string 请选择用户组 {
				get {
					return GetValue("请选择用户组！");
				}
			}
			public static string 月份招生 {
				get {
					// {0} takes the year and {1} the month.
					return GetValue("{0}年{1}月份招生");
				}
			}
			public static string 本月招生 {
				get {
					return GetValue("本月招生{0}人");
				}
			}
			public static string 未找到数据 {
				get {
					// {0} names the kind of data that was not found.
					return GetValue("未找到{0}数据！");
				}
			}
			public static string 当前状态不可请假办理 {
				get {
					return GetValue("对不起，当前状态不可请假办理！");
				}
			}
			public static string 当前状态不可异动办理 {
				get {
					return GetValue("对不起，当前状态不可异动办理！");
				}
			}
			public static string 请选择班号 {
				get {
					return GetValue("请选择班号！");
				}
			}
			public static string 请选择报名点 {
				get {
					return GetValue("请选择报名点！");
				}
			}
			public static string 班级已存在 {
				get {
					return GetValue("班级已存在！");
				}
			}
			public static string 班级已招满 {
				get {
					return GetValue("班级已招满！");
				}
			}
			public static string 学员已上课不可更改班级 {
				get {
					return GetValue("对不起，学员已上课不可更改班级！");
				}
			}
			public static string 请输入出生日期 {
				get {
					return GetValue("请输入出生日期！");
				}
			}
			public static string 学员数超 {
				get {
					return GetValue("对不起，学员人数超出试用版范围！");
				}
			}
			public static string 发现同名学员 {
				get {
					// {0} takes the number of same-name students found.
					return GetValue("发现同名学员{0}位，请点击查看。");
				}
			}
			public static string 请输入卡号 {
				get {
					return GetValue("请输入卡号！");
				}
			}
			public static string 卡号不存在 {
				get {
					return GetValue("卡号不存在！");
				}
			}
			public static string 对不起今天您没课 {
				get {
					return GetValue("对不起，今天您没课！");
				}
			}
			public static string 签到成功 {
				get {
					return GetValue("签到成功！");
				}
			}
			public static string 签退成功 {
				get {
					return GetValue("签退成功！");
				}
			}
			public static string 刷卡成功 {
				get {
					return GetValue("刷卡成功！");
				}
			}
			public static string 刷卡无效 {
				get {
					return GetValue("刷卡无效！");
				}
			}
			public static string 对不起今天您已经签到了 {
				get {
					return GetValue("对不起，今天您已经签到了！");
				}
			}
			public static string 对不起您的课时已上完 {
				get {
					return GetValue("对不起，您的课时已上完！");
				}
			}
			public static string 出错 {
				get {
					return GetValue("出错：");
				}
			}
			public static string 未找到合适的数据 {
				get {
					return GetValue("未找到合适的数据。");
				}
			}
			public static string 未启用短信发送 {
				get {
					return GetValue("未启用短信发送。");
				}
			}
			public static string 请选择学号列 {
				get {
					return GetValue("请选择学号列！");
				}
			}
			public static string 请选择学员姓名列 {
				get {
					return GetValue("请选择学员姓名列！");
				}
			}
			public static string 请选择手机号列 {
				get {
					return GetValue("请选择手机号列！");
				}
			}
			public static string 请输入关键字 {
				get {
					return GetValue("请输入关键字！");
				}
			}
			public static string 请添加书本项 {
				get {
					return GetValue("请添加书本项！");
				}
			}
			public static string 请选择供应商 {
				get {
					return GetValue("请选择供应商！");
				}
			}
			public static string 请选择领用人 {
				get {
					return GetValue("请选择领用人！");
				}
			}
			public static string 请添加收费项 {
				get {
					return GetValue("请添加收费项！");
				}
			}
			public static string 请输入收费金额 {
				get {
					return GetValue("请输入收费金额！");
				}
			}
			public static string 请正确输入收费金额 {
				get {
					return GetValue("请正确输入收费金额！");
				}
			}
			public static string 请输入优惠金额 {
				get {
					return GetValue("请输入优惠金额！");
				}
			}
			public static string 请正确输入优惠金额 {
				get {
					return GetValue("请正确输入优惠金额！");
				}
			}
			public static string 优惠金额不得大于 {
				get {
					// {0:c2} formats a numeric argument as currency with two decimals, using the
					// current culture's symbol, so 50 shows as ¥50.00 under zh-CN. A string
					// argument ignores the format and is inserted as-is.
					return GetValue("优惠金额不得大于{0:c2}");
				}
			}
			public static string 请输入密码 {
				get {
					return GetValue("请输入密码！");
				}
			}
			public static string 验证码错误 {
				get {
					return GetValue("验证码错误！");
				}
			}
			public static string 用户名或密码错误 {
				get {
					return GetValue("用户名或密码错误！");
				}
			}
			public static string 帐号已锁定 {
				get {
					return GetValue("您的帐号已被锁定！");
				}
			}
			public static string 请输入验证码 {
				get {
					return GetValue("请输入验证码！");
				}
			}
			public static string 请选择校区 {
				get {
					return GetValue("请选择校区！");
				}
			}
			public static string 请选择学员类型 {
				get {
					return GetValue("请选择学员类型！");
				}
			}
			public static string 请选择获知广告的方式 {
				get {
					return GetValue("请选择获知广告的方式！");
				}
			}
			public static string 请选择出生年龄 {
				get {
					return GetValue("请选择出生年龄！");
				}
			}
			public static string 请选择课程 {
				get {
					return GetValue("请选择课程！");
				}
			}
			public static string 请选择录入员 {
				get {
					return GetValue("请选择录入员！");
				}
			}
			public static string 电话或手机至少填写一个 {
				get {
					return GetValue("电话或手机至少填写一个！");
				}
			}
			public static string 仅管理组才可以选择已报名 {
				get {
					return GetValue("对不起，仅管理组才可以选择已报名！");
				}
			}
			public static string 请输入姓名 {
				get {
					return GetValue("请输入姓名！");
				}
			}
			public static string 请输入登录名 {
				get {
					return GetValue("请输入登录名！");
				}
			}
			public static string 请输入日期 {
				get {
					return GetValue("请输入日期！");
				}
			}
			public static string 在线过多 {
				get {
					return GetValue("在线员工过多！");
				}
			}
			public static string 请注册 {
				get {
					// Returns a prompt for a correct authorization code, not a registration
					// prompt.
					return GetValue("请输入正确的授权码！");
				}
			}
			public static string 帐号已被他人登录 {
				get {
					return GetValue("此帐号已被他人登录！");
				}
			}
			public static string 无法连接官网 {
				get {
					return GetValue("无法连接官网！");
				}
			}
			public static string 已发送 {
				get {
					return GetValue("已发送！");
				}
			}
			public static string 两次密码不同 {
				get {
					return GetValue("两次密码不同！");
				}
			}
			public static string 非法的外部访问 {
				get {
					return GetValue("非法的外部IP访问，已写入系统日志！");
				}
			}
			public static string 域名授权不支持内部访问 {
				get {
					return GetValue("域名授权不支持内部访问！");
				}
			}
			public static string 不在可访问范围 {
				get {
					// {0} takes the client IP and appears inside the parentheses; 访问封锁 uses the
					// same slot.
					return GetValue("对不起，您的IP({0})不在可访问范围内！");
				}
			}
			public static string 访问封锁 {
				get {
					return GetValue("您的IP({0})已被管理员封锁！");
				}
			}
			public static string 依赖此记录 {
				get {
					// Uses {0}, {1} and {3} but not {2}, so String.Format still needs at least
					// four arguments. The second argument sits in parentheses after the first, and
					// the fourth is the count of dependent rows.
					return GetValue("“{0}({1})”表有{3}条数据依赖此记录；");
				}
			}
			public static string 破坏数据完整性 {
				get {
					// {0} is inserted between the colon and the following sentence with no
					// separator, so any detail text needs its own ending punctuation.
					return GetValue("试图破坏数据完整性。详细信息：{0}如果您确实需要删除此记录，请先删除依赖数据。");
				}
			}
			public static string 请输入内容 {
				get {
					return GetValue("请输入内容！");
				}
			}
			public static string 请选择性别 {
				get {
					return GetValue("请选择性别！");
				}
			}
			public static string 请选择是否兼职 {
				get {
					return GetValue("请选择是否兼职！");
				}
			}
			public static string 请选择是否网站提取 {
				get {
					return GetValue("请选择是否网站提取！");
				}
			}
			public static string 请输入任聘日期 {
				get {
					return GetValue("请输入任聘日期！");
				}
			}
			public static string 请选择类型 {
				get {
					return GetValue("请选择类型！");
				}
			}
			public static string 请选择奖罚对象 {
				get {
					return GetValue("请选择奖罚对象！");
				}
			}
			public static string 请输入金额 {
				get {
					return GetValue("请输入金额！");
				}
			}
			public static string 请输入开始日期 {
				get {
					return GetValue("请输入开始日期！");
				}
			}
			public static string 请输入结束日期 {
				get {
					return GetValue("请输入结束日期！");
				}
			}
			public static string 请输入宽度 {
				get {
					return GetValue("请输入宽度！");
				}
			}
			public static string 请输入主查询 {
				get {
					return GetValue("请输入主查询！");
				}
			}
			public static string 请输入系统名称 {
				get {
					return GetValue("请输入系统名称！");
				}
			}
			public static string 数值太大 {
				get {
					return GetValue("数值太大！");
				}
			}
			public static string 查询已禁用 {
				get {
					return GetValue("查询已禁用！");
				}
			}
			

			/// <summary>
			/// 获取语言配置
			/// </summary>
			public static string GetValue(string name)
			{
				// Returns name unchanged. It is a separate method from Strings.GetValue, so a
				// change here affects only the Messages properties.
				return name;
			}
		}
		
		/// <summary>
		/// DropDownList 项的语言定义
		/// </summary>
		public class Items
		{
			/// <summary>
			/// These labels are shared with the Get* methods below, which return them for most
			/// codes, so a change to Items.GetValue also changes those methods' output. Codes that
			/// map to inline literals bypass GetValue.
			/// </summary>
			public static string 男 {
				get {
					return GetValue("男");
				}
			}
			public static string 女 {
				get {
					return GetValue("女");
				}
			}
			public static string 是 {
				get {
					return GetValue("是");
				}
			}
			public static string 否 {
				get {
					return GetValue("否");
				}
			}
			public static string 启用 {
				get {
					return GetValue("启用");
				}
			}
			public static string 禁用 {
				get {
					return GetValue("禁用");
				}
			}
			public static string 未上课 {
				get {
					return GetValue("未上课");
				}
			}
			public static string 已上课 {
				get {
					return GetValue("已上课");
				}
			}
			public static string 有意向 {
				get {
					return GetValue("有意向");
				}
			}
			public static string 无意向 {
				get {
					return GetValue("无意向");
				}
			}
			public static string 近日来 {
				get {
					return GetValue("近日来");
				}
			}
			public static string 已报名 {
				get {
					return GetValue("已报名");
				}
			}
			public static string 迟到 {
				get {
					return GetValue("迟到");
				}
			}
			public static string 早退 {
				get {
					return GetValue("早退");
				}
			}
			public static string 旷课 {
				get {
					return GetValue("旷课");
				}
			}
			public static string 请假 {
				get {
					return GetValue("请假");
				}
			}
			public static string 插班 {
				get {
					return GetValue("插班");
				}
			}
			public static string 转班 {
				get {
					return GetValue("转班");
				}
			}
			public static string 休学 {
				get {
					return GetValue("休学");
				}
			}
			public static string 退班 {
				get {
					return GetValue("退班");
				}
			}
			public static string 弃学 {
				get {
					return GetValue("弃学");
				}
			}
			public static string 现金 {
				get {
					return GetValue("现金");
				}
			}
			public static string 刷卡 {
				get {
					return GetValue("刷卡");
				}
			}
			public static string 网银 {
				get {
					return GetValue("网银");
				}
			}
			public static string 其它 {
				get {
					return GetValue("其它");
				}
			}
			public static string 内部 {
				get {
					return GetValue("内部");
				}
			}
			public static string 外部 {
				get {
					return GetValue("外部");
				}
			}
			public static string 学生 {
				get {
					return GetValue("学生");
				}
			}
			public static string 上班族 {
				get {
					return GetValue("上班族");
				}
			}
			public static string 补课 {
				get {
					return GetValue("补课");
				}
			}
			public static string 正常 {
				get {
					return GetValue("正常");
				}
			}
			public static string 电话 {
				get {
					return GetValue("电话");
				}
			}
			public static string 当面 {
				get {
					return GetValue("当面");
				}
			}
			public static string 邮件 {
				get {
					return GetValue("邮件");
				}
			}
			public static string 全部 {
				get {
					return GetValue("全部");
				}
			}
			public static string 登录 {
				get {
					return GetValue("登录");
				}
			}
			public static string 更新 {
				get {
					return GetValue("更新");
				}
			}
			public static string 删除 {
				get {
					return GetValue("删除");
				}
			}
			public static string 备份 {
				get {
					return GetValue("备份");
				}
			}
			public static string 一 {
				get {
					return GetValue("一");
				}
			}
			public static string 二 {
				get {
					return GetValue("二");
				}
			}
			public static string 三 {
				get {
					return GetValue("三");
				}
			}
			public static string 四 {
				get {
					return GetValue("四");
				}
			}
			public static string 五 {
				get {
					return GetValue("五");
				}
			}
			public static string 六 {
				get {
					return GetValue("六");
				}
			}
			public static string 日 {
				get {
					return GetValue("日");
				}
			}
			public static string 入库 {
				get {
					return GetValue("入库");
				}
			}
			public static string 退回 {
				get {
					return GetValue("退回");
				}
			}
			public static string 领用 {
				get {
					return GetValue("领用");
				}
			}
			public static string 退领 {
				get {
					return GetValue("退领");
				}
			}
			public static string 春 {
				get {
					return GetValue("春");
				}
			}
			public static string 夏 {
				get {
					return GetValue("夏");
				}
			}
			public static string 秋 {
				get {
					return GetValue("秋");
				}
			}
			public static string 冬 {
				get {
					return GetValue("冬");
				}
			}
			public static string 未发 {
				get {
					return GetValue("未发");
				}
			}
			public static string 已发从仓库 {
				get {
					return GetValue("已发(从仓库)");
				}
			}
			public static string 已发从员工 {
				get {
					return GetValue("已发(从员工)");
				}
			}
			/// <summary>
			/// Returns name unchanged, like the other two GetValue methods. The Get* methods reach
			/// it only through the properties they return.
			/// </summary>
			public static string GetValue(string name)
			{
				return name;
			}

			/// <summary>
			/// 返回性别
			/// </summary>
			public static string GetSex(object N)
			{
				// A DBNull or null input becomes 0 and so reads as 女.
				int sex = SafeConverter.GetInt32(N,0);
				// null stays the result for any code the switch does not list, so callers of this
				// and the similar methods below must handle a null label.
				string tn = null;
				switch (sex)
				{
					case 0 : 
						tn = 女;
						break;
					case 1 :
						tn = 男;
						break;

				}
				return tn;
			}

			public static string GetYN(object N)
			{
				// Same 0/1 pattern as GetSex, with DBNull reading as 否.
				int yn = SafeConverter.GetInt32(N,0);
				string tn = null;
				switch (yn)
				{
					case 0 : 
						tn = 否;
						break;
					case 1 :
						tn = 是;
						break;

				}
				return tn;
			}

			public static string GetLockState(object N)
			{
				// 0 maps to 禁用 and 1 to 启用, so a missing value reads as disabled.
				int state = SafeConverter.GetInt32(N,0);
				string tn = null;
				switch (state)
				{
					case 0 : 
						tn = 禁用;
						break;
					case 1 :
						tn = 启用;
						break;
				}
				return tn;
			}

			public static string GetQType(object N)
			{
				int state = SafeConverter.GetInt32(N,0);
				string tn = null;
				switch (state)
				{
					// -1 falls through to the 0 case, so -1, 0 and DBNull all give "无". All three
					// labels here are inline literals and skip GetValue.
					case -1 : 
					case 0 : 
						tn = "无";
						break;
					case 1 :
						tn = "数量";
						break;
					case 2 :
						tn = "时间";
						break;

				}
				return tn;
			}

			public static string GetLeState(object N)
			{
				int state = SafeConverter.GetInt32(N,0);
				string tn = null;
				switch (state)
				{
					case 0 : 
						tn = 未上课;
						break;
					case 1 :
						tn = 已上课;
						break;
				}
				return tn;
			}
			public static string GetAtState(object N)
			{
				// There is no case 0, so DBNull, which GetInt32 turns into 0, returns null here.
				// Codes 1 to 5 use inline literals even though Items has properties with the same
				// text, so they do not pass through GetValue.
				int state = SafeConverter.GetInt32(N,0);
				string tn = null;
				switch (state)
				{
					case 1 : 
						tn = "正常";
						break;
					case 2 :
						tn = "迟到";
						break;
					case 3 :
						tn = "早退";
						break;
					case 4 :
						tn = "旷课";
						break;
					case 5 :
						tn = "请假";
						break;
				}
				return tn;
			}

			public static string GetAtState2(object N)
			{
				// Uses the same codes 1 to 5 as GetAtState but returns an HTML span whose class is
				// atstate followed by the code; for example, code 3 gives <span
				// class='atstate3'>早退</span>. Code 1 reads 出勤 here instead of 正常.
				int state = SafeConverter.GetInt32(N,0);
				string tn = null;
				switch (state)
				{
					case 1 : 
						tn = "<span class='atstate1'>出勤</span>";
						break;
					case 2 :
						tn = "<span class='atstate2'>迟到</span>";
						break;
					case 3 :
						tn = "<span class='atstate3'>早退</span>";
						break;
					case 4 :
						tn = "<span class='atstate4'>旷课</span>";
						break;
					case 5 :
						tn = "<span class='atstate5'>请假</span>";
						break;
				}
				return tn;
			}

			public static string GetScState(object N)
			{
				// Code 0, which is also what DBNull becomes, gives the inline literal 离班; codes 1
				// to 6 go through Items properties.
				int state = SafeConverter.GetInt32(N,0);
				string tn = null;
				switch (state)
				{
					case 0 : 
						tn = "离班";
						break;
					case 1 :
						tn = 正常;
						break;
					case 2 :
						tn = 插班;
						break;
					case 3 :
						tn = 转班;
						break;
					case 4 :
						tn = 休学;
						break;
					case 5 :
						tn = 退班;
						break;
					case 6 :
						tn = 弃学;
						break;

				}
				return tn;
			}

			public static string GetStuType(object N)
			{
				// Codes 0 to 2 give inline literals. 补课 is code 2 here, whereas GetLessonType
				// returns the 补课 property for code 0.
				int state = SafeConverter.GetInt32(N,0);
				string tn = null;
				switch (state)
				{
					case 0 : 
						tn = "试听";
						break;
					case 1 :
						tn = "正式";
						break;
					case 2 :
						tn = "补课";
						break;

				}
				return tn;
			}

			public static string GetSourceType(object N)
			{
				// 0 gives 内部 and 1 gives 外部, so DBNull reads as 内部.
				int sex = SafeConverter.GetInt32(N,0);
				string tn = null;
				switch (sex)
				{
					case 0 : 
						tn = 内部;
						break;
					case 1 :
						tn = 外部;
						break;

				}
				return tn;
			}

			public static string GetStudentType(object N)
			{
				// No case 0, so DBNull gives null; only 1 and 2 have labels.
				int state = SafeConverter.GetInt32(N,0);
				string tn = null;
				switch (state)
				{
					case 1 : 
						tn = 学生;
						break;
					case 2 :
						tn = 上班族;
						break;
				}
				return tn;
			}
			public static string GetLessonType(object N)
			{
				// Here 0 means 补课 and 1 means 正常, so a missing value reads as 补课.
				int state = SafeConverter.GetInt32(N,0);
				string tn = null;
				switch (state)
				{
					case 0 : 
						tn = 补课;
						break;
					case 1 :
						tn = 正常;
						break;
				}
				return tn;
			}
			public static string GetWise(object N)
			{
				// Only codes 1 to 4 are listed; 0 and DBNull give null.
				int state = SafeConverter.GetInt32(N,0);
				string tn = null;
				switch (state)
				{
					case 1 : 
						tn = 电话;
						break;
					case 2 :
						tn = 当面;
						break;
					case 3 :
						tn = 邮件;
						break;
					case 4 :
						tn = 其它;
						break;
				}
				return tn;
			}

			public static string GetBatchType(object N)
			{
				// Codes 1 to 4 map to 入库, 退回, 领用 and 退领; any other code, including DBNull's 0,
				// gives null.
				int state = SafeConverter.GetInt32(N,0);
				string tn = null;
				switch (state)
				{
					case 1 : 
						tn = 入库;
						break;
					case 2 :
						tn = 退回;
						break;
					case 3 :
						tn = 领用;
						break;
					case 4 :
						tn = 退领;
						break;
				}
				return tn;
			}

			public static string GetLogType(object N)
			{
				// 0 maps to 全部, so DBNull also reads as 全部. Code 5 is an inline literal, while 1
				// to 4 use properties.
				int state = SafeConverter.GetInt32(N,0);
				string tn = null;
				switch (state)
				{
					case 0 : 
						tn = 全部;
						break;
					case 1 :
						tn = 登录;
						break;
					case 2 :
						tn = 更新;
						break;
					case 3 :
						tn = 删除;
						break;
					case 4 :
						tn = 备份;
						break;
					case 5 :
						tn = "新增";
						break;
				}
				return tn;
			}

			public static string GetGroupType(object N)
			{
				// Codes 1 to 4 give 春, 夏, 秋 and 冬, and 7 gives 其它. Codes 0, 5 and 6 have no case
				// and return null.
				int state = SafeConverter.GetInt32(N,0);
				string tn = null;
				switch (state)
				{
					case 1 : 
						tn = 春;
						break;
					case 2 :
						tn = 夏;
						break;
					case 3 :
						tn = 秋;
						break;
					case 4 :
						tn = 冬;
						break;
					case 7 :
						tn = 其它;
						break;
				}
				return tn;
			}

			public static string GetWeekText(object N)
			{
				// Codes 0 to 6 follow System.DayOfWeek numbering, with 0 as 日 and 1 to 6 as 一 to
				// 六, so (int)DayOfWeek.Wednesday, which is 3, gives 三. The negative codes -3, -2
				// and -4 give the inline literals 单号, 双号 and 隔日, and DBNull gives 日.
				int state = SafeConverter.GetInt32(N,0);
				string tn = null;
				switch (state)
				{
					case -3 : 
						tn = "单号";
						break;
					case -2 : 
						tn = "双号";
						break;
					case -4 : 
						tn = "隔日";
						break;
					case 0 : 
						tn = 日;
						break;
					case 1 :
						tn = 一;
						break;
					case 2 :
						tn = 二;
						break;
					case 3 :
						tn = 三;
						break;
					case 4 :
						tn = 四;
						break;
					case 5 :
						tn = 五;
						break;
					case 6 :
						tn = 六;
						break;
				}
				return tn;
			}

			public static string GetPaymentType(object N)
			{
				// This is the only Get* method with a default branch. Unlisted codes, including 0,
				// 5, 6 and therefore DBNull, return an empty string rather than null.
				int state = SafeConverter.GetInt32(N,0);
				string tn = null;
				switch (state)
				{
					case 1 : 
						tn = "交费";
						break;
					case 2 :
						tn = "退费";
						break;
					case 3 :
						tn = "借款";
						break;
					case 4 :
						tn = "扣除借款";
						break;
					case 7 :
						tn = "赠送";
						break;
					case 8 :
						tn = "扣除赠送";
						break;
					case 9 :
						tn = "外部扣费";
						break;
					case 10 :
						tn = "外部退费";
						break;
					default : tn = "";
						break;

				}
				return tn;
			}

			public static string GetStuClassType(object N)
			{
				// Uses the same codes as GetBillItemType. The two differ only at 2 (续报 here, 续费
				// there), and 0, which DBNull also becomes, gives 试听.
				int state = SafeConverter.GetInt32(N,0);
				string tn = null;
				switch (state)
				{
					case -1 : 
						tn = "待定";
						break;
					case 0 : 
						tn = "试听";
						break;
					case 1 :
						tn = "新增";
						break;
					case 2 :
						tn = "续报";
						break;
				}
				return tn;
			}

			public static string GetBillItemType(object N)
			{
				int state = SafeConverter.GetInt32(N,0);
				string tn = null;
				switch (state)
				{
					case -1 : 
						tn = "待定";
						break;
					case 0 : 
						tn = "试听";
						break;
					case 1 :
						tn = "新增";
						break;
					case 2 :
						tn = "续费";
						break;

				}
				return tn;
			}

			public static string GetTaskState(object N)
			{
				// 0, and therefore DBNull, gives 未处理.
				int state = SafeConverter.GetInt32(N,0);
				string tn = null;
				switch (state)
				{
					case 0 : 
						tn = "未处理";
						break;
					case 1 :
						tn = "办理中..";
						break;
					case 2 :
						tn = "完成";
						break;
				}
				return tn;
			}

			public static string GetUserLevel(object N)
			{
				// Only 1 and 2 are listed, so 0 and DBNull give null.
				int state = SafeConverter.GetInt32(N,0);
				string tn = null;
				switch (state)
				{
					case 1 : 
						tn = "通知";
						break;
					case 2 :
						tn = "广告";
						break;
				}
				return tn;
			}

			public static string GetEvalTeacherLevel(object N)
			{
				// 1 to 3 give 好评, 中评 and 差评; 0 gives null.
				int state = SafeConverter.GetInt32(N,0);
				string tn = null;
				switch (state)
				{
					case 1 : 
						tn =  "好评";
						break;
					case 2 :
						tn = "中评";
						break;
					case 3 :
						tn = "差评";
						break;
				}
				return tn;
			}

			/// <summary>
			/// 获取子分类类型名称。
			/// </summary>
			public static string GetServiceSubType(object N)
			{
				// 0, and so DBNull, gives the inline literal 退回 rather than the Items property of
				// the same text.
				int state = SafeConverter.GetInt32(N,0);
				string tn = null;
				switch (state)
				{
					case 0 : 
						tn =  "退回";
						break;
					case 1 :
						tn = "消耗";
						break;
				}
				return tn;
			}

		}

		/// <summary>
		/// Reads Excel workbooks through OLE DB. Each public method builds its own connection from
		/// a provider name and a file path, and the methods share no state.
		/// </summary>
		public class Data
		{
			/// <summary> 
			/// OleDb 方式把EXCEL数据导入到DataSet中
			/// </summary> 
			/// <param name="fileName">EXCEL文件名(带路径)</param>
			/// <param name="sql">SQL语句(根据 sheetname定) </param>
			/// <returns>返回EXCEL数据的DataTable类型</returns>
			public static DataTable GetOleDbData(string defaultProviderName, string fileName, string sql) 
			{
				
				//引用 OleDb
				string strConn="Provider="+defaultProviderName+";Data Source=" + fileName + ";Extended properties='Excel 8.0;HDR=YES;IMEX=1';";

				// Disposing the connection at the end of the using block closes it. The returned
				// DataTable stays usable because a DataSet filled by an adapter keeps its rows in
				// memory. HDR=YES in the connection string makes the first worksheet row the
				// column names, and IMEX=1 reads mixed-type columns as text.
				using (OleDbConnection myConn = new OleDbConnection(strConn))
				{
					DataSet ds = new DataSet();
					OleDbCommand myCommand = new OleDbCommand(sql, myConn);
				
					// 填充数据
					OleDbDataAdapter myData = new OleDbDataAdapter(myCommand);
					// Fill opens the closed connection itself and closes it again afterwards, so
					// no Open call is needed here.
					myData.Fill(ds);

					// Only the first result table is returned; if the SQL yields more than one
					// table, the rest are dropped.
					DataTable dt=ds.Tables[0];
					return dt;
				}
			} 
			/// <summary>
			/// 获取表名
			/// </summary>
			public static DataTable GetOleDbTableNames(string defaultProviderName, string fileName) 
			{
				//连接数据库字符串
				string strConn="Provider="+defaultProviderName+";Data Source=" + fileName + ";Extended properties='Excel 8.0;HDR=YES;IMEX=1';";
				// Uses the same connection string as GetOleDbData, so a name read here can be used
				// in the SQL passed there.
				using (OleDbConnection myConn = new OleDbConnection(strConn))
				{
					myConn.Open();
					// The four restriction slots are catalog, schema, table name and table type.
					// Only the type is set, so the rows cover tables of type "table", and each
					// provider schema row carries the name in its TABLE_NAME column.
					DataTable dt=myConn.GetOleDbSchemaTable(OleDbSchemaGuid.Tables,new object[]{null,null,null,"table"}); 
					
					myConn.Close();
					return dt;
				}
			} 


			/// <summary>
			/// 获取表信息
			/// </summary>
			public static DataTable GetOleDbSchemaTable(string defaultProviderName, string fileName,string tablename) 
			{

				//连接数据库字符串
				string strConn="Provider="+defaultProviderName+";Data Source=" + fileName + ";Extended properties='Excel 8.0;HDR=YES;IMEX=1';";
				// Opened explicitly because GetOleDbSchemaTable requires an open connection,
				// unlike Fill.
				OleDbConnection myConn = new OleDbConnection(strConn);
				myConn.Open();
				
				// The result has the fixed five columns from TableInfo rather than the provider's
				// full schema layout, so callers see the same shape whatever the provider returns.
				DataTable mytable=TableInfo();
				// The restriction slots here are catalog, schema, table and column name. Setting
				// only the third limits the rows to the columns of tablename, and a null tablename
				// leaves the table unrestricted.
				DataTable schemaTable=myConn.GetOleDbSchemaTable(OleDbSchemaGuid.Columns,new object[]{null,null,tablename,null});

				for(int i=0;i<schemaTable.Rows.Count;i++)
				{
					DataRow dr=mytable.NewRow();
					dr["COLUMN_NAME"]=schemaTable.Rows[i]["COLUMN_NAME"];
					// The provider reports DATA_TYPE as an OLE DB type number, and GetType turns
					// it into a name; for example, a 5 becomes "Double".
					dr["DATA_TYPE"]=GetType(Convert.ToInt32(schemaTable.Rows[i]["DATA_TYPE"]));
					// The provider's value is copied as-is, so DBNull carries over for columns
					// that report no maximum length; the Int32 column accepts it.
					dr["CHARACTER_MAXIMUM_LENGTH"]=schemaTable.Rows[i]["CHARACTER_MAXIMUM_LENGTH"];
					dr["COLUMN_DEFAULT"]=schemaTable.Rows[i]["COLUMN_DEFAULT"];
					// Rows are added in the order the provider returns them. ORDINAL_POSITION is
					// copied, so callers can sort by column position if they need to.
					dr["ORDINAL_POSITION"]=schemaTable.Rows[i]["ORDINAL_POSITION"];
					mytable.Rows.Add(dr);
				}
				myConn.Close();
				return mytable;
			} 

			/// <summary>
			/// Builds the empty five-column table that GetOleDbSchemaTable fills. The column names
			/// match the provider's schema columns, so values copy across by name, but DATA_TYPE is
			/// a string here where the provider's value is numeric.
			/// </summary>
			private static DataTable TableInfo()
			{ 
				DataTable dt=new DataTable();
				dt.Columns.Add("COLUMN_NAME",System.Type.GetType("System.String"));
				dt.Columns.Add("DATA_TYPE",System.Type.GetType("System.String"));
				dt.Columns.Add("CHARACTER_MAXIMUM_LENGTH",System.Type.GetType("System.Int32"));
				dt.Columns.Add("COLUMN_DEFAULT",System.Type.GetType("System.String"));
				dt.Columns.Add("ORDINAL_POSITION",System.Type.GetType("System.Int32"));
				return dt;
			}
			/// <summary>
			/// Builds an empty table with a type-name column, a numeric type-code column and a size
			/// column.
			/// </summary>
			private static DataTable TypesInfo()
			{ 
				DataTable dt=new DataTable();
				dt.Columns.Add("TYPE_NAME",System.Type.GetType("System.String"));
				dt.Columns.Add("DATA_TYPE",System.Type.GetType("System.Int32"));
				dt.Columns.Add("TYPE_SIZE",System.Type.GetType("System.Int32"));
				return dt;
			}

			/// <summary>
			/// Maps an OLE DB type number to a type-name string. Any number without a case, such as
			/// 8, returns "VarChar", so the result is never null.
			/// </summary>
			private static string GetType(int num)
			{
				switch(num)
				{
					case 2:return "SmallInt";//DBTYPE_I2 
					case 3:return "Integer";// DBTYPE_I4
					case 4:return "Single";//DBTYPE_R4
					case 5:return "Double";// DBTYPE_R8
					case 6:return "Currency";// DBTYPE_CY
					case 7:return "DBTimeStamp";//DBTYPE_DATE
					case 11:return "Boolean";//DBTYPE_BOOL
					case 17:return "UnsignedTinyInt";//DBTYPE_UI1

					// 72 returns "VarChar", the same as 130 and the default branch.
					case 72:return "VarChar"; //DBTYPE_GUID
					case 128:return "VarBinary";// DBTYPE_BYTES
					case 130:return "VarChar";// DBTYPE_WSTR
					case 131:return "Decimal"; //DBTYPE_NUMERIC
					default:return "VarChar";
				}
			}

		}
	}
}
