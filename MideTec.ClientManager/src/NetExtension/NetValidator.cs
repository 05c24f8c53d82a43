using System;
using System.Linq;
using System.Net.NetworkInformation;

namespace MideTec.ClientManager.NetExtension
{
    /// <summary>
    /// Dotted-quad IPv4 checks; host checks use host-order 32-bit values.
    /// </summary>
    public class NetValidator
    {
        public bool ValidateIPv4Format(String ipAddress)
        {
            if (string.IsNullOrEmpty(ipAddress)) { return false; }

            string[] ipAddressComponents = ipAddress.Split('.');
            if (ipAddressComponents.Length != 4) { return false; }

            foreach (string strByte in ipAddressComponents)
            {
                byte convByte;
                if (!byte.TryParse(strByte, out convByte)) { return false; }
            }

            if (byte.Parse(ipAddressComponents[0]) == 0) { return false; }
            return true;
        }

        public bool ValidateIPv4SubnetMaskFormat(String subnetMask)
        {
            if (String.IsNullOrEmpty(subnetMask)) return false;

            string[] ipAddressComponents = subnetMask.Split('.');
            if (ipAddressComponents.Length != 4) return false;

            foreach (string strByte in ipAddressComponents)
            {
                byte convByte;
                if (!byte.TryParse(strByte, out convByte)) return false;
            }

            // Parsing is done above, so the conversion below cannot throw here.
            return IsSubnetMaskUnbrokenAndNonZero(subnetMask);
        }

        public bool IsHostIPBroadcast(String ipAddress)
        {
            return IsHostIPBroadcast(ipAddress, "0.0.0.0");
        }

        /// <summary>
        /// True when all host bits are 1. Both strings must already be valid, or parsing throws.
        /// </summary>
        public bool IsHostIPBroadcast(String ipAddress, String subnetMask)
        {
            var converted_ip = ConvertNetParameterStringToUInt(ipAddress);
            var converted_subnet_mask = ConvertNetParameterStringToUInt(subnetMask);
            return (converted_ip & ~converted_subnet_mask) == ~converted_subnet_mask;
        }

        public bool IsHostIPZero(String ipAddress)
        {
            return IsHostIPZero(ipAddress, "0.0.0.0");
        }

        /// <summary>
        /// True when all host bits are 0. Both strings must already be valid, or parsing throws.
        /// </summary>
        public bool IsHostIPZero(String ipAddress, String subnetMask)
        {
            var converted_ip = ConvertNetParameterStringToUInt(ipAddress);
            var converted_subnet_mask = ConvertNetParameterStringToUInt(subnetMask);
            return (converted_ip & ~converted_subnet_mask) == 0;
        }


        private bool IsSubnetMaskUnbrokenAndNonZero(String subnetMask)
        {
            var converted_subnet_mask = ConvertNetParameterStringToUInt(subnetMask);
            if (converted_subnet_mask == 0) return false;
            UInt32 x = ~converted_subnet_mask;
            UInt32 y = x + 1;
            return ((x & y) == 0);
        }

        private UInt32 ConvertNetParameterStringToUInt(String netParameter)
        {
            // BitConverter reads bytes in machine order, so on a little-endian machine reversing
            // the octets makes the first octet the most significant byte.
            return BitConverter.ToUInt32(
                netParameter
                .Split('.')
                .Select(strByte => Byte.Parse(strByte))
                .ToArray()
                .Reverse().ToArray(), 0);
        }
    }
}
