/*
 * Drives the lists and editors for items, groups, partners, locations and users through their
 * widgets. Each dialog run is started without waiting for it to finish, and the test then waits
 * until the expected window is on top. Helpers find widgets by name in the top window, click a
 * button that opens a dialog, answer the top dialog, make a record through a list's New editor,
 * and wrap a list run. A wrapped run is closed with OK, and its Run has returned before the test
 * checks the database. Every step waits for DialogBase.TopWindow to change before the next, since
 * each dialog opened replaces the one on top.
 */
using System.Globalization;
using System.Linq;
using Gtk;
using Warehouse.Business;
using Warehouse.Business.Entities;
using Warehouse.Presentation.Dialogs;
using Xunit;

namespace ValtaTro.Tests.Presentation
{
	/// <summary>The lists and editors of items, their groups, partners, locations and users, driven as a user does.</summary>
	public class ChooseEditTests : DatabaseTest
	{
		/// <summary>
		/// Looks only among the widgets under the window on top, so a widget with the same name in
		/// a dialog underneath is not found. First throws when no widget of that type has the name.
		/// </summary>
		private static T Find<T> (string name) where T : Widget
		{
			return Gui.Descendants (DialogBase.TopWindow).OfType<T> ().First (w => w.Name == name);
		}

		/// <summary>Clicks the button of the dialog on top and waits for the dialog it opens.</summary>
		private static void Open (string button)
		{
			// The window on top is read before the click, so the wait below ends only once another
			// window has taken its place. The click is started, not run to its end, since the
			// dialog it opens may not return until it is answered.
			Window before = Gui.Get (() => DialogBase.TopWindow);
			Gui.Start (() => Find<Button> (button).Click ());
			Gui.WaitFor (() => DialogBase.TopWindow != before);
		}

		private static void Answer (ResponseType response)
		{
			// Throws an InvalidCastException when the window on top is not a Dialog.
			Gui.Run (() => ((Dialog) DialogBase.TopWindow).Respond (response));
		}

		/// <summary>Runs the list, does what is given on it and closes it with OK.</summary>
		private static void Use<T, TGroup> (ChooseEdit<T, TGroup> dialog, System.Action steps) where T : class
		{
			// The response stays null until Run returns, so the final wait ends only after the
			// list has closed.
			DialogResponse? response = null;
			Gui.Start (() => response = dialog.Run ());
			Gui.WaitFor (() => DialogBase.TopWindow == dialog.DialogControl);
			// The steps run with the list on top and must leave it on top again, since the OK
			// answer below goes to whatever window is on top.
			steps ();
			Answer (ResponseType.Ok);
			Gui.WaitFor (() => response != null);
		}

		/// <summary>Clicks New on the list on top, fills the editor's fields and clicks its OK.</summary>
		private static void MakeNew (params (string field, string text) [] fields)
		{
			Window list = Gui.Get (() => DialogBase.TopWindow);
			Open ("btnNew");
			Gui.Run (() => {
				// A field whose name starts with cbo is a combo box chosen by its id string, such
				// as a group id or a numeric user level. Any other field is an entry given the
				// text.
				foreach (var (field, text) in fields)
					if (field.StartsWith ("cbo"))
						Find<ComboBoxText> (field).ActiveId = text;
					else
						Find<Entry> (field).Text = text;
				Find<Button> ("btnOK").Click ();
			});
			// Returns only when the list is on top again, meaning the editor's OK has been
			// accepted and the editor has closed.
			Gui.WaitFor (() => DialogBase.TopWindow == list);
		}

		[Fact]
		public void AnItemMadeInTheListIsListedAndDeleteRemovesIt ()
		{
			ChooseEditItem dialog = Gui.Get (() => new ChooseEditItem (true));
			DialogResponse? response = null;
			Gui.Start (() => response = dialog.Run ());
			Gui.WaitFor (() => DialogBase.TopWindow == dialog.DialogControl);

			Open ("btnNew");
			Gui.Run (() => {
				Find<Entry> ("txtName").Text = "Coffee";
				// The price is entered as an expression: 2*1.25 is stored as 2.5, as the assertion
				// below checks.
				Find<Entry> ("txtPriceOut").Text = "2*1.25";
				Find<Button> ("btnOK").Click ();
			});
			Gui.WaitFor (() => DialogBase.TopWindow == dialog.DialogControl);
			// The item just made is the single selected row, which supplies its Id.
			Item made = Gui.Get (() => dialog.SelectedItems.Single ());
			Assert.Equal (("Coffee", 2.5), (Item.GetById (made.Id).Name, Item.GetById (made.Id).PriceOut));

			// Delete asks first; Yes removes the item and returns to the list, whose selection is
			// then empty.
			Open ("btnDelete");
			Answer (ResponseType.Yes);
			Gui.WaitFor (() => DialogBase.TopWindow == dialog.DialogControl);
			Answer (ResponseType.Ok);
			Gui.WaitFor (() => response != null);

			Assert.Empty (Gui.Get (() => dialog.SelectedItems));
			Assert.DoesNotContain (Item.GetAll (), i => i.Id == made.Id);
			Gui.Run (dialog.Dispose);
		}

		[Fact]
		public void AnEditorWithoutANameRefusesOkAndSavesNothing ()
		{
			EditNewItem editor = Gui.Get (() => new EditNewItem (null));
			ResponseType? response = null;
			Gui.Start (() => response = editor.Run ());
			Gui.WaitFor (() => DialogBase.TopWindow == editor.DialogControl);

			// With the name empty, OK opens a message instead of closing the editor. Once the
			// message is answered the editor is on top again, and Cancel closes it.
			Open ("btnOK");
			Answer (ResponseType.Ok);
			Gui.WaitFor (() => DialogBase.TopWindow == editor.DialogControl);
			Answer (ResponseType.Cancel);
			Gui.WaitFor (() => response != null);

			Assert.Empty (Item.GetAll ());
			Gui.Run (editor.Dispose);
		}

		[Fact]
		public void ANewPartnerGoesInTheGroupGivenAndTheCallerSavesIt ()
		{
			PartnersGroup vip = new PartnersGroup { Name = "VIP" }.CommitChanges ();
			// The editor gets a partner with only its card number set, plus the id of the group to
			// put it in.
			EditNewPartner editor = Gui.Get (() => new EditNewPartner (new Partner { CardNumber = "C-1" }, vip.Id, false));
			ResponseType? response = null;
			Gui.Start (() => response = editor.Run ());
			Gui.WaitFor (() => DialogBase.TopWindow == editor.DialogControl);
			Gui.Run (() => {
				Find<Entry> ("txtName").Text = "Anna";
				Find<Button> ("btnOK").Click ();
			});
			Gui.WaitFor (() => response != null);

			// Closing the editor with OK stores nothing: the partner is found by card only after
			// the caller commits what GetPartner returns.
			Assert.Null (Partner.GetByCard ("C-1"));
			editor.GetPartner ().CommitChanges ();
			Partner saved = Partner.GetByCard ("C-1");
			Assert.Equal (("Anna", vip.Id), (saved.Name, saved.GroupId));
			Gui.Run (editor.Dispose);
		}

		[Fact]
		public void TheLocationOfTheIdGivenIsTheOneSelected ()
		{
			Location bar = new Location { Name = "Bar" }.CommitChanges ();
			new Location { Name = "Terrace" }.CommitChanges ();

			// Passing an id selects that location as soon as the list is built, without running
			// it.
			ChooseEditLocation dialog = Gui.Get (() => new ChooseEditLocation (true, bar.Id));

			Assert.Equal (bar.Id, Gui.Get (() => dialog.SelectedItems.Single ().Id));
			Gui.Run (dialog.Dispose);
		}

		[Fact]
		public void AGroupMadeFromTheItemListTakesItemsAndTheListShowsItsOwn ()
		{
			// Bread has no group, so it must not be listed once the group Drinks is chosen.
			new Item { Name = "Bread" }.CommitChanges ();
			ChooseEditItem dialog = Gui.Get (() => new ChooseEditItem (false));
			string [] shown = null;
			Use (dialog, () => {
				Window list = Gui.Get (() => DialogBase.TopWindow);
				// The group list opens over the item list; the new group is made there and chosen
				// with OK.
				Open ("btnItemsGroups");
				MakeNew (("txtCode", "002"), ("txtName", "Drinks"));
				// The group made is the one selected: OK picks it, and the list shows its items.
				Answer (ResponseType.Ok);
				Gui.WaitFor (() => DialogBase.TopWindow == list);
				// The combo box takes the group's id as invariant-culture text, so the new group
				// is looked up by its code.
				string drinks = ItemsGroup.GetByCode ("002").Id.ToString (CultureInfo.InvariantCulture);
				MakeNew (("txtName", "Tea"), ("cboGroup", drinks));
				shown = Gui.Get (() => {
					var rows = Find<Warehouse.Component.ListView.ListView> ("grid").Model;
					// Reads the names of the rows the grid shows, in order, casting each row to
					// Item.
					return Enumerable.Range (0, rows.Count).Select (i => ((Item) rows [i]).Name).ToArray ();
				});
			});

			Assert.Equal (new [] { "Tea" }, shown);
			Assert.Equal ("Drinks", Item.GetByName ("Tea").GroupName);
			Gui.Run (dialog.Dispose);
		}

		[Fact]
		public void AGroupThatStillHoldsItemsIsNotDeleted ()
		{
			ItemsGroup drinks = new ItemsGroup { Code = "002", Name = "Drinks" }.CommitChanges ();
			new Item { Name = "Cola", GroupId = drinks.Id }.CommitChanges ();
			// The list opens with Drinks selected, so Delete acts on it.
			ChooseEditItemsGroup dialog = Gui.Get (() => new ChooseEditItemsGroup (drinks.Id));
			Use (dialog, () => {
				Window list = Gui.Get (() => DialogBase.TopWindow);
				Open ("btnDelete");
				Window question = Gui.Get (() => DialogBase.TopWindow);
				Answer (ResponseType.Yes);
				// The message saying why, then the list again.
				Gui.WaitFor (() => DialogBase.TopWindow != question && DialogBase.TopWindow != list);
				Answer (ResponseType.Ok);
				Gui.WaitFor (() => DialogBase.TopWindow == list);
			});

			// With ?. a failed lookup gives null, which fails the assertion instead of throwing.
			Assert.Equal ("Drinks", ItemsGroup.GetById (drinks.Id)?.Name);
			Gui.Run (dialog.Dispose);
		}

		[Fact]
		public void NewGroupProposesTheNextThreeDigitCodeAndRefusesAShorterOne ()
		{
			ChooseEditItemsGroup dialog = Gui.Get (() => new ChooseEditItemsGroup (null));
			string proposed = null;
			Use (dialog, () => {
				Window list = Gui.Get (() => DialogBase.TopWindow);
				Open ("btnNew");
				Window editor = Gui.Get (() => DialogBase.TopWindow);
				// The proposed code is read as the editor opens, before the test replaces it.
				proposed = Gui.Get (() => Find<Entry> ("txtCode").Text);
				Gui.Run (() => {
					// A one-digit code is shorter than the three digits proposed. OK on it brings
					// a message and the editor stays open.
					Find<Entry> ("txtCode").Text = "2";
					Find<Entry> ("txtName").Text = "Drinks";
				});
				Open ("btnOK");
				Answer (ResponseType.Ok);
				Gui.WaitFor (() => DialogBase.TopWindow == editor);
				Answer (ResponseType.Cancel);
				Gui.WaitFor (() => DialogBase.TopWindow == list);
			});

			Assert.Equal ("002", proposed);
			// Cancel closed the editor without saving, so no group of that name exists.
			Assert.Null (ItemsGroup.GetByName ("Drinks"));
			Gui.Run (dialog.Dispose);
		}

		[Fact]
		public void AUserMadeInTheUsersListLogsInWithItsPasswordAndLevel ()
		{
			ChooseEditUser dialog = Gui.Get (() => new ChooseEditUser ());
			// The user level combo box is chosen by the numeric value of Supervisor, written as
			// invariant text.
			Use (dialog, () => MakeNew (("txtName", "Maria"), ("txtPassword", "1234"),
				("cboUserLevel", ((long) UserAccessLevel.Supervisor).ToString (CultureInfo.InvariantCulture))));

			// An empty password is refused, which shows the password typed in the editor was
			// saved.
			Assert.False (BusinessDomain.LoginUser ("Maria", string.Empty));
			Assert.True (BusinessDomain.LoginUser ("Maria", "1234"));
			Assert.Equal (UserAccessLevel.Supervisor, BusinessDomain.LoggedUser.UserLevel);
			Gui.Run (dialog.Dispose);
		}

		[Fact]
		public void ALocationMadeWithNewTakesTheDefaultCurrency ()
		{
			ChooseEditLocation dialog = Gui.Get (() => new ChooseEditLocation ());
			Use (dialog, () => MakeNew (("txtName", "Bar")));

			// No currency was chosen in the editor, so the location takes the default one.
			Assert.Equal (Currency.Default.Id, Location.GetByName ("Bar").CurrencyId);
			Gui.Run (dialog.Dispose);
		}
	}
}
