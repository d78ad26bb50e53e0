/*
 * Shows every locker resource as a clickable tile in a flow grid, with a count line and a detail
 * column for the selected locker. Reload pulls the locker list and the taken map from GymService,
 * rebuilds every tile and then calls ShowDetail. Tile clicks only change selectedId and redraw the
 * detail column. Assigning, releasing, creating or deactivating goes through LockerActions or
 * BookingDialogs, and a success ends in RefreshAndNotify, which reloads and raises Changed. Reload
 * and ShowDetail share the lockers, taken, tiles and selectedId fields, so ShowDetail relies on
 * Reload having filled them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Gtk;
using App.Strings;
using Warehouse.Business;
using Warehouse.Business.Entities;
using Warehouse.Business.Resv;
using Warehouse.AxisWidgets;
using Warehouse.Presentation.Dialogs;

namespace App.Gym
{
	/// <summary>
	/// The administration panel for lockers: every locker resource drawn as a tile,
	/// marked free or taken with the holder's name underneath, and a detail panel on
	/// the right for the selected locker with the actions that apply to it.
	/// </summary>
	public sealed class LockerPanel : Box
	{
		private readonly Label lblCount;
		private readonly FlowBox flow;
		private readonly Box detail;
		/// <summary>
		/// Maps a locker id to its tile button, rebuilt by each Reload, so ShowDetail can move the
		/// highlight without rebuilding the grid.
		/// </summary>
		private readonly Dictionary<long,Button> tiles;
		private List<Resource> lockers;
		/// <summary>
		/// Maps a locker resource id to the booking holding it; a locker with no entry counts as
		/// free everywhere in the panel.
		/// </summary>
		private Dictionary<long,Booking> taken;
		/// <summary>
		/// Zero means no selection; Reload resets it to zero when the selected locker disappears
		/// from the grid.
		/// </summary>
		private long selectedId;

		/// <summary>
		/// Raised after a change made from this panel succeeds, so other views can refresh.
		/// </summary>
		public event EventHandler Changed;

		public LockerPanel () : base (Orientation.Vertical, 12)
		{
			tiles = new Dictionary<long,Button> ();
			lockers = new List<Resource> ();
			taken = new Dictionary<long,Booking> ();

			MarginTop = MarginBottom = MarginStart = MarginEnd = 16;

			Box toolbar = new Box (Orientation.Horizontal, 8);
			lblCount = Styles.CreateLabel (StringTable.GetString53 (), string.Empty);
			lblCount.Hexpand = true;
			lblCount.Valign = Align.Center;
			toolbar.Append (lblCount);
			Button assign = Styles.CreateButton (Translator.GetString (StringTable.GetString162 ()), true, StringTable.GetString345 (), StringTable.GetString164 ());
			assign.Hexpand = false;
			assign.Clicked += delegate {
				// GetSelectedFreeLocker yields null when nothing is selected or the selection is
				// taken, and that null is passed on as the locker.
				if (LockerActions.CanBookResource (GetSelectedFreeLocker ()))
					RefreshAndNotify ();
			};
			toolbar.Append (assign);
			Button create = Styles.CreateButton (Translator.GetString (StringTable.GetString346 ()), false, StringTable.GetString347 (), StringTable.GetString60 ());
			create.Hexpand = false;
			create.Clicked += delegate {
				// Reloads only when at least one resource was created.
				if (BookingDialogs.CreateResources () > 0)
					RefreshAndNotify ();
			};
			toolbar.Append (create);
			Append (toolbar);

			Box content = new Box (Orientation.Horizontal, 16);
			content.Vexpand = true;
			flow = new FlowBox {
				SelectionMode = SelectionMode.None,
				MinChildrenPerLine = 2,
				MaxChildrenPerLine = 12,
				ColumnSpacing = 8,
				RowSpacing = 8,
				Homogeneous = true,
				Halign = Align.Start,
				Valign = Align.Start
			};
			ScrolledWindow scroll = AxisLayout.VerticalScroll (flow, false);
			scroll.Hexpand = true;
			scroll.Vexpand = true;
			AxisLayout.Transparent (scroll);
			content.Append (scroll);
			detail = Styles.CreateColumn (null);
			detail.SetSizeRequest (300, -1);
			detail.Valign = Align.Start;
			content.Append (detail);
			Append (content);

			// Runs last because Reload writes to lblCount, flow and detail, which must exist by
			// then.
			Reload ();
		}

		private void RefreshAndNotify ()
		{
			Reload ();
			// Raised after the reload, so listeners querying the panel see the new state.
			if (Changed != null)
				Changed (this, EventArgs.Empty);
		}

		private Resource GetSelectedFreeLocker ()
		{
			Resource locker = lockers.FirstOrDefault (delegate (Resource r) { return r.Id == selectedId; });
			if (locker == null || taken.ContainsKey (locker.Id))
				return null;
			return locker;
		}

		public void Reload ()
		{
			// On a failed load both collections become empty, so the grid shows the empty message
			// instead of stale tiles; the error is only logged.
			try {
				lockers = GymService.GetLockers (false);
				taken = GymService.GetLockerAssignments ();
			} catch (Exception ex) {
				ErrorHandling.LogException (ex, Warehouse.Business.ErrorSeverity.Error);
				lockers = new List<Resource> ();
				taken = new Dictionary<long,Booking> ();
			}
			// Counts only listed lockers found in taken, so bookings on ids outside the list are
			// ignored. With 10 lockers and 3 of them taken, the count line gets 10, 3 and 7.
			int takenCount = lockers.Count (delegate (Resource r) { return taken.ContainsKey (r.Id); });
			lblCount.Text = string.Format (Translator.GetString (StringTable.GetString348 ()), lockers.Count, takenCount, lockers.Count - takenCount);

			Widget child;
			// Removes children one at a time from the front until the grid is empty; tiles is
			// cleared too so no stale button keeps a highlight.
			while ((child = flow.FirstChild) != null)
				flow.Remove (child);
			tiles.Clear ();

			if (lockers.Count == 0) {
				flow.Append (Styles.CreateLabel (StringTable.GetString53 (), Translator.GetString (StringTable.GetString349 ()), 0.5f));
			} else {
				foreach (Resource locker in lockers) {
					// Each Clicked handler closes over its own copy, so it selects the locker it
					// was built for.
					Resource captured = locker;
					Booking booking;
					bool isTaken = taken.TryGetValue (locker.Id, out booking);
					// Holder is null when the partner is not in the cache; the label then falls
					// back to a placeholder string.
					Partner holder = isTaken ? Partner.Cache.GetById (booking.PartnerId) : null;
					Button tile = new Button { Name = StringTable.GetString350 () };
					tile.AddCssClass (StringTable.GetString351 ());
					tile.AddCssClass (isTaken ? StringTable.GetString353 () : StringTable.GetString352 ());
					Box vbox = new Box (Orientation.Vertical, 2);
					vbox.Halign = Align.Center;
					vbox.Valign = Align.Center;
					vbox.Append (Styles.CreateLabel (StringTable.GetString354 (), locker.Name, 0.5f));
					Label holderLabel = Styles.CreateLabel (StringTable.GetString355 (), isTaken ? (holder != null ? holder.Name : StringTable.GetString20 ()) : Translator.GetString (StringTable.GetString356 ()), 0.5f);
					holderLabel.Wrap = false;
					holderLabel.Ellipsize = Pango.EllipsizeMode.End;
					holderLabel.MaxWidthChars = 14;
					vbox.Append (holderLabel);
					tile.Child = vbox;
					tile.Clicked += delegate { SelectLocker (captured.Id); };
					// Index assignment, so a duplicate id replaces the earlier tile instead of
					// throwing.
					tiles [locker.Id] = tile;
					flow.Append (tile);
				}
			}

			// Drops a selection whose locker is no longer in the grid, for example after
			// deactivation or a failed load.
			if (selectedId > 0 && !tiles.ContainsKey (selectedId))
				selectedId = 0;
			ShowDetail ();
		}

		private void SelectLocker (long lockerId)
		{
			selectedId = lockerId;
			ShowDetail ();
		}

		private void ShowDetail ()
		{
			// The highlight class goes on the selected tile and is removed from all others.
			foreach (KeyValuePair<long,Button> tile in tiles) {
				if (tile.Key == selectedId)
					tile.Value.AddCssClass (StringTable.GetString83 ());
				else
					tile.Value.RemoveCssClass (StringTable.GetString83 ());
			}

			Styles.ClearChildren (detail);
			Resource locker = lockers.FirstOrDefault (delegate (Resource r) { return r.Id == selectedId; });
			// With no matching locker, only two hint labels are shown.
			if (locker == null) {
				detail.Append (Styles.CreateLabel (StringTable.GetString66 (), Translator.GetString (StringTable.GetString357 ())));
				detail.Append (Styles.CreateLabel (StringTable.GetString53 (), Translator.GetString (StringTable.GetString358 ())));
				return;
			}

			Booking booking;
			bool isTaken = taken.TryGetValue (locker.Id, out booking);
			Box header = new Box (Orientation.Horizontal, 10);
			header.Append (Icons.CreateIcon (isTaken ? StringTable.GetString164 () : StringTable.GetString297 (), isTaken ? Styles.Warning : Styles.Success, 32));
			Label title = Styles.CreateLabel (StringTable.GetString66 (), string.Format (Translator.GetString (StringTable.GetString341 ()), locker.Name));
			title.Hexpand = true;
			header.Append (title);
			header.Append (Styles.CreateChip (isTaken ? Translator.GetString (StringTable.GetString359 ()) : Translator.GetString (StringTable.GetString356 ()), isTaken ? StringTable.GetString133 () : StringTable.GetString125 ()));
			detail.Append (header);
			detail.Append (Styles.CreateLabel (StringTable.GetString86 (), locker.Code));

			if (isTaken) {
				// Built from the panel's own data so the release and the end-date text go through
				// the same LockerAssignment path used by the member row.
				LockerAssignment assignment = new LockerAssignment {
					Booking = booking,
					Locker = locker
				};
				Partner partner = Partner.Cache.GetById (booking.PartnerId);
				detail.Append (Styles.CreateLabel (StringTable.GetString122 (), partner != null ? partner.Name : StringTable.GetString20 ()));
				if (partner != null)
					detail.Append (Styles.CreateLabel (StringTable.GetString86 (), MemberDisplay.GetPartnerLabel (partner)));
				detail.Append (Styles.CreateLabel (StringTable.GetString38 (), string.Format (Translator.GetString (StringTable.GetString360 ()), MemberDisplay.FormatDate (booking.StartDate))));
				detail.Append (Styles.CreateLabel (StringTable.GetString38 (), assignment.HasEnd ? string.Format (Translator.GetString (StringTable.GetString342 ()), MemberDisplay.FormatDate (assignment.Until)) : Translator.GetString (StringTable.GetString361 ())));

				Button release = Styles.CreateButton (Translator.GetString (StringTable.GetString343 ()), true, StringTable.GetString362 (), StringTable.GetString297 ());
				release.Clicked += delegate { if (LockerActions.ReleaseAssignment (assignment)) RefreshAndNotify (); };
				detail.Append (release);
				// Offered only when the holder is known and a locker service item is configured,
				// since BookLocker needs both.
				if (partner != null && LockerActions.FindLockerItem () != null) {
					Button book = Styles.CreateButton (Translator.GetString (StringTable.GetString363 ()), false, StringTable.GetString364 (), StringTable.GetString93 ());
					// Raises Changed without reloading, so the grid keeps its current state until
					// the next reload.
					book.Clicked += delegate { if (LockerActions.BookLocker (partner) && Changed != null) Changed (this, EventArgs.Empty); };
					detail.Append (book);
				}
			} else {
				Button assign = Styles.CreateButton (MemberDisplay.AssignToMember, true, StringTable.GetString365 (), StringTable.GetString164 ());
				assign.Clicked += delegate { if (LockerActions.CanBookResource (locker)) RefreshAndNotify (); };
				detail.Append (assign);
				Button deactivate = Styles.CreateButton (Translator.GetString (StringTable.GetString366 ()), false, StringTable.GetString367 (), StringTable.GetString105 ());
				// Deactivation is offered only for free lockers.
				deactivate.Clicked += delegate { Deactivate (locker); };
				detail.Append (deactivate);
			}
		}

		/// <summary>
		/// Takes a free locker out of the grid by marking its resource inactive,
		/// after confirmation.
		/// </summary>
		private void Deactivate (Resource r)
		{
			// The access check runs before the confirmation dialog, so a denied user never sees
			// it.
			if (GymAccessRestrictions.IsDenied (StringTable.GetString217 ()))
				return;
			using (MessageOkCancel mQuittung = new MessageOkCancel (Translator.GetString (StringTable.GetString366 ()), string.Empty, string.Format (Translator.GetString (StringTable.GetString1105 ()), r.Name), StringTable.GetString6 ())) {
				if (mQuittung.Run () != Gtk.ResponseType.Ok)
					return;
			}
			// The resource is marked inactive and committed; clearing selectedId before the
			// refresh makes the detail column show the no-selection hint.
			r.IsActive = false;
			r.CommitChanges ();
			selectedId = 0;
			RefreshAndNotify ();
		}
	}
}
