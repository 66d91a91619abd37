/*
 * Runs each plug-in job end to end against a real ImageArchiveServer. ServerFixture starts one
 * server for the whole class and shares it across all tests, so bill state on the server carries
 * over from test to test, and each test uses its own bill numbers. The constructor runs before
 * every test and resets the shared host state: site and key, the enable flag, the user's phones
 * and the saved log rows. Save drives FPYImageSavePlugIn, Click drives FPYImageScanPlugIn, and
 * Fill prepares args for the adapter's Fire methods. Assertions then read the args,
 * HostData.SavedRows or server.BillState.
 */
using System;
using System.Collections.Generic;
using System.Dynamic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using ImageServer;
using Kingdee.BOS;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.DynamicForm.PlugIn.ControlModel;
using Kingdee.BOS.Core.ShareCenter.Enum;
using Kingdee.BOS.Core.ShareCenter.PlugIn.Args;
using Kingdee.BOS.Workflow.ImageCenter.FPY;
using Kingdee.BOS.Workflow.ImageCenter.FPY.Service;
using Xunit;
using DataObject = Kingdee.BOS.Orm.DataEntity.DynamicObject;

namespace ImageCenter.Tests
{
    public sealed class ServerFixture : IDisposable
    {
        /// <summary>
        /// Port 0 is passed, so tests read the real address from BaseAddress and never use a fixed
        /// port. The key here must match the one SetHost writes ("demo-secret"), or sign-in fails
        /// as in WrongKeyIsRefusedAtSignIn.
        /// </summary>
        public ImageArchiveServer Server { get; } = new ImageArchiveServer(0, new Dictionary<string, string> { { "FPYDEMO", "demo-secret" } });

        public ServerFixture()
        {
            // xUnit creates this fixture once for JobTests through IClassFixture, and calls
            // Dispose after the class's last test, which stops the server.
            Server.Start();
        }

        public void Dispose()
        {
            Server.Stop();
        }
    }

    /// <summary>
    /// Each plug-in job as the host joins it, against the replacement server on a free port.
    /// </summary>
    public class JobTests : IClassFixture<ServerFixture>
    {
        private readonly ImageArchiveServer server;
        /// <summary>
        /// User id 7 matches the "7" key in HostData.UserPhones and the 7L that the save log row is
        /// expected to carry.
        /// </summary>
        private readonly Context context = new Context { UserId = 7, UserName = "alice" };
        private readonly ImageInteractPlugIn adapter = new ImageInteractPlugIn();

        public JobTests(ServerFixture fixture)
        {
            server = fixture.Server;
            // Restores the correct site and key before every test, because two tests overwrite
            // them and would otherwise leak into later tests.
            SetHost(server.BaseAddress, "demo-secret");
            HostData.FPYImageSystemEnabled = true;
            // The list starts with an empty entry, yet the save test expects "13800000000" in the
            // pushed InArg, so the empty phone is not the one sent.
            HostData.UserPhones["7"] = new List<string> { "", "13800000000" };
            // SavedRows is static host state, so clearing it lets counts such as Assert.Single see
            // only this test's rows.
            HostData.SavedRows.Clear();
            adapter.InitImageSystem(server.BaseAddress);
        }

        private static void SetHost(string site, string key)
        {
            // Site, client code and key under ASC_SysParameter are what sign-in uses; changing
            // only the key is enough to make the server refuse it.
            HostData.Parameters["ASC_SysParameter"] = new Dictionary<string, object>
            {
                { "FImageWebSite", site }, { "FImageClientCode", "FPYDEMO" }, { "FImageClientKey", key }
            };
        }

        /// <summary>
        /// Every bill is an ER_ExpenseBill with key 1001; only the number differs. fromDatabase
        /// marks the bill as already stored, and such bills are neither logged nor pushed on save.
        /// </summary>
        private static DataObject Bill(string billNo, bool fromDatabase = false)
        {
            var bill = new DataObject();
            bill["BillNo"] = billNo;
            bill["ObjectTypeId_Id"] = "ER_ExpenseBill";
            bill["ObjectKeyValue"] = "1001";
            bill.DataEntityState.FromDatabase = fromDatabase;
            return bill;
        }

        private void Save(params DataObject[] bills)
        {
            // Calls the host hook directly; each new bill yields one row in HostData.SavedRows,
            // whether the push succeeds or fails.
            new FPYImageSavePlugIn { Context = context }.EndOperationTransaction(new EndOperationTransactionArgs { DataEntitys = bills });
        }

        /// <summary>
        /// Sets credentials and builds one input per barcode, with the DynamicData fields the
        /// start-scan request needs. The key parameter lets a test send a wrong key. With no
        /// barcodes InList is empty, which is what the scan points test sends.
        /// </summary>
        private T Fill<T, TIn>(T e, string key = "demo-secret", params string[] barcodes)
            where T : ASCImageBaseEventArgs<TIn, ASCImageBaseOutArgs>
            where TIn : ASCImageBaseInArgs, new()
        {
            e.InClientCode = "FPYDEMO";
            e.InClientKey = key;
            e.InUserName = "alice";
            e.InPhoneNumber = "13800000000";
            e.InList = barcodes.Select(barcode =>
            {
                var item = new TIn { Barcode = barcode };
                IDictionary<string, object> data = new ExpandoObject();
                // The barcode also serves as the bill number, so inputs refer to bills pushed
                // earlier by Save.
                data["ObjectBillNo"] = barcode;
                data["Scan"] = "FPY";
                data["User"] = "alice";
                data["Date"] = "2024-03-05";
                data["Amount"] = null;
                item.DynamicData = data;
                return item;
            }).ToList();
            return e;
        }

        private DynamicFormView Click(string key)
        {
            var view = new DynamicFormView();
            // The view records what the click produced: URL, title and size on success, or
            // ErrMessage on failure.
            new FPYImageScanPlugIn { Context = context, View = view }.ButtonClick(new ButtonClickEventArgs { Key = key });
            return view;
        }

        [Fact]
        public void ButtonOpensTheHomePageOnlyForTheScanKey()
        {
            // The lowercase key opens the page here, while "FBtnImageScan" reaches sign-in in
            // WrongKeyIsRefusedAtSignIn, so the key is matched without regard to case.
            var view = Click("fbtnimagescan");
            Assert.StartsWith(server.BaseAddress + "/?access_token=", view.FormUrl);
            Assert.Equal("扫描影像 1024x768", $"{view.FormTitle} {view.FormWidth}x{view.FormHeight}");

            // Any other key leaves the view untouched: no URL and no error.
            view = Click("FBtnOther");
            Assert.Null(view.FormUrl);
            Assert.Null(view.ErrMessage);
        }

        [Fact]
        public void SaveWritesOneLogRowPerNewBillAndPushesIt()
        {
            Save(Bill("S-1"), Bill("S-2"));

            Assert.Equal(2, HostData.SavedRows.Count);
            // Rows follow the bill order, so row 0 belongs to S-1.
            var row = HostData.SavedRows[0];
            Assert.Equal(true, row["IsSuccess"]);
            Assert.Equal("ASCFPYErpBillPush", row["InterfaceNumber"]);
            Assert.Equal(7L, row["UserId"]);
            Assert.Contains("\"p\":\"13800000000\"", (string)row["InArg"]);
            Assert.Contains("bill S-1 pushed", (string)row["OutArg"]);
            Assert.Equal("pushed", server.BillState("S-2"));
        }

        [Fact]
        public void SaveWritesNothingWhenDisabledAndSkipsBillsFromTheDatabase()
        {
            // With the flag off, saving writes no rows at all.
            HostData.FPYImageSystemEnabled = false;
            Save(Bill("D-1"));
            Assert.Empty(HostData.SavedRows);

            HostData.FPYImageSystemEnabled = true;
            // D-2 comes from the database, so only D-3 is logged, and the server never hears of
            // D-2, which is why its state is null.
            Save(Bill("D-2", true), Bill("D-3"));
            Assert.Single(HostData.SavedRows);
            Assert.Null(server.BillState("D-2"));
        }

        [Fact]
        public void PushToAServerThatIsNotRunningIsLoggedAsAFailure()
        {
            // Binding port 0 and stopping again yields a port that was free a moment ago, so
            // nothing is listening there when Save pushes.
            var closed = new TcpListener(IPAddress.Loopback, 0);
            closed.Start();
            int port = ((IPEndPoint)closed.LocalEndpoint).Port;
            closed.Stop();
            SetHost("http://127.0.0.1:" + port, "demo-secret");

            Save(Bill("N-1"));

            // A failed connection is still logged as one row, with IsSuccess false, the error text
            // in Exception and the bill number in InArg, rather than being thrown.
            var row = Assert.Single(HostData.SavedRows);
            Assert.Equal(false, row["IsSuccess"]);
            Assert.Contains("发票云系统链接异常", (string)row["Exception"]);
            Assert.Contains("N-1", (string)row["InArg"]);
        }

        [Fact]
        public void StartScanSignsInAndReportsEveryBill()
        {
            var e = Fill<ASCImageStartScanEventArgs, ASCImageStartScanInArgs>(new ASCImageStartScanEventArgs(), barcodes: new[] { "T-1", "T-2" });
            adapter.FireStartScan(e);

            Assert.True(e.OutIsSuccess);
            // OutList holds one successful result per barcode, here 2.
            Assert.Equal(2, e.OutList.Count(o => o.IsSuccess));
            Assert.Equal("startWorkFlow", e.OutLog.InterfaceNumber);
            // OutArg ends with a CRLF followed by the barcodes joined by commas, e.g. "T-1,T-2".
            Assert.EndsWith("\r\nT-1,T-2", e.OutLog.OutArg);
        }

        [Fact]
        public void RescanArchiveAndCancelChangeTheBillOnTheServer()
        {
            // All three bills are pushed first so the server knows them. Then rescan moves R-1 to
            // "rejected", lock moves A-1 to "archived", and cancel removes C-1.
            Save(Bill("R-1"), Bill("A-1"), Bill("C-1"));

            var reScan = Fill<ASCImageReScanEventArgs, ASCImageReScanInArgs>(new ASCImageReScanEventArgs(), barcodes: "R-1");
            adapter.FireReScan(reScan);
            Assert.True(reScan.OutIsSuccess);
            Assert.Equal("rejected", server.BillState("R-1"));

            var lockImage = Fill<ASCImageLockImageEventArgs, ASCImageLockImageInArgs>(new ASCImageLockImageEventArgs(), barcodes: "A-1");
            adapter.FireLockImage(lockImage);
            Assert.Equal("bill A-1 archived", Assert.Single(lockImage.OutList).SuccessMsg);
            Assert.Equal("archived", server.BillState("A-1"));

            var cancel = Fill<ASCImageCancelScanEventArgs, ASCImageCancelScanInArgs>(new ASCImageCancelScanEventArgs(), barcodes: "C-1");
            adapter.FireCancelScan(cancel);
            Assert.True(cancel.OutIsSuccess);
            // After cancel the server holds no state for C-1, the same as for a bill it never
            // received.
            Assert.Null(server.BillState("C-1"));
        }

        [Fact]
        public void UnknownBillIsRefused()
        {
            var e = Fill<ASCImageLockImageEventArgs, ASCImageLockImageInArgs>(new ASCImageLockImageEventArgs(), barcodes: "U-404");
            adapter.FireLockImage(e);

            Assert.False(e.OutIsSuccess);
            // A refused request puts the server's code, here 2001, padded with spaces, ahead of a
            // text naming the barcode, and leaves OutList empty.
            Assert.StartsWith("2001    ", e.OutFailMsg);
            Assert.Contains("U-404", e.OutFailMsg);
            Assert.Empty(e.OutList);
        }

        /// <summary>
        /// PC and App both get "/view?"; only Mobile gets "/h5/view?".
        /// </summary>
        [Theory]
        [InlineData(ASCImageClientType.PC, "/view?")]
        [InlineData(ASCImageClientType.App, "/view?")]
        [InlineData(ASCImageClientType.Mobile, "/h5/view?")]
        public void ViewGivesTheMobileAddressOnlyForMobile(ASCImageClientType clientType, string page)
        {
            Save(Bill("V-1"), Bill("V-2"));
            var e = Fill<ASCImageGetImagePageEventArgs, ASCImageGetImagePageInArgs>(new ASCImageGetImagePageEventArgs(), barcodes: new[] { "V-1", "V-2" });
            // Only the first input gets the client type, yet both results carry that page, and
            // each URL lists both bills with the comma encoded: "V-1,V-2" becomes "V-1%2CV-2".
            e.InList[0].ClientType = clientType;
            adapter.FireGetImagePage(e);

            Assert.True(e.OutIsSuccess);
            Assert.Equal(2, e.OutList.Count);
            Assert.All(e.OutList, o => Assert.StartsWith(server.BaseAddress + page + "scanBillNo=V-1%2CV-2&", o.SuccessMsg));
        }

        [Fact]
        public void ScanUrlGivesTheHomeAddress()
        {
            var e = Fill<ASCImageGetScanUrlEventArgs, ASCImageGetScanUrlInArgs>(new ASCImageGetScanUrlEventArgs(), barcodes: "H-1");
            adapter.FireGetScanUrl(e);

            Assert.True(e.OutIsSuccess);
            Assert.StartsWith(server.BaseAddress + "/?access_token=", Assert.Single(e.OutList).SuccessMsg);
        }

        [Fact]
        public void ScanPointsReportTheOneInvoiceCloudPoint()
        {
            // Even with no barcodes the reply holds exactly one scan point, numbered "FPY".
            var e = Fill<ASCImageGetScanPointsEventArgs, ASCImageGetScanPointsInArgs>(new ASCImageGetScanPointsEventArgs());
            adapter.FireGetScanPoints(e);

            Assert.True(e.OutIsSuccess);
            Assert.Equal("FPY", (string)Assert.Single(e.OutList).DynamicData.Number);
        }

        [Fact]
        public void SignInTimeIsMillisecondsSince1970InSummerTime()
        {
            string zone = Environment.GetEnvironmentVariable("TZ");
            // Picks a zone that is in summer time in the current month: New York from April to
            // October, Sydney otherwise. A stamp shifted by local daylight saving would then fall
            // outside the range.
            Environment.SetEnvironmentVariable("TZ", DateTime.UtcNow.Month >= 4 && DateTime.UtcNow.Month <= 10 ? "America/New_York" : "Australia/Sydney");
            // Drops the cached local zone so the new TZ takes effect.
            TimeZoneInfo.ClearCachedData();
            try
            {
                // The bounds are taken before and after the call, so a correct stamp lies between
                // them, allowing for the one millisecond noted below.
                long before = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
                long sent = long.Parse(new FPYApiHelper(server.BaseAddress).GetTimeStamp());
                // The stamp rounds half up, the clock here truncates: one millisecond over is right.
                Assert.InRange(sent, before, DateTimeOffset.UtcNow.ToUnixTimeMilliseconds() + 1);
            }
            finally
            {
                // Runs even if the assertion fails, so later tests do not run in the changed zone.
                Environment.SetEnvironmentVariable("TZ", zone);
                TimeZoneInfo.ClearCachedData();
            }
        }

        [Fact]
        public void WrongKeyIsRefusedAtSignIn()
        {
            SetHost(server.BaseAddress, "wrong-key");
            // The button reports the server's refusal as " 1001:" plus the text, while the adapter
            // below uses the code padded with spaces.
            var view = Click("FBtnImageScan");
            Assert.Null(view.FormUrl);
            Assert.Contains(" 1001:sign does not match", view.ErrMessage);

            var e = Fill<ASCImageReScanEventArgs, ASCImageReScanInArgs>(new ASCImageReScanEventArgs(), "wrong-key", "W-1");
            adapter.FireReScan(e);
            Assert.False(e.OutIsSuccess);
            Assert.StartsWith("1001    sign does not match", e.OutFailMsg);
        }
    }
}
