using System;
using System.Collections.Generic;
using System.Data;
using System.Data.OleDb;
using System.Web;
using System.Web.Caching;

namespace VELLEREN
{
    /// <summary>
    /// 权限项：值为 Purview 表的 PurviewID（从 1 起），用户组的 Purview 标志串中第 PurviewID 项为 1 即有此权限。
    /// 名称为“模块_角色_权限”。
    /// </summary>
    public enum Purviews
    {
        /// <summary>
        /// 我的正式学员
        /// </summary>
        客服_顾问_我的正式学员 = 1,
        /// <summary>
        /// 潜在信息占有
        /// </summary>
        客服_顾问_潜在信息占有 = 2,
        /// <summary>
        /// 潜在信息赠与
        /// </summary>
        客服_顾问_潜在信息赠与 = 3,
        /// <summary>
        /// 潜在信息释放
        /// </summary>
        客服_顾问_潜在信息释放 = 4,
        /// <summary>
        /// 潜在回访删除
        /// </summary>
        客服_顾问_潜在回访删除 = 5,
        /// <summary>
        /// 潜在回访编辑
        /// </summary>
        客服_顾问_潜在回访编辑 = 6,
        /// <summary>
        /// 潜在学员删除
        /// </summary>
        客服_顾问_潜在学员删除 = 7,
        /// <summary>
        /// 潜在学员回访
        /// </summary>
        客服_顾问_潜在学员回访 = 8,
        /// <summary>
        /// 潜在学员登记
        /// </summary>
        客服_顾问_潜在学员登记 = 9,
        /// <summary>
        /// 潜在学员编辑
        /// </summary>
        客服_顾问_潜在学员编辑 = 10,
        /// <summary>
        /// 今日上课
        /// </summary>
        客服_前台文员_今日上课 = 11,
        /// <summary>
        /// 优惠券发放
        /// </summary>
        客服_前台文员_优惠券发放 = 12,
        /// <summary>
        /// 学员报名查询
        /// </summary>
        客服_前台文员_学员报名查询 = 13,
        /// <summary>
        /// 学员报名登记
        /// </summary>
        客服_前台文员_学员报名登记 = 14,
        /// <summary>
        /// 学员收费登记
        /// </summary>
        客服_前台文员_学员收费登记 = 15,
        /// <summary>
        /// 学员文件上传
        /// </summary>
        客服_前台文员_学员文件上传 = 16,
        /// <summary>
        /// 学员积分增加
        /// </summary>
        客服_前台文员_学员积分增加 = 17,
        /// <summary>
        /// 学员积分管理
        /// </summary>
        客服_前台文员_学员积分管理 = 18,
        /// <summary>
        /// 学员请假登记
        /// </summary>
        客服_前台文员_学员请假登记 = 19,
        /// <summary>
        /// 学员课时包增加
        /// </summary>
        客服_前台文员_学员课时包增加 = 20,
        /// <summary>
        /// 学员课时包编辑
        /// </summary>
        客服_前台文员_学员课时包编辑 = 21,
        /// <summary>
        /// 学员课时包退课增加
        /// </summary>
        客服_前台文员_学员课时包退课增加 = 22,
        /// <summary>
        /// 学员退货办理
        /// </summary>
        客服_前台文员_学员退货办理 = 23,
        /// <summary>
        /// 学员退货登记
        /// </summary>
        客服_前台文员_学员退货登记 = 24,
        /// <summary>
        /// 学员选班登记
        /// </summary>
        客服_前台文员_学员选班登记 = 25,
        /// <summary>
        /// 开班信息查询
        /// </summary>
        客服_前台文员_开班信息查询 = 26,
        /// <summary>
        /// 添加学员修改电话
        /// </summary>
        客服_前台文员_添加学员修改电话 = 27,
        /// <summary>
        /// 咨询信息删除
        /// </summary>
        客服_顾问管理者_咨询信息删除 = 28,
        /// <summary>
        /// 咨询信息查询
        /// </summary>
        客服_顾问管理者_咨询信息查询 = 29,
        /// <summary>
        /// 咨询信息编辑
        /// </summary>
        客服_顾问管理者_咨询信息编辑 = 30,
        /// <summary>
        /// 咨询回访删除
        /// </summary>
        客服_顾问管理者_咨询回访删除 = 31,
        /// <summary>
        /// 咨询回访查看
        /// </summary>
        客服_顾问管理者_咨询回访查看 = 32,
        /// <summary>
        /// 咨询回访编辑
        /// </summary>
        客服_顾问管理者_咨询回访编辑 = 33,
        /// <summary>
        /// 咨询课程设置
        /// </summary>
        客服_顾问管理者_咨询课程设置 = 34,
        /// <summary>
        /// 回访咨询信息
        /// </summary>
        客服_顾问管理者_回访咨询信息 = 35,
        /// <summary>
        /// 客户状态设置
        /// </summary>
        客服_顾问管理者_客户状态设置 = 36,
        /// <summary>
        /// 广告媒体设置
        /// </summary>
        客服_顾问管理者_广告媒体设置 = 37,
        /// <summary>
        /// 潜在资源分配
        /// </summary>
        客服_顾问管理者_潜在资源分配 = 38,
        /// <summary>
        /// 删除学员考勤
        /// </summary>
        教师_教师_删除学员考勤 = 39,
        /// <summary>
        /// 删除已上课排课
        /// </summary>
        教师_教师_删除已上课排课 = 40,
        /// <summary>
        /// 删除未上课排课
        /// </summary>
        教师_教师_删除未上课排课 = 41,
        /// <summary>
        /// 删除自己已上课排课
        /// </summary>
        教师_教师_删除自己已上课排课 = 42,
        /// <summary>
        /// 删除自己未上课排课
        /// </summary>
        教师_教师_删除自己未上课排课 = 43,
        /// <summary>
        /// 学员请假登记
        /// </summary>
        教师_教师_学员请假登记 = 44,
        /// <summary>
        /// 查看我的班级
        /// </summary>
        教师_教师_查看我的班级 = 45,
        /// <summary>
        /// 查看我的课表
        /// </summary>
        教师_教师_查看我的课表 = 46,
        /// <summary>
        /// 给学员考勤
        /// </summary>
        教师_教师_给学员考勤 = 47,
        /// <summary>
        /// 给学员评分
        /// </summary>
        教师_教师_给学员评分 = 48,
        /// <summary>
        /// 给学员请假
        /// </summary>
        教师_教师_给学员请假 = 49,
        /// <summary>
        /// 给自己学员考勤
        /// </summary>
        教师_教师_给自己学员考勤 = 50,
        /// <summary>
        /// 给自己排课
        /// </summary>
        教师_教师_给自己排课 = 51,
        /// <summary>
        /// 给自己班级排课
        /// </summary>
        教师_教师_给自己班级排课 = 52,
        /// <summary>
        /// 编辑学员考勤
        /// </summary>
        教师_教师_编辑学员考勤 = 53,
        /// <summary>
        /// 编辑已上课排课
        /// </summary>
        教师_教师_编辑已上课排课 = 54,
        /// <summary>
        /// 编辑未上课排课
        /// </summary>
        教师_教师_编辑未上课排课 = 55,
        /// <summary>
        /// 编辑自己已上课排课
        /// </summary>
        教师_教师_编辑自己已上课排课 = 56,
        /// <summary>
        /// 编辑自己未上课排课
        /// </summary>
        教师_教师_编辑自己未上课排课 = 57,
        /// <summary>
        /// 设置学员课堂表现
        /// </summary>
        教师_教师_设置学员课堂表现 = 58,
        /// <summary>
        /// 今日上课
        /// </summary>
        教务_教务_今日上课 = 59,
        /// <summary>
        /// 假日设置
        /// </summary>
        教务_教务_假日设置 = 60,
        /// <summary>
        /// 学员报名删除
        /// </summary>
        教务_教务_学员报名删除 = 61,
        /// <summary>
        /// 学员报名查询
        /// </summary>
        教务_教务_学员报名查询 = 62,
        /// <summary>
        /// 学员报名编辑
        /// </summary>
        教务_教务_学员报名编辑 = 63,
        /// <summary>
        /// 学员文件管理
        /// </summary>
        教务_教务_学员文件管理 = 64,
        /// <summary>
        /// 学员积分兑换管理
        /// </summary>
        教务_教务_学员积分兑换管理 = 65,
        /// <summary>
        /// 学员积分管理
        /// </summary>
        教务_教务_学员积分管理 = 66,
        /// <summary>
        /// 学员编辑
        /// </summary>
        教务_教务_学员编辑 = 67,
        /// <summary>
        /// 学员评分管理
        /// </summary>
        教务_教务_学员评分管理 = 68,
        /// <summary>
        /// 学员请假管理
        /// </summary>
        教务_教务_学员请假管理 = 69,
        /// <summary>
        /// 学员课时包管理
        /// </summary>
        教务_教务_学员课时包管理 = 70,
        /// <summary>
        /// 学员课时包退课管理
        /// </summary>
        教务_教务_学员课时包退课管理 = 71,
        /// <summary>
        /// 学员选班处理
        /// </summary>
        教务_教务_学员选班处理 = 72,
        /// <summary>
        /// 异动处理
        /// </summary>
        教务_教务_异动处理 = 73,
        /// <summary>
        /// 排课管理
        /// </summary>
        教务_教务_排课管理 = 74,
        /// <summary>
        /// 插班上课
        /// </summary>
        教务_教务_插班上课 = 75,
        /// <summary>
        /// 教室管理
        /// </summary>
        教务_教务_教室管理 = 76,
        /// <summary>
        /// 时间段设置
        /// </summary>
        教务_教务_时间段设置 = 77,
        /// <summary>
        /// 班级删除
        /// </summary>
        教务_教务_班级删除 = 78,
        /// <summary>
        /// 班级开设
        /// </summary>
        教务_教务_班级开设 = 79,
        /// <summary>
        /// 班级浏览
        /// </summary>
        教务_教务_班级浏览 = 80,
        /// <summary>
        /// 班级编辑
        /// </summary>
        教务_教务_班级编辑 = 81,
        /// <summary>
        /// 请假处理
        /// </summary>
        教务_教务_请假处理 = 82,
        /// <summary>
        /// 课程总表
        /// </summary>
        教务_教务_课程总表 = 83,
        /// <summary>
        /// 选班处理
        /// </summary>
        教务_教务_选班处理 = 84,
        /// <summary>
        /// 删除已上课排课
        /// </summary>
        教务_排课专员_删除已上课排课 = 85,
        /// <summary>
        /// 删除未上课排课
        /// </summary>
        教务_排课专员_删除未上课排课 = 86,
        /// <summary>
        /// 录入排课
        /// </summary>
        教务_排课专员_录入排课 = 87,
        /// <summary>
        /// 编辑已上课排课
        /// </summary>
        教务_排课专员_编辑已上课排课 = 88,
        /// <summary>
        /// 编辑未上课排课
        /// </summary>
        教务_排课专员_编辑未上课排课 = 89,
        /// <summary>
        /// 删除学员考勤
        /// </summary>
        教务_考勤专员_删除学员考勤 = 90,
        /// <summary>
        /// 录入学员考勤
        /// </summary>
        教务_考勤专员_录入学员考勤 = 91,
        /// <summary>
        /// 编辑学员考勤
        /// </summary>
        教务_考勤专员_编辑学员考勤 = 92,
        /// <summary>
        /// 学员充值管理
        /// </summary>
        财务_财务_学员充值管理 = 93,
        /// <summary>
        /// 学员消费管理
        /// </summary>
        财务_财务_学员消费管理 = 94,
        /// <summary>
        /// 学员积分兑换管理
        /// </summary>
        财务_财务_学员积分兑换管理 = 95,
        /// <summary>
        /// 学员积分管理
        /// </summary>
        财务_财务_学员积分管理 = 96,
        /// <summary>
        /// 帐户设置
        /// </summary>
        财务_财务_帐户设置 = 97,
        /// <summary>
        /// 收支列表
        /// </summary>
        财务_财务_收支列表 = 98,
        /// <summary>
        /// 欠费查看
        /// </summary>
        财务_财务_欠费查看 = 99,
        /// <summary>
        /// 财务统计
        /// </summary>
        财务_财务_财务统计 = 100,
        /// <summary>
        /// 账目分类
        /// </summary>
        财务_财务_账目分类 = 101,
        /// <summary>
        /// 产品分类
        /// </summary>
        仓库_仓管_产品分类 = 102,
        /// <summary>
        /// 产品单位
        /// </summary>
        仓库_仓管_产品单位 = 103,
        /// <summary>
        /// 仓库设置
        /// </summary>
        仓库_仓管_仓库设置 = 104,
        /// <summary>
        /// 供应商管理
        /// </summary>
        仓库_仓管_供应商管理 = 105,
        /// <summary>
        /// 入库管理
        /// </summary>
        仓库_仓管_入库管理 = 106,
        /// <summary>
        /// 商品管理
        /// </summary>
        仓库_仓管_商品管理 = 107,
        /// <summary>
        /// 库存报警
        /// </summary>
        仓库_仓管_库存报警 = 108,
        /// <summary>
        /// 损溢管理
        /// </summary>
        仓库_仓管_损溢管理 = 109,
        /// <summary>
        /// 调拨管理
        /// </summary>
        仓库_仓管_调拨管理 = 110,
        /// <summary>
        /// 退回管理
        /// </summary>
        仓库_仓管_退回管理 = 111,
        /// <summary>
        /// 领用管理
        /// </summary>
        仓库_仓管_领用管理 = 112,
        /// <summary>
        /// 员工信息录入
        /// </summary>
        人事_人事_员工信息录入 = 113,
        /// <summary>
        /// 员工信息编辑
        /// </summary>
        人事_人事_员工信息编辑 = 114,
        /// <summary>
        /// 员工考勤
        /// </summary>
        人事_人事_员工考勤 = 115,
        /// <summary>
        /// 奖罚类型设置
        /// </summary>
        人事_人事_奖罚类型设置 = 116,
        /// <summary>
        /// 财务分析
        /// </summary>
        行政_决策者_财务分析 = 117,
        /// <summary>
        /// 超级分析器
        /// </summary>
        行政_决策者_超级分析器 = 118,
        /// <summary>
        /// SQL查询
        /// </summary>
        行政_报表开发者_SQL查询 = 119,
        /// <summary>
        /// 报表管理
        /// </summary>
        行政_报表开发者_报表管理 = 120,
        /// <summary>
        /// 数据集
        /// </summary>
        行政_报表开发者_数据集 = 121,
        /// <summary>
        /// 查询管理
        /// </summary>
        行政_报表开发者_查询管理 = 122,
        /// <summary>
        /// 默认报表
        /// </summary>
        行政_报表开发者_默认报表 = 123,
        /// <summary>
        /// 查看微信发送回馈
        /// </summary>
        媒体_媒体用户_查看微信发送回馈 = 124,
        /// <summary>
        /// 查看微信发送日志
        /// </summary>
        媒体_媒体用户_查看微信发送日志 = 125,
        /// <summary>
        /// 查看正在发送微信
        /// </summary>
        媒体_媒体用户_查看正在发送微信 = 126,
        /// <summary>
        /// 微信优惠券管理
        /// </summary>
        媒体_媒体管理员_微信优惠券管理 = 127,
        /// <summary>
        /// 微信图文管理
        /// </summary>
        媒体_媒体管理员_微信图文管理 = 128,
        /// <summary>
        /// 微信基础设置
        /// </summary>
        媒体_媒体管理员_微信基础设置 = 129,
        /// <summary>
        /// 微信扫生二维码
        /// </summary>
        媒体_媒体管理员_微信扫生二维码 = 130,
        /// <summary>
        /// 微信普通二维码
        /// </summary>
        媒体_媒体管理员_微信普通二维码 = 131,
        /// <summary>
        /// 微信消息模板
        /// </summary>
        媒体_媒体管理员_微信消息模板 = 132,
        /// <summary>
        /// 微信端广告板
        /// </summary>
        媒体_媒体管理员_微信端广告板 = 133,
        /// <summary>
        /// 微信签到设置
        /// </summary>
        媒体_媒体管理员_微信签到设置 = 134,
        /// <summary>
        /// 微信绑定管理
        /// </summary>
        媒体_媒体管理员_微信绑定管理 = 135,
        /// <summary>
        /// 手机短信管理
        /// </summary>
        媒体_媒体管理员_手机短信管理 = 136,
        /// <summary>
        /// 查看微信发送回馈
        /// </summary>
        媒体_媒体管理员_查看微信发送回馈 = 137,
        /// <summary>
        /// 查看微信发送日志
        /// </summary>
        媒体_媒体管理员_查看微信发送日志 = 138,
        /// <summary>
        /// 查看正在发送微信
        /// </summary>
        媒体_媒体管理员_查看正在发送微信 = 139,
        /// <summary>
        /// 系统公告管理
        /// </summary>
        媒体_媒体管理员_系统公告管理 = 140,
        /// <summary>
        /// 发送短信给员工
        /// </summary>
        短信_短信用户_发送短信给员工 = 141,
        /// <summary>
        /// 发送短信给学员
        /// </summary>
        短信_短信用户_发送短信给学员 = 142,
        /// <summary>
        /// 查看发送失败的短信
        /// </summary>
        短信_短信用户_查看发送失败的短信 = 143,
        /// <summary>
        /// 查看正在发送短信
        /// </summary>
        短信_短信用户_查看正在发送短信 = 144,
        /// <summary>
        /// 查看发送失败的短信
        /// </summary>
        短信_短信管理员_查看发送失败的短信 = 145,
        /// <summary>
        /// 查看发送成功的短信
        /// </summary>
        短信_短信管理员_查看发送成功的短信 = 146,
        /// <summary>
        /// 短信事件设置
        /// </summary>
        短信_短信管理员_短信事件设置 = 147,
        /// <summary>
        /// 其它收费
        /// </summary>
        系统_系统管理员_其它收费 = 148,
        /// <summary>
        /// 基础参数
        /// </summary>
        系统_系统管理员_基础参数 = 149,
        /// <summary>
        /// 字典设置
        /// </summary>
        系统_系统管理员_字典设置 = 150,
        /// <summary>
        /// 安全策略
        /// </summary>
        系统_系统管理员_安全策略 = 151,
        /// <summary>
        /// 微信管理
        /// </summary>
        系统_系统管理员_微信管理 = 152,
        /// <summary>
        /// 收费方式
        /// </summary>
        系统_系统管理员_收费方式 = 153,
        /// <summary>
        /// 收费项设置
        /// </summary>
        系统_系统管理员_收费项设置 = 154,
        /// <summary>
        /// 数据备份
        /// </summary>
        系统_系统管理员_数据备份 = 155,
        /// <summary>
        /// 数据管理
        /// </summary>
        系统_系统管理员_数据管理 = 156,
        /// <summary>
        /// 校区管理
        /// </summary>
        系统_系统管理员_校区管理 = 157,
        /// <summary>
        /// 正式学员数据导入
        /// </summary>
        系统_系统管理员_正式学员数据导入 = 158,
        /// <summary>
        /// 潜在学员数据导入
        /// </summary>
        系统_系统管理员_潜在学员数据导入 = 159,
        /// <summary>
        /// 用户管理
        /// </summary>
        系统_系统管理员_用户管理 = 160,
        /// <summary>
        /// 管理员工具
        /// </summary>
        系统_系统管理员_管理员工具 = 161,
        /// <summary>
        /// 系统信息
        /// </summary>
        系统_系统管理员_系统信息 = 162,
        /// <summary>
        /// 系统提醒
        /// </summary>
        系统_系统管理员_系统提醒 = 163,
        /// <summary>
        /// 系统清理
        /// </summary>
        系统_系统管理员_系统清理 = 164,
        /// <summary>
        /// 自定义字段管理
        /// </summary>
        系统_系统管理员_自定义字段管理 = 165,
        /// <summary>
        /// 评价老师管理
        /// </summary>
        系统_系统管理员_评价老师管理 = 166,
        /// <summary>
        /// 课程管理
        /// </summary>
        系统_系统管理员_课程管理 = 167,
        /// <summary>
        /// 允许API调用
        /// </summary>
        其它_普通用户_允许API调用 = 168,
        /// <summary>
        /// 允许修改录入日期
        /// </summary>
        其它_普通用户_允许修改录入日期 = 169,
        /// <summary>
        /// 密码修改
        /// </summary>
        其它_普通用户_密码修改 = 170,
        /// <summary>
        /// 帐号修改
        /// </summary>
        其它_普通用户_帐号修改 = 171,
        /// <summary>
        /// 打印文件
        /// </summary>
        其它_普通用户_打印文件 = 172,
        /// <summary>
        /// 查询分析
        /// </summary>
        其它_普通用户_查询分析 = 173,
    }

    /// <summary>
    /// 页面所属模块（地址参数 module 的值：教务页转去的页面带 1、财务页带 2、老师页带 3，学员控制面板缺省 0 为客服，班级控制面板缺省 1 为教务）
    /// </summary>
    public enum ModuleType
    {
        /// <summary>
        /// 前台（咨询报名）
        /// </summary>
        Register = 0,
        /// <summary>
        /// 老师
        /// </summary>
        Teacher = 3,
        /// <summary>
        /// 教务
        /// </summary>
        Affairs = 1,
        /// <summary>
        /// 财务
        /// </summary>
        Finance = 2,
        /// <summary>
        /// 学员
        /// </summary>
        Student = 5
    }

    /// <summary>
    /// 权限数据：权限、权限组、角色表，用户权限的计算与缓存，左侧菜单
    /// </summary>
    public class PurviewData
    {
        #region 权限表

        /// <summary>
        /// 权限表（PurviewID, PurviewName, PurviewGroupID, RoleID, Orders, SimpleClose）
        /// </summary>
        public DataTable GetPurview()
        {
            return pi.db.getDT("select * from Purview order by PurviewID");
        }

        /// <summary>
        /// 权限组表（PurviewGroupID, PurviewGroupName, Orders, SimpleClose）
        /// </summary>
        public DataTable GetPurviewGroup()
        {
            return pi.db.getDT("select * from PurviewGroup order by PurviewGroupID");
        }

        /// <summary>
        /// 角色表（RoleID, RoleName, PurviewGroupID, Orders, SimpleClose）
        /// </summary>
        public DataTable GetRole()
        {
            return pi.db.getDT("select * from Role order by RoleID");
        }

        #endregion

        #region 用户权限

        /// <summary>
        /// 用户在所有校区的权限（合并其全部用户组），带缓存
        /// </summary>
        public static UserPurview GetPurviewCache(int UserID)
        {
            return GetPurviewCache(UserID, 0);
        }

        /// <summary>
        /// 用户在某校区的权限，带缓存。SchoolID 为 0 时合并全部用户组，否则只合并全局（校区 0）与该校区的用户组
        /// </summary>
        public static UserPurview GetPurviewCache(int UserID, int SchoolID)
        {
            string key = "caPurview" + UserID + "_" + SchoolID + swq.Partition;
            UserPurview up = HttpRuntime.Cache[key] as UserPurview;
            if (up == null)
            {
                up = GetPurview(UserID, SchoolID);
                HttpRuntime.Cache.Insert(key, up, null, DateTime.Now.AddMinutes(20), Cache.NoSlidingExpiration);
            }
            return up;
        }

        /// <summary>
        /// 由 GroupUsers 与 UserGroup 计算用户权限：各组的标志串按位取“或”
        /// </summary>
        private static UserPurview GetPurview(int UserID, int SchoolID)
        {
            UserPurview up = new UserPurview();
            up.UserGroup = new StringID();
            up.Purview = new StringID();
            up.PurviewGroup = new StringID();
            up.PurviewRole = new StringID();
            up.GroupNames = "";

            using (OleDbConnection Conn = new OleDbConnection(db.ConnectionString))
            {
                Conn.Open();
                OleDbCommand Comm = new OleDbCommand();
                Comm.Connection = Conn;
                Comm.CommandText = "select GroupUsers.SchoolID, UserGroup.UserGroupID, UserGroup.UserGroupName, UserGroup.Purview, UserGroup.PurviewGroup, UserGroup.PurviewRole " +
                    "from GroupUsers, UserGroup where GroupUsers.UserGroupID = UserGroup.UserGroupID and GroupUsers.UserID = @UserID order by UserGroup.Orders";
                Comm.Parameters.Add("@UserID", OleDbType.Integer).Value = UserID;
                OleDbDataAdapter dap = new OleDbDataAdapter(Comm);
                DataTable dt = new DataTable();
                dap.Fill(dt);

                foreach (DataRow dr in dt.Rows)
                {
                    int sid = Convert.ToInt32(dr["SchoolID"]);
                    if (!up.ReadSchools.Items.Contains(sid)) up.ReadSchools.Items.Add(sid);
                    if (SchoolID > 0 && sid != 0 && sid != SchoolID) continue;

                    int gid = Convert.ToInt32(dr["UserGroupID"]);
                    if (!up.UserGroup.Items.Contains(gid))
                    {
                        up.UserGroup.Items.Add(gid);
                        up.GroupNames += (up.GroupNames == "" ? "" : ",") + dr["UserGroupName"].ToString();
                    }
                    Merge(up.Purview, dr["Purview"].ToString());
                    Merge(up.PurviewGroup, dr["PurviewGroup"].ToString());
                    Merge(up.PurviewRole, dr["PurviewRole"].ToString());
                }

                Comm.CommandText = "select Password, Phone from Users where UserID = @UserID";
                DataTable u = new DataTable();
                dap.Fill(u);
                if (u.Rows.Count > 0)
                {
                    up.Password = u.Rows[0]["Password"].ToString();
                    up.mobile = u.Rows[0]["Phone"].ToString();
                }
            }
            return up;
        }

        /// <summary>
        /// 把以“|”分隔的 0/1 标志串按位并入
        /// </summary>
        private static void Merge(StringID target, string flags)
        {
            if (string.IsNullOrEmpty(flags)) return;
            string[] fs = flags.Split('|');
            for (int i = 0; i < fs.Length; i++)
            {
                int v = fs[i].Trim() == "1" ? 1 : 0;
                if (i < target.Items.Count)
                {
                    if (v == 1) target.Items[i] = 1;
                }
                else
                {
                    target.Items.Add(v);
                }
            }
        }

        /// <summary>
        /// 清除用户权限缓存；UserID 小于 0 时清除全部用户的
        /// </summary>
        internal static void RemoveCache(int UserID)
        {
            string prefix = UserID < 0 ? "caPurview" : "caPurview" + UserID + "_";
            List<string> keys = new List<string>();
            foreach (System.Collections.DictionaryEntry de in HttpRuntime.Cache)
            {
                string k = de.Key.ToString();
                if (k.StartsWith(prefix) && k.EndsWith(swq.Partition)) keys.Add(k);
            }
            foreach (string k in keys) HttpRuntime.Cache.Remove(k);
        }

        #endregion

        #region 简易模式关闭的模块、角色、权限

        /// <summary>
        /// 简易模式下关闭的模块
        /// </summary>
        public static List<PurviewGroup> close_Module()
        {
            List<PurviewGroup> r = new List<PurviewGroup>();
            foreach (DataRow dr in pi.db.getDT("select PurviewGroupID from PurviewGroup where SimpleClose = 1").Rows) r.Add((PurviewGroup)Convert.ToInt32(dr[0]));
            return r;
        }

        /// <summary>
        /// 简易模式下关闭的角色
        /// </summary>
        public static List<PurviewRole> close_Role()
        {
            List<PurviewRole> r = new List<PurviewRole>();
            foreach (DataRow dr in pi.db.getDT("select RoleID from Role where SimpleClose = 1").Rows) r.Add((PurviewRole)Convert.ToInt32(dr[0]));
            return r;
        }

        /// <summary>
        /// 简易模式下关闭的权限
        /// </summary>
        public static List<Purviews> close_Purview()
        {
            List<Purviews> r = new List<Purviews>();
            foreach (DataRow dr in pi.db.getDT("select PurviewID from Purview where SimpleClose = 1").Rows) r.Add((Purviews)Convert.ToInt32(dr[0]));
            return r;
        }

        #endregion

        #region 菜单

        /// <summary>
        /// 用户可见的菜单（ID, parentid, Name, Url, Target, SelectAction, PurviewGroupID）：
        /// 不要求权限（PurviewID 为 0）或用户有其权限的项
        /// </summary>
        public static DataTable GetTreeView(swq.UserInfo ui)
        {
            DataTable dt = pi.db.getDT("select ID, parentid, Name, Url, Target, SelectAction, PurviewGroupID, PurviewID from Menu order by Orders, ID");
            StringID p = ui.PurviewInfo.Purview;
            for (int i = dt.Rows.Count - 1; i >= 0; i--)
            {
                int pid = Convert.ToInt32(dt.Rows[i]["PurviewID"]);
                if (pid > 0 && !(pid <= p.Items.Count && p.Items[pid - 1] == 1))
                {
                    dt.Rows.RemoveAt(i);
                }
            }
            return dt;
        }

        /// <summary>
        /// 去掉用户没有的权限组（顶层菜单项）
        /// </summary>
        public static void HidePurviewGroup(DataTable treeView, StringID purviewGroup)
        {
            for (int i = treeView.Rows.Count - 1; i >= 0; i--)
            {
                DataRow dr = treeView.Rows[i];
                int gid = Convert.ToInt32(dr["PurviewGroupID"]);
                if (Convert.ToInt32(dr["parentid"]) == 0 && gid > 0 && !(gid <= purviewGroup.Items.Count && purviewGroup.Items[gid - 1] == 1))
                {
                    treeView.Rows.RemoveAt(i);
                }
            }
        }

        #endregion
    }
}
