/*
 * Turns a CookieContainer into Base64 text of its binary-serialized form and back, so a cookie
 * session can be stored as a string. Deserialization goes through a nested binder that admits only
 * primitives, object, string, DateTime, Uri, Version, arrays of allowed types, and non-generic
 * types of the System.Net or System.Collections namespaces from the core or cookie assemblies. Any
 * other type name makes Deserialize throw a SerializationException.
 */
using System;
using System.IO;
using System.Net;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;

namespace VELLEREN
{
    public class CookieContainerSerialize
    {

        #region Cookie操作方法

        /// <summary>
        /// 把CookieContainer变量序列化为Base64字符串,方便存储在数据库或Cookies之中
        /// </summary>
        /// <param name="cookies">需要序列化的CookieContainer变量</param>
        /// <returns>Base64字符串</returns>
        public static string ConvertString(CookieContainer cookies)
        {
            // A null container becomes an empty string, which GetCookieContainer turns back into a
            // new empty container.
            if (cookies == null)
                return "";
            else
            {
                System.IO.MemoryStream memoryStream = new System.IO.MemoryStream();
                memoryStream.Position = 0;

                System.Runtime.Serialization.Formatters.Binary.BinaryFormatter bf = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
                bf.Serialize(memoryStream, cookies);
                byte[] buf = memoryStream.ToArray();
                memoryStream.Close();
                string szCookie = Convert.ToBase64String(buf);

                return szCookie;
            }
        }

        /// <summary>
        /// 把Base64字符串还原为CookieContainer变量
        /// </summary>
        /// <param name="cookiesbase64">Base64字符串</param>
        /// <returns>CookieContainer变量</returns>
        public static System.Net.CookieContainer GetCookieContainer(string cookiesbase64)
        {
            // Null or empty input yields a fresh empty container, never null.
            if (string.IsNullOrEmpty(cookiesbase64))
                return new CookieContainer();
            else
            {
                byte[] buf = System.Convert.FromBase64String(cookiesbase64);
                System.IO.MemoryStream memoryStream = new System.IO.MemoryStream(buf);

                System.Runtime.Serialization.Formatters.Binary.BinaryFormatter bf = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
                // The binder is asked for every type named in the stream before any object of that
                // type is created.
                bf.Binder = new CookieTypeBinder();
                System.Net.CookieContainer cookies = (System.Net.CookieContainer)bf.Deserialize(memoryStream);

                return cookies;
            }
        }

        #endregion

        /// <summary>
        /// 反序列化时只允许Cookie相关的类型
        /// </summary>
        private sealed class CookieTypeBinder : SerializationBinder
        {
            public override Type BindToType(string assemblyName, string typeName)
            {
                // throwOnError false makes an unknown name return null, so it ends in the same
                // exception as a disallowed type.
                Type type = Type.GetType(typeName + ", " + assemblyName, false);
                if (type != null && IsAllowed(type))
                    return type;
                throw new SerializationException("不允许反序列化的类型: " + typeName);
            }

            private static bool IsAllowed(Type type)
            {
                // Arrays are judged by element type: Cookie[] passes because Cookie lives in
                // System.Net in the CookieContainer assembly.
                if (type.IsArray)
                    return IsAllowed(type.GetElementType());
                if (type.IsPrimitive || type == typeof(object) || type == typeof(string) || type == typeof(DateTime) || type == typeof(Uri) || type == typeof(Version))
                    return true;
                if (type.IsGenericType)
                    return false;
                if (type.Assembly != typeof(object).Assembly && type.Assembly != typeof(CookieContainer).Assembly)
                    return false;
                return type.Namespace == "System.Net" || type.Namespace == "System.Collections";
            }
        }
    }
}
