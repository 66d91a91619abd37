/*
 * Builds the single-barcode image-view request. The base loop turns each standard input into its
 * own service element, which carries the display flags, the current user and the archived-image
 * operation. Compared with the batch request, per-image and display settings share one element,
 * and cross-bank display is turned off.
 */
using System;
using System.Xml.Serialization;
using Kingdee.BOS.Core.ShareCenter.Enum;
using Kingdee.BOS.Core.ShareCenter.PlugIn.Args;

namespace Kingdee.BOS.Workflow.ImageCenter.TorvoMex.Args
{
    [XmlRoot("params")]
    public class ImageGetImagePageEventArgs : ImageBaseEventArgs<ImageGetImagePageBodyServiceEventArgs, ASCImageGetImagePageInArgs>
    {
        /// <summary>
        /// ShowOther is "0", and the UserAccount property notes that the account is required in
        /// that case, so the current user name is always filled in. IsApp actually holds the
        /// display type: "1" for App clients and "2" for every other client type. Boolean inputs
        /// are sent as "1" or "0", and Type is the enum's numeric value.
        /// </summary>
        protected override ImageGetImagePageBodyServiceEventArgs BuildInServiceParam< StandardOut>(ASCImageBaseEventArgs<ASCImageGetImagePageInArgs, StandardOut> standardArg, ASCImageGetImagePageInArgs standardInArg)
        {
            return new ImageGetImagePageBodyServiceEventArgs()
            {
                //内容
                ServiceId = standardInArg.Barcode,
                Barcode= standardInArg.Barcode,
                Type = ((int)standardInArg.Type).ToString(),
                Evaluation = standardInArg.CanReScan ? "1" : "0",
                CanDownPrint = standardInArg.CanDownPrint ? "1" : "0",
                CommentType = "0", //1：影像，2音频，0所有
                Page = "0", //传0
                ImageOp = "3", //取归档影像
                UserAccount = standardInArg.InContext.CurrentUserName,
                ShowOther = "0",
                IsApp =  standardInArg.ClientType==ASCImageClientType.App? "1" : "2", //1：手机，2：PC
                Check = standardInArg.IsCheckImage ? "1" : "0"
            };
        }
    }
 

    /// <summary>
    /// Element names differ from the batch request, for example showother and isapp here versus
    /// isshowother and showtype there.
    /// </summary>
    public class ImageGetImagePageBodyServiceEventArgs : ImageBaseBodyServiceEventArgs
    {
        /// <summary>
        /// 是否显示业务核对信息及复扫
        /// 1是 0否
        /// </summary>
        [XmlElement("evaluation")]
        public string Evaluation { get; set; }
        /// <summary>
        /// 影像扩展类型
        /// </summary>
        [XmlElement("type")]
        public string Type { get; set; }
        /// <summary>
        /// 影像是否加载PDF文件
        /// 1可以 0否
        /// </summary>
        [XmlElement("candownprint")]
        public string CanDownPrint { get; set; }
        /// <summary>
        /// 展示的影像数据类型
        /// 1：影像，2音频，0所有
        /// </summary>
        [XmlElement("commenttype")]
        public string CommentType { get; set; }
        /// <summary>
        /// 页数
        /// 传0
        /// </summary>
        [XmlElement("page")]
        public string Page { get; set; }
        /// <summary>
        /// 影像操作
        ///  3归档影像
        /// </summary>
        [XmlElement("imageop")]
        public string ImageOp { get; set; }
        /// <summary>
        ///操作人账号
        ///isShowOther为0时必传
        /// </summary>
        [XmlElement("useraccount")]
        public string UserAccount { get; set; }
        /// <summary>
        /// 是否显示跨行
        /// </summary>
        [XmlElement("showother")]
        public string ShowOther { get; set; }
        /// <summary>
        /// 该参数真正的含义是展示类型
        /// PC端：2，手机APP端：1
        /// </summary>
        [XmlElement("isapp")]
        public string IsApp { get; set; }
        /// <summary>
        ///  check
        /// </summary>
        [XmlElement("check")]
        public string Check { get; set; }
    }
}
