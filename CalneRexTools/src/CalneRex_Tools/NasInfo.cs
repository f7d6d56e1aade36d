/*
 * Plain data classes. NasInfo describes one discovered device, UserInfo holds a user's fields
 * together with a NasInfo, and Win10NasInfo matches the JSON reply that GetNasInfo deserializes.
 */
using System;
using System.Net;

namespace QuadaTra.MainClass
{
    public class NasInfo
    {
        public IPAddress NasIP;
        public string HostName;
        public string Model;
        public string SN;
        public string MacAddr;
        public string Version;
    }

    public class UserInfo
    {
        public string UserName;
        public string Password;
        public string key;
        public NasInfo Info;
    }

    public class Win10NasInfo
    {
        public string Model { get; set; }

        public string SN { get; set; }

        public string HostName { get; set; }

        public string Version { get; set; }

        public string DDNS { get; set; }

        public string OS { get; set; }
    }
}
