using System;

namespace Microsoft.Samples.DirectX.UtilityToolkit
{
    // <summary> 
    //         Exception thrown when an incorrect version of Direct3D is used. This exception
    //         can also be thrown if D3D's debug runtime is missing. 
    //     </summary>
    public class NoDirect3DException : DirectXSampleException
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        public NoDirect3DException() : base("Could not initialize Direct3D. You may want to check that the latest version of DirectX is correctly installed on your system.") {}

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="inner">Inner exception to rethrow.</param>
        public NoDirect3DException(Exception inner) : base("Could not initialize Direct3D. You may want to check that the latest version of DirectX is correctly installed on your system.", inner) {}
    }
}
