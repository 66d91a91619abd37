using Kingdee.BOS.Core.ShareCenter.PlugIn.Args;
using Kingdee.BOS.Resource;
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Kingdee.BOS.Workflow.ImageCenter.TorvoMex.Args
{
    /// <summary>
    /// 影像重调入参
    /// </summary>
    [XmlRoot("params")]
    public class ImageReScanEventArgs : ImageBaseEventArgs<ImageReScanBodyServiceEventArgs, ASCImageReScanInArgs>
    {
        /// <summary>
        /// 创建服务参数
        /// Create service parameters
        /// </summary>
        /// <typeparam name="TStandardOut">服务出参类型</typeparam>
        /// <param name="standardArg">标准插件参数</param>
        /// <param name="standardInArg">插件入参</param>
        /// <returns>服务入参</returns>
        protected override ImageReScanBodyServiceEventArgs BuildInServiceParam<TStandardOut>(ASCImageBaseEventArgs<ASCImageReScanInArgs, TStandardOut> standardArg, ASCImageReScanInArgs standardInArg)
        {
            // The rescan body takes the barcode as both ServiceId and Barcode, and sends the
            // numeric value of the bill type enum as text, for example "3" instead of the member
            // name.
            ImageReScanBodyServiceEventArgs inParam = new ImageReScanBodyServiceEventArgs()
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
    /// 影像重调服务体入参
    /// </summary>
    public class ImageReScanBodyServiceEventArgs : ImageBaseBodyServiceEventArgs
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

    /// <summary>
    /// 开始扫描入参
    /// </summary>
    [XmlRoot("params")]
    public class ImageStartScanEventArgs : ImageBaseEventArgs<ImageStartScanBodyServiceEventArgs, ASCImageStartScanInArgs>
    {
        /// <summary>
        /// 创建服务参数
        /// Create service parameters
        /// </summary>
        /// <typeparam name="TStandardOut">服务出参类型</typeparam>
        /// <param name="standardArg">标准插件参数</param>
        /// <param name="standardInArg">插件入参</param>
        /// <returns>服务入参</returns>
        protected override ImageStartScanBodyServiceEventArgs BuildInServiceParam<TStandardOut>(ASCImageBaseEventArgs<ASCImageStartScanInArgs, TStandardOut> standardArg, ASCImageStartScanInArgs standardInArg)
        {
            ImageStartScanBodyServiceEventArgs inParam = new ImageStartScanBodyServiceEventArgs();

            IDictionary<string, object> dynamicData = standardInArg.DynamicData as IDictionary<string, object>;

            // ServiceId and Barcode both carry the barcode, so the service sees the same value
            // under either element.
            inParam.ServiceId = standardInArg.Barcode;
            inParam.Barcode = standardInArg.Barcode;
            DateTime bizDate = DateTime.Now;
            // The null check has to run before any key lookup, because every later check indexes
            // into dynamicData.
            if (dynamicData == null)
            {
                string errMsg = ResManager.LoadKDString("传入参数错误，参数体[DynamicData]不能为空。", "0025334030032267", SubSystemType.BOS);

                throw new Exception(errMsg);
            }
            // Checks run in a fixed order and the first empty field throws, so a caller sees only
            // one missing field per call even when several are empty.
            if (string.IsNullOrWhiteSpace(Convert.ToString(dynamicData["ObjectBillNo"])))
            {
                //   单据编码
                string errMsg = ResManager.LoadKDString("传入参数错误，单据编码不能为空。", "0025334030032268", SubSystemType.BOS);
                throw new Exception(errMsg);
            }
            if (string.IsNullOrWhiteSpace(Convert.ToString(dynamicData["Scan"])))
            {
                string errMsg = ResManager.LoadKDString("传入参数错误，扫描点不能为空。", "0025334030032269", SubSystemType.BOS);
                throw new Exception(errMsg);
            }
            if (string.IsNullOrWhiteSpace(Convert.ToString(dynamicData["User"])))
            {
                string errMsg = ResManager.LoadKDString("传入参数错误，扫描用户不能为空。", "0025334030032270", SubSystemType.BOS);
                throw new Exception(errMsg);
            }
            // bizDate already holds DateTime.Now, but TryParse overwrites it on failure, so a bad
            // or empty date always throws and the current time is never sent.
            if (string.IsNullOrWhiteSpace(Convert.ToString(dynamicData["Date"])) || !DateTime.TryParse(Convert.ToString(dynamicData["Date"]), out bizDate))
            {
                string errMsg = string.Format(ResManager.LoadKDString("传入参数错误，日期（请使用yyyy-MM-dd格式）为空或无效，传入日期为[{0}]。", "0025334030032271", SubSystemType.BOS), Convert.ToString(dynamicData["Date"]));
                throw new Exception(errMsg);
            }
            // Type is always "1", the random scan entry, even though the call carries a bill code.
            inParam.Type = "1";
            // The "Scan" value fills both ScanBranchCode and BranchCode, so the two elements are
            // always equal.
            inParam.ScanBranchCode = Convert.ToString(dynamicData["Scan"]);
            inParam.BranchCode = Convert.ToString(dynamicData["Scan"]);
            // The "User" value fills both the user name and the user account.
            inParam.UserName = Convert.ToString(dynamicData["User"]);
            inParam.UserAccount = Convert.ToString(dynamicData["User"]);
            // The date is sent back out as yyyy-MM-dd whatever form it came in as; "2024/3/5" goes
            // out as "2024-03-05".
            inParam.BillDate = bizDate.ToString("yyyy-MM-dd");
            // Amount is not checked; if the value is null, Convert.ToString gives an empty string.
            inParam.Amount = Convert.ToString(dynamicData["Amount"]);
            inParam.BillCode = Convert.ToString(dynamicData["ObjectBillNo"]);
            // ProcessType 1 selects the "alert the user" virus-scan handling listed on the field.
            inParam.ProcessType = 1;
            // DataSource and CompanyCode are optional, so a failed lookup of either is swallowed
            // and that field alone stays null.
            try
            {
                inParam.DataSource = Convert.ToString(dynamicData["DataSource"]);
            }
            catch
            {
            }
            try
            {
                inParam.CompanyCode = Convert.ToString(dynamicData["CompanyCode"]);
            }
            catch
            {
            }
            return inParam;
        }
    }

    /// <summary>
    /// 开始扫描服务体入参
    /// </summary>
    public class ImageStartScanBodyServiceEventArgs : ImageBaseBodyServiceEventArgs
    {
        /// <summary>
        /// 扫描类型
        /// 可选值：
        /// 1: 随机调用扫描入口
        /// 2: 按指定的单据调用扫描入口
        /// Scan type
        /// Optional value:
        /// 1: 
        /// Random invokes the scan entry
        /// 2: 
        /// Call the scan entry according to the specified order
        /// </summary>
        [XmlElement("type")]
        public string Type { get; set; }

        /// <summary>
        /// 扫描客户端标识【重调扫描来源标识】
        /// Scan client Logo
        /// Recall the scan source ID
        /// </summary>
        [XmlElement("branchcode")]
        public string BranchCode { get; set; }

        /// <summary>
        /// 扫描用户姓名
        /// Scan user name
        /// </summary>
        [XmlElement("username")]
        public string UserName { get; set; }

        /// <summary>
        /// 扫描用户账号
        /// Scan User Account
        /// </summary>
        [XmlElement("useraccount")]
        public string UserAccount { get; set; }
        /// <summary>
        /// 单据日期，格式：yyyy-MM-dd。
        /// Bill date, format: yyyy-mm-dd.
        /// </summary>
        [XmlElement("billdate")]
        public string BillDate { get; set; }

        /// <summary>
        /// 单据编码
        /// Bill Number
        /// </summary>
        [XmlElement("billcode")]
        public string BillCode { get; set; }

        /// <summary>
        /// 单据金额
        /// Bill amount
        /// </summary>
        [XmlElement("amount")]
        public string Amount { get; set; }

        /// <summary>
        /// 扫描业务系统标识【办公网络：OA，财务网络：FI】
        /// Scan Service System ID [Office Network: OA, Finance Network: FI]
        /// </summary>
        [XmlElement("scanbranchcode")]
        public string ScanBranchCode { get; set; }
        /// <summary>
        /// 病毒扫描处理类型【病毒扫描处理类型(1 提醒用户，2 直接过滤，3 不处理)】
        /// Virus scan processing type [virus scan processing type (1 user alert, 2 direct filtering, 3 no processing)]
        /// </summary>
        [XmlElement("processtype")]
        public int ProcessType { get; set; }
        /// <summary>
        /// 单据分录来源
        /// ASCScanSource0005
        /// </summary>
        [XmlElement("datasource")]
        public string DataSource { get; set; }
        /// <summary>
        /// 公司编号
        /// </summary>
        [XmlElement("companyCode")]
        public string CompanyCode { get; set; }
    }
}
