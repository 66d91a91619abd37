/*
 * Per-barcode results in XML form: an items root holds repeated item elements, each with barcode,
 * result and errormsg child elements.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Kingdee.BOS.Workflow.ImageCenter.FPY.Service
{
    [XmlRoot("items")]
    public class StarWorkFlowResult
    {
        /// <summary>
        /// Each item sits directly under the root, with no extra wrapper element.
        /// </summary>
        [XmlElement("item")]
        public List<StarWorkFlowResultItem> Items { get; set; }
    }

    
    public class StarWorkFlowResultItem
    {
        [XmlElement("barcode")]
        public string Barcode { get; set; }

        [XmlElement("result")]
        public string Result { get; set; }

        [XmlElement("errormsg")]
        public string ErrorMsg { get; set; }
    }
}
