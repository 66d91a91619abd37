/*
 * An XML reply object serialized under a msg root with result, errormsg and value elements. Both
 * constructors start from a success state, and ToXml passes the instance to
 * ImageInteractPlugIn.SerializeToXml.
 */
using System.Xml.Serialization;

namespace Kingdee.BOS.Workflow.ImageCenter.FPY.Service
{
    [XmlRoot("msg")]
    public class ReturnMessage
    {
        /// <summary>
        /// Result "1" means success per its doc, and ErrorMsg and Value start empty, so a new
        /// instance reports success until changed.
        /// </summary>
        public ReturnMessage()
        {
            Result = "1";
            ErrorMsg = string.Empty;
            Value = "";
        }

        /// <summary>
        /// Chains to the default constructor first, so only Value differs.
        /// </summary>
        public ReturnMessage(string value) : this()
        {
            Value = value;
        }

        /// <summary>
        /// 执行状态 0失败  1成功
        /// </summary>
        [XmlElement("result")]
        public string Result { get; set; }

        /// <summary>
        /// 错误消息
        /// </summary>
        [XmlElement("errormsg")]
        public string ErrorMsg { get; set; }

        /// <summary>
        /// 扩展字段
        /// </summary>
        [XmlElement("value")]
        public string Value { get; set; }

        /// <summary>
        /// 实体转Xml
        /// </summary>
        /// <returns></returns>
        public string ToXml()
        {
            return new ImageInteractPlugIn().SerializeToXml(this);
        }
    }
}
