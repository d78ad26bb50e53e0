using System;
using System.Linq;
using Gtk;
using ValtaTro.Addins;
using Warehouse.Business;

namespace Warehouse.Presentation.Dialogs
{
	/// <summary>
	/// The program's settings: a tab for each settings page add-in, lowest priority first. OK saves
	/// every page and the configuration; a page that refuses stays in front.
	/// </summary>
	public class SettingsDialog : DialogBase
	{
		public const string PagesPath = "/Warehouse/Presentation/Settings";

		private Dialog dlgSettings;
		private Notebook nbkPages;
		private SettingsPage [] pages;

		public SettingsDialog ()
		{
			Initialize ();
		}

		public override Dialog DialogControl => dlgSettings;

		protected override void InitializeForm ()
		{
			dlgSettings = new Dialog { Title = Translator.GetString ("Settings"), DefaultWidth = 720, DefaultHeight = 520 };
			nbkPages = new Notebook { Vexpand = true, MarginTop = 6, MarginStart = 6, MarginEnd = 6 };
			// Pages of their own: the dialog's end destroys the pages it showed.
			pages = AddinManager.GetExtensionNodes (PagesPath).OfType<TypeExtensionNode> ().Select (NewPage).Where (p => p != null).OrderBy (p => p.Priority).ToArray ();
			foreach (SettingsPage page in pages) {
				page.LoadSettings ();
				page.Show ();
				// A page taller than the screen scrolls, so the dialog's buttons stay on it.
				nbkPages.AppendPage (new ScrolledWindow { Child = page, HscrollbarPolicy = PolicyType.Never, PropagateNaturalHeight = true, MaxContentHeight = 560 }, page.PageLabel);
			}

			Box buttons = new Box (Orientation.Horizontal, 6) { Halign = Align.End, MarginTop = 12, MarginBottom = 12, MarginEnd = 12 };
			Button btnOk = new Button { Label = Translator.GetString ("OK") };
			btnOk.Clicked += (o, e) => Save ();
			Button btnCancel = new Button { Label = Translator.GetString ("Cancel") };
			btnCancel.Clicked += (o, e) => dlgSettings.Respond (ResponseType.Cancel);
			buttons.Append (btnCancel);
			buttons.Append (btnOk);

			dlgSettings.ContentArea.Append (nbkPages);
			dlgSettings.ContentArea.Append (buttons);
			base.InitializeForm ();
		}

		private static SettingsPage NewPage (TypeExtensionNode node)
		{
			try {
				return node.CreateInstance () as SettingsPage;
			} catch (Exception ex) {
				// A page that fails to start leaves the others working.
				ErrorHandling.LogException (ex);
				return null;
			}
		}

		private void Save ()
		{
			for (int i = 0; i < pages.Length; i++)
				if (!pages [i].SaveSettings ()) {
					nbkPages.CurrentPage = i;
					return;
				}
			BusinessDomain.AppConfiguration.Save ();
			dlgSettings.Respond (ResponseType.Ok);
		}
	}
}
