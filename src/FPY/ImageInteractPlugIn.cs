/*
 * Adapts the platform's image-center events to an invoice cloud service that is reached through
 * FPYApiHelper. SetImageSystemAddress must run before any Fire method, because it creates the
 * ApiHelper that those methods call. Most Fire methods follow one shape: they write the interface
 * number and name to e.OutLog, call one ApiHelper method with the client code, key, user name and
 * phone number, and log the helper's request and response text. A non-"0000" errcode ends the
 * method with a failure; otherwise one output item is built per input item and passed with e to a
 * parser. Scan points are answered locally, and InvokeService with DeserializeToReturnMessage
 * forms a separate path that turns XML replies into ReturnMessage objects.
 */
using Kingdee.BOS.Core.ShareCenter.Enum;
using Kingdee.BOS.Core.ShareCenter.PlugIn;
using Kingdee.BOS.Core.ShareCenter.PlugIn.Args;
using Kingdee.BOS.Resource;
using Kingdee.BOS.Util;
using Kingdee.BOS.Workflow.ImageCenter.FPY.Service;
using Kingdee.BOS.Workflow.ImageCenter.TorvoMex.Args;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Xml;

namespace Kingdee.BOS.Workflow.ImageCenter.FPY
{
    /// <summary>
    /// 发票云系统接口适配类
    /// </summary>
    [Description("发票云系统接口适配类")]
    public class ImageInteractPlugIn : AbstractASCImageInteractPlugIn
    {
        /// <summary>
        /// Each call to SetImageSystemAddress replaces this instance, and every remote call in this
        /// class goes through it.
        /// </summary>
        public FPYApiHelper ApiHelper { get; set; }

        /// <summary>
        /// 设置影像系统地址
        /// </summary>
        /// <param name="imageSystemAddress"></param>
        protected override void SetImageSystemAddress(string imageSystemAddress)
        {
            // Builds a new helper bound to the given address, so later Fire calls use the address
            // passed most recently.
            ApiHelper = new FPYApiHelper(imageSystemAddress);
        }

        /// <summary>
        /// Signs in once, then runs executeService on each input item in order. It parses each XML
        /// reply with DeserializeToReturnMessage, maps each parsed message to an output item and
        /// appends the results to e.OutList, so output items line up one-to-one with input items.
        /// </summary>
        private void InvokeService<ArgIn, ArgOut>(ASCImageBaseEventArgs<ArgIn, ArgOut> e, string interfaceNumber, string interfaceName, Func<ArgIn, string> executeService, Func<ReturnMessage, ArgOut> returnMessageToArgout)
            where ArgIn : ASCImageBaseInArgs, new()
            where ArgOut : ASCImageBaseOutArgs, new()
        {
            // The returned token result is not inspected in this method.
            ApiHelper.GetToken(e.InClientCode, e.InClientKey,e.InUserName,e.InPhoneNumber);
            List<ReturnMessage> returnList = e.InList
                .Select(argIn => executeService(argIn))
                .Select(returnXml => DeserializeToReturnMessage(returnXml)).ToList();
            List<ArgOut> argOutList = returnList.Select(r => returnMessageToArgout(r)).ToList();
            e.OutList.AddRange(argOutList);
            // An empty input list counts as success, because All is true for no elements.
            // A reply that is not a message counts as a failure.
            e.OutIsSuccess = returnList.All(r => r?.Result == "1");
            // Error messages are joined with commas, and null or empty messages and null replies
            // are skipped; for example, errors "A", null and "B" give "A,B".
            e.OutFailMsg = string.Join(",", returnList.Select(r => r?.ErrorMsg).Where(r => !string.IsNullOrEmpty(r)));
            e.OutLog.InterfaceNumber = interfaceNumber;
            e.OutLog.InterfaceName = interfaceName;
        }

        /// <summary>
        /// 通知影像启动扫描
        /// </summary>
        /// <param name="e"></param>
        public override void FireStartScan(ASCImageStartScanEventArgs e)
        {
            // This fixed key identifies the call in the log, next to the localized name on the
            // following line.
            string interfaceNumber = "startWorkFlow";
            string interfaceName = ResManager.LoadKDString("启动单据扫描", "0025334030032241", SubSystemType.WORKFLOW);
            var inArgs = new ImageStartScanEventArgs();
            inArgs.BuildInParam(e, interfaceNumber);
            e.OutLog.InterfaceNumber = interfaceNumber;
            e.OutLog.InterfaceName = interfaceName;

            // The input log holds the phone number, then the comma-joined barcodes on the next
            // line; for example, phone P and barcodes A1 and A2 give "P\r\nA1,A2".
            e.OutLog.InArg = $"{e.InPhoneNumber}\r\n{string.Join(",", e.InList.Select(r => r.Barcode))}";

            // Starting a scan consists only of signing in, and no per-item request is sent. Any
            // errcode other than "0000" fails the whole call, with the service's description as
            // the message.
            FPYApiResult tokenResult = ApiHelper.GetToken(e.InClientCode, e.InClientKey, e.InUserName, e.InPhoneNumber);
            if (tokenResult.errcode != "0000")
            {
                e.OutIsSuccess = false;
                e.OutFailMsg = tokenResult.description;
                return;
            }

            // Reaching this point means sign-in succeeded, so every item is reported with result
            // "0".
            // 构造对象并返回
            var argOut = new ImageBaseOutEventArgs<ImageOutServiceEventArgs>
            {
                ErrorMsg = string.Empty,
                Result = "0",
                ServiceList = e.InList.Select(item =>
                {
                    return new ImageOutServiceEventArgs()
                    {
                        Result = "0"
                    };
                }).ToList()
            };
            // The output log holds the errcode and description separated by four spaces, followed
            // by a line of bill numbers.
            e.OutLog.OutArg = $"{tokenResult.errcode}    {tokenResult.description}";
            // A bill number is taken from an item only when its DynamicData is a dictionary
            // holding ObjectBillNo; other items are skipped, and a null value becomes an empty
            // string. For example, items holding "B1", no dictionary, and null give "B1,".
            e.OutLog.OutArg += "\r\n" + string.Join(",", e.InList.Select(r => r.DynamicData as IDictionary<string, object>).Where(r=>r!=null && r.ContainsKey("ObjectBillNo")).Select(dynamicData => (dynamicData["ObjectBillNo"] ?? string.Empty).ToString()).ToArray());
            var deSer = new ImageBaseOutEventArgsParser<ImageBaseOutEventArgs<ImageOutServiceEventArgs>, ImageOutServiceEventArgs>();
            // ParseOutParam receives e with argOut, which is how the success branch hands its
            // result to the caller; failure branches set OutIsSuccess and OutFailMsg directly
            // instead.
            deSer.ParseOutParam(e, argOut);
        }

        /// <summary>
        /// 触发影像重扫
        /// </summary>
        /// <param name="e"></param>
        public override void FireReScan(ASCImageReScanEventArgs e)
        {
            // A re-scan is sent to the service as a reject call.
            string interfaceNumber = "startRescanFlow";
            string interfaceName = ResManager.LoadKDString("触发影像重扫", "0025334030032242", SubSystemType.WORKFLOW);

            e.OutLog.InterfaceNumber = interfaceNumber;
            e.OutLog.InterfaceName = interfaceName;

            // Only the first input item's barcode is sent, with a localized reason text. Every
            // input item still gets an output entry below, and all of them share this single
            // result.
            FPYApiResult result = ApiHelper.Reject(e.InClientCode, e.InClientKey, e.InUserName, e.InPhoneNumber, e.InList.FirstOrDefault().Barcode, ResManager.LoadKDString("影像重扫", "00215570030037198", SubSystemType.WORKFLOW));
            // The += keeps whatever InArg already held and appends phone and user name, a blank
            // line, then the helper's request text.
            e.OutLog.InArg += "\r\n" + $"{e.InPhoneNumber}  {e.InUserName}" + "\r\n\r\n" + result.InArgs;
            // OutArg is overwritten with the helper's response text before the errcode check, so
            // the reply is logged on failure as well as on success.
            e.OutLog.OutArg = result.OutArgs;
            if (result.errcode != "0000")
            {
                e.OutIsSuccess = false;
                // The failure message is the errcode, four spaces, then the description.
                e.OutFailMsg = $"{result.errcode}    {result.description}";
                return;
            }

            // 构造对象并返回
            var argOut = new ImageBaseOutEventArgs<ImageOutServiceEventArgs>
            {
                ErrorMsg = string.Empty,
                Result = "0",
                ServiceList = e.InList.Select(item =>
                {
                    // Every item receives the service description as its success message.
                    return new ImageOutServiceEventArgs()
                    {
                        Result = "0",
                        SuccessMsg = result.description
                    };
                }).ToList()
            };
            var deSer = new ImageBaseOutEventArgsParser<ImageBaseOutEventArgs<ImageOutServiceEventArgs>, ImageOutServiceEventArgs>();
            deSer.ParseOutParam(e, argOut);
        }

        /// <summary>
        /// 触发影像归档
        /// </summary>
        /// <param name="e"></param>
        public override void FireLockImage(ASCImageLockImageEventArgs e)
        {
            string interfaceNumber = "lockedBillcode";
            string interfaceName = ResManager.LoadKDString("通知影像归档", "0025334030032244", SubSystemType.WORKFLOW);

            e.OutLog.InterfaceNumber = interfaceNumber;
            e.OutLog.InterfaceName = interfaceName;

            // Archiving is sent as the service's review call, again carrying only the first item's
            // barcode.
            FPYApiResult result = ApiHelper.Review(e.InClientCode, e.InClientKey, e.InUserName, e.InPhoneNumber, e.InList.FirstOrDefault().Barcode);
            e.OutLog.InArg += "\r\n" + $"{e.InPhoneNumber}  {e.InUserName}" + "\r\n\r\n" + result.InArgs;
            e.OutLog.OutArg = result.OutArgs;
            if (result.errcode != "0000")
            {
                e.OutIsSuccess = false;
                e.OutFailMsg = $"{result.errcode}    {result.description}";
                return;
            }

            // 构造对象并返回
            var argOut = new ImageBaseOutEventArgs<ImageOutServiceEventArgs>
            {
                ErrorMsg = string.Empty,
                Result = "0",
                ServiceList = e.InList.Select(item =>
                {
                    // As in re-scan, all items share the one description.
                    return new ImageOutServiceEventArgs()
                    {
                        Result = "0",
                        SuccessMsg = result.description
                    };
                }).ToList()
            };
            var deSer = new ImageBaseOutEventArgsParser<ImageBaseOutEventArgs<ImageOutServiceEventArgs>, ImageOutServiceEventArgs>();
            deSer.ParseOutParam(e, argOut);
        }

        /// <summary>
        /// 触发影像退单
        /// </summary>
        /// <param name="e"></param>
        public override void FireCancelScan(ASCImageCancelScanEventArgs e)
        {
            string interfaceNumber = "rejectBill";
            string interfaceName = ResManager.LoadKDString("通知影像退单", "0025334030032243", SubSystemType.WORKFLOW);

            e.OutLog.InterfaceNumber = interfaceNumber;
            e.OutLog.InterfaceName = interfaceName;

            // Cancelling is sent as a delete call for the first item's barcode, with a localized
            // reason text.
            FPYApiResult result = ApiHelper.Delete(e.InClientCode, e.InClientKey, e.InUserName, e.InPhoneNumber, e.InList.FirstOrDefault().Barcode, ResManager.LoadKDString("删除影像", "00215570030037199", SubSystemType.WORKFLOW));
            e.OutLog.InArg += "\r\n" + $"{e.InPhoneNumber}  {e.InUserName}" + "\r\n\r\n" + result.InArgs;
            e.OutLog.OutArg = result.OutArgs;
            if (result.errcode != "0000")
            {
                e.OutIsSuccess = false;
                e.OutFailMsg = $"{result.errcode}    {result.description}";
                return;
            }

            // 构造对象并返回
            var argOut = new ImageBaseOutEventArgs<ImageOutServiceEventArgs>
            {
                ErrorMsg = string.Empty,
                Result = "0",
                ServiceList = e.InList.Select(item =>
                {
                    // Every item receives the same description from the single delete reply.
                    return new ImageOutServiceEventArgs()
                    {
                        Result = "0",
                        SuccessMsg = result.description
                    };
                }).ToList()
            };
            var deSer = new ImageBaseOutEventArgsParser<ImageBaseOutEventArgs<ImageOutServiceEventArgs>, ImageOutServiceEventArgs>();
            deSer.ParseOutParam(e, argOut);
        }

        /// <summary>
        /// 影像登录,获取影像url
        /// </summary>
        /// <param name="e"></param>
        public override void FireGetImagePage(ASCImageGetImagePageEventArgs e)
        {
            string interfaceNumber = "createImagePath";
            string interfaceName = ResManager.LoadKDString("调阅影像地址", "0025334030032246", SubSystemType.WORKFLOW);

            e.OutLog.InterfaceNumber = interfaceNumber;
            e.OutLog.InterfaceName = interfaceName;
            // Unlike the three calls above, InArg is assigned here rather than appended, so any
            // earlier content is replaced.
            e.OutLog.InArg = $"\r\n{e.InPhoneNumber}  {e.InUserName}\r\n{string.Join(",", e.InList.Select(r => r.Barcode))}";

            // All barcodes go to the service together, comma-joined, in one request.
            var barcode = string.Join(",",e.InList.Select(r => r.Barcode));
            FPYApiResult result = new FPYApiResult();
            // The client type is read from the first item only, and a null list or missing item
            // falls back to PC. Any type other than Mobile takes the desktop scan-address call.
            var clientType = e.InList?.FirstOrDefault()?.ClientType ?? ASCImageClientType.PC;
            if (clientType != ASCImageClientType.Mobile)
            {
                result = ApiHelper.GetScanUrl(e.InClientCode, e.InClientKey, e.InUserName, e.InPhoneNumber, barcode, false, false, false);
            }
            else
            {
                // Both branches pass the same arguments, including the three false flags, and
                // differ only in the helper method called.
                result = ApiHelper.GetMobileScanUrl(e.InClientCode, e.InClientKey, e.InUserName, e.InPhoneNumber, barcode, false, false, false);
            }
            
            e.OutLog.InArg += "\r\n" + result.InArgs;
            e.OutLog.OutArg = result.OutArgs;
            if (result.errcode != "0000")
            {
                e.OutIsSuccess = false;
                e.OutFailMsg = $"{result.errcode}    {result.description}";
                return;
            }

            // 构造对象并返回
            var argOut = new ImageBaseOutEventArgs<ImageOutServiceEventArgs>
            {
                ErrorMsg = string.Empty,
                Result = "0",
                ServiceList = e.InList.Select(item =>
                {
                    // Every item gets the same url, read from the reply's data under the key
                    // "url".
                    return new ImageOutServiceEventArgs()
                    {
                        Result = "0",
                        SuccessMsg = result.data["url"].ToString()
                    };
                }).ToList()
            };
            var deSer = new ImageBaseOutEventArgsParser<ImageBaseOutEventArgs<ImageOutServiceEventArgs>, ImageOutServiceEventArgs>();
            deSer.ParseOutParam(e, argOut);
        }

        /// <summary>
        /// 查询影像登录链接接口
        /// </summary>
        /// <param name="e"></param>
        public override void FireCheckImage(ASCImageGetImagePageEventArgs e)
        {

        }

        /// <summary>
        /// 获取影像扫描地址
        /// </summary>
        /// <param name="e"></param>
        public override void FireGetScanUrl(ASCImageGetScanUrlEventArgs e)
        {
            string interfaceNumber = "getScanUrl";
            string interfaceName = ResManager.LoadKDString("获取扫描地址", "00215570030037200", SubSystemType.WORKFLOW);

            e.OutLog.InterfaceNumber = interfaceNumber;
            e.OutLog.InterfaceName = interfaceName;

            // Barcodes are logged here but not sent, because the home-url request uses only the
            // sign-in details.
            e.OutLog.InArg = $"\r\n{e.InPhoneNumber}  {e.InUserName}\r\n{string.Join(",", e.InList.Select(r => r.Barcode))}";
            // 请求参数转其他平台对象\调用接口\返回结果转平台出参对象
            FPYApiResult result = ApiHelper.GetHomeUrl(e.InClientCode, e.InClientKey, e.InUserName, e.InPhoneNumber);
            // The helper's request text is appended below the phone, user and barcode block built
            // above.
            e.OutLog.InArg += "\r\n" + result.InArgs;
            e.OutLog.OutArg = result.OutArgs;
            if (result.errcode != "0000")
            {
                e.OutIsSuccess = false;
                e.OutFailMsg = $"{result.errcode}    {result.description}";
                return;
            }

            // 构造对象并返回
            var argOut = new ImageBaseOutEventArgs<ImageOutServiceEventArgs>
            {
                ErrorMsg = string.Empty,
                Result = "0",
                ServiceList = e.InList.Select(item =>
                {
                    // As with the image page, each item receives the same url taken from the
                    // reply's data.
                    return new ImageOutServiceEventArgs()
                    {
                        Result = "0",
                        SuccessMsg = result.data["url"].ToString()
                    };
                }).ToList()
            };
            var deSer = new ImageBaseOutEventArgsParser<ImageBaseOutEventArgs<ImageOutServiceEventArgs>, ImageOutServiceEventArgs>();
            deSer.ParseOutParam(e, argOut);
        }

        /// <summary>
        /// 获取扫描点
        /// </summary>
        /// <param name="e"></param>
        public override void FireGetScanPoints(ASCImageGetScanPointsEventArgs e)
        {
            string interfaceNumber = "findAllScanSite";
            string interfaceName = ResManager.LoadKDString("同步扫描点", "0025334030032248", SubSystemType.WORKFLOW);

            e.OutLog.InterfaceNumber = interfaceNumber;
            e.OutLog.InterfaceName = interfaceName;

            // Answered locally with no sign-in or remote call: the result is "0" with a single
            // scan point numbered FPY and a localized name.
            ImageGetScanPointsOutEventArgs outArgs = new ImageGetScanPointsOutEventArgs
            {
                Result = "0",
                OutScanPointList = new List<ImageGetScanPointsOutServiceScanPoint>()
                {
                    new ImageGetScanPointsOutServiceScanPoint()
                    {
                        Name = ResManager.LoadKDString("发票云", "00215570030037201", SubSystemType.WORKFLOW),
                        Number = "FPY"
                    }
                }
            };
            var deSer = new ImageGetScanPointsOutEventArgsParser();
            // The scan-point parser is separate from the one the other events use, because its
            // output type carries a scan-point list instead of service items.
            deSer.ParseOutParam(e, outArgs);
        }

        /// <summary>
        /// 返回消息转对象
        /// </summary>
        /// <param name="returnXml"></param>
        /// <returns></returns>
        private ReturnMessage DeserializeToReturnMessage(string returnXml)
        {
            // The reply string is loaded through the platform's secure XML loader before its root
            // element is checked.
            XmlDocument xmldoc = XmlUtils.LoadSecureXmlDocByStr(returnXml);
            // The root name is lower-cased before comparison, so "MSG" and "Msg" also pass. Any
            // other root yields null, which InvokeService counts as a failed item that contributes
            // no error text.
            if (xmldoc.DocumentElement.Name.ToLower() != "msg")
            {
                return null;
            }
            // The original string, not the loaded document, is what gets deserialized into
            // ReturnMessage.
            return DeserializeToObj<ReturnMessage>(returnXml);
        }
    }
}
