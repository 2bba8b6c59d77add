using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

// Managed DirectX stand-in (see StandInHardware.cs): the Direct3D members that SeltaLia and the
// sample framework stand-in call, answered from the hardware description.
namespace Microsoft.DirectX.Direct3D
{
    /// <summary>
    /// These values count from 0, whereas Direct3D's own format codes differ (A8R8G8B8 is 21), so
    /// numbers cast from this enum differ from the library's.
    /// </summary>
    public enum Format { Unknown, A2R10G10B10, A8R8G8B8, X8R8G8B8, A1R5G5B5, X1R5G5B5, R5G6B5 }

    public enum DepthFormat { Unknown, D16, D15S1, D24X8, D24S8, D24X4S4, D32 }

    /// <summary>Each value is its number of samples.</summary>
    public enum MultiSampleType
    {
        None, NonMaskable, TwoSamples, ThreeSamples, FourSamples, FiveSamples, SixSamples, SevenSamples, EightSamples,
        NineSamples, TenSamples, ElevenSamples, TwelveSamples, ThirteenSamples, FourteenSamples, FifteenSamples, SixteenSamples
    }

    /// <summary>
    /// Only Hardware exists in this stub; Direct3D also has the reference and software device
    /// types.
    /// </summary>
    public enum DeviceType { Hardware = 1 }

    [Flags]
    public enum CreateFlags { PureDevice = 0x10, SoftwareVertexProcessing = 0x20, HardwareVertexProcessing = 0x40, MixedVertexProcessing = 0x80 }

    public enum SwapEffect { Discard = 1, Flip, Copy }

    [Flags]
    public enum PresentFlag { DiscardDepthStencil = 2 }

    public enum PresentInterval { Default = 0, Immediate = unchecked((int)0x80000000) }

    public struct DisplayMode
    {
        public int Width;
        public int Height;
        public int RefreshRate;
        public Format Format;

        internal DisplayMode(XElement mode)
        {
            Width = StandInHardware.Number(mode, "width");
            Height = StandInHardware.Number(mode, "height");
            RefreshRate = StandInHardware.Number(mode, "refreshRate");
            Format = StandInHardware.Enum<Format>(mode, "format");
        }
    }

    public struct DeviceCaps
    {
        public bool SupportsHardwareTransformAndLight;
        public bool SupportsPureDevice;
    }

    public struct Caps
    {
        public Version VertexShaderVersion;
        public DeviceCaps DeviceCaps;
    }

    public struct AdapterDetails
    {
        public string Description;
        public string DeviceName;
        public int VendorId;
    }

    public class AdapterInformation
    {
        public int Adapter;
        public AdapterDetails Information;
        public DisplayMode CurrentDisplayMode;
        public DisplayMode[] SupportedDisplayModes;
    }

    public class PresentParameters
    {
        public int BackBufferWidth;
        public int BackBufferHeight;
        public Format BackBufferFormat;
        public int BackBufferCount;
        public MultiSampleType MultiSample;
        public int MultiSampleQuality;
        public SwapEffect SwapEffect;
        public System.Windows.Forms.Control DeviceWindow;
        public bool Windowed;
        public bool EnableAutoDepthStencil;
        public DepthFormat AutoDepthStencilFormat;
        public PresentFlag PresentFlag;
        public int FullScreenRefreshRateInHz;
        public PresentInterval PresentationInterval;
        public bool ForceNoMultiThreadedFlag;
    }

    public static class Manager
    {
        /// <summary>The adapters in the order the description lists them, each at its ordinal.</summary>
        public static AdapterInformation[] Adapters
        {
            get
            {
                XElement[] adapters = StandInHardware.Read().Elements("adapter").ToArray();
                AdapterInformation[] result = new AdapterInformation[adapters.Length];
                for (int i = 0; i < adapters.Length; i++)
                {
                    result[i] = new AdapterInformation();
                    result[i].Adapter = i;
                    result[i].Information.Description = (string)adapters[i].Attribute("description");
                    result[i].Information.DeviceName = (string)adapters[i].Attribute("deviceName");
                    result[i].Information.VendorId = StandInHardware.Number(adapters[i], "vendorId");
                    result[i].CurrentDisplayMode = new DisplayMode(adapters[i].Element("desktop"));
                    result[i].SupportedDisplayModes = adapters[i].Elements("mode").Select(mode => new DisplayMode(mode)).ToArray();
                }
                return result;
            }
        }

        public static Caps GetDeviceCaps(int adapter, DeviceType deviceType)
        {
            XElement description = Adapter(adapter);
            Caps caps = new Caps();
            caps.VertexShaderVersion = new Version((string)description.Attribute("vertexShader"));
            caps.DeviceCaps.SupportsHardwareTransformAndLight = (bool)description.Attribute("hardwareTransformAndLight");
            caps.DeviceCaps.SupportsPureDevice = (bool)description.Attribute("pureDevice");
            return caps;
        }

        /// <summary>Whether the adapter offers the depth-stencil format; every colour format takes each of them.</summary>
        public static bool CheckDepthStencilMatch(int adapter, DeviceType deviceType, Format adapterFormat, Format renderTargetFormat, DepthFormat depthStencilFormat)
        {
            return Adapter(adapter).Elements("depthStencil").Any(depth => StandInHardware.Enum<DepthFormat>(depth, "format") == depthStencilFormat);
        }

        /// <summary>Whether the adapter offers the multisample type, and with how many quality levels.</summary>
        public static bool CheckDeviceMultiSampleType(int adapter, DeviceType deviceType, Format surfaceFormat, bool windowed, MultiSampleType multiSampleType, out int qualityLevels)
        {
            // surfaceFormat, windowed and deviceType are ignored, so every format and mode gets
            // the same answer; Direct3D answers per surface format and windowed state.
            XElement multiSample = Adapter(adapter).Elements("multiSample").FirstOrDefault(type => StandInHardware.Enum<MultiSampleType>(type, "type") == multiSampleType);
            qualityLevels = multiSample == null ? 0 : StandInHardware.Number(multiSample, "qualityLevels");
            return multiSample != null;
        }

        static XElement Adapter(int adapter)
        {
            XElement description = StandInHardware.Read().Elements("adapter").ElementAtOrDefault(adapter);
            if (description == null)
                throw new ArgumentOutOfRangeException("adapter", adapter, "No such adapter");
            return description;
        }
    }
}
