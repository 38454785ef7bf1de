/*
 * Builds ResponseInfo error objects and their JSON text, and checks an API access token against
 * the configured key. Success is reported as errcode 0 with "ok", so callers test errcode instead
 * of catching exceptions.
 */
using System;

namespace VELLEREN
{
    /// <summary>
    /// JSON 接口的帮助类。GetJson、GetResponseValue、PostData 与返回信息基类 ResponseInfo 由 weixinAPI 继承而来。
    /// </summary>
    public class JsonTools : weixinAPI
    {
        /// <summary>
        /// 错误返回信息
        /// </summary>
        public static ResponseInfo GetError(int errcode, string errmsg)
        {
            ResponseInfo ri = new ResponseInfo();
            ri.errcode = errcode;
            ri.errmsg = errmsg;
            return ri;
        }

        /// <summary>
        /// 错误返回信息（错误编号取枚举值）
        /// </summary>
        public static ResponseInfo GetError(Enum errcode, string errmsg)
        {
            // Convert.ToInt32 takes the enum's underlying numeric value as the error code.
            return GetError(Convert.ToInt32(errcode), errmsg);
        }

        /// <summary>
        /// 错误返回信息的 JSON
        /// </summary>
        public static string GetErrorJson(int errcode, string errmsg)
        {
            return GetJson(GetError(errcode, errmsg));
        }

        /// <summary>
        /// 验证接口访问密钥（access_token 须等于设置 AccessTokenKey，且该设置不为空）
        /// </summary>
        public static ResponseInfo VAccessToken(string access_token)
        {
            string key = swq.AccessTokenKey;
            // An empty AccessTokenKey rejects every token, so the API stays closed until a key is
            // set.
            if (string.IsNullOrEmpty(key) || string.IsNullOrEmpty(access_token) || access_token != key)
            {
                return GetError(40001, "access_token 无效。");
            }
            return GetError(0, "ok");
        }
    }
}
