using System;
using System.IO;
using System.Xml.Linq;

namespace Microsoft.DirectX
{
    /// <summary>
    /// Managed DirectX stand-in. Direct3D and DirectSound are Windows-only and can't be had here, so
    /// this assembly answers their called members from a description of the machine's hardware:
    /// the file named by the environment variable DIRECTX_STANDIN, else DirectXStandIn.xml beside
    /// the program. The file is read afresh on every question, so a change to it is seen at once.
    /// </summary>
    static class StandInHardware
    {
        internal static XElement Read()
        {
            string path = Environment.GetEnvironmentVariable("DIRECTX_STANDIN");
            if (string.IsNullOrEmpty(path))
                path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "DirectXStandIn.xml");
            return XElement.Load(path);
        }

        internal static T Enum<T>(XElement element, string attribute)
        {
            return (T)System.Enum.Parse(typeof(T), (string)element.Attribute(attribute));
        }

        internal static int Number(XElement element, string attribute)
        {
            string text = (string)element.Attribute(attribute);
            return text.StartsWith("0x") ? Convert.ToInt32(text.Substring(2), 16) : int.Parse(text);
        }
    }
}
