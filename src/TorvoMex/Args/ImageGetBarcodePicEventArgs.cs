/*
 * Builds the barcode-picture request. Each standard input becomes one service element holding its
 * barcode, a fixed one-dimensional CODE39 code type and the current user's name as the account.
 */
using System.Xml.Serialization;
using Kingdee.BOS.Core.ShareCenter.PlugIn.Args;

namespace Kingdee.BOS.Workflow.ImageCenter.TorvoMex.Args
{
    [XmlRoot("params")]
    public class ImageGetBarcodePicEventArgs : ImageBaseEventArgs<ImageGetBarcodePicBodyServiceEventArgs, ASCImageGetBarcodePicInArgs>
    {
        /// <summary>
        /// CodeType is always "CODE39", so the QR option listed on the property is never requested
        /// by this builder.
        /// </summary>
        protected override ImageGetBarcodePicBodyServiceEventArgs BuildInServiceParam< StandardOut>(ASCImageBaseEventArgs<ASCImageGetBarcodePicInArgs, StandardOut> standardArg, ASCImageGetBarcodePicInArgs standardInArg)
        {
            return new ImageGetBarcodePicBodyServiceEventArgs()
            {
                //内容
                ServiceId = standardInArg.Barcode,
                Barcode = standardInArg.Barcode,
                CodeType = "CODE39",
                UserAccount = standardInArg.InContext.CurrentUserName
            };
        }
    }

    public class ImageGetBarcodePicBodyServiceEventArgs : ImageBaseBodyServiceEventArgs
    {
        /// <summary>
        ///  条码类型(Q1:QR码，CODE39：一维码)
        /// </summary>
        [XmlElement("codetype")]
        public string CodeType { get; set; }
        /// <summary>
        ///  用户账号
        /// </summary>
        [XmlElement("useraccount")]

        public string UserAccount { get; set; }
    }
}
