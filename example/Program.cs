/*
 * Drives the plug-ins from the command line the way the host would. Main copies the app settings
 * into HostData and the shared Context, and Run then picks a command by its first argument and its
 * number of values. The button and save commands call the bill and operation plug-ins, then print
 * what the view recorded or the rows held in HostData.SavedRows. The image commands go through
 * Fire, which fills the event args with Fill, fires the adapter and prints its outputs. The
 * request command builds a request object from standard args and prints it as XML. An exception
 * inside Run exits with 1, and a command that matches no case exits with 2.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Dynamic;
using System.Linq;
using Kingdee.BOS;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.DynamicForm.PlugIn.ControlModel;
using Kingdee.BOS.Core.ShareCenter.Enum;
using Kingdee.BOS.Core.ShareCenter.PlugIn.Args;
using Kingdee.BOS.Workflow.ImageCenter.FPY;
using Kingdee.BOS.Workflow.ImageCenter.TorvoMex.Args;

namespace Example
{
    /// <summary>
    /// Does the host's part: loads the settings into the host's data, creates the plug-ins, hands
    /// them the context, view and event args, calls them and prints what came back.
    /// </summary>
    public static class Program
    {
        /// <summary>
        /// Printed, with exit code 2, when the command is unknown or its values fail the count in
        /// its case guard.
        /// </summary>
        private const string Usage = "usage: Example.exe button KEY | save BILLNO... | startscan DATE BILLNO... | rescan BARCODE... | archive BARCODE...\n"
            + "  | cancel BARCODE... | view [--mobile] BARCODE... | scanurl BARCODE... | scanpoints | request KIND BARCODE...";

        /// <summary>
        /// One session shared by every plug-in and by Fill. Main fills it before Run, so both see
        /// the configured user.
        /// </summary>
        private static readonly Context Context = new Context();

        public static int Main(string[] args)
        {
            var settings = ConfigurationManager.AppSettings;
            // HostService.GetParamter looks up the form id first and then the key, so these three
            // settings are what any read of the ASC_SysParameter form returns. A setting that is
            // absent is stored as null rather than left out.
            HostData.Parameters["ASC_SysParameter"] = new[] { "FImageWebSite", "FImageClientCode", "FImageClientKey" }
                .ToDictionary(key => key, key => (object)settings[key]);
            // This and the next parse run before the try, so a missing or malformed setting throws
            // out of Main instead of returning 1.
            HostData.FPYImageSystemEnabled = bool.Parse(settings["FPYImageSystemEnabled"]);
            Context.UserId = long.Parse(settings["UserId"]);
            Context.UserName = settings["UserName"];
            // The key is the user id text from the settings, because GetUsePhoneById matches on
            // string ids.
            HostData.UserPhones[settings["UserId"]] = new List<string> { settings["UserPhone"] };
            try
            {
                // With no arguments the command is null, which matches no case and falls through
                // to the usage text.
                return Run(args.FirstOrDefault(), args.Skip(1).ToList());
            }
            catch (Exception ex)
            {
                // Any failure in Run, whether from a plug-in, the adapter or a parse, is reduced
                // to its message with exit code 1.
                Console.WriteLine(ex.Message);
                return 1;
            }
        }

        private static int Run(string command, List<string> values)
        {
            var adapter = new ImageInteractPlugIn();
            // The base InitImageSystem passes the address to SetImageSystemAddress, so it must run
            // before any Fire call.
            adapter.InitImageSystem(ConfigurationManager.AppSettings["FImageWebSite"]);
            switch (command)
            {
                case "button" when values.Count == 1:
                    // A fresh view for each click. ShowErrMessage and
                    // ViewUtils.ShowKDWebBrowseForm only record into it, and it is read back
                    // below.
                    var view = new DynamicFormView();
                    new FPYImageScanPlugIn { Context = Context, View = view }.ButtonClick(new ButtonClickEventArgs { Key = values[0] });
                    // An error message wins over a web form, and with neither set the output is
                    // "nothing shown".
                    Console.WriteLine(view.ErrMessage != null ? "error message: " + view.ErrMessage
                        : view.FormUrl != null ? $"web form \"{view.FormTitle}\" {view.FormWidth}x{view.FormHeight}: {view.FormUrl}"
                        : "nothing shown");
                    return 0;
                case "save" when values.Count > 0:
                    // Each bill number becomes one data entity with a fixed form id and a primary
                    // key counted from 1001 by position. For example, "save A B" gives A the key
                    // 1001 and B the key 1002.
                    var bills = values.Select((billNo, i) =>
                    {
                        var bill = new Kingdee.BOS.Orm.DataEntity.DynamicObject();
                        bill["BillNo"] = billNo;
                        bill["ObjectTypeId_Id"] = "ER_ExpenseBill";
                        bill["ObjectKeyValue"] = (1001 + i).ToString();
                        return bill;
                    }).ToArray();
                    new FPYImageSavePlugIn { Context = Context }.EndOperationTransaction(new EndOperationTransactionArgs { DataEntitys = bills });
                    // Only rows that reached HostService.Save are printed, each with every name it
                    // was given.
                    foreach (var row in HostData.SavedRows)
                    {
                        Console.WriteLine("interface log row:");
                        foreach (var name in row.Names)
                        {
                            Console.WriteLine($"  {name} = {row[name]}");
                        }
                    }
                    return 0;
                case "startscan" when values.Count > 1:
                    var startScan = new ASCImageStartScanEventArgs();
                    // The first value is the date and the rest are barcodes, so the guard Count >
                    // 1 requires at least one barcode. The date goes through Fill into each item's
                    // Date.
                    return Fire(startScan, () => adapter.FireStartScan(startScan), values.Skip(1), values[0]);
                case "rescan" when values.Count > 0:
                    var reScan = new ASCImageReScanEventArgs();
                    return Fire(reScan, () => adapter.FireReScan(reScan), values);
                case "archive" when values.Count > 0:
                    var lockImage = new ASCImageLockImageEventArgs();
                    return Fire(lockImage, () => adapter.FireLockImage(lockImage), values);
                case "cancel" when values.Count > 0:
                    var cancelScan = new ASCImageCancelScanEventArgs();
                    return Fire(cancelScan, () => adapter.FireCancelScan(cancelScan), values);
                // Needs at least one value that is not --mobile, so "view --mobile" on its own
                // falls through to the usage text.
                case "view" when values.Any(v => v != "--mobile"):
                    var imagePage = new ASCImageGetImagePageEventArgs();
                    // --mobile anywhere among the values selects Mobile; otherwise PC.
                    var clientType = values.Contains("--mobile") ? ASCImageClientType.Mobile : ASCImageClientType.PC;
                    return Fire(imagePage, () =>
                    {
                        // Set inside the action because Fire runs Fill first, and Fill replaces
                        // InList. Setting ClientType before Fire would touch the empty initial
                        // list and be lost.
                        imagePage.InList.ForEach(item => item.ClientType = clientType);
                        adapter.FireGetImagePage(imagePage);
                    }, values.Where(v => v != "--mobile"));
                case "scanurl" when values.Count > 0:
                    var scanUrl = new ASCImageGetScanUrlEventArgs();
                    return Fire(scanUrl, () => adapter.FireGetScanUrl(scanUrl), values);
                case "scanpoints" when values.Count == 0:
                    var scanPoints = new ASCImageGetScanPointsEventArgs();
                    // The guard demands no values, so InList goes to the adapter empty.
                    return Fire(scanPoints, () => adapter.FireGetScanPoints(scanPoints), values);
                case "request" when values.Count > 0:
                    var request = Request(values[0], values.Skip(1));
                    // An unknown kind gives null, and the break leads to the usage text and exit
                    // code 2.
                    if (request == null)
                    {
                        break;
                    }
                    // XmlSerializer works on the runtime type, so the XML shows the concrete
                    // request class built for that kind.
                    Console.WriteLine(adapter.SerializeToXml(request));
                    return 0;
            }
            Console.WriteLine(Usage);
            return 2;
        }

        /// <summary>
        /// Fills the event args as the host does: the client from the settings, the current user,
        /// and one entry per barcode whose dynamic data names the bill, scan point, user and date.
        /// </summary>
        private static void Fill<TIn>(ASCImageBaseEventArgs<TIn, ASCImageBaseOutArgs> e, IEnumerable<string> barcodes, string date = null)
            where TIn : ASCImageBaseInArgs, new()
        {
            // The client code and key come straight from the settings, as does the phone, not from
            // HostData.UserPhones.
            e.InClientCode = ConfigurationManager.AppSettings["FImageClientCode"];
            e.InClientKey = ConfigurationManager.AppSettings["FImageClientKey"];
            e.InUserName = Context.UserName;
            e.InPhoneNumber = ConfigurationManager.AppSettings["UserPhone"];
            // Replaces InList with one item per barcode, in order. An empty barcode list gives an
            // empty InList.
            e.InList = barcodes.Select(barcode =>
            {
                var item = new TIn { Barcode = barcode };
                item.InContext.CurrentUserName = Context.UserName;
                // An ExpandoObject viewed as a dictionary, so members can be set by name. The bill
                // number written below is the barcode itself.
                IDictionary<string, object> data = new ExpandoObject();
                data["ObjectBillNo"] = barcode;
                data["Scan"] = "FPY";
                data["User"] = Context.UserName;
                // The date given, or today's date in yyyy-MM-dd form when none is passed. Only
                // startscan passes one.
                data["Date"] = date ?? DateTime.Today.ToString("yyyy-MM-dd");
                // Amount is present as a key but holds null.
                data["Amount"] = null;
                item.DynamicData = data;
                return item;
            }).ToList();
        }

        /// <summary>
        /// Fills the event args, fires the adapter and prints what it handed back.
        /// </summary>
        private static int Fire<TIn>(ASCImageBaseEventArgs<TIn, ASCImageBaseOutArgs> e, Action fire, IEnumerable<string> barcodes, string date = null)
            where TIn : ASCImageBaseInArgs, new()
        {
            // Filling must come before the action, because the action may read or adjust the
            // filled InList.
            Fill(e, barcodes, date);
            fire();
            Console.WriteLine($"OutIsSuccess: {e.OutIsSuccess}");
            Console.WriteLine($"OutSuccessMsg: {e.OutSuccessMsg}");
            Console.WriteLine($"OutFailMsg: {e.OutFailMsg}");
            // OutList starts empty and holds only what the adapter added. Each item's DynamicData
            // is an ExpandoObject, which is why the dictionary cast on the next line holds.
            foreach (var item in e.OutList)
            {
                var data = (IDictionary<string, object>)item.DynamicData;
                Console.WriteLine($"OutList: barcode={item.Barcode} success={item.IsSuccess} successMsg={item.SuccessMsg} failMsg={item.FailMsg} "
                    + $"data={{{string.Join(", ", data.Select(d => d.Key + "=" + d.Value))}}}");
            }
            // OutLog is created with the args, so it is never null even when the adapter never
            // touched it.
            Console.WriteLine($"OutLog: {e.OutLog.InterfaceNumber} {e.OutLog.InterfaceName}");
            Console.WriteLine($"OutLog in: {e.OutLog.InArg}");
            Console.WriteLine($"OutLog out: {e.OutLog.OutArg}");
            return 0;
        }

        /// <summary>
        /// The TorvoMex/Args library's example: a request of that kind built from standard args.
        /// </summary>
        private static object Request(string kind, IEnumerable<string> barcodes)
        {
            // The kind names here differ from the top-level commands in places: cancelscan rather
            // than cancel, lockimage rather than archive. barcodepic and imagebatch exist only
            // here.
            switch (kind)
            {
                case "rescan": return Build(new ImageReScanEventArgs(), kind, barcodes);
                case "startscan": return Build(new ImageStartScanEventArgs(), kind, barcodes);
                case "scanurl": return Build(new ImageGetScanUrlEventArgs(), kind, barcodes);
                case "cancelscan": return Build(new ImageCancelScanEventArgs(), kind, barcodes);
                case "barcodepic": return Build(new ImageGetBarcodePicEventArgs(), kind, barcodes);
                case "imagebatch": return Build(new ImageGetImageBatchEventArgs(), kind, barcodes);
                case "imagepage": return Build(new ImageGetImagePageEventArgs(), kind, barcodes);
                case "scanpoints": return Build(new ImageGetScanPointsEventArgs(), kind, barcodes);
                case "lockimage": return Build(new ImageLockImageEventArgs(), kind, barcodes);
                default: return null;
            }
        }

        /// <summary>
        /// Builds a generic ASC args of the request's own input type, fills it as the host would,
        /// and lets the request read it. It returns the request, not the args, so the XML shows the
        /// built request.
        /// </summary>
        private static object Build<TService, TIn>(ImageBaseEventArgs<TService, TIn> request, string serverName, IEnumerable<string> barcodes)
            where TService : ImageBaseBodyServiceEventArgs
            where TIn : ASCImageBaseInArgs, new()
        {
            // The generic base is used because TIn comes from the request's type parameter, and
            // the named ASC subclasses each fix their own TIn.
            var e = new ASCImageBaseEventArgs<TIn, ASCImageBaseOutArgs>();
            Fill(e, barcodes);
            // The kind string is passed through unchanged as the server name.
            request.BuildInParam(e, serverName);
            return request;
        }
    }
}
