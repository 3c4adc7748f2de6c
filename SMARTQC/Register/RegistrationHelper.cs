/*
 * Writes a UTF-8 text file of key=value lines: machine name, OS version, and one MAC= line for
 * each network interface with a non-empty address that is not a loopback.
 */
using System;
using System.IO;
using System.Linq;
using System.Net.NetworkInformation;
using System.Text;

namespace Register
{
    /// <summary>
    /// 注册信息：把本机标识信息保存到文件，供授权使用
    /// </summary>
    public static class RegistrationHelper
    {
        public static void SaveComputerInfoToFile(string path)
        {
            var sb = new StringBuilder();
            sb.AppendLine("MachineName=" + Environment.MachineName);
            sb.AppendLine("OS=" + Environment.OSVersion);
            foreach (var nic in NetworkInterface.GetAllNetworkInterfaces())
            {
                var mac = nic.GetPhysicalAddress().GetAddressBytes();
                // Interfaces that report no physical address are skipped. Bytes 0x0A, 0xFF would
                // be written as "0A-FF", after the interface name and a comma.
                if (mac.Length > 0 && nic.NetworkInterfaceType != NetworkInterfaceType.Loopback)
                    sb.AppendLine("MAC=" + nic.Name + "," + string.Join("-", mac.Select(b => b.ToString("X2"))));
            }
            // Any existing file at path is overwritten.
            File.WriteAllText(path, sb.ToString(), Encoding.UTF8);
        }
    }
}
