// Stands in for Unity's UnityEngine.SystemInfo: read off this machine (which has no graphics device).
using System;

namespace UnityEngine
{
	public static class SystemInfo
	{
		// Megabytes of memory this process may use.
		public static int systemMemorySize
		{
			get { return (int)(GC.GetGCMemoryInfo().TotalAvailableMemoryBytes / (1024 * 1024)); }
		}

		// No graphics device here, so no texture size is supported.
		public static int maxTextureSize { get { return 0; } }
	}
}
