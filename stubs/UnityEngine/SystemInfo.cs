// Stand-in for the engine's SystemInfo: the machine's own figures where .NET has them, fixed values for the absent graphics device.
using System;
using System.Runtime.InteropServices;

namespace UnityEngine
{
	public static class SystemInfo
	{
		public static string operatingSystem = RuntimeInformation.OSDescription;
		public static int processorCount = Environment.ProcessorCount;
		/// <summary>
		/// Gives the process architecture's name, such as X64, where the engine gives the
		/// processor's own name.
		/// </summary>
		public static string processorType = RuntimeInformation.ProcessArchitecture.ToString();
		public static int systemMemorySize = (int)( GC.GetGCMemoryInfo().TotalAvailableMemoryBytes / ( 1024 * 1024 ) );

		public static int graphicsDeviceID = 0;
		public static string graphicsDeviceName = "None";
		public static string graphicsDeviceVendor = "None";
		public static int graphicsDeviceVendorID = 0;
		public static string graphicsDeviceVersion = "None";
		public static int graphicsMemorySize = 0;
		public static int graphicsPixelFillrate = -1;
		public static int graphicsShaderLevel = 30;
		public static bool supportsImageEffects = true;
		public static bool supportsRenderTextures = true;
		public static bool supportsShadows = false;
		public static bool supportsVertexPrograms = true;
	}
}
