using System.Collections.Generic;

namespace Warehouse.Component
{
	/// <summary>
	/// Which parts of the main window show while a page is current (<see cref="Presentation.WbpBase.ViewProfile"/>).
	/// </summary>
	public class ViewProfile
	{
		private static readonly Dictionary<string, ViewProfile> saved = new Dictionary<string, ViewProfile> ();

		public string Name { get; set; }
		public bool ShowToolbar { get; set; } = true;
		public bool ShowTabs { get; set; } = true;
		public bool ShowStatusBar { get; set; } = true;
		public bool ShowFullScreen { get; set; }

		/// <summary>The profile saved under name, or null.</summary>
		public static ViewProfile GetByName (string name)
		{
			lock (saved)
				return name != null && saved.TryGetValue (name, out ViewProfile profile) ? profile : null;
		}

		public void Save ()
		{
			lock (saved)
				saved [Name] = this;
		}
	}
}
