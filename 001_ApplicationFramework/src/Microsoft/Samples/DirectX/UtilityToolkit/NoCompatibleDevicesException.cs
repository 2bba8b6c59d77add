using System;

namespace Microsoft.Samples.DirectX.UtilityToolkit
{
    // <summary> 
    //         No compatible devices exist exception thrown when one of the Graphics class' startup
    //         funcitons fails 
    //     </summary>
    public class NoCompatibleDevicesException : DirectXSampleException
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        public NoCompatibleDevicesException() : base("Could not find any compatible Direct3D devices.") {}

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="inner">Inner exception to rethrow.</param>
        public NoCompatibleDevicesException(Exception inner) : base("Could not find any compatible Direct3D devices.", inner) {}
    }
}
