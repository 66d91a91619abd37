// Replacement of the image archive's HTTP API: sign-in, bill push, addresses, review, reject and
// delete, with all state in memory.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Web.Script.Serialization;

namespace ImageServer
{
    public class ImageArchiveServer
    {
        private const string Success = "0000";
        private const string BadRequest = "1000";
        private const string LoginRefused = "1001";
        private const string TokenRefused = "1002";
        private const string BillRefused = "2001";

        private class Bill
        {
            public Dictionary<string, object> Info;
            public string State;
            public string Reason;
        }

        private readonly Dictionary<string, string> clients;
        private readonly Dictionary<string, string> tokens = new Dictionary<string, string>();
        private readonly Dictionary<string, Bill> bills = new Dictionary<string, Bill>();
        private readonly JavaScriptSerializer json = new JavaScriptSerializer();
        private readonly TcpListener listener;
        private Thread thread;

        /// <summary>
        /// Port 0 takes a free port; BaseAddress tells which once started.
        /// </summary>
        public ImageArchiveServer(int port, IDictionary<string, string> clients)
        {
            this.clients = new Dictionary<string, string>(clients);
            listener = new TcpListener(IPAddress.Loopback, port);
        }

        public string BaseAddress
        {
            get { return "http://127.0.0.1:" + ((IPEndPoint)listener.LocalEndpoint).Port; }
        }

        public void Start()
        {
            listener.Start();
            thread = new Thread(Serve) { IsBackground = true };
            thread.Start();
        }

        public void Stop()
        {
            listener.Stop();
            thread.Join();
        }

        /// <summary>
        /// The state of a stored bill (pushed, archived or rejected), or null for an unknown one.
        /// </summary>
        public string BillState(string billNo)
        {
            lock (bills)
            {
                Bill bill;
                return bills.TryGetValue(billNo, out bill) ? bill.State : null;
            }
        }

        /// <summary>
        /// Answers one request per connection. A plain HTTP/1.1 reader, since the helper posts with
        /// no Content-Length when it has no body, which counts as an empty body.
        /// </summary>
        private void Serve()
        {
            while (true)
            {
                TcpClient client;
                try
                {
                    client = listener.AcceptTcpClient();
                }
                catch (Exception)
                {
                    return;
                }
                using (client)
                {
                    try
                    {
                        Answer(client.GetStream());
                    }
                    catch (IOException)
                    {
                    }
                }
            }
        }

        private void Answer(NetworkStream stream)
        {
            var head = new StringBuilder();
            while (head.Length < 4 || head.ToString(head.Length - 4, 4) != "\r\n\r\n")
            {
                int b = stream.ReadByte();
                if (b < 0)
                {
                    return;
                }
                head.Append((char)b);
            }
            var lines = head.ToString().Split(new[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries);
            var requestLine = lines[0].Split(' ');
            var body = new byte[lines.Skip(1).Where(l => l.StartsWith("Content-Length:", StringComparison.OrdinalIgnoreCase))
                .Select(l => int.Parse(l.Substring("Content-Length:".Length).Trim())).FirstOrDefault()];
            for (int read = 0; read < body.Length;)
            {
                int n = stream.Read(body, read, body.Length - read);
                if (n <= 0)
                {
                    return;
                }
                read += n;
            }
            var url = new Uri(BaseAddress + requestLine[1]);
            string token = url.Query.TrimStart('?').Split('&').Select(p => p.Split(new[] { '=' }, 2))
                .Where(p => p[0] == "access_token" && p.Length == 2).Select(p => Uri.UnescapeDataString(p[1])).FirstOrDefault();
            Dictionary<string, object> reply;
            lock (bills)
            {
                reply = Handle(requestLine[0], url.AbsolutePath, token, Encoding.UTF8.GetString(body));
            }
            Console.WriteLine("{0:HH:mm:ss} {1} {2} -> {3} {4}", DateTime.Now, requestLine[0], url.AbsolutePath, reply["errcode"], reply["description"]);
            var content = Encoding.UTF8.GetBytes(json.Serialize(reply));
            var header = Encoding.ASCII.GetBytes("HTTP/1.1 200 OK\r\nContent-Type: application/json; charset=utf-8\r\nContent-Length: "
                + content.Length + "\r\nConnection: close\r\n\r\n");
            stream.Write(header, 0, header.Length);
            stream.Write(content, 0, content.Length);
        }

        private static Dictionary<string, object> Reply(string errcode, string description, Dictionary<string, object> data = null)
        {
            return new Dictionary<string, object> { { "errcode", errcode }, { "description", description }, { "data", data } };
        }

        private static string Text(Dictionary<string, object> args, string name)
        {
            object value;
            return args.TryGetValue(name, out value) && value != null ? Convert.ToString(value) : null;
        }

        private Dictionary<string, object> Handle(string method, string path, string token, string body)
        {
            Dictionary<string, object> args;
            try
            {
                args = string.IsNullOrWhiteSpace(body) ? new Dictionary<string, object>() : json.Deserialize<Dictionary<string, object>>(body);
            }
            catch (ArgumentException)
            {
                return Reply(BadRequest, "the body is not a JSON object");
            }
            if (method != "POST")
            {
                return Reply(BadRequest, "only POST is served");
            }
            if (path == "/archivebase/scan/login/token")
            {
                return Login(args);
            }
            if (!path.StartsWith("/imgsys/"))
            {
                return Reply(BadRequest, "unknown path " + path);
            }
            if (token == null || !tokens.ContainsKey(token))
            {
                return Reply(TokenRefused, "access_token is missing or was not issued by this server");
            }
            switch (path)
            {
                case "/imgsys/bill/signPost/erpBillPush":
                    return Push(args);
                case "/imgsys/bill/outside/getHomeUrl":
                    return Address("/?access_token=" + token, "home page address issued to " + tokens[token]);
                case "/imgsys/bill/outside/getScanUrl":
                    return ViewAddress(args, "/view", token);
                case "/imgsys/bill/h5/getH5ViewPageUrl":
                    return ViewAddress(args, "/h5/view", token);
                case "/imgsys/bill/outside/review":
                    return Change(args, null, bill => bill.State = "archived", "archived");
                case "/imgsys/bill/outside/reject":
                    return Change(args, "rejectReason", bill => { bill.State = "rejected"; bill.Reason = Text(args, "rejectReason"); }, "sent back for rescanning");
                case "/imgsys/bill/outside/delete":
                    return Change(args, "deleteReason", bill => bills.Remove(Text(args, "scanBillNo")), "deleted with its images");
                default:
                    return Reply(BadRequest, "unknown path " + path);
            }
        }

        private Dictionary<string, object> Login(Dictionary<string, object> args)
        {
            string clientId = Text(args, "clientId");
            string key;
            if (clientId == null || !clients.TryGetValue(clientId, out key))
            {
                return Reply(LoginRefused, "client " + clientId + " is not registered");
            }
            string expected;
            using (var md5 = MD5.Create())
            {
                var hash = md5.ComputeHash(Encoding.UTF8.GetBytes(clientId + key + Text(args, "timestamp")));
                expected = string.Concat(hash.Select(b => b.ToString("x2")));
            }
            if (Text(args, "sign") != expected)
            {
                return Reply(LoginRefused, "sign does not match the key of client " + clientId);
            }
            string token = Guid.NewGuid().ToString("N");
            tokens[token] = Text(args, "userName");
            return Reply(Success, "signed in " + Text(args, "userName"), new Dictionary<string, object> { { "accessToken", token } });
        }

        private Dictionary<string, object> Push(Dictionary<string, object> args)
        {
            string billNo = Text(args, "BillNo");
            if (string.IsNullOrEmpty(billNo))
            {
                return Reply(BillRefused, "the pushed bill has no bill number");
            }
            bills[billNo] = new Bill { Info = args, State = "pushed" };
            return Reply(Success, "bill " + billNo + " pushed");
        }

        private Dictionary<string, object> Address(string pathAndQuery, string description)
        {
            return Reply(Success, description, new Dictionary<string, object> { { "url", BaseAddress + pathAndQuery } });
        }

        private Dictionary<string, object> ViewAddress(Dictionary<string, object> args, string page, string token)
        {
            string billNos = Text(args, "scanBillNo") ?? string.Empty;
            string unknown = billNos.Split(',').FirstOrDefault(billNo => !bills.ContainsKey(billNo));
            if (unknown != null)
            {
                return Reply(BillRefused, "bill " + unknown + " is not in the archive");
            }
            return Address(page + "?scanBillNo=" + Uri.EscapeDataString(billNos) + "&access_token=" + token,
                page + " address issued for bills " + billNos);
        }

        private Dictionary<string, object> Change(Dictionary<string, object> args, string reasonName, Action<Bill> change, string done)
        {
            string billNo = Text(args, "scanBillNo");
            Bill bill;
            if (billNo == null || !bills.TryGetValue(billNo, out bill))
            {
                return Reply(BillRefused, "bill " + billNo + " is not in the archive");
            }
            change(bill);
            string reason = reasonName == null ? string.Empty : ": " + Text(args, reasonName);
            return Reply(Success, "bill " + billNo + " " + done + reason);
        }
    }
}
