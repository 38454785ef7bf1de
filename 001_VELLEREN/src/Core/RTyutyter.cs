using System;
using System.Collections.Generic;
using System.Net.NetworkInformation;
using System.Web;

namespace VELLEREN
{
    /// <summary>
    /// 授权状态（由 Chl 构造并读取）：本机的 MAC 地址与机器码、配置中的序列号列表，以及版本与人数上限。
    /// 源码中没有序列号算法，这里不生成也不认可任何序列号：Physical 为 false，IsSN 为 false，
    /// 版本为试用版（VersionTypeID 0），学员与班级上限取试用版的 15 人与 5 个班。
    /// 配置中的 VersionTypeID 与 SchoolCount 只被记下，不抬高版本或上限。
    /// </summary>
    public class RTyutyter
    {
        #region 字段

        private int _cType;
        private int _RegType;
        private bool _IsPort;
        private string _SN;
        private int _SchoolCount;
        private int _ConfigVersionTypeID;
        private string _MacAddress = "";
        private int _MacCode = 0;
        private List<string> _Sns = new List<string>();

        #endregion

        /// <summary>
        /// 授权状态
        /// </summary>
        /// <param name="cType">数据库类型：8 Access，9 SQL Server</param>
        /// <param name="RegType">注册方式（1 为绑定本机）</param>
        /// <param name="IsPort">主机地址是否带端口</param>
        /// <param name="SN">序列号，多个以逗号分隔</param>
        /// <param name="VersionTypeID">配置中的版本编号</param>
        /// <param name="SchoolCount">授权校区数</param>
        public RTyutyter(int cType, int RegType, bool IsPort, string SN, int VersionTypeID, int SchoolCount)
        {
            _cType = cType;
            _RegType = RegType;
            _IsPort = IsPort;
            _SN = SN ?? "";
            _ConfigVersionTypeID = VersionTypeID;
            _SchoolCount = SchoolCount;

            foreach (string s in _SN.Split(new char[] { ',', ';', '|' }, StringSplitOptions.RemoveEmptyEntries))
            {
                _Sns.Add(s.Trim().ToUpper());
            }

            foreach (NetworkInterface ni in NetworkInterface.GetAllNetworkInterfaces())
            {
                if (ni.NetworkInterfaceType == NetworkInterfaceType.Loopback) continue;
                byte[] b = ni.GetPhysicalAddress().GetAddressBytes();
                if (b.Length == 0) continue;
                _MacAddress = BitConverter.ToString(b);
                int code = 0;
                foreach (byte x in b)
                {
                    code = (code * 31 + x) % 100000000;
                }
                _MacCode = code;
                break;
            }
        }

        #region 机器与主机

        /// <summary>
        /// 服务器名
        /// </summary>
        public string Host
        {
            get
            {
                HttpContext c = HttpContext.Current;
                return c != null ? c.Request.Url.Host : System.Net.Dns.GetHostName();
            }
        }

        /// <summary>
        /// 服务器名与端口
        /// </summary>
        public string HostAndPort
        {
            get
            {
                HttpContext c = HttpContext.Current;
                return c != null ? c.Request.Url.Authority : System.Net.Dns.GetHostName();
            }
        }

        /// <summary>
        /// 本机第一块网卡的 MAC 地址
        /// </summary>
        public string MacAddress
        {
            get { return _MacAddress; }
        }

        /// <summary>
        /// 机器码（由 MAC 地址算出，注册时提供给厂商）
        /// </summary>
        public int MacCode
        {
            get { return _MacCode; }
        }

        #endregion

        #region 序列号

        /// <summary>
        /// 配置中的序列号（大写）
        /// </summary>
        public List<string> Sns
        {
            get { return _Sns; }
        }

        /// <summary>
        /// 能否按本机核对序列号。序列号算法不在源码中，故为 false
        /// </summary>
        public bool Physical
        {
            get { return false; }
        }

        /// <summary>
        /// 按机器码得出的序列号。算法不在源码中，返回空串，不与任何序列号相符
        /// </summary>
        public string GetSN(int code)
        {
            return "";
        }

        /// <summary>
        /// 序列号是否有效：始终为 false
        /// </summary>
        public bool IsSN
        {
            get { return false; }
        }

        /// <summary>
        /// 授权有效期：未注册为 0
        /// </summary>
        public object AvailableDate
        {
            get { return 0; }
        }

        #endregion

        #region 版本与上限

        /// <summary>
        /// 版本编号：无有效序列号时为 0（试用版）
        /// </summary>
        public int VersionTypeID
        {
            get { return IsSN ? _ConfigVersionTypeID : 0; }
        }

        /// <summary>
        /// 学员最大数量：试用版 15 人
        /// </summary>
        public int MaxStudentCount
        {
            get { return 15; }
        }

        /// <summary>
        /// 班级最大数量：试用版 5 个班
        /// </summary>
        public int MaxClassCount
        {
            get { return 5; }
        }

        #endregion
    }
}
