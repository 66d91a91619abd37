/*
 * Wraps an HTTP JSON API for an image system. Every business call first logs in through GetToken.
 * If that login's errcode is not "0000", the call returns the login result unchanged. Otherwise it
 * appends the returned accessToken to the endpoint's query string, serializes an argument object
 * and hands it to Post, which sends the request and deserializes the reply into FPYApiResult. No
 * token is kept between calls, so each operation makes two requests. OpenHomeUrl is static: it
 * builds its own helper from system parameters and shows the resulting page in a view.
 */
using Kingdee.BOS.Contracts;
using Kingdee.BOS.Core;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Msg;
using Kingdee.BOS.Resource;
using Kingdee.BOS.Workflow.Models.ShareCenter;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Web.Script.Serialization;

namespace Kingdee.BOS.Workflow.ImageCenter.FPY.Service
{
    /// <summary>
    /// The only state is Url, the prefix that every endpoint path is appended to, so one instance
    /// can serve calls made with different credentials.
    /// </summary>
    public class FPYApiHelper
    {
        /// <summary>
        /// 调用api的前缀
        /// </summary>
        public string Url { get; set; }

        public FPYApiHelper(string url)
        {
            Url = url.TrimEnd('/');
        }

        #region 登陆，得到token

        /// <summary>
        /// The sign is the lowercase MD5 hex of clientId, clientSecret and the millisecond
        /// timestamp, joined with no separator, so the secret itself is never placed in the body.
        /// The same timestamp string is sent as timestamp beside the sign.
        /// </summary>
        public FPYApiResult GetToken(string clientId, string clientSecret, string userName, string phoneNumber)
        {
            string time = GetTimeStamp();
            string sign = md5(clientId + clientSecret + time);

            var args = new
            {
                clientId = clientId,
                sign = sign,
                timestamp = time,
                phoneNumber = phoneNumber,
                userName = userName,
                loginType = 3
            };

            JavaScriptSerializer sc = new JavaScriptSerializer();
            string argsJson = sc.Serialize(args);

            var url = Url + "/archivebase/scan/login/token";
            FPYApiResult result = Post(url, argsJson);
            return result;
        }

        /// <summary>
        /// Posts with an empty body, so Post writes no request stream; the page address comes back
        /// in data["url"], which OpenHomeUrl reads.
        /// </summary>
        public FPYApiResult GetHomeUrl(string clientId, string clientSecret, string userName, string phoneNumber)
        {
            var tkResult = GetToken(clientId, clientSecret, userName, phoneNumber);
            // Any errcode other than "0000", including null when the reply has none, returns the
            // login result itself, so the caller sees the login failure's code and description.
            if (tkResult.errcode != "0000")
            {
                return tkResult;
            }
            // The token travels in the query string, not in the JSON body.
            string token = tkResult.data["accessToken"].ToString();

            var url = Url + string.Format("/imgsys/bill/outside/getHomeUrl?access_token={0}", token);
            FPYApiResult result = Post(url, string.Empty);
            return result;
        }

        #endregion

        #region 驳回

        /// <summary>
        /// Same login-then-post sequence as the other operations; the anonymous object's property
        /// names become the JSON keys, so renaming them changes what the server receives.
        /// </summary>
        public FPYApiResult Reject(string clientId, string clientSecret, string userName, string phoneNumber,
            string scanBillNo, string rejectReason)
        {
            var tkResult = GetToken(clientId, clientSecret, userName, phoneNumber);
            if (tkResult.errcode != "0000")
            {
                return tkResult;
            }
            string token = tkResult.data["accessToken"].ToString();
            var url = Url + string.Format("/imgsys/bill/outside/reject?access_token={0}", token);


            var args = new
            {
                scanBillNo = scanBillNo,
                rejectReason = rejectReason
            };
            JavaScriptSerializer sc = new JavaScriptSerializer();
            string argsJson = sc.Serialize(args);
            FPYApiResult result = Post(url, argsJson);
            return result;
        }

        #endregion

        #region 删除

        /// <summary>
        /// Same shape as Reject, but posts to the delete endpoint with deleteReason in place of
        /// rejectReason.
        /// </summary>
        public FPYApiResult Delete(string clientId, string clientSecret, string userName, string phoneNumber,
            string scanBillNo, string deleteReason)
        {
            var tkResult = GetToken(clientId, clientSecret, userName, phoneNumber);
            if (tkResult.errcode != "0000")
            {
                return tkResult;
            }
            string token = tkResult.data["accessToken"].ToString();
            var url = Url + string.Format("/imgsys/bill/outside/delete?access_token={0}", token);

            var args = new
            {
                scanBillNo = scanBillNo,
                deleteReason = deleteReason
            };
            JavaScriptSerializer sc = new JavaScriptSerializer();
            string argsJson = sc.Serialize(args);
            FPYApiResult result = Post(url, argsJson);
            return result;
        }

        #endregion

        #region 获取移动端链接

        public FPYApiResult GetScanUrl(string clientId, string clientSecret, string userName, string phoneNumber,
            string scanBillNo, bool isRemark, bool isRescan, bool isEdit)
        {
            // isAutoExecute is fixed to false, so callers cannot set it, yet it is still sent in
            // the body.
            bool isAutoExecute = false;
            var tkResult = GetToken(clientId, clientSecret, userName, phoneNumber);
            if (tkResult.errcode != "0000")
            {
                return tkResult;
            }
            string token = tkResult.data["accessToken"].ToString();
            var url = Url + string.Format("/imgsys/bill/outside/getScanUrl?access_token={0}", token);

            var args = new
            {
                scanBillNo = scanBillNo,
                isRemark = isRemark,
                isRescan = isRescan,
                isEdit = isEdit,
                isAutoExecute = isAutoExecute
            };
            JavaScriptSerializer sc = new JavaScriptSerializer();
            string argsJson = sc.Serialize(args);
            FPYApiResult result = Post(url, argsJson);
            return result;
        }

        #endregion

        #region 获取不推送平台直接打开的移动端链接

        /// <summary>
        /// Unlike GetScanUrl this targets the h5 view-page endpoint and sends no isAutoExecute
        /// field.
        /// </summary>
        public FPYApiResult GetMobileScanUrl(string clientId, string clientSecret, string userName, string phoneNumber,
            string scanBillNo, bool isRemark, bool isRescan, bool isEdit)
        {
            var tkResult = GetToken(clientId, clientSecret, userName, phoneNumber);
            if (tkResult.errcode != "0000")
            {
                return tkResult;
            }
            string token = tkResult.data["accessToken"].ToString();
            var url = Url + string.Format("/imgsys/bill/h5/getH5ViewPageUrl?access_token={0}", token);

            var args = new
            {
                scanBillNo = scanBillNo,
                isRemark = isRemark,
                isRescan = isRescan,
                isEdit = isEdit
            };
            JavaScriptSerializer sc = new JavaScriptSerializer();
            string argsJson = sc.Serialize(args);
            FPYApiResult result = Post(url, argsJson);
            return result;
        }

        #endregion

        #region 审核

        /// <summary>
        /// The body holds only scanBillNo.
        /// </summary>
        public FPYApiResult Review(string clientId, string clientSecret, string userName, string phoneNumber,
            string scanBillNo)
        {
            var tkResult = GetToken(clientId, clientSecret, userName, phoneNumber);
            if (tkResult.errcode != "0000")
            {
                return tkResult;
            }
            string token = tkResult.data["accessToken"].ToString();
            var url = Url + string.Format("/imgsys/bill/outside/review?access_token={0}", token);

            var args = new
            {
                scanBillNo = scanBillNo
            };
            JavaScriptSerializer sc = new JavaScriptSerializer();
            string argsJson = sc.Serialize(args);
            FPYApiResult result = Post(url, argsJson);
            return result;
        }

        #endregion

        #region 影像文件共享系统首页

        /// <summary>
        /// The site address, client key and client code are read from ASC_SysParameter with both
        /// ids zero. The phone is the first non-empty one found for the current user, or null when
        /// none has one.
        /// </summary>
        public static void OpenHomeUrl(Context context, IDynamicFormView view)
        {
            ISystemParameterService systemParameterService = ServiceFactory.GetService<ISystemParameterService>(context);
            string api = Convert.ToString(systemParameterService.GetParamter(context, 0L, 0L, "ASC_SysParameter",
                "FImageWebSite"));
            string clientSecret = Convert.ToString(systemParameterService.GetParamter(context, 0L, 0L,
                "ASC_SysParameter", "FImageClientKey"));
            string clientId = Convert.ToString(systemParameterService.GetParamter(context, 0L, 0L, "ASC_SysParameter",
                "FImageClientCode"));

            var userService = ServiceFactory.GetUserService(context);
            string phone = userService.GetUsePhoneById(context, new List<string> {context.UserId.ToString()}).Select(r => r.Phone).FirstOrDefault(r => !string.IsNullOrEmpty(r));

            FPYApiResult result = new FPYApiHelper(api).GetHomeUrl(clientId, clientSecret, context.UserName, phone);
            // On "0000" the url from data opens in a 1024 by 768 browser form. Otherwise the
            // localized message gets " errcode:description" appended before it is shown.
            if (result.errcode == "0000")
            {
                string url = result.data["url"].ToString();
                string formName = ResManager.LoadKDString("扫描影像", "00215177030036947", SubSystemType.BOS);
                ViewUtils.ShowKDWebBrowseForm(view, url, formName, 1024, 768);
            }
            else
            {
                string errMsg = ResManager.LoadKDString("获取扫描地址接口调用失败，返回值为空！", "00215177030036948", SubSystemType.BOS);
                errMsg += $" {result.errcode}:{result.description}";
                view.ShowErrMessage(errMsg);
            }
        }

        #endregion

        #region 推送到影像系统

        /// <summary>
        /// The push info object is serialized as the whole body, so its public property names and
        /// values form the JSON sent to erpBillPush.
        /// </summary>
        public FPYApiResult ErpBillPush(string clientId, string clientSecret, string userName, string phoneNumber, FPYBillPushInfo fpyBillPushInfo)
        {
            var tkResult = GetToken(clientId, clientSecret, userName, phoneNumber);
            if (tkResult.errcode != "0000")
            {
                return tkResult;
            }
            string token = tkResult.data["accessToken"].ToString();
            var url = Url + string.Format("/imgsys/bill/signPost/erpBillPush?access_token={0}", token);

            var args = fpyBillPushInfo;
            JavaScriptSerializer sc = new JavaScriptSerializer();
            string argsJson = sc.Serialize(args);
            FPYApiResult result = Post(url, argsJson);
            return result;
        }
        #endregion

        #region 底层请求

        /// <summary>
        /// Returns the server's JSON as FPYApiResult, with InArgs and OutArgs overwritten by the
        /// raw request and reply text so the exchange stays with the result. Only
        /// NullReferenceException and WebException become KDException with a localized hint. Other
        /// exceptions propagate unchanged, such as the serializer rejecting a reply that is not
        /// JSON.
        /// </summary>
        public FPYApiResult Post(string url, string json)
        {
            var webReq = WebRequest.Create(url) as HttpWebRequest;
            webReq.Method = "POST";
            webReq.ContentType = "application/json";
            // Ten minutes in milliseconds: 10 * 60 * 1000 = 600000.
            webReq.Timeout = 10 * 60 * 1000;

            string txt = ResManager.LoadKDString("发票云返回结果", "00222229030049661", SubSystemType.BOS);
            try
            {
                // For a null or empty json, as GetHomeUrl passes, no body is written.
                if (!string.IsNullOrEmpty(json))
                {
                    using (var s = webReq.GetRequestStream())
                    {
                        // GetBytes emits no byte order mark, so the stream starts directly with
                        // the JSON text.
                        var data = Encoding.UTF8.GetBytes(json);
                        s.Write(data, 0, data.Length);
                        s.Flush();
                    }
                }

                // A server that can't be reached, while the body is written or the reply read, and
                // non-success HTTP statuses surface as WebException and are rethrown below as
                // KDException.
                using (var s = webReq.GetResponse().GetResponseStream())
                {
                    using (var r = new StreamReader(s))
                    {
                        string res = r.ReadToEnd();
                        JavaScriptSerializer sc = new JavaScriptSerializer();
                        FPYApiResult result = sc.Deserialize<FPYApiResult>(res);
                        // If the serializer yields null for the reply, this assignment throws
                        // NullReferenceException, which the first catch turns into the
                        // link-generation message.
                        result.InArgs = json;
                        result.OutArgs = res;
                        return result;
                    }
                }
            }
            catch (NullReferenceException ex)
            {
                string message = $"{txt}：{ex.Message}\r\n{ResManager.LoadKDString("影像链接生成失败，请检查发票云系统相关设置且保证发票云系统正常", "00222229030048967", SubSystemType.BOS)}";
                throw new KDException("FPYApiHelper->NullReferenceException", message, ex);
            }
            catch (WebException ex)
            {
                string message = $"{txt}：{ex.Message}\r\n{ResManager.LoadKDString("发票云系统链接异常，请检查发票云服务器是否正常运行", "00222229030048968", SubSystemType.BOS)}";
                throw new KDException("FPYApiHelper->WebException", message, ex);
            }
        }

        #endregion

        #region 加密算法

        /// <summary>
        /// The text's bytes come from Encoding.Default, the machine's default code page on .NET
        /// Framework, so non-ASCII input can hash differently between machines while ASCII input
        /// does not. The 16 hash bytes become 32 lowercase hex characters; for example, byte 0x0A
        /// gives "0a".
        /// </summary>
        public static string md5(string txt) //利用MD5加密算法对txt进行加密
        {
            using (var md5 = MD5.Create())
            {
                byte[] userbytes = Encoding.Default.GetBytes(txt);//将字符串转换成字节数组
                      
                byte[] hash = md5.ComputeHash(userbytes);//计算某个字节数组的哈希值

                var sb = new StringBuilder();
                foreach (byte b in hash)
                {
                    sb.Append(b.ToString("x2"));
                }
                return sb.ToString();
            }
        }

        /// <summary>
        /// 获取13位时间戳
        /// </summary>
        /// <returns></returns>
        public string GetTimeStamp()
        {
            // Subtracting the epoch from UTC now gives milliseconds since 1970, 13 digits for
            // current dates, in any time zone and season.
            var startTime = new DateTime(1970, 1, 1, 0, 0, 0, 0);
            var endTime = DateTime.UtcNow;
            // Fractional milliseconds are rounded away from zero before the cast, so 1234.5 ms
            // gives "1235".
            return ((long)Math.Round((endTime - startTime).TotalMilliseconds, MidpointRounding.AwayFromZero)).ToString();
        }

        #endregion

    }

    /// <summary>
    /// Shape of every reply as read by Post. Every method here treats errcode "0000" as success and
    /// reads data only on that path. Post overwrites InArgs and OutArgs with the raw request and
    /// reply text.
    /// </summary>
    public class FPYApiResult
    {
        /// <summary>
        /// 影像接口异常时消错误码
        /// </summary>
        public string errcode { get; set; }

        /// <summary>
        /// 正确时返回的业务数据
        /// </summary>
        public Dictionary<string, object> data { get; set; }

        /// <summary>
        /// 错误码描述
        /// </summary>
        public string description { get; set; }

        /// <summary>
        /// 请求的参数
        /// </summary>
        public string InArgs { get; set; }
        /// <summary>
        /// 返回的参数
        /// </summary>
        public string OutArgs { get; set; }
    }
}
