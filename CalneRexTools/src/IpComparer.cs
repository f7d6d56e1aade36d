/*
 * Orders IPAddress values byte by byte from the first byte, so the first byte that differs decides
 * the result.
 */
using System;
using System.Net;
using System.Collections.Generic;

namespace QuadaTra
{
    public class IPAddressComparer : IComparer<IPAddress>
    {
        public int Compare(IPAddress x, IPAddress y)
        {
            int r = 0;
            byte[] xBytes = x.GetAddressBytes();
            byte[] yBytes = y.GetAddressBytes();

            // Only the shorter array's length is compared, so a 4-byte and a 16-byte address with
            // the same leading bytes give 0.
            for (int i = 0; i < xBytes.Length && i < yBytes.Length; i++)
            {
                r = xBytes[i].CompareTo(yBytes[i]);

                if (r != 0)
                    break;  // don't keep checking
            }

            return r;
        }
    }
}
