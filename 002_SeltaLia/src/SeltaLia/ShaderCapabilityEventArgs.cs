/*
 * Event data carrying one shader version, given unchanged by the constructor.
 */
using System;

namespace SeltaLia
{
	public class ShaderCapabilityEventArgs : EventArgs
	{
		public System.Version ExistingShaderVersion;

		public ShaderCapabilityEventArgs(System.Version existingVersion)
		{
			// Stored as given, with no null check.
			ExistingShaderVersion = existingVersion;
		}
	}
}
