using System;
using System.Collections;
using Microsoft.DirectX.Direct3D;

// Stand-in for the part of the DirectX sample framework (Microsoft.Samples.DirectX.UtilityToolkit)
// that SeltaLia's graphics page calls: the framework is outside code that can't be had here, so
// this small replacement, written from the page's calls, enumerates what Direct3D's Manager
// reports. SeltaLia.dll compiles it beside the framework's exception classes.
namespace Microsoft.Samples.DirectX.UtilityToolkit
{
    public class EnumAdapterInformation
    {
        public uint AdapterOrdinal;
        public AdapterDetails AdapterInformation;
        /// <summary>The adapter's description, numbered when another adapter has the same one.</summary>
        public string UniqueDescription;
        /// <summary>The adapter's full-screen DisplayModes.</summary>
        public ArrayList displayModeList = new ArrayList();
        /// <summary>One EnumDeviceInformation per device type.</summary>
        public ArrayList deviceInfoList = new ArrayList();
    }

    public class EnumDeviceInformation
    {
        public DeviceType DeviceType;
        public Caps Caps;
        /// <summary>The EnumDeviceSettingsCombos the device can present with.</summary>
        public ArrayList deviceSettingsList = new ArrayList();
    }

    /// <summary>One adapter format, back-buffer format and windowed state that a device can use.</summary>
    public class EnumDeviceSettingsCombo
    {
        public uint AdapterOrdinal;
        public DeviceType DeviceType;
        public Format AdapterFormat;
        public Format BackBufferFormat;
        public bool IsWindowed;
        public EnumAdapterInformation adapterInformation;
        public EnumDeviceInformation deviceInformation;
        /// <summary>DepthFormats.</summary>
        public ArrayList depthStencilFormatList = new ArrayList();
        /// <summary>MultiSampleTypes, each with its number of quality levels at the same index of multiSampleQualityList.</summary>
        public ArrayList multiSampleTypeList = new ArrayList();
        public ArrayList multiSampleQualityList = new ArrayList();
        /// <summary>EnumDepthStencilMultisampleConflicts: pairs that can't be used together.</summary>
        public ArrayList depthStencilConflictList = new ArrayList();
        /// <summary>PresentIntervals.</summary>
        public ArrayList presentIntervalList = new ArrayList();
    }

    public struct EnumDepthStencilMultisampleConflict
    {
        public DepthFormat DepthStencilFormat;
        public MultiSampleType MultisampleType;
    }

    public static class Enumeration
    {
        /// <summary>
        /// Only the hardware device type is enumerated in this stub; the sample framework also
        /// tries the software and reference types.
        /// </summary>
        static readonly DeviceType[] s_deviceTypes = { DeviceType.Hardware };
        static readonly Format[] s_backBufferFormats = { Format.A2R10G10B10, Format.A8R8G8B8, Format.X8R8G8B8, Format.A1R5G5B5, Format.X1R5G5B5, Format.R5G6B5 };
        static readonly DepthFormat[] s_depthStencilFormats = { DepthFormat.D16, DepthFormat.D15S1, DepthFormat.D24X8, DepthFormat.D24S8, DepthFormat.D24X4S4, DepthFormat.D32 };

        static ArrayList s_adapterInformationList = new ArrayList();

        /// <summary>Every adapter, at the index of its ordinal.</summary>
        public static ArrayList AdapterInformationList { get { return s_adapterInformationList; } }

        /// <summary>
        /// Enumerates afresh what the adapters offer: per adapter and device type, one combo per
        /// adapter format that has display modes, back-buffer format of the same colour depth, and
        /// windowed or full screen. A device whose caps isDeviceAcceptable turns down is left out.
        /// </summary>
        public static void Enumerate(Predicate<Caps> isDeviceAcceptable)
        {
            s_adapterInformationList.Clear();

            foreach (AdapterInformation adapter in Manager.Adapters)
            {
                EnumAdapterInformation adapterInfo = new EnumAdapterInformation();
                adapterInfo.AdapterOrdinal = (uint)adapter.Adapter;
                adapterInfo.AdapterInformation = adapter.Information;
                adapterInfo.UniqueDescription = adapter.Information.Description;
                foreach (EnumAdapterInformation other in s_adapterInformationList)
                {
                    if (other.AdapterInformation.Description == adapter.Information.Description)
                        adapterInfo.UniqueDescription = string.Format("{0} (#{1})", adapter.Information.Description, adapter.Adapter);
                }
                ArrayList adapterFormats = new ArrayList();
                foreach (DisplayMode mode in adapter.SupportedDisplayModes)
                {
                    adapterInfo.displayModeList.Add(mode);
                    if (!adapterFormats.Contains(mode.Format))
                        adapterFormats.Add(mode.Format);
                }

                foreach (DeviceType deviceType in s_deviceTypes)
                {
                    EnumDeviceInformation deviceInfo = new EnumDeviceInformation();
                    deviceInfo.DeviceType = deviceType;
                    deviceInfo.Caps = Manager.GetDeviceCaps(adapter.Adapter, deviceType);
                    if (isDeviceAcceptable != null && !isDeviceAcceptable(deviceInfo.Caps))
                        continue;
                    adapterInfo.deviceInfoList.Add(deviceInfo);

                    foreach (Format adapterFormat in adapterFormats)
                        foreach (Format backBufferFormat in s_backBufferFormats)
                            if (ManagedUtility.GetColorChannelBits(backBufferFormat) == ManagedUtility.GetColorChannelBits(adapterFormat))
                                foreach (bool windowed in new bool[] { false, true })
                                    deviceInfo.deviceSettingsList.Add(BuildCombo(adapterInfo, deviceInfo, adapterFormat, backBufferFormat, windowed));
                }
                s_adapterInformationList.Add(adapterInfo);
            }
        }

        static EnumDeviceSettingsCombo BuildCombo(EnumAdapterInformation adapterInfo, EnumDeviceInformation deviceInfo, Format adapterFormat, Format backBufferFormat, bool windowed)
        {
            EnumDeviceSettingsCombo combo = new EnumDeviceSettingsCombo();
            combo.AdapterOrdinal = adapterInfo.AdapterOrdinal;
            combo.DeviceType = deviceInfo.DeviceType;
            combo.AdapterFormat = adapterFormat;
            combo.BackBufferFormat = backBufferFormat;
            combo.IsWindowed = windowed;
            combo.adapterInformation = adapterInfo;
            combo.deviceInformation = deviceInfo;
            foreach (DepthFormat depthStencilFormat in s_depthStencilFormats)
            {
                if (Manager.CheckDepthStencilMatch((int)combo.AdapterOrdinal, combo.DeviceType, adapterFormat, backBufferFormat, depthStencilFormat))
                    combo.depthStencilFormatList.Add(depthStencilFormat);
            }
            foreach (MultiSampleType multiSampleType in Enum.GetValues(typeof(MultiSampleType)))
            {
                int qualityLevels;
                if (Manager.CheckDeviceMultiSampleType((int)combo.AdapterOrdinal, combo.DeviceType, backBufferFormat, windowed, multiSampleType, out qualityLevels))
                {
                    combo.multiSampleTypeList.Add(multiSampleType);
                    combo.multiSampleQualityList.Add(qualityLevels);
                }
            }
            // Both intervals are added whatever the caps; the framework builds this list from the
            // device's presentation-interval caps and from the windowed state.
            combo.presentIntervalList.Add(PresentInterval.Immediate);
            combo.presentIntervalList.Add(PresentInterval.Default);
            // depthStencilConflictList is never filled here, so no depth and multisample pair is
            // reported as clashing; the framework adds each pair that Direct3D refuses.
            return combo;
        }

        public static EnumAdapterInformation GetAdapterInformation(uint adapterOrdinal)
        {
            foreach (EnumAdapterInformation adapterInfo in s_adapterInformationList)
            {
                if (adapterInfo.AdapterOrdinal == adapterOrdinal)
                    return adapterInfo;
            }
            return null;
        }

        public static EnumDeviceInformation GetDeviceInfo(uint adapterOrdinal, DeviceType deviceType)
        {
            EnumAdapterInformation adapterInfo = GetAdapterInformation(adapterOrdinal);
            if (adapterInfo != null)
            {
                foreach (EnumDeviceInformation deviceInfo in adapterInfo.deviceInfoList)
                {
                    if (deviceInfo.DeviceType == deviceType)
                        return deviceInfo;
                }
            }
            return null;
        }

        public static EnumDeviceSettingsCombo GetDeviceSettingsCombo(uint adapterOrdinal, DeviceType deviceType, Format adapterFormat, Format backBufferFormat, bool windowed)
        {
            EnumDeviceInformation deviceInfo = GetDeviceInfo(adapterOrdinal, deviceType);
            if (deviceInfo != null)
            {
                foreach (EnumDeviceSettingsCombo combo in deviceInfo.deviceSettingsList)
                {
                    if (combo.AdapterFormat == adapterFormat && combo.BackBufferFormat == backBufferFormat && combo.IsWindowed == windowed)
                        return combo;
                }
            }
            return null;
        }
    }
}
