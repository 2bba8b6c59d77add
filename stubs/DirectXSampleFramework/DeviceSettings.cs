/*
 * Holds Direct3D device settings, a per-part rule for how a settings search treats each requested
 * value, and bit counts looked up per format. Any format the switches don't list gives 0; for
 * example, D24S8 gives 24 depth bits and 8 stencil bits.
 */
using Microsoft.DirectX.Direct3D;

// Stand-in for the DirectX sample framework's device settings (see Enumeration.cs).
namespace Microsoft.Samples.DirectX.UtilityToolkit
{
    public class DeviceSettings
    {
        public uint AdapterOrdinal;
        public DeviceType DeviceType;
        public Format AdapterFormat;
        public CreateFlags BehaviorFlags;
        public PresentParameters presentParams;
    }

    /// <summary>How a search for device settings treats each part of the requested ones.</summary>
    public enum MatchType
    {
        IgnoreInput,
        PreserveInput,
        ClosestToInput,
    }

    public struct MatchOptions
    {
        public MatchType AdapterOrdinal;
        public MatchType DeviceType;
        public MatchType Windowed;
        public MatchType AdapterFormat;
        public MatchType VertexProcessing;
        public MatchType Resolution;
        public MatchType BackBufferFormat;
        public MatchType BackBufferCount;
        public MatchType MultiSample;
        public MatchType SwapEffect;
        public MatchType DepthFormat;
        public MatchType StencilFormat;
        public MatchType PresentFlags;
        public MatchType RefreshRate;
        public MatchType PresentInterval;
    }

    /// <summary>Bit counts read from the names of the formats.</summary>
    public static class ManagedUtility
    {
        public static uint GetColorChannelBits(Format format)
        {
            switch (format)
            {
                case Format.A2R10G10B10: return 10;
                case Format.A8R8G8B8:
                case Format.X8R8G8B8: return 8;
                case Format.A1R5G5B5:
                case Format.X1R5G5B5:
                case Format.R5G6B5: return 5;
                default: return 0;
            }
        }

        public static uint GetDepthBits(DepthFormat format)
        {
            switch (format)
            {
                case DepthFormat.D16: return 16;
                case DepthFormat.D15S1: return 15;
                case DepthFormat.D24X8:
                case DepthFormat.D24S8:
                case DepthFormat.D24X4S4: return 24;
                case DepthFormat.D32: return 32;
                default: return 0;
            }
        }

        public static uint GetStencilBits(DepthFormat format)
        {
            switch (format)
            {
                case DepthFormat.D15S1: return 1;
                case DepthFormat.D24S8: return 8;
                case DepthFormat.D24X4S4: return 4;
                default: return 0;
            }
        }
    }
}
