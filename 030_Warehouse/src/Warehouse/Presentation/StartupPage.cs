using System;

namespace Warehouse.Presentation
{
	/// <summary>
	/// A page the work book can open at start ("/Warehouse/Presentation/WorkBook"): the one whose
	/// page class the configuration's StartupPageClass names, which the set-up purpose chooses.
	/// </summary>
	public class StartupPage
	{
		public StartupPage (string title, Type pageType)
		{
			Title = title;
			PageType = pageType;
		}

		public string Title { get; }

		/// <summary>The page's class, a <see cref="WbpBase"/> with a constructor without arguments.</summary>
		public Type PageType { get; }
	}
}
