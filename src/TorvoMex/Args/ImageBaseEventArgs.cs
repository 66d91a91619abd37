/*
 * Models the XML request and response envelopes used with the image service and maps them to and
 * from the platform's standard ASCImage argument objects. A request is built by calling
 * BuildInParam on an ImageBaseEventArgs subclass. It fills the "safety" head from the standard
 * argument's In fields, then asks the overridable BuildInServiceParam for one service element per
 * input item. A response is read into ImageBaseOutEventArgs and handed to
 * ImageBaseOutEventArgsParser.ParseOutParam. That method writes overall success and messages back
 * onto the same standard argument and appends one output item per returned service. At both the
 * envelope and item level, only the result code "0" counts as success.
 */
using System;
using System.Xml.Serialization;
using System.Collections.Generic;
using Kingdee.BOS.Core.ShareCenter.Enum;
using Kingdee.BOS.Core.ShareCenter.PlugIn.Args;

namespace Kingdee.BOS.Workflow.ImageCenter.TorvoMex.Args
{
    /// <summary>
    /// Service is the per-item XML element type and StandardIn is the standard input item it is
    /// built from; subclasses fix both and override BuildInServiceParam.
    /// </summary>
    [XmlRoot("params")]
    public class ImageBaseEventArgs<Service, StandardIn> : EventArgs
            where Service : ImageBaseBodyServiceEventArgs
            where StandardIn : ASCImageBaseInArgs
    {
        [XmlElement("safety")]
        public ImageBaseHeadEventArgs Head { get; set; }
        [XmlElement("serverbody")]
        public ImageBaseBodyEventArgs<Service> Body { get; set; }


        /// <summary>
        /// Each call replaces Head and Body with new objects, so values from an earlier build are
        /// dropped rather than merged.
        /// </summary>
        public virtual void BuildInParam< StandardOut>(ASCImageBaseEventArgs<StandardIn, StandardOut> standardArg, string serverName)
            where StandardOut : ASCImageBaseOutArgs
        {
            //通用Head
            var head = new ImageBaseHeadEventArgs();
            this.Head = head;
            head.ClientCode = standardArg.InClientCode;
            head.Ticket = standardArg.InTicket;
            head.Time = standardArg.InTime;
            head.ServiceCode = standardArg.InServerCode;
            //入参
            var body = new ImageBaseBodyEventArgs<Service>();
            this.Body = body;
            // The server type is fixed to the universal-message kind for every request built here.
            body.ServerType = "0"; //万能消息
            body.ServerName = serverName;
            // When InList is null, ServiceList is left null; when InList is empty, ServiceList
            // becomes an empty list.
            if (standardArg.InList != null)
            {
                body.ServiceList = new List<Service>();
                Service ser = null;
                foreach (var it in standardArg.InList)
                {
                    ser = this.BuildInServiceParam(standardArg, it);
                    // Null results are skipped, so with the default BuildInServiceParam an input
                    // of three items still yields an empty service list.
                    if (ser != null)
                    {
                        body.ServiceList.Add(ser);
                    }
                }
            }
        }

        /// <summary>
        /// The default maps nothing and returns null; subclasses override it to turn one standard
        /// input item into one service element.
        /// </summary>
        protected virtual Service BuildInServiceParam< StandardOut>(ASCImageBaseEventArgs<StandardIn, StandardOut> standardArg, StandardIn standardInArg)
            where StandardOut : ASCImageBaseOutArgs
        {
            return null;
        }

    }

    public class ImageBaseHeadEventArgs
    {
        /// <summary>
        /// 客户端代码
        /// </summary>
        [XmlElement("clientcode")]
        public string ClientCode { get; set; }
        /// <summary>
        /// 服务代码
        /// </summary>
        [XmlElement("servicecode")]
        public string ServiceCode { get; set; }
        /// <summary>
        /// 文档交换时间
        /// </summary>
        [XmlElement("time")]
        public string Time { get; set; }
        /// <summary>
        /// 会话令牌
        /// </summary>
        [XmlElement("ticket")]
        public string Ticket { get; set; }
    }

    public class ImageBaseBodyEventArgs<Service>
        where Service : ImageBaseBodyServiceEventArgs
    {
        /// <summary>
        /// 服务名称
        /// </summary>
        [XmlElement("servername")]
        public string ServerName { get; set; }
        /// <summary>
        /// 服务类型
        /// 0 -- 万能消息；1 -八大接口
        /// </summary>
        [XmlElement("servertype")]
        public string ServerType { get; set; }
        /// <summary>
        /// 业务code列表
        /// </summary>
        [XmlArray("services")]
        [XmlArrayItem("service")]
        public List<Service> ServiceList { get; set; }
    }

    /// <summary>
    /// ServiceId and Barcode are emitted first in every service element; the request builders set
    /// both to the input barcode.
    /// </summary>
    public class ImageBaseBodyServiceEventArgs
    {
        /// <summary>
        /// 服务号 - 通用参数
        /// </summary>
        [XmlElement("serviceid")]
        public string ServiceId { get; set; }
        /// <summary>
        /// 条码 - 通用参数
        /// </summary>
        [XmlElement("barcode")]
        public string Barcode { get; set; }
    }

    /// <summary>
    /// Result uses "0" for success and "1" for failure; the parser only tests for "0".
    /// </summary>
    [XmlRoot("root")]
    public class ImageBaseOutEventArgs<OutService> : EventArgs
            where OutService : ImageOutServiceEventArgs
    {
        /// <summary>
        /// 成功失败
        /// 0 成功  1失败
        /// </summary>
        [XmlElement("result")]
        public string Result { get; set; }
        /// <summary>
        /// 成功信息
        /// </summary>
        [XmlElement("success")]
        public string SuccessMsg { get; set; }
        /// <summary>
        /// 失败信息
        /// </summary>
        [XmlElement("errormsg")]
        public string ErrorMsg { get; set; }

        /// <summary>
        /// 返回结果集
        /// </summary>
        [XmlArrayItem("item")]
        [XmlArray("items")]
        public List<OutService> ServiceList { get; set; }
    }

    public class ImageOutServiceEventArgs:EventArgs
    {
        /// <summary>
        /// 服务号
        /// </summary>
        [XmlElement("serviceid")]
        public string ServiceId { get; set; }
        /// <summary>
        /// 成功失败
        /// 0 成功  1失败
        /// </summary>
        [XmlElement("result")]
        public string Result { get; set; }
        /// <summary>
        /// 成功信息
        /// </summary>
        [XmlElement("success")]
        public string SuccessMsg { get; set; }
        /// <summary>
        /// 失败信息
        /// </summary>
        [XmlElement("errormsg")]
        public string ErrorMsg { get; set; }

    }

    public class ImageBaseOutEventArgsParser<OutArg,OutService>
             where OutArg : ImageBaseOutEventArgs<OutService>
            where OutService : ImageOutServiceEventArgs
    {

        /// <summary>
        /// Any Result other than exactly "0", including null, sets OutIsSuccess to false. Items are
        /// appended to standardArg.OutList without clearing it, so OutList must already exist and
        /// earlier entries are kept.
        /// </summary>
        public virtual void ParseOutParam<InStandard, OutStandard>(ASCImageBaseEventArgs<InStandard, OutStandard> standardArg, OutArg outArg)
            where InStandard : ASCImageBaseInArgs
            where OutStandard : ASCImageBaseOutArgs
        {
            standardArg.OutIsSuccess = outArg.Result == "0";
            standardArg.OutSuccessMsg = outArg.SuccessMsg;
            standardArg.OutFailMsg = outArg.ErrorMsg;

            // A response without an items element leaves OutList unchanged apart from the envelope
            // fields.
            if (outArg.ServiceList != null)
            {
                foreach (var ot in outArg.ServiceList)
                {
                    var out2 = ParseOutServiceParam<OutStandard>(ot);
                    standardArg.OutList.Add(out2);
                }
            }
        }

        /// <summary>
        /// Builds one standard output item from a returned service element, copying its result and
        /// messages.
        /// </summary>
        protected virtual OutStandard ParseOutServiceParam<OutStandard>(OutService outSer)
            where OutStandard : ASCImageBaseOutArgs
        {
            var out2 = new ASCImageBaseOutArgs() as OutStandard;
            // The returned service id is stored as the barcode; because requests send the barcode
            // as the service id, this links each result back to its barcode.
            out2.Barcode = outSer.ServiceId;
            out2.IsSuccess = outSer.Result == "0";
            out2.SuccessMsg = outSer.SuccessMsg;
            out2.FailMsg = outSer.ErrorMsg;

            return out2;
        }

    }
}
