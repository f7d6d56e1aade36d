/*
 * Reads the system ARP cache through the IP Helper API and returns it as IP and MAC pairs.
 * GetArpTable calls GetIpNetTable twice: first with no buffer to learn the needed size, then with
 * a buffer of that size. The table's row count is read first, and then each fixed-layout row is
 * copied into a MIB_IPNETROW. Each row becomes an ArpData holding an IPAddress and a
 * dash-separated hex MAC string. The unmanaged buffer is freed in a finally block, even when a
 * call fails.
 */
using System;
using System.Runtime.InteropServices;
using System.Net;
using System.Collections.Generic;
using System.ComponentModel;

namespace QuadaTra.MainClass
{
    public class ArpTool
    {
        #region

        const int ERROR_INSUFFICIENT_BUFFER = 122;
        const int MAXLEN_PHYSADDR = 8;

        /// <summary>
        /// The field order and widths must match the native row exactly, because rows are copied by
        /// offset and size. The eight single-byte fields stand for the fixed physical-address
        /// array.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        private struct MIB_IPNETROW
        {
            [MarshalAs(UnmanagedType.U4)]
            public int dwIndex;
            [MarshalAs(UnmanagedType.U4)]
            public int dwPhysAddrLen;
            [MarshalAs(UnmanagedType.U1)]
            public Byte mac0;
            [MarshalAs(UnmanagedType.U1)]
            public Byte mac1;
            [MarshalAs(UnmanagedType.U1)]
            public Byte mac2;
            [MarshalAs(UnmanagedType.U1)]
            public Byte mac3;
            [MarshalAs(UnmanagedType.U1)]
            public Byte mac4;
            [MarshalAs(UnmanagedType.U1)]
            public Byte mac5;
            [MarshalAs(UnmanagedType.U1)]
            public Byte mac6;
            [MarshalAs(UnmanagedType.U1)]
            public Byte mac7;
            [MarshalAs(UnmanagedType.U4)]
            public int dwAddr;
            [MarshalAs(UnmanagedType.U4)]
            public int dwType;
        }

        #endregion
        [DllImport("IpHlpApi.dll")]
        [return: MarshalAs(UnmanagedType.U4)]
        private static extern int GetIpNetTable(IntPtr pIpNetTable, [MarshalAs(UnmanagedType.U4)] ref int pdwSize, bool bOrder);

        [DllImport("IpHlpApi.dll", SetLastError = true, CharSet = CharSet.Auto)]
        internal static extern int FreeMibTable(IntPtr plpNetTable);

        public class ArpData
        {
            public IPAddress IP { get; set; }
            public string Mac { get; set; }
        }

        public static List<ArpData> GetArpTable()
        {
            List<ArpData> arpTable = new List<ArpData>();
            int AdrLen = 0;
            // With a null buffer, the call writes the required byte count into AdrLen and reports
            // ERROR_INSUFFICIENT_BUFFER. Any other result is thrown as a Win32Exception.
            int i = GetIpNetTable(IntPtr.Zero, ref AdrLen, false);
            if (i != ERROR_INSUFFICIENT_BUFFER)
                throw new Win32Exception(i);

            IntPtr TableBase = IntPtr.Zero;
            try
            {
                // AdrLen now holds the size from the first call, so the second call fills this
                // buffer and returns 0 on success.
                TableBase = Marshal.AllocCoTaskMem(AdrLen);
                i = GetIpNetTable(TableBase, ref AdrLen, false);
                if (i != 0) throw new Win32Exception(i);

                // The buffer starts with a 4-byte row count, and the rows follow it directly.
                int Count = Marshal.ReadInt32(TableBase);
                IntPtr CurrentIndex = (IntPtr)((long)TableBase + Marshal.SizeOf(typeof(int)));

                MIB_IPNETROW[] rows = new MIB_IPNETROW[Count];
                for (int index = 0; index < Count; index++)
                {
                    // Row n starts at CurrentIndex + n * SizeOf(MIB_IPNETROW). For example, row 2
                    // starts two row sizes past the count field.
                    rows[index] = (MIB_IPNETROW)Marshal.PtrToStructure(
                        (IntPtr)((long)CurrentIndex + (index * Marshal.SizeOf(typeof(MIB_IPNETROW)))), typeof(MIB_IPNETROW));
                }

                for (int i2 = 0; i2 < Count; i2++)
                {
                    MIB_IPNETROW row = rows[i2];
                    // GetBytes returns the int in the machine's byte order. On little-endian
                    // hardware this gives back the address bytes in the order they were stored in
                    // the row.
                    IPAddress ip = new IPAddress(BitConverter.GetBytes(row.dwAddr));
                    // Only mac0 to mac5 are formatted, whatever dwPhysAddrLen says. Each byte
                    // becomes two uppercase hex digits, giving 17 characters such as
                    // 00-1A-2B-3C-4D-5E.
                    string macAddress = string.Format("{0}-{1}-{2}-{3}-{4}-{5}",
                        row.mac0.ToString("X2"), row.mac1.ToString("X2"), row.mac2.ToString("X2"), row.mac3.ToString("X2"),
                        row.mac4.ToString("X2"), row.mac5.ToString("X2"));

                    arpTable.Add(new ArpData() { IP = ip, Mac = macAddress });
                }
            }
            finally
            {
                // This runs after both success and exceptions. If AllocCoTaskMem threw, TableBase
                // is still IntPtr.Zero, which FreeCoTaskMem ignores.
                Marshal.FreeCoTaskMem(TableBase);
            }

            return arpTable;
        }
    }
}
