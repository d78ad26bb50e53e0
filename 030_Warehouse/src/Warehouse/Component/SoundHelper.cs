using System.ComponentModel;
using System.Diagnostics;
using System.IO;

namespace Warehouse.Component
{
	/// <summary>Plays short notification sounds through the system's sound player.</summary>
	public static class SoundHelper
	{
		/// <summary>Plays the sound file without waiting; nothing happens when the file or a player is missing.</summary>
		public static void Play (string path)
		{
			if (!File.Exists (path))
				return;
			foreach (string player in new [] { "paplay", "aplay" }) {
				try {
					Process.Start (new ProcessStartInfo (player, $"\"{path}\"") { UseShellExecute = false, RedirectStandardError = true });
					return;
				} catch (Win32Exception) {
				}
			}
		}
	}
}
