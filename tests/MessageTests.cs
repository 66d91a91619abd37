/*
 * Checks the XML requests that the TorvoMex/Args classes build from standard ASC args, and how
 * replies are parsed back into those args, with no server involved. Args builds the outer event
 * args with fixed safety values, In builds one input with a barcode and user name, and Xml
 * serialises a request through ImageInteractPlugIn.SerializeToXml and parses it. Request tests
 * call BuildInParam and read elements through Services. Reply tests turn XML into reply objects
 * with DeserializeToObj and run a parser's ParseOutParam against fresh args, then read
 * OutIsSuccess, OutFailMsg and OutList.
 */
using System;
using System.Collections.Generic;
using System.Dynamic;
using System.Linq;
using System.Xml.Linq;
using Kingdee.BOS.Core.ShareCenter.Enum;
using Kingdee.BOS.Core.ShareCenter.PlugIn.Args;
using Kingdee.BOS.Workflow.ImageCenter.FPY;
using Kingdee.BOS.Workflow.ImageCenter.TorvoMex.Args;
using Xunit;

namespace ImageCenter.Tests
{
    /// <summary>
    /// The TorvoMex/Args requests built from standard args and the replies read back.
    /// </summary>
    public class MessageTests
    {
        /// <summary>
        /// One shared instance, used only for its XML serialise and deserialise helpers.
        /// </summary>
        private static readonly ImageInteractPlugIn PlugIn = new ImageInteractPlugIn();

        private static ASCImageBaseEventArgs<TIn, ASCImageBaseOutArgs> Args<TIn>(params TIn[] inList)
            where TIn : ASCImageBaseInArgs
        {
            return new ASCImageBaseEventArgs<TIn, ASCImageBaseOutArgs>
            {
                InClientCode = "C1", InTicket = "T1", InTime = "20240305", InServerCode = "S1",
                InList = inList?.ToList()
            };
        }

        private static T In<T>(string barcode) where T : ASCImageBaseInArgs, new()
        {
            var inArgs = new T { Barcode = barcode };
            // The user name set here is written to each service's userid element.
            inArgs.InContext.CurrentUserName = "alice";
            return inArgs;
        }

        private static XElement Xml(object request)
        {
            return XElement.Parse(PlugIn.SerializeToXml(request));
        }

        private static List<XElement> Services(XElement xml)
        {
            // The ?. makes this return null when no services element exists, which is how the
            // null-input test tells "no services" from "empty services". A missing serverbody
            // would throw instead.
            return xml.Element("serverbody").Element("services")?.Elements("service").ToList();
        }

        [Fact]
        public void RequestHasSafetyHeadAndOneServicePerInput()
        {
            var first = In<ASCImageReScanInArgs>("B1");
            first.Type = ASCImageType.Voucher;
            // Type Voucher is expected to come out as billtype "2", and the remark is copied as
            // is.
            first.Remark = "blurred";
            var request = new ImageReScanEventArgs();
            request.BuildInParam(Args(first, In<ASCImageReScanInArgs>("B2")), "rescan");

            var xml = Xml(request);
            Assert.Equal("params", xml.Name.LocalName);
            var safety = xml.Element("safety");
            // The pairs line up by position: InClientCode goes to clientcode, InServerCode to
            // servicecode, InTime to time and InTicket to ticket.
            Assert.Equal(new[] { "C1", "S1", "20240305", "T1" },
                new[] { "clientcode", "servicecode", "time", "ticket" }.Select(n => (string)safety.Element(n)));
            Assert.Equal("rescan", (string)xml.Element("serverbody").Element("servername"));
            Assert.Equal("0", (string)xml.Element("serverbody").Element("servertype"));
            var services = Services(xml);
            // One service per input, each with serviceid equal to its barcode.
            Assert.Equal(new[] { "B1", "B2" }, services.Select(s => (string)s.Element("serviceid")));
            Assert.Equal(new[] { "B1", "2", "alice", "blurred" },
                new[] { "barcode", "billtype", "userid", "remark" }.Select(n => (string)services[0].Element(n)));
        }

        [Fact]
        public void NullInputListSendsNoServicesAndEmptyListSendsNone()
        {
            var request = new ImageCancelScanEventArgs();
            request.BuildInParam(Args<ASCImageCancelScanInArgs>(null), "cancel");
            // A null input list leaves out the services element entirely.
            Assert.Null(Services(Xml(request)));

            request.BuildInParam(Args<ASCImageCancelScanInArgs>(), "cancel");
            // An empty list writes a services element with no children, so Services gives an empty
            // list rather than null.
            Assert.Empty(Services(Xml(request)));
        }

        [Fact]
        public void BatchRequestHasOneServiceHoldingEveryInputAsBarcode()
        {
            var first = In<ASCImageGetImagePageInArgs>("B1");
            first.ClientType = ASCImageClientType.App;
            first.IsCheckImage = true;
            var second = In<ASCImageGetImagePageInArgs>("B2");
            second.CanReScan = true;
            var request = new ImageGetImageBatchEventArgs();
            request.BuildInParam(Args(first, second), "batch");

            // A batch writes a single service whose serviceid is the first input's barcode; its
            // showtype and check come from that first input (App gives "1", IsCheckImage gives
            // "1").
            var service = Assert.Single(Services(Xml(request)));
            Assert.Equal("B1", (string)service.Element("serviceid"));
            Assert.Equal("1", (string)service.Element("showtype"));
            Assert.Equal("1", (string)service.Element("check"));
            var barcodes = service.Element("barcodes").Elements("barcode").ToList();
            Assert.Equal(new[] { "B1", "B2" }, barcodes.Select(b => (string)b.Element("bar")));
            // Each input becomes a barcode entry, with evaluation taken from CanReScan: B1 false
            // gives "0", B2 true gives "1".
            Assert.Equal(new[] { "0", "1" }, barcodes.Select(b => (string)b.Element("evaluation")));
        }

        [Fact]
        public void ScanPointsRequestHasOneEmptyServiceWithoutInputs()
        {
            var request = new ImageGetScanPointsEventArgs();
            request.BuildInParam(Args<ASCImageGetScanPointsInArgs>(null), "points");

            // Unlike cancel, scan points writes one service with no children even when the input
            // list is null.
            var service = Assert.Single(Services(Xml(request)));
            Assert.False(service.HasElements);
        }

        /// <summary>
        /// Puts the fields the start-scan request reads into an ExpandoObject, so a test can pass
        /// null or blank values for any of them.
        /// </summary>
        private static ASCImageStartScanInArgs StartScanIn(string billNo, string scan, string user, string date)
        {
            var inArgs = In<ASCImageStartScanInArgs>("B1");
            IDictionary<string, object> data = new ExpandoObject();
            data["ObjectBillNo"] = billNo;
            data["Scan"] = scan;
            data["User"] = user;
            data["Date"] = date;
            data["Amount"] = null;
            inArgs.DynamicData = data;
            return inArgs;
        }

        [Fact]
        public void StartScanWritesTheDateAsYearMonthDay()
        {
            var request = new ImageStartScanEventArgs();
            request.BuildInParam(Args(StartScanIn("BILL1", "FPY", "alice", "2024/3/5")), "startWorkFlow");

            var service = Services(Xml(request))[0];
            // Scan fills both branchcode and scanbranchcode, User fills both username and
            // useraccount, and the date "2024/3/5" is rewritten as "2024-03-05"; type is always
            // "1".
            Assert.Equal(new[] { "BILL1", "FPY", "FPY", "alice", "alice", "2024-03-05", "1" },
                new[] { "billcode", "branchcode", "scanbranchcode", "username", "useraccount", "billdate", "type" }
                    .Select(n => (string)service.Element(n)));
        }

        /// <summary>
        /// Each case blanks one field: a null bill number, a scan point of only a space, an empty
        /// user, or an empty or unreadable date. Date messages echo the raw value in brackets, so
        /// "" shows as [] and "tomorrow" as [tomorrow].
        /// </summary>
        [Theory]
        [InlineData(null, "FPY", "alice", "2024-03-05", "单据编码不能为空")]
        [InlineData("BILL1", " ", "alice", "2024-03-05", "扫描点不能为空")]
        [InlineData("BILL1", "FPY", "", "2024-03-05", "扫描用户不能为空")]
        [InlineData("BILL1", "FPY", "alice", "", "传入日期为[]")]
        [InlineData("BILL1", "FPY", "alice", "tomorrow", "传入日期为[tomorrow]")]
        public void StartScanRefusesAMissingField(string billNo, string scan, string user, string date, string message)
        {
            var request = new ImageStartScanEventArgs();
            // Assert.Throws needs the exact type Exception, not a subclass.
            var error = Assert.Throws<Exception>(() =>
                request.BuildInParam(Args(StartScanIn(billNo, scan, user, date)), "startWorkFlow"));
            Assert.Contains(message, error.Message);
        }

        [Fact]
        public void StartScanRefusesMissingDynamicData()
        {
            var request = new ImageStartScanEventArgs();
            var error = Assert.Throws<Exception>(() =>
                request.BuildInParam(Args(In<ASCImageStartScanInArgs>("B1")), "startWorkFlow"));
            // With no DynamicData at all, the message names [DynamicData].
            Assert.Contains("[DynamicData]", error.Message);
        }

        [Fact]
        public void CancelAndImagePageFlagsFollowTheInput()
        {
            var keep = In<ASCImageCancelScanInArgs>("B1");
            var delete = In<ASCImageCancelScanInArgs>("B2");
            delete.IsDeleteImage = true;
            var cancel = new ImageCancelScanEventArgs();
            cancel.BuildInParam(Args(keep, delete), "cancel");
            // The optype follows IsDeleteImage: false gives "1", true gives "2".
            Assert.Equal(new[] { "1", "2" }, Services(Xml(cancel)).Select(s => (string)s.Element("optype")));

            var app = In<ASCImageGetImagePageInArgs>("B1");
            app.ClientType = ASCImageClientType.App;
            app.CanDownPrint = true;
            var mobile = In<ASCImageGetImagePageInArgs>("B2");
            mobile.ClientType = ASCImageClientType.Mobile;
            var page = new ImageGetImagePageEventArgs();
            page.BuildInParam(Args(app, mobile), "page");
            var services = Services(Xml(page));
            // isapp is "1" for App and "2" for Mobile, and candownprint follows CanDownPrint: true
            // gives "1", the default gives "0".
            Assert.Equal(new[] { "1", "2" }, services.Select(s => (string)s.Element("isapp")));
            Assert.Equal(new[] { "1", "0" }, services.Select(s => (string)s.Element("candownprint")));
        }

        [Theory]
        [InlineData("<result>0</result>", true)]
        [InlineData("<result>1</result>", false)]
        [InlineData("<result> 0</result>", false)]
        [InlineData("", false)]
        public void ReplySucceedsOnlyOnZero(string result, bool success)
        {
            var reply = PlugIn.DeserializeToObj<ImageBaseOutEventArgs<ImageOutServiceEventArgs>>(
                "<root>" + result + "<errormsg>bad</errormsg><items><item><serviceid>B1</serviceid>"
                + "<result>0</result><success>ok</success></item></items></root>");
            var args = Args<ASCImageBaseInArgs>();
            new ImageBaseOutEventArgsParser<ImageBaseOutEventArgs<ImageOutServiceEventArgs>, ImageOutServiceEventArgs>()
                .ParseOutParam(args, reply);

            Assert.Equal(success, args.OutIsSuccess);
            // errormsg is copied into OutFailMsg whether or not the reply succeeded.
            Assert.Equal("bad", args.OutFailMsg);
            // Items are read apart from the top-level result: serviceid becomes Barcode, the
            // item's own result "0" sets IsSuccess, and success becomes SuccessMsg.
            var item = Assert.Single(args.OutList);
            Assert.Equal("B1", item.Barcode);
            Assert.True(item.IsSuccess);
            Assert.Equal("ok", item.SuccessMsg);
        }

        [Fact]
        public void ScanSitesFollowTheItems()
        {
            var reply = PlugIn.DeserializeToObj<ImageGetScanPointsOutEventArgs>(
                "<root><result>0</result><items><item><serviceid>B1</serviceid></item></items><scansitelist>"
                + "<scansite><branchflag>F</branchflag><branchname>North</branchname><branchcode>N1</branchcode></scansite>"
                + "</scansitelist></root>");
            var args = Args<ASCImageGetScanPointsInArgs>();
            new ImageGetScanPointsOutEventArgsParser().ParseOutParam(args, reply);

            // Items come first in OutList, then one entry per scansite, so one item plus one site
            // gives 2.
            Assert.Equal(2, args.OutList.Count);
            Assert.Equal("B1", args.OutList[0].Barcode);
            // A site's branchcode, branchname and branchflag land in DynamicData as Number, Name
            // and Flag.
            Assert.Equal("N1", (string)args.OutList[1].DynamicData.Number);
            Assert.Equal("North", (string)args.OutList[1].DynamicData.Name);
            Assert.Equal("F", (string)args.OutList[1].DynamicData.Flag);
        }
    }
}
