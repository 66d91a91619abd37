/*
 * Defines an XML message with root "services" that holds a list of start-scan service entries,
 * each written as a "service" element.
 */
using System.Xml.Serialization;
using System.Collections.Generic;
using Kingdee.BOS.Workflow.ImageCenter.TorvoMex.Args;

namespace Kingdee.BOS.Workflow.ImageCenter.FPY.Args
{
    [XmlRoot("services")]
    public class FPYStartScanEventArgs
    {
        /// <summary>
        /// 文件集
        /// </summary>
        [XmlElement("service")]
        public List<ImageStartScanBodyServiceEventArgs> ServiceList { get; set; }

    }
}
