/*
 * Builds a batch image-view request that puts all input barcodes into a single service element,
 * unlike the per-input builders. BuildInParam runs the base build first, then replaces the service
 * list with one service made from the first input. That service carries a barcodes list with one
 * entry for every input, the first included. Service-level settings such as user, show type and
 * check flag come only from the first input. Per-barcode settings such as image type, rescan and
 * PDF flags come from each input.
 */
using System;
using System.Xml.Serialization;
using System.Collections.Generic;
using Kingdee.BOS.Core.ShareCenter.Enum;
using Kingdee.BOS.Core.ShareCenter.PlugIn.Args;

namespace Kingdee.BOS.Workflow.ImageCenter.TorvoMex.Args
{
    [XmlRoot("params")]
    public class ImageGetImageBatchEventArgs : ImageBaseEventArgs<ImageGetImageBatchBodyServiceEventArgs, ASCImageGetImagePageInArgs>
    {
        public override void BuildInParam< StandardOut>(ASCImageBaseEventArgs<ASCImageGetImagePageInArgs, StandardOut> standardArg, string serverName)
        {
            // BuildInServiceParam is not overridden here, so the base loop adds nothing and leaves
            // ServiceList null or empty before it is replaced below.
            base.BuildInParam(standardArg, serverName);
            // With a null or empty InList, the service list is left as the base built it and no
            // barcodes are sent.
            if (standardArg.InList !=null && standardArg.InList.Count > 0)
            {
                // For inputs A, B and C, this yields one service whose ServiceId is A and whose
                // barcodes are A, B and C.
                var ser = this.BuildService(standardArg, standardArg.InList[0]);
                this.Body.ServiceList = new List<ImageGetImageBatchBodyServiceEventArgs>() { ser };
                ser.BarcodeList = new List<ImageGetImageBatchBarcodeEventArgs>();
                foreach (var it in standardArg.InList)
                {
                    ser.BarcodeList.Add(BuildBarcode(it));
                }
            }              
        }

        protected ImageGetImageBatchBodyServiceEventArgs BuildService< StandardOut>(ASCImageBaseEventArgs<ASCImageGetImagePageInArgs, StandardOut> standardArg, ASCImageGetImagePageInArgs standardInArg)
            where StandardOut : ASCImageBaseOutArgs
        {
            // Type is fixed to "1" at service level, while each barcode entry carries its own
            // numeric image type. ShowType is "1" for App clients and "2" for any other client
            // type, and Check mirrors IsCheckImage as "1" or "0".
            var serv = new ImageGetImageBatchBodyServiceEventArgs()
            {
                //内容
                ServiceId = standardInArg.Barcode,
                Barcode = standardInArg.Barcode,
                Type = "1",
                UserAccount = standardInArg.InContext.CurrentUserName,
                UserStaff = standardInArg.InContext.CurrentUserName,
                IsShowOther="1",
                ShowType= standardInArg.ClientType == ASCImageClientType.App ? "1" : "2", //1：手机，2：PC
                Check = standardInArg.IsCheckImage ? "1" : "0"
            };
            return serv;
        }
        /// <summary>
        /// Maps one input to one barcode entry. The flags are sent as "1" or "0", Evaluation
        /// follows CanReScan, and page and image operation are fixed to "0" and archived images
        /// ("3").
        /// </summary>
        protected ImageGetImageBatchBarcodeEventArgs BuildBarcode( ASCImageGetImagePageInArgs standardInArg)
        {
            
            var serv = new ImageGetImageBatchBarcodeEventArgs()
            {
                Barcode = standardInArg.Barcode,
                Type = ((int)standardInArg.Type).ToString(),
                Evaluation = standardInArg.CanReScan ? "1" : "0",
                CanDownPrint= standardInArg.CanDownPrint ? "1" : "0",
                CommentType = "0", //1：影像，2音频，0所有
                Page = "0", //传0
                ImageOp = "3", //取归档影像
                IsShowOther = "1",
            };
            return serv;
        }
    }

    public class ImageGetImageBatchBodyServiceEventArgs : ImageBaseBodyServiceEventArgs
    {
        /// <summary>
        /// 影像扩展类型
        /// </summary>
        [XmlElement("type")]
        public string Type { get; set; }
        /// <summary>
        /// 操作人账号
        /// </summary>
        [XmlElement("username")]
        public string UserAccount { get; set; }
        /// <summary>
        ///  柜员号
        /// </summary>
        [XmlElement("userstaff")]
        public string UserStaff { get; set; }
        
        /// <summary>
        ///  是否显示跨行
        /// </summary>
        [XmlElement("isshowother")]
        public string IsShowOther { get; set; }
        /// <summary>
        ///  展示类型
        /// PC端：2，手机APP端：1
        /// </summary>
        [XmlElement("showtype")]
        public string ShowType { get; set; }
        /// <summary>
        ///  check
        /// </summary>
        [XmlElement("check")]
        public string Check { get; set; }

        /// <summary>
        /// Serialized as a barcodes element holding one barcode element per entry.
        /// </summary>
        [XmlArrayItem("barcode")]
        [XmlArray("barcodes")]
        public List<ImageGetImageBatchBarcodeEventArgs> BarcodeList { get; set; }
    }
    public class ImageGetImageBatchBarcodeEventArgs
    {        
        /// <summary>
        /// 业务条码
        /// </summary>
        [XmlElement("bar")]
        public string Barcode { get; set; }
        /// <summary>
        /// 是否显示业务核对信息及复扫
        /// 1是 0否
        /// </summary>
        [XmlElement("evaluation")]
        public string Evaluation { get; set; }
        /// <summary>
        ///  影像拓展类型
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
        ///  是否显示跨行
        /// </summary>
        [XmlElement("isshowother")]
        public string IsShowOther { get; set; }
    }
}
