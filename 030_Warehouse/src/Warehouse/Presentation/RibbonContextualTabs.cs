using System;
using System.Collections.Generic;
using Gtk;
using Warehouse.Business.Operations;

namespace Warehouse.Presentation
{
	/// <summary>An action of a page's ribbon: its caption, icon, what it does on the page, and when it is enabled or checked.</summary>
	public class RibbonCommand
	{
		private readonly Action<WbpBase> run;

		public RibbonCommand (Func<string> caption, string icon, Action<WbpBase> run)
		{
			Caption = caption;
			Icon = icon;
			this.run = run;
		}

		public Func<string> Caption { get; }

		public string Icon { get; }

		/// <summary>The name of the command's widget.</summary>
		public string Name { get; set; }

		/// <summary>Shown as a large button.</summary>
		public bool Large { get; set; }

		/// <summary>Null: always enabled.</summary>
		public Func<WbpBase, bool> Enabled { get; set; }

		/// <summary>Null: the command is no toggle.</summary>
		public Func<WbpBase, bool> Checked { get; set; }

		/// <summary>The commands of the command's drop-down, if it has one.</summary>
		public List<RibbonCommand> Items { get; set; }

		public void Run (WbpBase page) => run?.Invoke (page);

		public bool IsEnabled (WbpBase page) => Enabled == null || Enabled (page);

		public bool IsChecked (WbpBase page) => Checked != null && Checked (page);
	}

	/// <summary>A captioned group of commands on a tab of a page's ribbon.</summary>
	public class RibbonContextGroup
	{
		public RibbonContextGroup (Func<string> caption, RibbonCommand [] commands)
		{
			Caption = caption;
			Commands = commands;
		}

		public Func<string> Caption { get; }

		public RibbonCommand [] Commands { get; }

		/// <summary>The caption of the tab the group is on.</summary>
		public Func<string> Tab { get; set; }
	}

	/// <summary>
	/// The ribbon groups each kind of page brings. The main window shows a menu, no ribbon: a page draws its
	/// groups itself (as a strip) and refreshes that strip, so <see cref="Update"/> has no ribbon to refresh.
	/// </summary>
	public static class RibbonContextualTabs
	{
		private static readonly Dictionary<Type, RibbonContextGroup []> groups = new Dictionary<Type, RibbonContextGroup []> ();

		public static void Register (Type pageType, RibbonContextGroup [] pageGroups)
		{
			groups [pageType] = pageGroups;
		}

		public static void Update ()
		{
		}
	}
}
