/*
 * Wraps the WeChat server API: it gets and caches the server access token, sends template
 * messages, exchanges web-authorization codes, and reads user info, menus, media, material and
 * templates. Most calls first ask GetCacheAccessToken for the token held in HttpRuntime.Cache
 * under caAccessToken, build the endpoint URL, and go through GetData (GET) or PostData (POST).
 * Both helpers pass the host through ServerUrl and return an errcode -1 JSON from ErrorJson on any
 * exception instead of throwing. GetResponseValue or a dedicated deserializer then maps the reply
 * text onto a typed result. Template message bodies are either serialized from MBMsg.Info or
 * hand-built by GetMsgJson when keywords carry datatype and num, and GetMsgText renders the same
 * keywords as readable text. Binding lookups read OpenIDs from the database and record the result
 * on the student or user row.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using System.Web;
using System.IO;
using System.IO.Compression;
using System.Net;

namespace VELLEREN
{
    /// <summary>
    /// Every method is static except OAuth.ConvertUserid and OAuth.GetConvertUseridValue. The
    /// nested classes group the reply shapes and calls for each API area.
    /// </summary>
    public class weixinAPI
    {
        /// <summary>
        /// Read from swq once, when the type initializes. GetCacheAccessToken uses these fields,
        /// but OAuth.GetCodeInfo reads swq.wx_appid and swq.wx_secret directly. Reassigning these
        /// public fields therefore changes the token request but not the code exchange.
        /// </summary>
        static public string appid = swq.wx_appid;
        static public string secret = swq.wx_secret;
        /// <summary>
        /// Token lifetime in seconds. The same 7000 sets both the cache entry's absolute expiry and
        /// the expires_in text stamped on the token.
        /// </summary>
        static public int expires = 7000;
        /// <summary>
        /// 获取响应值
        /// </summary>
        /// <param name="json"></param>
        /// <param name="obj"></param>
        /// <returns></returns>
        public static object GetResponseValue(string json, object obj)
        {
            // obj only supplies the target type: the JSON is read into a new instance of
            // obj.GetType() and obj itself is not filled, so callers pass a fresh empty object and
            // cast the result. Empty json yields null, and non-JSON text throws from the reader
            // because nothing here catches it. ErrorJson's {"errcode":-1,"errmsg":...} maps onto
            // any ResponseInfo subclass as errcode -1. Members the target type lacks are ignored,
            // which is the default Newtonsoft behaviour.
            JsonSerializer js = new JsonSerializer();
            StringWriter sw = new StringWriter();
            js.Serialize(new JsonTextWriter(sw), obj);
            StringReader sr = new StringReader(json);
            return js.Deserialize(new JsonTextReader(sr), obj.GetType());
        }
        /// <summary>
        /// 清除AccessToken缓存
        /// </summary>
        public static void ClearCacheAccessToken()
        {
            // Once the entry is removed, the next GetCacheAccessToken call requests a new token
            // from the server. The caTicketInfo entry is cleared in the same step.
            HttpRuntime.Cache.Remove("caAccessToken");
            HttpRuntime.Cache.Remove("caTicketInfo");
        }
        /// <summary>
        /// 获取字符串的AccessToken更新记录表
        /// </summary>
        /// <returns></returns>
        public static AccessToken GetCacheAccessToken()
        {
            string caName = "caAccessToken";
            AccessToken accessToken = null;

            try
            {
                // A cached token is returned without looking at its expires_in text. Freshness
                // depends only on the cache entry's absolute expiry.
                if (HttpRuntime.Cache[caName] is AccessToken)
                {
                    return (AccessToken)HttpRuntime.Cache[caName];
                } 
                else
                {
                    // On a network failure GetData returns ErrorJson text instead of throwing.
                    // That text parses to an AccessToken whose access_token is null, so the flow
                    // reaches the logging branch below rather than the catch.
                    string url = string.Format("https://api.weixin.qq.com/cgi-bin/token?grant_type=client_credential&appid={0}&secret={1}", appid, secret);
                    string content = GetData(url, "mt_weixin");
                    accessToken = GetAccessToken(content);
                    // The server's expires_in, a duration in seconds, is overwritten with the
                    // local time expires seconds from now, as text. For example, with expires 7000
                    // the value is the time about 1 hour 57 minutes ahead.
                    accessToken.expires_in = cDateTime.Now.AddSeconds(expires).ToString();
                    // Only a token with a non-empty access_token is cached. A failed one is logged
                    // with the raw reply and still returned, so callers get an object with an
                    // empty access_token, and the next call asks the server again.
                    if (string.IsNullOrEmpty(accessToken.access_token))
                    {
                        swq.Web.SetLog("获取accessToken失败："+ content);
                    }
                    else
                    {
                        // No sliding window: reads do not extend the entry, so it is dropped
                        // exactly expires seconds after insertion, whatever the traffic.
                        HttpRuntime.Cache.Insert(caName, accessToken, null, DateTime.Now.AddSeconds(expires), System.Web.Caching.Cache.NoSlidingExpiration);
                    }
                    return accessToken;
                }
            }
            catch
            {
                // Any exception returns null here. A non-JSON body makes parsing throw. An empty
                // body parses to null, which then throws when expires_in is set.
                return accessToken;
            }
        }

        /// <summary>
        /// 获取AccessToken
        /// </summary>
        /// <param name="content"></param>
        /// <returns></returns>
        public static AccessToken GetAccessToken(string content)
        {
            AccessToken accessToken = new AccessToken();
            JsonSerializer js = new JsonSerializer();
            StringWriter sw = new StringWriter();
            js.Serialize(new JsonTextWriter(sw), accessToken);

            StringReader sr = new StringReader(content);
            // Maps a token reply onto AccessToken. An error reply has no access_token member and
            // gives an object whose access_token is null; empty content gives null.
            AccessToken eo = (AccessToken)js.Deserialize(new JsonTextReader(sr), typeof(AccessToken));
            return eo;
        }
        /// <summary>
        /// 获取JSON字符串
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public static string GetJson(object obj)
        {
            // Serializes with default Newtonsoft settings, so the output is compact and null
            // properties are written as null. PublicJson, ErrorJson, ConvertOpenid and
            // ConvertUserid build their text through it.
            JsonSerializer jss = new JsonSerializer();
            StringWriter sw = new StringWriter();
            jss.Serialize(new JsonTextWriter(sw), obj);
            string json = sw.GetStringBuilder().ToString();
            return json;
        }

        /// <summary>
        /// 获取信息JSON字符串
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public static string GetMsgJson(MBMsg.Info obj)
        {
            // Builds a template-message body for templates whose keywords are named by type and
            // index. The hand-built form is used when at least one of keyword1 to keyword5 has
            // both datatype and num set; otherwise the whole Info object is serialized. In the
            // hand-built form only the keywords go into data: first, remark, topcolor and content
            // are left out, and page is always the literal index.
            string json = "";
            bool isok = false;
            // One complete keyword is enough to choose the hand-built form. Each keyword is then
            // judged separately below, by datatype alone.
            if (obj.data.keyword1 != null)
            {
                if (!string.IsNullOrEmpty(obj.data.keyword1.datatype) && !string.IsNullOrEmpty(obj.data.keyword1.num))
                {
                    isok = true;
                }
            }
            if (obj.data.keyword2 != null)
            {
                if (!string.IsNullOrEmpty(obj.data.keyword2.datatype) && !string.IsNullOrEmpty(obj.data.keyword2.num))
                {
                    isok = true;
                }
            }
            if (obj.data.keyword3 != null)
            {
                if (!string.IsNullOrEmpty(obj.data.keyword3.datatype) && !string.IsNullOrEmpty(obj.data.keyword3.num))
                {
                    isok = true;
                }
            }
            if (obj.data.keyword4 != null)
            {
                if (!string.IsNullOrEmpty(obj.data.keyword4.datatype) && !string.IsNullOrEmpty(obj.data.keyword4.num))
                {
                    isok = true;
                }
            }
            if (obj.data.keyword5 != null)
            {
                if (!string.IsNullOrEmpty(obj.data.keyword5.datatype) && !string.IsNullOrEmpty(obj.data.keyword5.num))
                {
                    isok = true;
                }
            }
            if (isok)
            {
                string key1 = "";
                string key2 = "";
                string key3 = "";
                string key4 = "";
                string key5 = "";
                // Each non-null keyword whose datatype is not the empty string becomes one data
                // member, named datatype followed by num. Example: datatype thing, num 1 and value
                // Room 3 give "thing1":{ "value":"Room 3"}.
                if (obj.data.keyword1!=null)
                {
                    if (obj.data.keyword1.datatype != "")
                    {
                        // DefValue rewrites the caller's keyword value in place. It must run
                        // before the escaping on the next line, because it turns a null value into
                        // an empty string or a single space, so Replace is never called on null.
                        obj.data.keyword1.value = DefValue(obj.data.keyword1.datatype, obj.data.keyword1.value);
                        // Each double quote in the value is prefixed with a backslash so the value
                        // stays a single JSON string.
                        key1 = string.Format("\"{0}{1}\":{{ \"value\":\"{2}\"}}", obj.data.keyword1.datatype, obj.data.keyword1.num, obj.data.keyword1.value.Replace("\"", "\\\""));
                    }
                }
                if (obj.data.keyword2 != null)
                {
                    if (obj.data.keyword2.datatype != "")
                    {
                        obj.data.keyword2.value = DefValue(obj.data.keyword2.datatype, obj.data.keyword2.value);
                        key2 = string.Format("\"{0}{1}\":{{ \"value\":\"{2}\"}}", obj.data.keyword2.datatype, obj.data.keyword2.num, obj.data.keyword2.value.Replace("\"", "\\\""));
                    }
                }
                if (obj.data.keyword3 != null)
                {
                    if (obj.data.keyword3.datatype != "")
                    {
                        obj.data.keyword3.value = DefValue(obj.data.keyword3.datatype, obj.data.keyword3.value);
                        key3 = string.Format("\"{0}{1}\":{{ \"value\":\"{2}\"}}", obj.data.keyword3.datatype, obj.data.keyword3.num, obj.data.keyword3.value.Replace("\"", "\\\""));
                    }
                }
                if (obj.data.keyword4 != null)
                {
                    if (obj.data.keyword4.datatype != "")
                    {
                        obj.data.keyword4.value = DefValue(obj.data.keyword4.datatype, obj.data.keyword4.value);
                        key4 = string.Format("\"{0}{1}\":{{ \"value\":\"{2}\"}}", obj.data.keyword4.datatype, obj.data.keyword4.num, obj.data.keyword4.value.Replace("\"", "\\\""));
                    }
                }
                if (obj.data.keyword5 != null)
                {
                    if (obj.data.keyword5.datatype != "")
                    {
                        obj.data.keyword5.value = DefValue(obj.data.keyword5.datatype, obj.data.keyword5.value);
                        key5 = string.Format("\"{0}{1}\":{{ \"value\":\"{2}\"}}", obj.data.keyword5.datatype, obj.data.keyword5.num, obj.data.keyword5.value.Replace("\"", "\\\""));
                    }
                }
                // Keywords that produced no member are skipped, so gaps in the numbering leave no
                // empty entries. StringArr.Ids renders the collected members after the opening
                // data brace. The two closing braces then end data and the whole object.
                StringArr arr = new StringArr();
                if (key1 != "") arr.Items.Add(key1);
                if (key2 != "") arr.Items.Add(key2);
                if (key3 != "") arr.Items.Add(key3);
                if (key4 != "") arr.Items.Add(key4);
                if (key5 != "") arr.Items.Add(key5);
                // touser, template_id and url come from obj, while page is fixed to index whatever
                // obj.page holds. The text starts with a space and contains CRLF breaks and
                // indentation, which a JSON parser treats as whitespace.
                json = string.Format(" {{ \"touser\":\"{0}\",\r\n                                    \"template_id\":\"{1}\",\r\n                                    \"page\":\"{2}\",\r\n                                    \"url\":\"{3}\",\r\n                                    \"data\":{{", obj.touser, obj.template_id, "index",obj.url) + arr.Ids + "}}";
            }
            else
            {
                // Used when no keyword is complete. The object is serialized whole, so datatype,
                // num, content, page and every null member appear in the body as well.
                JsonSerializer jss = new JsonSerializer();
                StringWriter sw = new StringWriter();
                jss.Serialize(new JsonTextWriter(sw), obj);
                json = sw.GetStringBuilder().ToString();
            }
            return json;
        }

        public static string DefValue(string datatype, string value)
        {
            // Normalizes a keyword value for its datatype. A null or empty value becomes the empty
            // string for const and a single space for any other datatype, including a null
            // datatype, which reaches the default case.
            if (string.IsNullOrEmpty(value))
            {
                switch (datatype)
                {
                    case "const":
                        return "";
                    default:
                        return " ";
                }
            }
            switch (datatype)
            {
                // thing keeps at most 20 characters and character_string at most 32, counted in
                // UTF-16 code units. For example, a 25-character thing value comes back as its
                // first 20. Shorter values leave the switch and are returned unchanged.
                case "thing":
                    if (value.Length > 20) return value.Substring(0, 20); break;
                case "character_string":
                    if (value.Length > 32) return value.Substring(0, 32); break;
                case "time":
                    // A time value that IsTime rejects is replaced by the date from cDateTime.Now,
                    // in the current culture's short date pattern.
                    if (IsTime(value))
                    {
                        return value;
                    } else
                    {
                        return cDateTime.Now.ToString("d");
                    }
                // amount, const and any datatype not listed are returned unchanged.
                case "amount":
                    return value;
                case "const":
                    return value;
                default:
                    break;
            }
            return value;
        }

        public static bool IsTime(string value)
        {
            bool bl = true;

            return bl;
        }

        /// <summary>
        /// 获取信息JSON字符串,key值能为空
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public static string GetMsgJson2(MBMsg.Info obj)
        {
            string json = "";
            // Variant of GetMsgJson in which every non-null keyword becomes a member, even one
            // whose datatype or num is empty. Values do not pass through DefValue, so they are
            // neither truncated nor defaulted.
            bool isok = false;
            if (obj.data.keyword1 != null)
            {
                if (!string.IsNullOrEmpty(obj.data.keyword1.datatype) && !string.IsNullOrEmpty(obj.data.keyword1.num))
                {
                    isok = true;
                }
            }
            if (obj.data.keyword2 != null)
            {
                if (!string.IsNullOrEmpty(obj.data.keyword2.datatype) && !string.IsNullOrEmpty(obj.data.keyword2.num))
                {
                    isok = true;
                }
            }
            if (obj.data.keyword3 != null)
            {
                if (!string.IsNullOrEmpty(obj.data.keyword3.datatype) && !string.IsNullOrEmpty(obj.data.keyword3.num))
                {
                    isok = true;
                }
            }
            if (obj.data.keyword4 != null)
            {
                if (!string.IsNullOrEmpty(obj.data.keyword4.datatype) && !string.IsNullOrEmpty(obj.data.keyword4.num))
                {
                    isok = true;
                }
            }
            if (obj.data.keyword5 != null)
            {
                if (!string.IsNullOrEmpty(obj.data.keyword5.datatype) && !string.IsNullOrEmpty(obj.data.keyword5.num))
                {
                    isok = true;
                }
            }
            if (isok)
            {
                // A null keyword formats to an entry with empty name and value, and that string is
                // not added below. A non-null keyword must carry a non-null value, because Replace
                // is called on it directly. With datatype and num both null, the member name is
                // the empty string, as in "":{ "value":"x"}.
                string key1 = string.Format("\"{0}{1}\":{{ \"value\":\"{2}\"}}", obj.data.keyword1 == null ? "" : obj.data.keyword1.datatype, obj.data.keyword1 == null ? "" : obj.data.keyword1.num, obj.data.keyword1 == null ? "" : obj.data.keyword1.value.Replace("\"", "\\\""));
                string key2 = string.Format("\"{0}{1}\":{{ \"value\":\"{2}\"}}", obj.data.keyword2 == null ? "" : obj.data.keyword2.datatype, obj.data.keyword2 == null ? "" : obj.data.keyword2.num, obj.data.keyword2 == null ? "" : obj.data.keyword2.value.Replace("\"", "\\\""));
                string key3 = string.Format("\"{0}{1}\":{{ \"value\":\"{2}\"}}", obj.data.keyword3 == null ? "" : obj.data.keyword3.datatype, obj.data.keyword3 == null ? "" : obj.data.keyword3.num, obj.data.keyword3 == null ? "" : obj.data.keyword3.value.Replace("\"", "\\\""));
                string key4 = string.Format("\"{0}{1}\":{{ \"value\":\"{2}\"}}", obj.data.keyword4 == null ? "" : obj.data.keyword4.datatype, obj.data.keyword4 == null ? "" : obj.data.keyword4.num, obj.data.keyword4 == null ? "" : obj.data.keyword4.value.Replace("\"", "\\\""));
                string key5 = string.Format("\"{0}{1}\":{{ \"value\":\"{2}\"}}", obj.data.keyword5 == null ? "" : obj.data.keyword5.datatype, obj.data.keyword5 == null ? "" : obj.data.keyword5.num, obj.data.keyword5 == null ? "" : obj.data.keyword5.value.Replace("\"", "\\\""));
                StringArr arr = new StringArr();
                // Members are added on keyword presence alone, so two keywords without datatype
                // and num produce two members with the same empty name.
                if (obj.data.keyword1 != null) arr.Items.Add(key1);
                if (obj.data.keyword2 != null) arr.Items.Add(key2);
                if (obj.data.keyword3 != null) arr.Items.Add(key3);
                if (obj.data.keyword4 != null) arr.Items.Add(key4);
                if (obj.data.keyword5 != null) arr.Items.Add(key5);
                // The envelope is the same as in GetMsgJson: page is fixed to index, and first,
                // remark and topcolor are omitted.
                json = string.Format(" {{ \"touser\":\"{0}\",\r\n                                    \"template_id\":\"{1}\",\r\n                                    \"page\":\"{2}\",\r\n                                    \"url\":\"{3}\",\r\n                                    \"data\":{{", obj.touser, obj.template_id, "index",obj.url) + arr.Ids + "}}";
            }
            else
            {
                // With no complete keyword, the object is serialized in full, as in GetMsgJson's
                // fallback.
                JsonSerializer jss = new JsonSerializer();
                StringWriter sw = new StringWriter();
                jss.Serialize(new JsonTextWriter(sw), obj);
                json = sw.GetStringBuilder().ToString();
            }
            return json;
        }


        /// <summary>
        /// POST方式访问URL
        /// </summary>
        /// <param name="url"></param>
        /// <param name="encoding"></param>
        /// <param name="content"></param>
        /// <returns></returns>
        public static string PostData(string url, string encoding, string content)
        {
            string responseContent = "";
            try
            {
                // A null or empty url skips the request and returns the empty string, not error
                // JSON.
                if (!string.IsNullOrEmpty(url))
                {
                    HttpWebRequest httpWebRequest = (HttpWebRequest)HttpWebRequest.Create(ServerUrl(url));
                    httpWebRequest.Method = "POST";
                    httpWebRequest.ContentType = "application/x-www-form-urlencoded";
                    // A new CookieContainer on each call means no cookies carry over between
                    // requests.
                    CookieContainer _cookieContainer = new CookieContainer();
                    httpWebRequest.CookieContainer = _cookieContainer;
                    httpWebRequest.UserAgent = "MT_weixin";
                    // 10-second timeout, against 60 seconds in GetData. A timeout raises
                    // WebException, which the catch turns into error JSON.
                    httpWebRequest.Timeout = 10000;
                    // Formatting through {0} turns a null content into an empty body instead of
                    // throwing.
                    string postdata = string.Format("{0}", content);
                    // The encoding name sets both the request bytes and the decoding of the reply.
                    // An unknown name throws from GetEncoding and also ends in the catch.
                    byte[] data = System.Text.Encoding.GetEncoding(encoding).GetBytes(postdata);
                    // ContentLength is the encoded byte count, not the character count, and
                    // HttpWebRequest needs it before the request stream is opened. For example,
                    // two Chinese characters are 6 bytes in utf-8.
                    httpWebRequest.ContentLength = data.Length;
                    System.IO.Stream newStream = httpWebRequest.GetRequestStream();
                    newStream.Write(data, 0, data.Length);
                    newStream.Close();

                    // GetResponse throws WebException for error statuses, so those reach the
                    // catch. A success status other than 200, or an empty body, leaves the result
                    // as the empty string.
                    HttpWebResponse httpWebResponse = (HttpWebResponse)httpWebRequest.GetResponse();
                    if (httpWebResponse.StatusCode == System.Net.HttpStatusCode.OK)
                    {
                        StreamReader streamReader = new StreamReader(httpWebResponse.GetResponseStream(), System.Text.Encoding.GetEncoding(encoding));
                        string resultStr = streamReader.ReadToEnd();

                        streamReader.Close();
                        httpWebResponse.Close();
                        if (!string.IsNullOrEmpty(resultStr))
                        {
                            responseContent = resultStr;
                        }
                    }
                }
            }
            catch(Exception ex)
            {
                // 与 GetData 相同：连不上时答 errcode -1
                return ErrorJson(ex);
            }
            return responseContent;
        }

        /// <summary>
        /// 微信服务器的地址：设置 wx_ApiUrl 不为空时，把网址中的 https://*.weixin.qq.com 换成它
        /// </summary>
        public static string ServerUrl(string url)
        {
            // With no wx_ApiUrl configured, the URL is returned unchanged.
            if (string.IsNullOrEmpty(swq.wx_ApiUrl)) return url;
            // The pattern is anchored at the start and matches any https host ending in
            // weixin.qq.com, so both the api. and qyapi. hosts are replaced. The trailing slash is
            // trimmed from wx_ApiUrl because the remaining path already begins with one. A URL
            // that does not match is left as is.
            return System.Text.RegularExpressions.Regex.Replace(url, @"^https://[\w.]*weixin\.qq\.com", swq.wx_ApiUrl.TrimEnd('/'));
        }

        /// <summary>
        /// 请求失败时的返回：微信的错误格式（errcode -1，errmsg 为异常信息）
        /// </summary>
        static string ErrorJson(Exception ex)
        {
            // Gives the same errcode and errmsg shape the server uses, so a failed request is read
            // through the same parsing path as a refused one. Any ResponseInfo subclass then sees
            // errcode -1 and the exception message.
            ResponseInfo ri = new ResponseInfo();
            ri.errcode = -1;
            ri.errmsg = ex.Message;
            return GetJson(ri);
        }

        public static string GetData(string url, string agent)
        {
            string responseContent = "";
            try
            {
                // Unlike PostData, a null or empty url is not checked first. The URL call throws,
                // and the catch returns error JSON.
                CookieContainer _cookieContainer = new CookieContainer();
                HttpWebRequest httpWebRequest = (HttpWebRequest)HttpWebRequest.Create(ServerUrl(url));
                // The user agent is set only when agent is non-empty. The request is a GET with a
                // 60-second timeout and a new cookie container each time.
                if (!string.IsNullOrEmpty(agent)) httpWebRequest.UserAgent = agent;
                httpWebRequest.Timeout = 60000;
                httpWebRequest.CookieContainer = _cookieContainer;

                HttpWebResponse httpWebResponse = (HttpWebResponse)httpWebRequest.GetResponse();
                if (httpWebResponse.StatusCode == System.Net.HttpStatusCode.OK)
                {
                    // The body is always decoded as UTF-8, whatever charset the server declares.
                    StreamReader streamReader = new StreamReader(httpWebResponse.GetResponseStream(), System.Text.Encoding.UTF8);
                    responseContent = streamReader.ReadToEnd();
                    streamReader.Close();
                }
                // A status other than 200 that does not throw yields the empty string.
                httpWebResponse.Close();
            }
            catch (Exception ex)
            {
                // 连不上微信服务器时如微信那样答错误（errcode -1），调用者按各自的错误处理
                return ErrorJson(ex);
            }
            return responseContent;
        }

        //抓取图片 下载图片
        public static System.Drawing.Image GetImage(string url, string agent)
        {
            // Unlike GetData, failures are not turned into error JSON: any exception reaches the
            // caller. A status other than 200 returns null.
            System.Drawing.Image image = null;
            try
            {
                HttpWebRequest request = (HttpWebRequest)HttpWebRequest.Create(ServerUrl(url));
                HttpWebResponse response = (HttpWebResponse)request.GetResponse();
                if (response.StatusCode == System.Net.HttpStatusCode.OK)
                {
                    // Image.FromStream throws ArgumentException when the body is not a readable
                    // image, and that exception is rethrown. The body is copied into a memory
                    // stream that stays open for the image's lifetime, as GDI+ requires.
                    MemoryStream ms = new MemoryStream();
                    response.GetResponseStream().CopyTo(ms);
                    image = System.Drawing.Image.FromStream(ms);
                }
                response.Close();
                return image;
            } catch (Exception ex)
            {
                throw ex;
            }
        }
        /// <summary>
        /// 消息类
        /// </summary>
        public class MBMsg
        {
            /// <summary>
            /// 发送微信信息
            /// </summary>
            /// <param name="json"></param>
            /// <returns></returns>
            public static ResInfo SendJson(string json)
            {
                // Sends a prepared body, such as one from GetMsgJson, GetMsgJson2 or PublicJson,
                // to the template send endpoint with the cached token. The reply, or PostData's
                // error JSON, is mapped onto ResInfo; errcode 0 means success, and msgid is then
                // the server's message id.
                AccessToken accessToken = GetCacheAccessToken();
                string url = "https://api.weixin.qq.com/cgi-bin/message/template/send?access_token=" + accessToken.access_token;
                string content = PostData(url, "utf-8", json);
                return (ResInfo)GetResponseValue(content, new ResInfo());
            }



            /// <summary>
            /// 获取对应的JSON数据
            /// </summary>
            /// <param name="Local">是否是本地公众号</param>
            /// <param name="url"></param>
            /// <param name="StudentID"></param>
            /// <param name="first"></param>
            /// <param name="keyword1"></param>
            /// <param name="keyword2"></param>
            /// <param name="keyword3"></param>
            /// <param name="keyword4"></param>
            /// <param name="remark"></param>
            /// <returns></returns>
            public static string PublicJson(bool Local, string url, int StudentID,string _tempid, string first, string keyword1, string keyword2, string keyword3, string keyword4, string remark)
            {
                // These placeholder texts stay in the body when Local is false. Only the local
                // branch fills in the template id and the bound OpenID.
                string touser = "{OPENID}";
                string temp_info_id = "{TEMPID}";
                if (Local)
                {
                    temp_info_id = _tempid;
                    // IsBind also writes wxState on the student row, so building a message updates
                    // that flag as a side effect. When no binding exists, the caller gets an error
                    // JSON from JsonTools instead of a message body.
                    if (!IsBind(out touser, StudentID))
                    {
                        return JsonTools.GetErrorJson(-1, "未绑定公众号。");
                    }
                }
                // Every part gets the color #000000. keyword5 stays null, and datatype and num of
                // each keyword stay null. Since GetJson writes nulls, these appear as null in the
                // body, as do page and content.
                MBMsg.Info info = new MBMsg.Info();
                info.template_id = temp_info_id;
                info.topcolor = "#000000";
                info.touser = touser;
                info.url = url;
                MBMsg.DataInfo data = new MBMsg.DataInfo();
                data.first = new MBMsg.ValueInfo(first, "#000000");
                data.keyword1 = new MBMsg.ValueInfo(keyword1, "#000000");
                data.keyword2 = new MBMsg.ValueInfo(keyword2, "#000000");
                data.keyword3 = new MBMsg.ValueInfo(keyword3, "#000000");
                data.keyword4 = new MBMsg.ValueInfo(keyword4, "#000000");
                data.remark = new MBMsg.ValueInfo(remark, "#000000");
                info.data = data;
                return GetJson(info);
            }
            public static MBMsg.Info2 GetJsonObject(string content)
            {
                // Reads a body into the Info2 shape, whose values carry only value and color.
                // Empty content yields null, and non-JSON text throws.
                MBMsg.Info2 auth = new MBMsg.Info2();
                JsonSerializer js = new JsonSerializer();
                StringWriter sw = new StringWriter();
                js.Serialize(new JsonTextWriter(sw), auth);

                StringReader sr = new StringReader(content);
                MBMsg.Info2 eo = (MBMsg.Info2)js.Deserialize(new JsonTextReader(sr), typeof(MBMsg.Info2));
                return eo;
            }
            /// <summary>
            /// 发送的信息
            /// </summary>
            [Serializable]
            public class Info
            {
                /// <summary>
                /// Serialized whole by GetJson, or in part by GetMsgJson, which reads touser,
                /// template_id, url and data but never page or topcolor.
                /// </summary>
                public string touser { get; set; }
                public string template_id { get; set; }
                public string url { get; set; }
                public string topcolor { get; set; }
                public string page { get; set; }
                public DataInfo data { get; set; }
            }

            /// <summary>
            /// 数据信息
            /// </summary>
            [Serializable]
            public class DataInfo
            {
                /// <summary>
                /// first and remark reach the server only through the serialized form, because the
                /// hand-built form takes keyword1 to keyword5 alone. content is filled by
                /// Template.Replace from the reminder's text.
                /// </summary>
                public ValueInfo first { get; set; }
                public ValueInfo keyword1 { get; set; }
                public ValueInfo keyword2 { get; set; }
                public ValueInfo keyword3 { get; set; }
                public ValueInfo keyword4 { get; set; }
                public ValueInfo keyword5 { get; set; }
                public ValueInfo remark { get; set; }
                public string content { get; set; }
            }
            [Serializable]
            public class Info2
            {
                public string touser { get; set; }
                public string template_id { get; set; }
                public string url { get; set; }
                public string topcolor { get; set; }
                public string page { get; set; }
                public DataInfo2 data { get; set; }
            }

            /// <summary>
            /// 数据信息
            /// </summary>
            [Serializable]
            public class DataInfo2
            {
                public ValueInfo2 first { get; set; }
                public ValueInfo2 keyword1 { get; set; }
                public ValueInfo2 keyword2 { get; set; }
                public ValueInfo2 keyword3 { get; set; }
                public ValueInfo2 keyword4 { get; set; }
                public ValueInfo2 keyword5 { get; set; }
                public ValueInfo2 remark { get; set; }

            }
            /// <summary>
            /// Same as ValueInfo without datatype and num; DataInfo2 uses it for the Info2 read
            /// model.
            /// </summary>
            public class ValueInfo2
            {
                public ValueInfo2(string v, string c)
                {
                    this.value = v;
                    this.color = c;
                }
                public string value { get; set; }
                public string color { get; set; }
            }
            public class ValueInfo
            {
                public ValueInfo(string v, string c)
                {
                    this.value = v;
                    this.color = c;
                }
                /// <summary>
                /// The four-argument form sets datatype and num, which GetMsgJson needs to name a
                /// member. The two-argument form leaves them null, so a message built only from it
                /// takes the serialized path.
                /// </summary>
                public ValueInfo(string v, string c,string d,string n)
                {
                    this.value = v;
                    this.color = c;
                    this.datatype = d;
                    this.num = n;
                }
                public string value { get; set; }
                public string color { get; set; }
                public string datatype { get; set; }
                public string num { get; set; }
            }

            public class ResInfo : ResponseInfo
            {
                /// <summary>
                /// Message id in the send reply. It stays 0 when the reply carries none, as with
                /// error JSON.
                /// </summary>
                public long msgid { get; set; }
            }
            /// <summary>
            /// 判断是否绑定UnionID
            /// </summary>
            public static bool IsBind(out string touser,int StudentID)
            {
                // touser keeps the {OPENID} placeholder when no binding row exists.
                touser = "{OPENID}";
                bool bReturn = false;
                // Only the first OpenID with UserType 1 for this student is used; getBinds returns
                // all of them. wxState on the student row is set to 1 or 0 on every call, so the
                // flag follows the binding table each time this runs.
                System.Collections.Generic.List<object> list = pi.db.getItems("Select OpenID from wx_binds where UserType = 1 and CID=" + StudentID);
                if (list.Count > 0)
                {
                    touser = list[0].ToString();
                    bReturn = true;
                }

                if (bReturn)
                {
                    pi.db.exc("Update Student set wxState = 1 where StudentID=" + StudentID);
                }
                else
                {
                    pi.db.exc("Update Student set wxState = 0 where StudentID=" + StudentID);
                }
                return bReturn;
            }
            public static System.Collections.Generic.List<string> getBinds(int StudentID)
            {
                System.Collections.Generic.List<string> strList = new System.Collections.Generic.List<string>();
                // Collects distinct OpenIDs from wx_binds. wx_Users is read only when wx_binds has
                // no row at all, so the two sources are never merged. An unbound student yields an
                // empty list.
                System.Data.DataTable list = pi.db.getDT("Select OpenID from wx_binds where UserType = 1 and CID=" + StudentID);
                if (list.Rows.Count > 0)
                {
                    foreach (System.Data.DataRow row in list.Rows)
                    {
                        // Contains keeps the first occurrence of each OpenID and drops repeats, so
                        // row order is preserved.
                        if (!strList.Contains(row[0].ToString()))
                            strList.Add(row[0].ToString());
                    }
                } else
                {
                    System.Data.DataTable list2 = pi.db.getDT("Select OpenID from wx_Users where UserType = 1 and CID=" + StudentID);
                    if (list2.Rows.Count > 0)
                    {
                        foreach (System.Data.DataRow row in list2.Rows)
                        {
                            if (!strList.Contains(row[0].ToString()))
                                strList.Add(row[0].ToString());
                        }
                    }
                }
                return strList;
            }

            /// <summary>
            /// 判断是否绑定UnionID
            /// </summary>
            public static bool IsUserBind(out string touser, int UserID)
            {
                touser = "{OPENID}";
                bool bReturn = false;
                // Same as IsBind for UserType 3, writing wxState to the Users table instead of
                // Student.
                System.Collections.Generic.List<object> list = pi.db.getItems("Select OpenID from wx_binds where UserType = 3 and CID=" + UserID);
                if (list.Count > 0)
                {
                    touser = list[0].ToString();
                    bReturn = true;
                }

                if (bReturn)
                {
                    pi.db.exc("Update Users set wxState = 1 where UserID=" + UserID);
                }
                else
                {
                    pi.db.exc("Update Users set wxState = 0 where UserID=" + UserID);
                }
                return bReturn;
            }
            public static System.Collections.Generic.List<string> getUserBinds(int UserID)
            {
                System.Collections.Generic.List<string> strList = new System.Collections.Generic.List<string>();
                // Same lookup and fallback as getBinds, for UserType 3 and the user's id.
                System.Data.DataTable list = pi.db.getDT("Select OpenID from wx_binds where UserType = 3 and CID=" + UserID);
                if (list.Rows.Count > 0)
                {
                    foreach (System.Data.DataRow row in list.Rows)
                    {
                        if (!strList.Contains(row[0].ToString()))
                            strList.Add(row[0].ToString());
                    }
                }
                else
                {
                    System.Data.DataTable list2 = pi.db.getDT("Select OpenID from wx_Users where UserType = 3 and CID=" + UserID);
                    if (list2.Rows.Count > 0)
                    {
                        foreach (System.Data.DataRow row in list2.Rows)
                        {
                            if (!strList.Contains(row[0].ToString()))
                                strList.Add(row[0].ToString());
                        }
                    }
                }
                return strList;
            }
        }

        /// <summary>
        /// 模板
        /// </summary>
        public class Template
        {
            /// <summary>
            /// 返回对象
            /// </summary>
            public class ResponseTemplateList : ResponseInfo
            {
                /// <summary>
                /// Template list reply. template_list stays null when the reply is an error,
                /// because only errcode and errmsg are present.
                /// </summary>
                public List<item> template_list { get; set; }
            }

            public class item
            {
                public string template_id { get; set; }
                public string title { get; set; }
                public string primary_industry { get; set; }
                public string deputy_industry { get; set; }
                public string content { get; set; }
                public string example { get; set; }
            }

            /// <summary>
            /// 获取
            /// </summary>
            /// <returns></returns>
            static private ResponseTemplateList getTemplateList()
            {
                // Reads the account's private templates from WeChat with the cached token. An
                // empty reply gives null.
                AccessToken accessToken = GetCacheAccessToken();
                string url = string.Format("https://api.weixin.qq.com/cgi-bin/template/get_all_private_template?access_token={0}", accessToken.access_token);
                string content = GetData(url, "mt_weixin");
                return (ResponseTemplateList)GetResponseValue(content, new ResponseTemplateList());
            }
            /// <summary>
            /// 获取模板列表
            /// </summary>
            /// <param name="local"></param>
            /// <returns></returns>
            public static Dictionary<string, VELLEREN.weixin.TemplateClass> GetTemplateList(bool local)
            {
                System.Collections.Generic.Dictionary<string, VELLEREN.weixin.TemplateClass> tempList = new System.Collections.Generic.Dictionary<string, VELLEREN.weixin.TemplateClass>();

                ResponseTemplateList m_list = null;
                // local reads the templates from WeChat. Otherwise they come through smsInterface,
                // and each item is copied field by field into this file's item type, so both paths
                // feed the same loop below.
                if (local)
                {
                    m_list = getTemplateList();
                } else
                {
                    smsInterface.sms sms = new smsInterface.sms();
                    smsInterface.ResponseTemplateList res = sms.GetTimelates();
                    m_list = new ResponseTemplateList();
                    m_list.errcode = res.errcode;
                    m_list.errmsg = res.errmsg;
                    // On a remote error only errcode and errmsg are copied, and template_list
                    // stays null for the error branch below.
                    if (res.errcode == 0)
                    {
                        smsInterface.item[] items = res.template_list;
                        m_list.template_list = new List<item>();
                        for (int i = 0; i < items.Length; i++)
                        {
                            item m_item = new item();
                            m_item.title = items[i].title;
                            m_item.content = items[i].content;
                            m_item.template_id = items[i].template_id;
                            m_item.deputy_industry = items[i].deputy_industry;
                            m_item.primary_industry = items[i].primary_industry;
                            m_item.example = items[i].example;
                            m_list.template_list.Add(m_item);
                        }
                    }
                }

                // On success, each template becomes one entry keyed by its
                // TemplateClass.TemplateID, and Dictionary.Add throws if two templates share an
                // id. On failure, the dictionary holds a single entry under the key error, with
                // errcode and errmsg, which callers can check for.
                if (m_list != null && m_list.errcode == 0)
                {
                    int count = m_list.template_list.Count;
                    foreach (item itm in m_list.template_list)
                    {
                        VELLEREN.weixin.TemplateClass temp = new VELLEREN.weixin.TemplateClass(itm);
                        tempList.Add(temp.TemplateID, temp);
                    }
                } else
                {
                    VELLEREN.weixin.TemplateClass temp = new VELLEREN.weixin.TemplateClass(m_list.errcode, m_list.errmsg);
                    tempList.Add("error", temp);
                }
                return tempList;
            }
            /// <summary>
            /// 替换成正确 的信息数据
            /// </summary>
            /// <param name="type"></param>
            /// <param name="keyid"></param>
            /// <param name="inputKey1"></param>
            /// <param name="inputKey2"></param>
            /// <param name="inputKey3"></param>
            /// <param name="inputKey4"></param>
            /// <param name="inputKey5"></param>
            /// <param name="inputContent"></param>
            /// <returns></returns>
            public static MBMsg.DataInfo Replace(int RemindID, WXDataField.DataType type, long keyid,
                string inputKey1, string inputKey2,
                string inputKey3, string inputKey4,
                string inputKey5, string inputContent)
            {
                // Each input is trimmed, so none may be null. Field is loaded for the record type
                // and key before GetRemindData builds the keyword values from it, and before
                // Field.Replace turns inputContent into data.content.
                VELLEREN.WXDataField Field = new WXDataField();
                WXDataField.Attach sAttach = new WXDataField.Attach();
                sAttach.inputKey1 = inputKey1.Trim();
                sAttach.inputKey2 = inputKey2.Trim();
                sAttach.inputKey3 = inputKey3.Trim();
                sAttach.inputKey4 = inputKey4.Trim();
                sAttach.inputKey5 = inputKey5.Trim();
                Field.Load(type, keyid, sAttach);
                MBMsg.DataInfo data = VELLEREN.WXDataField.GetRemindData(RemindID, Field);
                data.content = Field.Replace(inputContent);
                return data;
            }
            /// <summary>
            /// 获取提醒消息
            /// </summary>
            /// <param name="RemindID"></param>
            /// <param name="inputKey1"></param>
            /// <param name="inputKey2"></param>
            /// <param name="inputKey3"></param>
            /// <param name="inputKey4"></param>
            /// <param name="inputKey5"></param>
            /// <returns></returns>
            public static string GetMsgText(int RemindID, bool Ver, string inputKey1, string inputKey2, string inputKey3, string inputKey4, string inputKey5)
            {
                string rtn = "";
                // Looks the reminder up by primary key in the cached remind table;
                // DataRowCollection.Find requires the table to have one. An unknown RemindID
                // returns the empty string.
                System.Data.DataTable rt = swq.Cache.GetWXRemind();
                System.Data.DataRow dr = rt.Rows.Find(RemindID);
                if (dr != null)
                {
                    RemindID = (int)dr["RemindID"];
                    string template_id = dr["template_id"].ToString();
                    // Keyword columns are $-separated, with the label at index 2. Appending eight
                    // $ makes Split return at least nine parts, so k1[2] exists even for an empty
                    // column. For example, an empty Keyword1 becomes eight $ and splits into nine
                    // empty strings.
                    string keyword1 = dr["Keyword1"].ToString() + "$$$$$$$$";
                    string keyword2 = dr["Keyword2"].ToString() + "$$$$$$$$";
                    string keyword3 = dr["Keyword3"].ToString() + "$$$$$$$$";
                    string keyword4 = dr["Keyword4"].ToString() + "$$$$$$$$";
                    string keyword5 = dr["Keyword5"].ToString() + "$$$$$$$$";
                    string content = dr["Content"].ToString();
                    //需要检测相关模板的值是否存在
                    if (string.IsNullOrEmpty(template_id))
                    {
                        // With no template set on the reminder, the default template for this
                        // RemindID is looked up in the cached templates. Each keyword is then
                        // rebuilt as two empty parts followed by Name, DataType and Num, which
                        // puts the name back at index 2. Example: Name Course, DataType thing and
                        // Num 1 give $$Course$thing$1, which splits into empty, empty, Course,
                        // thing, 1. If the default template is not cached, the padded column
                        // values stay.
                        template_id = VELLEREN.weixin.DefTemp.GetDefTemp(RemindID);
                        Dictionary<string, weixin.TemplateClass> all = swq.Cache.GetWXTemplate();
                        if (all != null)
                        {
                            if (all.ContainsKey(template_id))
                            {
                                VELLEREN.weixin.TemplateItem t1 = all[template_id].Key1;
                                VELLEREN.weixin.TemplateItem t2 = all[template_id].Key2;
                                VELLEREN.weixin.TemplateItem t3 = all[template_id].Key3;
                                VELLEREN.weixin.TemplateItem t4 = all[template_id].Key4;
                                VELLEREN.weixin.TemplateItem t5 = all[template_id].Key5;
                                keyword1 = string.Format("{0}${1}${2}${3}${4}", "", "", t1.Name, t1.DataType, t1.Num);
                                keyword2 = string.Format("{0}${1}${2}${3}${4}", "", "", t2.Name, t2.DataType, t2.Num);
                                keyword3 = string.Format("{0}${1}${2}${3}${4}", "", "", t3.Name, t3.DataType, t3.Num);
                                keyword4 = string.Format("{0}${1}${2}${3}${4}", "", "", t4.Name, t4.DataType, t4.Num);
                                keyword5 = string.Format("{0}${1}${2}${3}${4}", "", "", t5.Name, t5.DataType, t5.Num);
                            }
                        }
                    }
                    string[] k1 = keyword1.Split('$');
                    string[] k2 = keyword2.Split('$');
                    string[] k3 = keyword3.Split('$');
                    string[] k4 = keyword4.Split('$');
                    string[] k5 = keyword5.Split('$');
                    StringArr arr = new StringArr();
                    // Pairs are joined with the full-width semicolon, and the text ends with the
                    // full-width full stop.
                    arr.SplitChar = '；';
                    // With Ver set, all five label：value pairs are kept, even when a label or an
                    // input is empty.
                    if (Ver)
                    {
                        arr.Items.Add(k1[2] + "：" + inputKey1);
                        arr.Items.Add(k2[2] + "：" + inputKey2);
                        arr.Items.Add(k3[2] + "：" + inputKey3);
                        arr.Items.Add(k4[2] + "：" + inputKey4);
                        arr.Items.Add(k5[2] + "：" + inputKey5);
                    }
                    else
                    {
                        // Otherwise a pair is kept only when its label is non-empty and its input
                        // contains no brace. Example: labels Course and Time with inputs Math and
                        // {time} give Course：Math。. The brace check runs only for non-empty
                        // labels, so a null input with an empty label passes, but a null input
                        // with a label throws.
                        if (k1[2].Length > 0 && !inputKey1.Contains("{")) arr.Items.Add(k1[2] + "：" + inputKey1);
                        if (k2[2].Length > 0 && !inputKey2.Contains("{")) arr.Items.Add(k2[2] + "：" + inputKey2);
                        if (k3[2].Length > 0 && !inputKey3.Contains("{")) arr.Items.Add(k3[2] + "：" + inputKey3);
                        if (k4[2].Length > 0 && !inputKey4.Contains("{")) arr.Items.Add(k4[2] + "：" + inputKey4);
                        if (k5[2].Length > 0 && !inputKey5.Contains("{")) arr.Items.Add(k5[2] + "：" + inputKey5);
                    }
                    rtn = arr.Ids + "。";
                }
                return rtn;
            }
            /// <summary>
            /// Same lookup and label parsing, but values come from data's keywords and no brace
            /// filter applies. Each keyword whose label is non-empty must be non-null in data.
            /// </summary>
            public static string GetMsgText(MBMsg.DataInfo data, int RemindID)
            {
                string rtn = "";
                System.Data.DataTable rt = swq.Cache.GetWXRemind();
                System.Data.DataRow dr = rt.Rows.Find(RemindID);
                if (dr != null)
                {
                    RemindID = (int)dr["RemindID"];
                    string template_id = dr["template_id"].ToString();
                    string keyword1 = dr["Keyword1"].ToString() + "$$$$$$$$";
                    string keyword2 = dr["Keyword2"].ToString() + "$$$$$$$$";
                    string keyword3 = dr["Keyword3"].ToString() + "$$$$$$$$";
                    string keyword4 = dr["Keyword4"].ToString() + "$$$$$$$$";
                    string keyword5 = dr["Keyword5"].ToString() + "$$$$$$$$";
                    string content = dr["Content"].ToString();
                    //需要检测相关模板的值是否存在
                    if (string.IsNullOrEmpty(template_id))
                    {
                        template_id = VELLEREN.weixin.DefTemp.GetDefTemp(RemindID);
                        Dictionary<string, weixin.TemplateClass> all = swq.Cache.GetWXTemplate();
                        if (all != null)
                        {
                            if (all.ContainsKey(template_id))
                            {
                                VELLEREN.weixin.TemplateItem t1 = all[template_id].Key1;
                                VELLEREN.weixin.TemplateItem t2 = all[template_id].Key2;
                                VELLEREN.weixin.TemplateItem t3 = all[template_id].Key3;
                                VELLEREN.weixin.TemplateItem t4 = all[template_id].Key4;
                                VELLEREN.weixin.TemplateItem t5 = all[template_id].Key5;
                                keyword1 = string.Format("{0}${1}${2}${3}${4}", "", "", t1.Name, t1.DataType, t1.Num);
                                keyword2 = string.Format("{0}${1}${2}${3}${4}", "", "", t2.Name, t2.DataType, t2.Num);
                                keyword3 = string.Format("{0}${1}${2}${3}${4}", "", "", t3.Name, t3.DataType, t3.Num);
                                keyword4 = string.Format("{0}${1}${2}${3}${4}", "", "", t4.Name, t4.DataType, t4.Num);
                                keyword5 = string.Format("{0}${1}${2}${3}${4}", "", "", t5.Name, t5.DataType, t5.Num);
                            }
                        }
                    }
                    string[] k1 = keyword1.Split('$');
                    string[] k2 = keyword2.Split('$');
                    string[] k3 = keyword3.Split('$');
                    string[] k4 = keyword4.Split('$');
                    string[] k5 = keyword5.Split('$');
                    StringArr arr = new StringArr();
                    arr.SplitChar = '；';
                    if (k1[2].Length > 0) arr.Items.Add(k1[2] + "：" + data.keyword1.value);
                    if (k2[2].Length > 0) arr.Items.Add(k2[2] + "：" + data.keyword2.value);
                    if (k3[2].Length > 0) arr.Items.Add(k3[2] + "：" + data.keyword3.value);
                    if (k4[2].Length > 0) arr.Items.Add(k4[2] + "：" + data.keyword4.value);
                    if (k5[2].Length > 0) arr.Items.Add(k5[2] + "：" + data.keyword5.value);

                    rtn = arr.Ids + "。";
                }
                return rtn;
            }
        }
        /// <summary>
        /// 授权认证
        /// </summary>
        public class OAuth
        {
            /// <summary>
            /// 返回对象
            /// </summary>
            public class authorizationCode : ResponseInfo
            {
                /// <summary>
                /// 网页授权接口调用凭证,注意：此access_token与基础支持的access_token不同
                /// </summary>
                public string access_token { get; set; }
                /// <summary>
                /// access_token接口调用凭证超时时间，单位（秒）
                /// </summary>
                public string expires_in { get; set; }
                /// <summary>
                /// 用户刷新access_token
                /// </summary>
                public string refresh_token { get; set; }
                /// <summary>
                /// 用户唯一标识
                /// </summary>
                public string openid { get; set; }
                /// <summary>
                /// 用户授权的作用域，使用逗号（,）分隔
                /// </summary>
                public string scope { get; set; }
            }
            /// <summary>
            /// 获取code信息
            /// </summary>
            /// <param name="code"></param>
            /// <returns></returns>
            public static authorizationCode GetCodeInfo(string code)
            {
                // Exchanges a web-authorization code for a per-user token and openid. It needs no
                // cached token and reads appid and secret from swq directly. The reply, or
                // GetData's error JSON, maps onto authorizationCode.
                string url = string.Format("https://api.weixin.qq.com/sns/oauth2/access_token?appid={0}&secret={1}&code={2}&grant_type=authorization_code", swq.wx_appid, swq.wx_secret, code);
                string content = GetData(url, "mt_weixin");
                return (authorizationCode)GetResponseValue(content, new authorizationCode());
            }

            /// <summary>
            /// GetJson serializes this into the body {"userid":...,"agentid":...}.
            /// </summary>
            public class ConvertOpenidPost
            {
                public string userid { get; set; }
                public int agentid { get; set; }
            }
            /// <summary>
            /// Does not derive from ResponseInfo but uses the same errcode and errmsg names, so
            /// error JSON from PostData still maps onto it as errcode -1.
            /// </summary>
            public class ConvertOpenidGet
            {
                public int errcode { get; set; }
                public string errmsg { get; set; }
                public string openid { get; set; }
                public string appid { get; set; }
            }
            /// <summary>
            /// 将企业微信的认证成企业级账号
            /// </summary>
            /// <param name="userid"></param>
            /// <param name="agentid"></param>
            /// <returns></returns>
            public static ConvertOpenidGet ConvertOpenid(string userid, int agentid)
            {
                // Uses the token from GetCacheAccessToken and posts the serialized
                // ConvertOpenidPost to the qyapi host, which ServerUrl also rewrites.
                AccessToken accessToken = GetCacheAccessToken();
                string url = string.Format("https://qyapi.weixin.qq.com/cgi-bin/user/convert_to_openid?access_token={0}", accessToken.access_token);

                ConvertOpenidPost post = new ConvertOpenidPost();
                post.agentid = agentid;
                post.userid = userid;
                string objJson = GetJson(post);

                string content = PostData(url, "utf-8", objJson);
                return GetConvertOpenidValue(content);
            }
            /// <summary>
            /// 获取返回结果
            /// </summary>
            /// <param name="json"></param>
            /// <returns></returns>
            public static ConvertOpenidGet GetConvertOpenidValue(string json)
            {
                // Plain deserialization into ConvertOpenidGet. Empty text yields null, and
                // non-JSON text throws.
                ConvertOpenidGet auth = new ConvertOpenidGet();
                JsonSerializer js = new JsonSerializer();
                StringWriter sw = new StringWriter();
                js.Serialize(new JsonTextWriter(sw), auth);

                StringReader sr = new StringReader(json);
                ConvertOpenidGet eo = (ConvertOpenidGet)js.Deserialize(new JsonTextReader(sr), typeof(ConvertOpenidGet));
                return eo;
            }
            public class ConvertUseridPost
            {
                public string openid { get; set; }
            }
            public class ConvertUseridGet
            {
                public int errcode { get; set; }
                public string errmsg { get; set; }
                public string userid { get; set; }
            }
            /// <summary>
            /// 将企业微信的认证成企业级账号
            /// </summary>
            /// <param name="openid"></param>
            /// <returns></returns>
            public ConvertUseridGet ConvertUserid(string openid)
            {
                // Instance method, unlike ConvertOpenid, so callers need an OAuth object.
                // Otherwise it mirrors ConvertOpenid, with only openid in the body.
                AccessToken accessToken = GetCacheAccessToken();
                string url = string.Format("https://qyapi.weixin.qq.com/cgi-bin/user/convert_to_userid?access_token={0}", accessToken.access_token);

                ConvertUseridPost post = new ConvertUseridPost();
                post.openid = openid;
                string objJson = GetJson(post);

                string content = PostData(url, "utf-8", objJson);
                return GetConvertUseridValue(content);
            }
            public ConvertUseridGet GetConvertUseridValue(string json)
            {
                // Same reading as GetConvertOpenidValue, into ConvertUseridGet.
                ConvertUseridGet auth = new ConvertUseridGet();
                JsonSerializer js = new JsonSerializer();
                StringWriter sw = new StringWriter();
                js.Serialize(new JsonTextWriter(sw), auth);

                StringReader sr = new StringReader(json);
                ConvertUseridGet eo = (ConvertUseridGet)js.Deserialize(new JsonTextReader(sr), typeof(ConvertUseridGet));
                return eo;
            }

        }
        /// <summary>
        /// 用户
        /// </summary>
        public class User
        {
            /// <summary>
            /// Reply shape of the sns userinfo call, which is made with a per-user token.
            /// </summary>
            [System.Serializable]
            public class wx_snsUserInfo
            {
                public string openid { get; set; }
                public string nickname { get; set; }
                public string sex { get; set; }
                public string province { get; set; }
                public string city { get; set; }
                public string country { get; set; }
                public string headimgurl { get; set; }
                public string unionid { get; set; }
            }
            /// <summary>
            /// 用户基本信息
            /// </summary>
            [System.Serializable]
            public class wx_UserInfo
            {
                /// <summary>
                /// Reply shape of the user info call made with the cached token. subscribe, sex and
                /// subscribe_time are held as text, and tagid_list as integers.
                /// </summary>
                public string subscribe { get; set; }
                public string openid { get; set; }
                public string nickname { get; set; }
                public string sex { get; set; }
                public string language { get; set; }
                public string city { get; set; }
                public string province { get; set; }
                public string country { get; set; }
                public string headimgurl { get; set; }
                public string subscribe_time { get; set; }
                public string unionid { get; set; }
                public string remark { get; set; }
                public string groupid { get; set; }
                public List<int> tagid_list { get; set; }
                public string subscribe_scene { get; set; }
                public string qr_scene { get; set; }
                public string qr_scene_str { get; set; }
            }
            public static wx_UserInfo GetWXUserInfo(string openid)
            {
                // Uses the cached token, and lang is fixed to zh_CN. An error reply maps to an
                // object whose members are all null.
                AccessToken accessToken = GetCacheAccessToken();
                string url = string.Format("https://api.weixin.qq.com/cgi-bin/user/info?access_token={0}&openid={1}&lang=zh_CN", accessToken.access_token, openid);
                string content = GetData(url, "mt_weixin");
                return (wx_UserInfo)GetResponseValue(content, new wx_UserInfo());
            }

            public static wx_snsUserInfo GetWXUserInfo(string access_token,string openid)
            {
                // Takes a caller-supplied per-user token, such as authorizationCode.access_token
                // from GetCodeInfo, instead of the cached one.
                string url = string.Format("https://api.weixin.qq.com/sns/userinfo?access_token={0}&openid={1}&lang=zh_CN", access_token, openid);
                string content = GetData(url, "mt_weixin");
                return (wx_snsUserInfo)GetResponseValue(content, new wx_snsUserInfo());
            }
        }
        /// <summary>
        /// 公众号菜单
        /// </summary>
        public class Menus
        {
            /// <summary>
            /// 信息对象
            /// </summary>
            public class ResponseMenu : ResponseInfo
            {
                /// <summary>
                /// menu.button holds the top-level buttons, and each may nest further buttons in
                /// sub_button.
                /// </summary>
                public ResponseTopMenu menu { get; set; }
            }
            /// <summary>
            /// 顶层
            /// </summary>
            public class ResponseTopMenu
            {
                public List<Menu> button { get; set; }
            }
            /// <summary>
            /// 菜单节点
            /// </summary>
            public class Menu
            {
                public string type { get; set; }
                public string name { get; set; }
                public string key { get; set; }
                public string url { get; set; }
                public string media_id { get; set; }
                public string appid { get; set; }
                public string pagepath { get; set; }
                /// <summary>
                /// Recursive: child buttons use the same Menu shape as top-level ones.
                /// </summary>
                public List<Menu> sub_button { get; set; }
            }
            public static ResponseMenu GetMenu()
            {
                AccessToken accessToken = GetCacheAccessToken();
                string url = string.Format("https://api.weixin.qq.com/cgi-bin/menu/get?access_token={0}", accessToken.access_token);
                string content = GetData(url, "mt_weixin");
                return (ResponseMenu)GetResponseValue(content, new ResponseMenu());
            }
            public static ResponseInfo CreateMenu(string menujson)
            {
                AccessToken accessToken = GetCacheAccessToken();
                string url = string.Format("https://api.weixin.qq.com/cgi-bin/menu/create?access_token={0}", accessToken.access_token);

                OAuth.ConvertUseridPost post = new OAuth.ConvertUseridPost();
                // menujson is posted exactly as given, with no check of its structure here; the
                // server's errcode reports any problem.
                string content = PostData(url, "utf-8", menujson);
                return (ResponseInfo)GetResponseValue(content, new ResponseInfo());
            }
            public static ResponseInfo DelMenu()
            {
                AccessToken accessToken = GetCacheAccessToken();
                string url = string.Format("https://api.weixin.qq.com/cgi-bin/menu/delete?access_token={0}", accessToken.access_token);
                // Deletion is a GET carrying only the token. The reply has just errcode and
                // errmsg.
                string content = GetData(url, "mt_weixin");
                return (ResponseInfo)GetResponseValue(content, new ResponseInfo());
            }
        }
        public class Media
        {
            /// <summary>
            /// 输出图片
            /// </summary>
            /// <param name="mediaid"></param>
            /// <returns></returns>
            public static System.Drawing.Image OutputImage(string mediaid)
            {
                AccessToken accessToken = GetCacheAccessToken();
                string url = string.Format("https://api.weixin.qq.com/cgi-bin/media/get?access_token={0}&media_id={1}", accessToken.access_token, mediaid);
                // Errors are not wrapped: a failed request throws from GetImage, and a status
                // other than 200 gives null.
                return GetImage(url, "");
            }
        }
        /// <summary>
        /// 素材管理
        /// </summary>
        public class Material
        {
            /// <summary>
            /// 返回对象
            /// </summary>
            public class ResponseMaterialList : ResponseInfo
            {
                public string type { get; set; }
                public List<item> itemlist { get; set; }
            }
            public class item
            {
                public string media_id { get; set; }
                public string filename { get; set; }
                public int update_time { get; set; }
            }
            public static ResponseMaterialList GetMaterialList(string type, int offset, int count)
            {
                AccessToken accessToken = GetCacheAccessToken();
                // Uses the qyapi host with the cached token.
                string url = string.Format("https://qyapi.weixin.qq.com/cgi-bin/material/batchget?access_token={0}", accessToken.access_token);
                System.Text.StringBuilder sb = new System.Text.StringBuilder();
                // The body is built by hand. With offset 0 and count 20 it reads, apart from
                // spaces, {"type": "image", "offset": 0, "count": 20}. offset and count are
                // integers, so no escaping is needed.
                sb.Append("            {");
                sb.Append("                \"type\": \"image\", ");
                sb.Append("                \"offset\": " + offset + ", ");
                sb.Append("                \"count\": " + count + "" + string.Empty);
                sb.Append("            }");
                string content = PostData(url, "utf-8", sb.ToString());
                return (ResponseMaterialList)GetResponseValue(content, new ResponseMaterialList());
            }

            /// <summary>
            /// 响应个数
            /// </summary>
            public class ResponseMaterialCount : ResponseInfo
            {
                public int total_count { get; set; }
                public int image_count { get; set; }
                public int voice_count { get; set; }
                public int file_count { get; set; }
                public int mpnews_count { get; set; }
            }
            public static ResponseMaterialCount GetMaterialCount()
            {
                AccessToken accessToken = GetCacheAccessToken();
                string url = string.Format("https://qyapi.weixin.qq.com/cgi-bin/material/get_count?access_token={0}", accessToken.access_token);
                // A plain GET with the cached token. The counts stay 0 when the reply is error
                // JSON.
                string content = GetData(url, "mt_weixin");
                return (ResponseMaterialCount)GetResponseValue(content, new ResponseMaterialCount());
            }


        }
        /// <summary>
        /// 返回信息
        /// </summary>
        public class ResponseInfo
        {
            /// <summary>
            /// 错误编号，0：成功，非0：错误
            /// </summary>
            public int errcode { get; set; }
            /// <summary>
            /// 错误信息
            /// </summary>
            public string errmsg { get; set; }
        }
        /// <summary>
        /// 访问密模类
        /// </summary>
        public class AccessToken
        {
            /// <summary>
            /// expires_in holds the server's value only until GetCacheAccessToken replaces it with
            /// the local expiry time as text.
            /// </summary>
            public string access_token { get; set; }
            public string expires_in { get; set; }
        }
        public class wx_Image
        {
        }
    }
}
