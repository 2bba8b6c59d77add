using System;
using System.Collections;
using System.Linq;
using System.Xml.Linq;

// Managed DirectX stand-in (see StandInHardware.cs): the DirectSound members that SeltaLia calls,
// answered from the sound devices of the hardware description.
namespace Microsoft.DirectX.DirectSound
{
    public struct DeviceInformation
    {
        public Guid DriverGuid;
        public string Description;
    }

    /// <summary>The sound devices the description lists, as they were when it was made.</summary>
    public class DevicesCollection : IEnumerable
    {
        ArrayList m_devices = new ArrayList();

        public DevicesCollection()
        {
            foreach (XElement device in StandInHardware.Read().Elements("soundDevice"))
            {
                DeviceInformation information = new DeviceInformation();
                information.DriverGuid = new Guid((string)device.Attribute("guid"));
                information.Description = (string)device.Attribute("description");
                m_devices.Add(information);
            }
        }

        public IEnumerator GetEnumerator()
        {
            return m_devices.GetEnumerator();
        }
    }

    public static class DSoundHelper
    {
        /// <summary>The GUID of the sound device the description marks as the default one.</summary>
        public static Guid DefaultPlaybackDevice
        {
            get
            {
                XElement device = StandInHardware.Read().Elements("soundDevice").FirstOrDefault(d => (bool)d.Attribute("default"));
                return device == null ? Guid.Empty : new Guid((string)device.Attribute("guid"));
            }
        }
    }

    /// <summary>An opened sound device: opening fails unless the description says the device opens.</summary>
    public class Device : IDisposable
    {
        public Device() : this(DSoundHelper.DefaultPlaybackDevice)
        {
        }

        public Device(Guid driverGuid)
        {
            XElement device = StandInHardware.Read().Elements("soundDevice").FirstOrDefault(d => new Guid((string)d.Attribute("guid")) == driverGuid);
            if (device == null || !(bool)device.Attribute("opens"))
                throw new InvalidOperationException("The sound device " + driverGuid + " does not open.");
        }

        /// <summary>Closes the device; the stand-in holds nothing open.</summary>
        public void Dispose()
        {
        }
    }
}
