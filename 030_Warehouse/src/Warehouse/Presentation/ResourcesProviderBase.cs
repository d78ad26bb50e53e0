using System.Diagnostics;
using System.IO;
using System.Reflection;
using Warehouse.Data;

namespace Warehouse.Presentation
{
	/// <summary>
	/// Finds the program's images and help: the images are embedded resources of the provider's
	/// assembly, named by <see cref="GetResourceName"/>; the help pages are files
	/// "help/&lt;product&gt;/&lt;culture&gt;/&lt;window&gt;.html" beside the program.
	/// </summary>
	public abstract class ResourcesProviderBase
	{
		/// <summary>The name of the embedded resource that holds the resource.</summary>
		public abstract string GetResourceName (string resource);

		/// <summary>Opens the help page of the window.</summary>
		public abstract void ShowWindowHelp (string windowName);

		public Stream GetResourceStream (string resource)
		{
			return GetType ().Assembly.GetManifestResourceStream (GetResourceName (resource));
		}

		/// <summary>Opens the help page of the window in the culture; false when there is none.</summary>
		protected bool TryShowHelpFile (string product, string culture, string windowName)
		{
			string file = Path.Combine (StoragePaths.AppFolder, "help", product, culture, windowName + ".html");
			if (!File.Exists (file))
				return false;
			Process.Start (new ProcessStartInfo (file) { UseShellExecute = true });
			return true;
		}
	}
}
