/*
 * Lists the sold passes as a scrolling column of cards and lets the desk take a session off any
 * pass valid today. ReloadPasses rebuilds the whole list from SessionPass.GetAll whenever the
 * checkbox is toggled or a session is used. Row builds each card. A used session also raises
 * Changed, so the owner can refresh whatever depends on passes.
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
	/// The passes sold (day passes and packs of sessions), those with sessions left first: whose,
	/// what is left and until when; Use a session takes one from a valid pass.
	/// </summary>
	public sealed class PassListPanel : Box
	{
		private readonly CheckButton chkSpent;
		private readonly Label lblCount;
		private readonly Box list;

		public event EventHandler Changed;

		public PassListPanel () : base (Orientation.Vertical, 12)
		{
			MarginTop = MarginBottom = MarginStart = MarginEnd = 16;
			chkSpent = new CheckButton { Name = "chkSpentPasses", Label = Translator.GetString ("Show used up and expired passes") };
			// Toggling rebuilds the list at once, so the filter in ReloadPasses always matches the
			// box.
			chkSpent.Toggled += delegate { ReloadPasses (); };
			Append (chkSpent);
			lblCount = Styles.CreateLabel (Styles.HintClass, string.Empty, 0f);
			Append (lblCount);
			list = new Box (Orientation.Vertical, 6);
			ScrolledWindow scroll = AxisLayout.VerticalScroll (list, false);
			scroll.Vexpand = true;
			AxisLayout.Transparent (scroll);
			Append (scroll);
		}

		public void ReloadPasses ()
		{
			if (BusinessDomain.DataAccessProvider == null)
				return;
			// Unless the box is ticked, only passes valid today are kept. The sort puts valid
			// passes first (true orders after false, hence descending) and the latest purchase
			// first within each group.
			List<SessionPass> passes = SessionPass.GetAll ().Where (p => chkSpent.Active || p.IsValidOn (DateTime.Today))
				.OrderByDescending (p => p.IsValidOn (DateTime.Today)).ThenByDescending (p => p.PurchasedAt).ToList ();
			Styles.ClearChildren (list);
			// The count covers every matching pass, but at most 300 rows are built: with 450
			// matching passes the label says 450 and the list shows 300.
			lblCount.Text = string.Format (Translator.GetString ("{0} passes"), passes.Count);
			if (passes.Count == 0) {
				list.Append (Styles.CreateLabel (Styles.HintClass, Translator.GetString ("No passes to show."), 0.5f));
				return;
			}
			foreach (SessionPass pass in passes.Take (300))
				list.Append (Row (pass));
		}

		private Widget Row (SessionPass pass)
		{
			Partner partner = Partner.Cache.GetById (pass.PartnerId);
			Box row = new Box (Orientation.Horizontal, 12);
			row.AddCssClass (Styles.CARD_CSS);
			Box info = new Box (Orientation.Vertical, 2) { Hexpand = true, Valign = Align.Center };
			info.Append (Styles.CreateLabel (Styles.MemberNameClass, partner?.Name ?? string.Empty, 0f));
			info.Append (Styles.CreateLabel (Styles.HintClass, MemberDisplay.GetPassDescription (pass), 0f));
			row.Append (info);
			bool valid = pass.IsValidOn (DateTime.Today);
			row.Append (Styles.CreateChip (string.Format (Translator.GetString ("{0} of {1} left"), pass.Remaining, pass.TotalSessions),
				MemberDisplay.GetStatusStyle (valid ? MemberStatusKind.Pass : MemberStatusKind.Overdue)));
			// The button appears only for a pass valid today whose partner the cache knows,
			// because UsePass is handed that partner.
			if (valid && partner != null) {
				Button use = Styles.CreateButton (Translator.GetString ("Use a session"), false, "btnUsePass", Icons.Minus);
				use.Hexpand = false;
				use.Clicked += delegate {
					// If UsePass returns false, the list and listeners are left untouched. On
					// success the list is rebuilt, so the remaining count changes, and then
					// Changed fires.
					if (!CheckInFlows.UsePass (new MemberStatus { Partner = partner, Pass = pass, Kind = MemberStatusKind.Pass, MayEnter = true }))
						return;
					ReloadPasses ();
					Changed?.Invoke (this, EventArgs.Empty);
				};
				row.Append (use);
			}
			return row;
		}
	}
}
