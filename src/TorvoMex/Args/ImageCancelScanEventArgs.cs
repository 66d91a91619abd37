/*
 * Builds the cancel-scan request. Through the base BuildInParam loop, each standard cancel input
 * becomes one service element carrying its barcode, the current user, the numeric image type and
 * the kind of operation.
 */
using System;
using System.Xml.Serialization;
using Kingdee.BOS.Core.ShareCenter.PlugIn.Args;

namespace Kingdee.BOS.Workflow.ImageCenter.TorvoMex.Args
{
    [XmlRoot("params")]
    public class ImageCancelScanEventArgs : ImageBaseEventArgs<ImageCancelScanBodyServiceEventArgs, ASCImageCancelScanInArgs>
    {
        /// <summary>
        /// Both the user account and the user name are filled from CurrentUserName, and the phone
        /// is sent empty. BillType is fixed to "1", a document rather than a voucher. Type is the
        /// enum's numeric value, so a member whose value is 3 is sent as "3". OpType is "2" (delete
        /// image) when IsDeleteImage is set and "1" (cancel the scanned barcode) otherwise.
        /// </summary>
        protected override ImageCancelScanBodyServiceEventArgs BuildInServiceParam< StandardOut>(ASCImageBaseEventArgs<ASCImageCancelScanInArgs, StandardOut> standardArg, ASCImageCancelScanInArgs standardInArg)
        {
            return new ImageCancelScanBodyServiceEventArgs()
            {
                //内容
                ServiceId = standardInArg.Barcode,
                Barcode = standardInArg.Barcode,
                UserAccount = standardInArg.InContext.CurrentUserName,
                UserName = standardInArg.InContext.CurrentUserName,
                Phone = "",
                Type = ((int)standardInArg.Type).ToString(),
                BillType = "1", //默认单据
                Remark = standardInArg.Remark,
                OpType = standardInArg.IsDeleteImage ? "2" : "1"
            };
        }
    }

    /// <summary>
    /// Adds the cancel-specific elements after the inherited serviceid and barcode elements.
    /// </summary>
    public class ImageCancelScanBodyServiceEventArgs : ImageBaseBodyServiceEventArgs
    {
        /// <summary>
        /// 影像扩展类型
        /// </summary>
        [XmlElement("type")]
        public string Type { get; set; }
        /// <summary>
        /// 操作类型（1 取消扫描条码，2 删除影像）
        /// </summary>
        [XmlElement("optype")]
        public string OpType { get; set; }
        /// <summary>
        /// 操作用户账号
        /// </summary>
        [XmlElement("useraccount")]
        public string UserAccount { get; set; }
        /// <summary>
        ///  操作用户姓名
        /// </summary>
        [XmlElement("username")]
        public string UserName { get; set; }
        
        /// <summary>
        ///  操作用户电话号码
        /// </summary>
        [XmlElement("phone")]
        public string Phone { get; set; }
        /// <summary>
        ///  操作原因
        /// </summary>
        [XmlElement("remark")]
        public string Remark { get; set; }
        /// <summary>
        ///  单据类型
        /// 1 单据，2 凭单
        /// </summary>
        [XmlElement("billtype")]
        public string BillType { get; set; }
    }

}
