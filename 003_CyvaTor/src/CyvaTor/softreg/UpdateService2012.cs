/*
 * SOAP client for the update service with three operations: license lookup, the list of newer
 * service packs, and writing an update log entry. Each method passes its arguments by position to
 * Invoke under the operation name. The order in each object array must therefore match the
 * parameter order of the service operation.
 */
using System;
using System.Data;
using System.Web.Services;
using System.Web.Services.Protocols;

namespace CyvaTor.softreg
{
    /// <summary>
    /// 官方更新服务（UpdateService2012）的 SOAP 客户端；地址由 Url 指定（swq.DefaultUrl）
    /// </summary>
    [WebServiceBinding(Name = "UpdateService2012Soap", Namespace = "http://tempuri.org/")]
    public class UpdateService2012 : SoapHttpClientProtocol
    {
        /// <summary>
        /// 授权信息：有记录（SN、VersionTypeID、Session、SchoolCount）即为注册用户
        /// </summary>
        [SoapDocumentMethod("http://tempuri.org/GetLicenseInfo", RequestNamespace = "http://tempuri.org/", ResponseNamespace = "http://tempuri.org/")]
        public DataSet GetLicenseInfo(string softName, int mostlyVersion, decimal version, int macHash)
        {
            // Invoke returns the response values in an array, and the first element is the
            // operation's return value. It is cast to DataSet here, so a response of another type
            // throws InvalidCastException.
            object[] results = Invoke("GetLicenseInfo", new object[] { softName, mostlyVersion, version, macHash });
            return (DataSet)results[0];
        }

        /// <summary>
        /// 比 version 新的补丁包（SPackID、Version、Grade、DateAndTime、Remark、Path、MostlyVersion、Session、VersionTypeID、SN）
        /// </summary>
        [SoapDocumentMethod("http://tempuri.org/GetServicePack2", RequestNamespace = "http://tempuri.org/", ResponseNamespace = "http://tempuri.org/")]
        public DataSet GetServicePack2(string softName, int mostlyVersion, int versionTypeID, decimal version, int macHash, string lastVersionDate)
        {
            object[] results = Invoke("GetServicePack2", new object[] { softName, mostlyVersion, versionTypeID, version, macHash, lastVersionDate });
            return (DataSet)results[0];
        }

        /// <summary>
        /// 记录一次更新：本机、网卡、产品与处理器
        /// </summary>
        [SoapDocumentMethod("http://tempuri.org/InsertUpdateLog", RequestNamespace = "http://tempuri.org/", ResponseNamespace = "http://tempuri.org/")]
        public void InsertUpdateLog(string systemName, string adapterName, string macAddress, int macHash, string pnpDeviceID, string netConnectionID, int index, string softName, string versionID, string versionTypeID, string cpuID, string cpuName, int isReg)
        {
            // This operation has no return value, so the result array is ignored. A fault from the
            // service still surfaces as an exception from Invoke.
            Invoke("InsertUpdateLog", new object[] { systemName, adapterName, macAddress, macHash, pnpDeviceID, netConnectionID, index, softName, versionID, versionTypeID, cpuID, cpuName, isReg });
        }
    }
}
