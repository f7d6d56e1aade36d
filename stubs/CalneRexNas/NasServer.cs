// Stand-in for a CalneRex NAS device (the real device can't be had here): serves, with HttpListener on one
// address and port 80, the web endpoints that CalneRex Tools calls, so that the program's own HTTP code runs against it.
// calnerex.php answers with this device's settings, app.php logs its one account in, appcommand.php checks the key,
// keeps AppLogRecord's values in its log and records every other command (it carries none of them out).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using System.Xml.Linq;
using Newtonsoft.Json;

namespace CalneRexNas
{
    public class NasServer : IDisposable
    {
        private readonly string address, hostName, model, sn, version, mac, userName, password;
        private readonly bool windows10;
        private readonly HttpListener listener = new HttpListener();
        private readonly List<string> keys = new List<string>();

        /// <summary>Commands received on appcommand.php, other than CheckSystemLock and AppLogRecord.</summary>
        public List<string> Commands { get; } = new List<string>();

        /// <summary>Values that AppLogRecord appended.</summary>
        public List<string> Log { get; } = new List<string>();

        public NasServer(string address, string hostName, string model, string sn, string version, string mac,
            string userName, string password, bool windows10)
        {
            this.address = address;
            this.hostName = hostName;
            this.model = model;
            this.sn = sn;
            this.version = version;
            this.mac = mac;
            this.userName = userName;
            this.password = password;
            this.windows10 = windows10;
        }

        /// <summary>Arguments: address [host name] [model] [serial] [version] [MAC] [user name] [password] [xml|json]</summary>
        public static void Main(string[] args)
        {
            string[] a = args.Concat(new[] { "127.0.0.2", "CalneRexNAS", "CR-400", "SN0001", "1.0.0", "00-11-22-33-44-55", "admin", "admin", "xml" }
                .Skip(args.Length)).ToArray();
            NasServer nas = new NasServer(a[0], a[1], a[2], a[3], a[4], a[5], a[6], a[7], a[8] == "json");
            nas.Start();
            Console.WriteLine("CalneRex NAS stand-in on http://" + a[0] + "/ (Ctrl+C ends it)");
            Thread.Sleep(Timeout.Infinite);
        }

        public void Start()
        {
            listener.Prefixes.Add("http://" + address + ":80/");
            listener.Start();
            new Thread(Serve) { IsBackground = true }.Start();
        }

        public void Dispose()
        {
            listener.Close();
        }

        private void Serve()
        {
            while (true)
            {
                HttpListenerContext context;
                try
                {
                    context = listener.GetContext();
                }
                catch (Exception)
                {
                    return;
                }
                string body;
                using (StreamReader reader = new StreamReader(context.Request.InputStream))
                    body = reader.ReadToEnd();
                string answer = Answer(context.Request.Url.AbsolutePath, body);
                if (answer == null)
                    context.Response.StatusCode = 404;
                byte[] data = Encoding.UTF8.GetBytes(answer ?? "");
                context.Response.OutputStream.Write(data, 0, data.Length);
                context.Response.Close();
            }
        }

        private string Answer(string path, string body)
        {
            Dictionary<string, string> form = body.Split('&').Select(p => p.Split(new[] { '=' }, 2)).Where(p => p.Length == 2)
                .GroupBy(p => p[0]).ToDictionary(g => g.Key, g => WebUtility.UrlDecode(g.First()[1]));
            string user, pass, key, command;
            form.TryGetValue("username", out user);
            form.TryGetValue("password", out pass);
            form.TryGetValue("key", out key);
            form.TryGetValue("command", out command);

            switch (path)
            {
                case "/CalneRex/Index/calnerex.php":
                    if (windows10)
                        return JsonConvert.SerializeObject(new { Model = model, SN = sn, HostName = hostName, Version = version, DDNS = "", OS = "Windows 10" });
                    return new XElement("CalneRex",
                        new XElement("Identity", "CalneRex"),
                        new XElement("Hostname", hostName),
                        new XElement("Model", model),
                        new XElement("SN", sn),
                        new XElement("Version", version),
                        new XElement("MacAddr", new XAttribute("ip", address), mac),
                        new XElement("system_error", "false")).ToString();
                case "/CalneRex/Index/app.php":
                    if (user != userName || pass != password)
                        return "false";
                    key = Guid.NewGuid().ToString("N");
                    lock (keys)
                        keys.Add(key);
                    return key;
                case "/CalneRex/app/appcommand.php":
                    lock (keys)
                        if (user != userName || !keys.Contains(key))
                            return "false";
                    if (command == "CheckSystemLock")
                        return "false";
                    if (command == "AppLogRecord")
                    {
                        string value;
                        form.TryGetValue("value", out value);
                        lock (Log)
                            Log.Add(value);
                        Console.WriteLine("log: " + value);
                        return "true";
                    }
                    lock (Commands)
                        Commands.Add(command);
                    Console.WriteLine("command: " + command);
                    return "true";
                default:
                    return null;
            }
        }
    }
}
