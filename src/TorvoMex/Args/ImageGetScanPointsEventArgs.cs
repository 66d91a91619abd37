/*
 * Requests the list of scan points and reads them back. The request always carries at least one
 * service element: if the base build produced none, an empty one is added. The response parser
 * runs the base parsing first. It then appends one output item per returned scansite, putting its
 * code, name and flag into DynamicData.
 */
using System;
using System.Xml.Serialization;
using System.Collections.Generic;
using Kingdee.BOS.Core.ShareCenter.PlugIn.Args;

namespace Kingdee.BOS.Workflow.ImageCenter.TorvoMex.Args
{
    [XmlRoot("params")]
    public class ImageGetScanPointsEventArgs : ImageBaseEventArgs<ImageGetScanPointsBodyServiceEventArgs, ASCImageGetScanPointsInArgs>
    {
        public override void BuildInParam< StandardOut>(ASCImageBaseEventArgs<ASCImageGetScanPointsInArgs, StandardOut> standardArg, string serverName)
        {
            base.BuildInParam<StandardOut>(standardArg, serverName);
            // The override below never returns null, so the list is empty only when InList was
            // null or empty; in that case a single placeholder service is added.
            if (this.Body.ServiceList == null || this.Body.ServiceList.Count <= 0)
            {
                this.Body.ServiceList = new List<ImageGetScanPointsBodyServiceEventArgs>();
                // A null input is passed because the override reads nothing from its arguments.
                var ser = this.BuildInServiceParam< StandardOut>(standardArg, null);
                this.Body.ServiceList.Add(ser);
            }
        }

        /// <summary>
        /// Returns an element with only the inherited fields, all left unset.
        /// </summary>
        protected override ImageGetScanPointsBodyServiceEventArgs BuildInServiceParam< StandardOut>(ASCImageBaseEventArgs<ASCImageGetScanPointsInArgs, StandardOut> standardArg, ASCImageGetScanPointsInArgs standardInArg)
        {
            return new ImageGetScanPointsBodyServiceEventArgs()
            {
                
            };
        }
    }

    public class ImageGetScanPointsBodyServiceEventArgs : ImageBaseBodyServiceEventArgs
    {
    }

    [XmlRoot("root")]
    public class ImageGetScanPointsOutEventArgs : ImageBaseOutEventArgs< ImageGetScanPointsOutServiceEventArgs>
    {

        /// <summary>
        /// Scan points arrive in a scansitelist element of scansite entries, separate from the
        /// inherited items list.
        /// </summary>
        [XmlArray("scansitelist")]
        [XmlArrayItem("scansite")]
        public List<ImageGetScanPointsOutServiceScanPoint> OutScanPointList { get; set; }
    }

    public class ImageGetScanPointsOutServiceEventArgs : ImageOutServiceEventArgs
    {
    }

    public class ImageGetScanPointsOutServiceScanPoint
    {
        /// <summary>
        /// 中心标识
        /// </summary>
        [XmlElement("branchflag")]
        public string Flag { get; set; }
        /// <summary>
        /// 中心名称
        /// </summary>
        [XmlElement("branchname")]
        public string Name { get; set; }
        /// <summary>
        /// 中心代码
        /// </summary>
        [XmlElement("branchcode")]
        public string Number { get; set; }
    }

    public class ImageGetScanPointsOutEventArgsParser : ImageBaseOutEventArgsParser< ImageGetScanPointsOutEventArgs, ImageGetScanPointsOutServiceEventArgs>
    {
        /// <summary>
        /// Scan point entries are appended to the same OutList after any items produced from the
        /// service list, so consumers see service results first.
        /// </summary>
        public override void ParseOutParam<InStandard, OutStandard>(ASCImageBaseEventArgs<InStandard, OutStandard> standardArg, ImageGetScanPointsOutEventArgs outArg)
        {
            base.ParseOutParam(standardArg, outArg);
            if (outArg.OutScanPointList != null)
            {
                foreach (var ot in outArg.OutScanPointList)
                {
                    // Each scan point becomes a standard output item whose barcode and result
                    // fields stay unset and whose DynamicData holds Number, Name and Flag.
                    var out2 = new ASCImageBaseOutArgs() as OutStandard;
                    out2.DynamicData.Number = ot.Number;
                    out2.DynamicData.Name = ot.Name;
                    out2.DynamicData.Flag = ot.Flag;
                    standardArg.OutList.Add(out2);
                }
            }
        }
    }
}
