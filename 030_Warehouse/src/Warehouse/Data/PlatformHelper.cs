/*
 * Reports which kind of operating system the program runs on.
 */
using System;

namespace Warehouse.Data
{
	public enum PlatformTypes
	{
		Windows,
		Linux,
		MacOS,
		MacOs = MacOS,
		Android
	}

	public static class PlatformHelper
	{
		/// <summary>
		/// A system that matches none of the first three checks counts as Linux.
		/// </summary>
		public static PlatformTypes Platform =>
			OperatingSystem.IsWindows () ? PlatformTypes.Windows :
			OperatingSystem.IsAndroid () ? PlatformTypes.Android :
			OperatingSystem.IsMacOS () ? PlatformTypes.MacOS : PlatformTypes.Linux;
	}
}
