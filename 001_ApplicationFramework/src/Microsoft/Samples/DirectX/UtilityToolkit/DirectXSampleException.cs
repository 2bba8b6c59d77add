using System;

namespace Microsoft.Samples.DirectX.UtilityToolkit
{
    /// <summary>
    /// Root exception for DirectX samples. Child classes throw exceptions of this type.
    /// </summary>
    public class DirectXSampleException : ApplicationException
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="message">User readable message.</param>
        public DirectXSampleException(string message) : base(message) {}

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="message">User readable message.</param>
        /// <param name="inner">Inner exception to rethrow.</param>
        public DirectXSampleException(string message, Exception inner) : base(message, inner) {}
    }
}
