/*
 * Finds CalneRex NAS devices by probing every host in the local IPv4 subnets. Scan builds the
 * address list with GetIPs and queues one GetSender request per address on a shared HttpWorkQueue
 * of twelve threads. Each completion returns through Sender_Completed, which counts it and parses
 * the reply with GetNasInfo. For a recognised device it stores the device by IP and raises Changed
 * with every device found so far. ScanFinish compares the completion count with the number of
 * requests queued.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Net.WebSockets;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Timers;
using System.Xml.Linq;

namespace QuadaTra.MainClass
{
    public class FindCalneRex
    {
        private ConcurrentDictionary<IPAddress, NasInfo> NasInfos;
        private HttpWorkQueue wq;
        public delegate void ChangeEventHandler(object sender, List<NasInfo> list, EventArgs e);
        public event ChangeEventHandler Changed;

        protected virtual void OnChanged(EventArgs e , List<NasInfo> list)
        {
            if (Changed != null)
                Changed(this, list, e);
        }

        /// <summary>
        /// False before any Scan, since total starts at -1; true once every queued request has
        /// completed, failed ones included.
        /// </summary>
        public bool ScanFinish
        {
            get
            {
                return (count == total);
            }
        }

        private int total = -1;
        public FindCalneRex()
        {
            NasInfos = new ConcurrentDictionary<IPAddress, NasInfo>();
            ArpTable = new List<ArpTool.ArpData>();
            wq = new HttpWorkQueue(12);
            wq.Start();
        }

        /// <summary>
        /// Only queues the requests and returns without awaiting anything, so results arrive
        /// through Changed and ScanFinish. One IPv4 adapter gives a total of 255.
        /// </summary>
        public async Task Scan()
        {
            ConcurrentBag<IPAddress> iplist = GetIPs();

            count = 0;
            total = iplist.Count();

            foreach (IPAddress ip in iplist)
            {
                GetSender sn = new GetSender(string.Format("http://{0}/CalneRex/Index/calnerex.php", ip.ToString()));
                sn.IP = ip;
                sn.Completed += Sender_Completed;
                wq.put(sn);

            }
        }

        private int count = 0;
        private List<ArpTool.ArpData> ArpTable;

        private void Sender_Completed(object sender, bool ExectuteResult, string ResponseData, EventArgs e)
        {
            // Atomic because completions arrive on several threads.
            System.Threading.Interlocked.Increment(ref count);
            if (ExectuteResult)
            {
                IPAddress nasip = ((GetSender)sender).IP;
                NasInfo ninfo = GetNasInfo(nasip, ResponseData);
                if (ninfo != null)
                {
                    // Keyed by IP, so a device that answers again replaces its entry.
                    NasInfos.AddOrUpdate(nasip, ninfo, (IPAddress i, NasInfo oldv) =>
                    {
                        return ninfo;
                    });
                    // Handlers get a copied list and run on the thread that finished the request.
                    List<NasInfo> newlist = NasInfos.Values.ToList();

                    OnChanged(EventArgs.Empty, newlist);

                }
            }
        }

        

        /// <summary>
        /// Tries two reply formats and returns null if neither yields a device. An XML reply counts
        /// only if Identity is CalneRex and a MacAddr element has an ip attribute equal to the
        /// probed address. The reply is then tried as JSON; if that succeeds, its result replaces
        /// the XML one and the MAC is taken from the ARP table.
        /// </summary>
        private NasInfo GetNasInfo(IPAddress IP ,string RespStr)
        {
            NasInfo tmpinfo = null;
            // If is old version of CalneRex system,use this to get nas information.
            try
            {
                RespStr = Regex.Replace(RespStr, "\r\n", "");

                XDocument xd = XDocument.Parse(RespStr);
                if (xd.Descendants("Identity").First().Value.Trim() == "CalneRex")
                {
                    NasInfo newinfo = new NasInfo();
                    newinfo.NasIP = IP;
                    newinfo.HostName = xd.Descendants("Hostname").First().Value.Trim();
                    newinfo.Model = xd.Descendants("Model").First().Value.Trim();
                    newinfo.SN = xd.Descendants("SN").First().Value.Trim();
                    newinfo.Version = xd.Descendants("Version").First().Value.Trim();
                    try
                    {
                        var tmpele = xd.Descendants("MacAddr").Where(c => c.Attribute("ip").Value == IP.ToString()).First();
                        newinfo.MacAddr = tmpele.Value.Trim();
                        tmpinfo = newinfo;
                    }
                    catch(Exception)
                    {
                    }
                    
                }
            }
            catch (Exception)
            {
            }
            try
            {
                Win10NasInfo winfo = Newtonsoft.Json.JsonConvert.DeserializeObject<Win10NasInfo>(RespStr);
                try
                {
                    // If the refresh fails, the previous table is kept, and an address not in it
                    // gets an empty MacAddr.
                    ArpTable = ArpTool.GetArpTable();
                }
                catch (Exception)
                {
                }
                tmpinfo = new NasInfo()
                {
                    NasIP = IP,
                    HostName = winfo.HostName,
                    MacAddr = (ArpTable.Any(o => o.IP.Equals(IP)) ? ArpTable.First(o => o.IP.Equals(IP)).Mac : ""),
                    Model = winfo.Model,
                    Version = winfo.Version,
                    SN = winfo.SN
                };
                
            }
            catch(Exception)
            {

            }

            return tmpinfo;
        }

        public ConcurrentBag<IPAddress> GetIPs()
        {
            ConcurrentBag<IPAddress> rst = new ConcurrentBag<IPAddress>();
            
            // Get the IP  
            IPAddress[] ipaddList = Dns.GetHostEntry(Dns.GetHostName()).AddressList;
            foreach (var i in ipaddList)
            {
                if (i.AddressFamily == AddressFamily.InterNetwork)
                {
                    byte[] r = i.GetAddressBytes();
                    for (int j = 1; j < 256; j++)
                    {
                       
                        r[3]=(byte)j;
                        rst.Add(new IPAddress(r));

                    }
                }
            }

            return rst;
        }
    }
}
