/*
 * A location list in XML form: the ScanLocationList root holds repeated Location elements, each
 * carrying name and code as attributes.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Kingdee.BOS.Workflow.ImageCenter.FPY.Service
{
    /// <summary>
    /// 扫描接口地图定位返回数据
    /// </summary>
    [XmlRoot("ScanLocationList")]
    public class ScanLocationResult
    {
        /// <summary>
        /// XmlElement on a list makes each item a direct Location child with no wrapping element.
        /// </summary>
        [XmlElement("Location")]
        public List<ScanLocationResultItem> Items { get; set; }
    }

    public class ScanLocationResultItem
    {
        //地点名称
        [XmlAttribute("name")]
        public string Name { get; set; }

        //地点编码
        [XmlAttribute("code")]
        public string Code { get; set; }
    }
}
