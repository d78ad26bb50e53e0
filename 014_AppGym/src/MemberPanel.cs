/*
 * Shows the desk's member list. With an empty search it lists everyone who holds a membership or a
 * pass, sorted by name; otherwise it lists up to 100 search matches. Each row shows initials,
 * name, membership description and a status chip. Clicking a row raises MemberChosen with the
 * status read again at that moment. Creating a new member rebuilds the list and raises Changed.
 * RebuildList must be called for the list to fill, because the constructor only sets the labels.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Gtk;
using Warehouse.AxisWidgets;
using Warehouse.Business;
using Warehouse.Business.Entities;
using Warehouse.Business.Resv;

namespace App.Gym
{
	/// <summary>
	/// The desk's members: those holding a membership or a pass, or those a search finds, each with
	/// their state; a row opens the member at the check-in desk; New member adds one.
	/// </summary>
	public sealed class MemberPanel : Box
	{
		private readonly Entry txtSearch;
		private readonly Label lblHeading;
		private readonly Label lblCount;
		private readonly Button btnNew;
		private readonly Box list;

		/// <summary>
		/// Raised only after a new member has actually been created.
		/// </summary>
		public event EventHandler Changed;

		/// <summary>A member picked from the list, with their state today.</summary>
		public event EventHandler<MemberStatus> MemberChosen;

		public MemberPanel () : base (Orientation.Vertical, 12)
		{
			MarginTop = MarginBottom = MarginStart = MarginEnd = 16;
			Box head = new Box (Orientation.Horizontal, 8);
			lblHeading = Styles.CreateLabel (Styles.MemberNameClass, string.Empty, 0f);
			lblHeading.Hexpand = true;
			head.Append (lblHeading);
			txtSearch = new Entry { Name = "txtMemberSearch", Hexpand = true };
			// The list is rebuilt on every keystroke.
			txtSearch.Changed += delegate { RebuildList (); };
			AxisKeyboard.Attach (txtSearch, 1.0);
			head.Append (txtSearch);
			btnNew = Styles.CreateButton (string.Empty, true, "btnNewMember", Icons.UserPlus);
			btnNew.Hexpand = false;
			btnNew.Clicked += delegate {
				// A null result means no member was created, so nothing is refreshed or raised.
				if (CheckInFlows.CreatePartner () == null)
					return;
				RebuildList ();
				Changed?.Invoke (this, EventArgs.Empty);
			};
			head.Append (btnNew);
			Append (head);
			lblCount = Styles.CreateLabel (Styles.HintClass, string.Empty, 0f);
			Append (lblCount);
			list = new Box (Orientation.Vertical, 6);
			ScrolledWindow scroll = AxisLayout.VerticalScroll (list, false);
			scroll.Vexpand = true;
			AxisLayout.Transparent (scroll);
			Append (scroll);
			UpdateLabels ();
		}

		/// <summary>The texts that follow the desk's mode (gym or spa).</summary>
		public void UpdateLabels ()
		{
			lblHeading.Text = MemberDisplay.MembersWord;
			txtSearch.PlaceholderText = Translator.GetString ("Search by name, phone, number or card...");
			Styles.SetButtonText (btnNew, Translator.GetString ("New member"));
		}

		public void RebuildList ()
		{
			// With no data provider, the list is left as it was.
			if (BusinessDomain.DataAccessProvider == null)
				return;
			string needle = txtSearch.Text.Trim ();
			List<Partner> partners;
			// A search returns at most 100 matches.
			if (needle.Length > 0)
				partners = GymService.FindMembers (needle, 100).ToList ();
			else {
				// The set combines the holders of memberships and passes, so someone with both
				// appears once.
				HashSet<long> ids = new HashSet<long> (Membership.GetAll ().Select (m => m.PartnerId).Concat (SessionPass.GetAll ().Select (p => p.PartnerId)));
				// Names are sorted by the current culture, ignoring case.
				partners = Partner.GetAll ().Where (p => ids.Contains (p.Id)).OrderBy (p => p.Name, StringComparer.CurrentCultureIgnoreCase).ToList ();
			}
			Styles.ClearChildren (list);
			// The count covers every partner found, even when fewer rows are drawn.
			lblCount.Text = string.Format (Translator.GetString ("{0} members"), partners.Count);
			if (partners.Count == 0) {
				list.Append (Styles.CreateLabel (Styles.HintClass, Translator.GetString (needle.Length > 0 ? "No member matches the search." : "No members yet."), 0.5f));
				return;
			}
			// At most 300 rows are drawn, so 450 holders show a count of 450 but only 300 rows.
			foreach (Partner partner in partners.Take (300))
				list.Append (Row (GymService.GetStatus (partner, DateTime.Today)));
		}

		private Widget Row (MemberStatus status)
		{
			Button button = new Button { Name = "btnMemberRow" };
			button.AddCssClass (Styles.IconButtonClass);
			Box row = new Box (Orientation.Horizontal, 12);
			row.AddCssClass (Styles.CARD_CSS);
			Label avatar = new Label (Styles.GetInitials (status.Partner.Name)) { Valign = Align.Center };
			avatar.AddCssClass (App.Strings.StringTable.GetString121 ());
			row.Append (avatar);
			Box info = new Box (Orientation.Vertical, 2) { Hexpand = true, Valign = Align.Center };
			info.Append (Styles.CreateLabel (Styles.MemberNameClass, status.Partner.Name, 0f));
			info.Append (Styles.CreateLabel (Styles.HintClass, MemberDisplay.GetMembershipDescription (status), 0f));
			row.Append (info);
			row.Append (Styles.CreateChip (MemberDisplay.GetStatusLabel (status.Kind), MemberDisplay.GetStatusStyle (status.Kind)));
			button.Child = row;
			// The status is read again at click time, so the handler sees any change since the row
			// was drawn.
			button.Clicked += delegate { MemberChosen?.Invoke (this, GymService.GetStatus (status.Partner, DateTime.Today)); };
			return button;
		}
	}
}
