/*
 * Builds the image lock request. Each standard input becomes one service element with its barcode,
 * its numeric image type, the payment business type "FK" and an operation code.
 */
using System;
using System.Xml.Serialization;
using Kingdee.BOS.Core.ShareCenter.PlugIn.Args;

namespace Kingdee.BOS.Workflow.ImageCenter.TorvoMex.Args
{
    [XmlRoot("params")]
    public class ImageLockImageEventArgs : ImageBaseEventArgs<ImageLockImageBodyServiceEventArgs, ASCImageLockImageInArgs>
    {
        /// <summary>
        /// OpType is always "2", which the property describes as unlock, so no input value changes
        /// the operation requested here.
        /// </summary>
        protected override ImageLockImageBodyServiceEventArgs BuildInServiceParam< StandardOut>(ASCImageBaseEventArgs<ASCImageLockImageInArgs, StandardOut> standardArg, ASCImageLockImageInArgs standardInArg)
        {
            return new ImageLockImageBodyServiceEventArgs()
            {
                //内容
                ServiceId = standardInArg.Barcode,
                Barcode = standardInArg.Barcode,
                Type = ((int)standardInArg.Type).ToString(),
                BusType = "FK", //业务类型（FK：付款）
                OpType = "2" //操作类型:（1:锁定，2：解锁）
            };
        }
    }

    public class ImageLockImageBodyServiceEventArgs : ImageBaseBodyServiceEventArgs
    {
        /// <summary>
        /// 影像扩展类型
        /// </summary>
        [XmlElement("type")]
        public string Type { get; set; }
        /// <summary>
        /// 业务类型（FK：付款）
        /// </summary>
        [XmlElement("bustype")]
        public string BusType { get; set; }
        /// <summary>
        /// 操作类型:（1:锁定，2：解锁）
        /// </summary>
        [XmlElement("optype")]
        public string OpType { get; set; }
    }
}
