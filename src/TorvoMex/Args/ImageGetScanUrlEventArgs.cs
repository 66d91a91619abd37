using Kingdee.BOS.Core.ShareCenter.PlugIn.Args;
using System;
using System.Xml.Serialization;

namespace Kingdee.BOS.Workflow.ImageCenter.TorvoMex.Args
{
    /// <summary>
    /// 获取影像扫描地址入参
    /// </summary>
    [XmlRoot("params")]
    public class ImageGetScanUrlEventArgs : ImageBaseEventArgs<ImageGetScanUrlBodyServiceEventArgs, ASCImageGetScanUrlInArgs>
    {
        /// <summary>
        /// 创建服务参数
        /// Create service parameters
        /// </summary>
        /// <typeparam name="TStandardOut">服务出参类型</typeparam>
        /// <param name="standardArg">标准插件参数</param>
        /// <param name="standardInArg">插件入参</param>
        /// <returns>服务入参</returns>
        protected override ImageGetScanUrlBodyServiceEventArgs BuildInServiceParam<TStandardOut>(ASCImageBaseEventArgs<ASCImageGetScanUrlInArgs, TStandardOut> standardArg, ASCImageGetScanUrlInArgs standardInArg)
        {
            // The body has the same shape as the rescan body: the barcode fills both ids, the bill
            // type enum goes out as its number, and the user comes from the current context user
            // name.
            ImageGetScanUrlBodyServiceEventArgs inParam = new ImageGetScanUrlBodyServiceEventArgs()
            {
                ServiceId = standardInArg.Barcode,
                Barcode = standardInArg.Barcode,
                BillType = ((int)standardInArg.Type).ToString(),
                UserId = standardInArg.InContext.CurrentUserName,
                Remark = standardInArg.Remark
            };
            return inParam;
        }
    }

    /// <summary>
    /// 获取影响扫描地址服务体入参
    /// </summary>
    public class ImageGetScanUrlBodyServiceEventArgs : ImageBaseBodyServiceEventArgs
    {
        /// <summary>
        /// 单据类型编码
        /// BillType code
        /// </summary>
        [XmlElement("billtype")]
        public string BillType { get; set; }

        /// <summary>
        /// 回传用户ID 【用户密码加密字符串，32位密钥加密】
        /// 32位加密
        /// </summary>
        // Reverse User ID Encrypted string【32-degree encryption key】
        [XmlElement("userid")]
        public string UserId { get; set; }

        /// <summary>
        /// 备注 
        /// Remarks
        /// </summary>
        [XmlElement("remark")]
        public string Remark { get; set; }
    }
}
