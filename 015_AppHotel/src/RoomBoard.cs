/*
 * Builds a housekeeping board from HotelService rooms and in-house stays, re-read on every Reload.
 * Tiles are stored by room id, so ShowDetail can move the selection highlight without rebuilding
 * them. The detail panel's state buttons and the clean-all button save through SetCleanState, then
 * reload and raise Changed. A 30-second GLib timer reloads only while the board is mapped, and it
 * ends on the first tick after Stop.
 */
using System;
using System.Linq;
using Gtk;
using Warehouse.Business;
using Warehouse.Business.Resv;
using Warehouse.Presentation;

namespace App.Hotel;

// The housekeeping board: every room as a tile coloured by its clean state, with the stay in it
// and a detail panel to set the state. A recurring timer keeps it current while the screen is up.
public sealed class RoomBoard : Box {

	readonly Label lblCount;
	readonly FlowBox flow;
	readonly Box detail;
	/// <summary>
	/// Room id to tile button, cleared and refilled on each Reload; ShowDetail reads it to toggle
	/// the selected class.
	/// </summary>
	readonly System.Collections.Generic.Dictionary<long, Gtk.Button> tiles;
	/// <summary>
	/// Snapshots from the last Reload. ShowDetail and OnCleanAll work on these, not on fresh data.
	/// </summary>
	System.Collections.Generic.List<Resource> rooms;
	System.Collections.Generic.List<Warehouse.Business.Resv.StayInfo> inHouse;
	/// <summary>
	/// Zero, the default and the reset value, means no room is selected.
	/// </summary>
	long selectedId;
	bool stopped;
	
	public event EventHandler Changed;

	public RoomBoard () : base (Orientation.Vertical, 12)
	{
		tiles = new System.Collections.Generic.Dictionary<long, Gtk.Button> ();
		rooms = new System.Collections.Generic.List<Warehouse.Business.Resv.Resource> ();
		inHouse = new System.Collections.Generic.List<Warehouse.Business.Resv.StayInfo> ();
		MarginStart = MarginEnd = MarginTop = MarginBottom = 16;
		var top = new Box (Orientation.Horizontal, 8);
		lblCount = AppTheme.A (Resources.StringPool.GetString48 (), string.Empty);
		lblCount.Hexpand = true;
		lblCount.Valign = Align.Center;
		top.Append (lblCount);
		var cleanAll = AppTheme.A (Translator.GetString (Resources.StringPool.GetString64 ()), false, Resources.StringPool.GetString65 (), Resources.StringPool.GetString66 ()); cleanAll.Hexpand = false; cleanAll.Clicked += OnCleanAll;
		top.Append (cleanAll);
		Append (top);
		var board = new Box (Orientation.Horizontal, 16) { Vexpand = true };
		flow = new FlowBox ()
		{
			SelectionMode = SelectionMode.None,
			MinChildrenPerLine = 2,
			MaxChildrenPerLine = 12,
			ColumnSpacing = 8,
			RowSpacing = 8,
			Homogeneous = true,
			Halign = Align.Start, Valign = Align.Start
		};
		var scroll = Warehouse.AxisWidgets.AxisLayout.VerticalScroll (flow);
		scroll.Hexpand = true;
		scroll.Vexpand = true;
		Warehouse.AxisWidgets.AxisLayout.Transparent (scroll);
		board.Append (scroll);
		detail = AppTheme.A ();
		detail.SetSizeRequest (300, -1);
		detail.Valign = Align.Start;
		board.Append (detail);
		Append (board);
		// Fills the board before the timer starts, so it is never empty for the first 30 seconds.
		Reload ();
		GLib.Timeout.Add (30000, OnTimer);
	}

	/// <summary>
	/// Only sets the flag. The timer source goes away on its next tick, up to 30 seconds later,
	/// when OnTimer returns false.
	/// </summary>
	public void Stop ()
	{
		stopped = true;
	}

	void ReloadAndNotify ()
	{
		Reload ();
		Changed?.Invoke (this, EventArgs.Empty);
	}

	public void Reload ()
	{
		try {
			rooms = Warehouse.Business.Resv.HotelService.GetRooms ();
			inHouse = Warehouse.Business.Resv.HotelService.InHouse ();
		} catch (Exception ex)
		{
			// Both lists fall back to empty together, so the board shows the no-rooms message
			// rather than a mix.
			ErrorHandling.LogException (ex, ErrorSeverity.Minor);
			rooms = new System.Collections.Generic.List<Warehouse.Business.Resv.Resource> ();
			inHouse = new System.Collections.Generic.List<Warehouse.Business.Resv.StayInfo> ();
		}
		// For rooms with states 1, 2, 2 and 3, the label gets 4 rooms, 2 counted as dirty and 1 as
		// inspected, in format positions 0, 1 and 2.
		var dirty = rooms.Count (room => room.CleanState == 2);
		var inspected = rooms.Count (room => room.CleanState == 3);
		lblCount.Text = string.Format (Translator.GetString (Resources.StringPool.GetString67 ()), rooms.Count, dirty, inspected);
		// Removes the first child repeatedly until none is left.
		for (Widget child; (child = flow.FirstChild) != null; )
		{
			flow.Remove (child);
		}
		tiles.Clear ();
		if (rooms.Count == 0)
		{
			flow.Append (AppTheme.A (Resources.StringPool.GetString48 (), Translator.GetString (Resources.StringPool.GetString68 ()), 0.5f));
		}
		foreach (var room in rooms) {
			var captured = room;
			// Takes the first in-house stay holding this room; if two stays share it, only the
			// first name shows.
			var guest = inHouse.FirstOrDefault (stay => stay.Rooms.Any (r => r.Id == room.Id));
			var tile = new Gtk.Button () { Name = Resources.StringPool.GetString69 () };
			tile.AddCssClass (Resources.StringPool.GetString70 ());
			tile.AddCssClass (RackStyles.CellStateClass (room.CleanState));
			var inner = new Box (Orientation.Vertical, 2) { Halign = Align.Center, Valign = Align.Center };
			inner.Append (AppTheme.A (Resources.StringPool.GetString71 (), room.Name, 0.5f));
			// With no guest, the tile shows the room's clean-state text instead.
			var occupant = AppTheme.A (Resources.StringPool.GetString72 (), guest != null ? guest.GuestName : StayLabels.RoomKindText (room.CleanState), 0.5f);
			occupant.Wrap = false;
			occupant.Ellipsize = Pango.EllipsizeMode.End;
			occupant.MaxWidthChars = 14;
			inner.Append (occupant);
			tile.Child = inner;
			tile.Clicked += (o, n) => { selectedId = captured.Id; ShowDetail (); };
			// The indexer overwrites on a repeated id, so only the last tile for that id can be
			// highlighted.
			tiles[room.Id] = tile;
			flow.Append (tile);
		}
		// A selected room that vanished is reset to 0, so the detail falls back to its prompt.
		if (selectedId > 0 && !tiles.ContainsKey (selectedId))
		{
			selectedId = 0;
		}
		ShowDetail ();
	}

	void ShowDetail ()
	{
		foreach (var pair in tiles)
		{
			if (pair.Key == selectedId)
			{
				pair.Value.AddCssClass (Resources.StringPool.GetString52 ());
			}
			else
			{
				pair.Value.RemoveCssClass (Resources.StringPool.GetString52 ());
			}
		}
		AppTheme.A (detail);
		// Null when nothing is selected or the id is not in the cached rooms.
		var room = rooms.FirstOrDefault (r => r.Id == selectedId);
		if (room == null)
		{
			detail.Append (AppTheme.A (Resources.StringPool.GetString73 (), Translator.GetString (Resources.StringPool.GetString74 ())));
			detail.Append (AppTheme.A (Resources.StringPool.GetString48 (), Translator.GetString (Resources.StringPool.GetString75 ())));
			return;
		}
		var header = new Box (Orientation.Horizontal, 10);
		var title = AppTheme.A (Resources.StringPool.GetString73 (), room.Name); title.Hexpand = true; header.Append (title);
		header.Append (AppTheme.a (StayLabels.RoomKindText (room.CleanState), StayLabels.RoomKindCssClass (room.CleanState)));
		detail.Append (header);
		var guest = inHouse.FirstOrDefault (stay => stay.Rooms.Any (r => r.Id == room.Id));
		detail.Append (AppTheme.A (Resources.StringPool.GetString59 (), guest != null
			? guest.GuestName + Resources.StringPool.GetString23 () + string.Format (Translator.GetString (Resources.StringPool.GetString77 ()), StayLabels.FormatDate (guest.DepartureDay))
			: Translator.GetString (Resources.StringPool.GetString76 ())));
		if (!string.IsNullOrEmpty (room.Note))
		{
			detail.Append (AppTheme.A (Resources.StringPool.GetString59 (), room.Note));
		}
		// Offers the three states minus the current one, matched by the enum's int value against
		// CleanState. An Inspected room gets only Clean and Dirty buttons.
		foreach (var state in new [] { RoomCleanState.Clean, RoomCleanState.Inspected, RoomCleanState.Dirty }) {
			if ((int)state == room.CleanState)
			{
				continue;
			}
			var captured = state;
			var text = state == RoomCleanState.Inspected ? Resources.StringPool.GetString79 () : state == RoomCleanState.Clean ? Resources.StringPool.GetString66 () : Resources.StringPool.GetString78 ();
			var set = AppTheme.A (StayLabels.RoomKindText ((int)state), state == RoomCleanState.Clean, Resources.StringPool.GetString80 () + state.ToString (), text);
			set.Clicked += (o, n) => {
				try {
				// On success the board reloads and Changed is raised; on failure the error is only
				// logged, and the board is left as it was.
				Warehouse.Business.Resv.HotelService.SetCleanState (room, captured);
				ReloadAndNotify ();
			} catch (Exception ex)
			{
				ErrorHandling.LogException (ex, ErrorSeverity.Minor);
			} };
			detail.Append (set);
		}
	}

	// Marks every room that is not clean as clean.
	void OnCleanAll (object o, System.EventArgs n)
	{
		// Each save is wrapped in a try, so an error is logged, the loop goes on and
		// ReloadAndNotify is still reached.
		foreach (var room in rooms.Where (r => r.CleanState != 1))
		{
			try {
				Warehouse.Business.Resv.HotelService.SetCleanState (room, RoomCleanState.Clean);
			} catch (Exception ex)
			{
				ErrorHandling.LogException (ex, ErrorSeverity.Minor);
			}
		}
		// One reload and one Changed after the whole loop, not one per room.
		ReloadAndNotify ();
	}

	// A timer keeps the board current while it is shown; it ends once Stop has been called.
	bool OnTimer ()
	{
		// While hidden or stopped, no reload runs, but the timer stays alive as long as stopped is
		// false.
		if (!stopped && IsMapped)
		{
			try {
					Reload ();
				} catch (Exception ex)
			{
				ErrorHandling.LogException (ex, ErrorSeverity.Minor);
			}
		}
		// Returning false removes the GLib timeout, so it stops for good after Stop.
		return !stopped;
	}
}
