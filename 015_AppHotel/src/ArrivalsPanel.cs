/*
 * Builds a vertical panel with a metrics row, three stay columns and a detail pane, all filled by
 * Refresh from HotelService and HotelChannelLinks. The selectedId field is the shared state. Stay
 * cards, the add button and ShowDetail set or clear it, and each Refresh rebuilds the columns and
 * looks the selection up again. Booking changes come back through OnBookingChanged, which
 * refreshes and raises Changed only when told something moved.
 */
using System;
using System.Linq;
using Gtk;
using Warehouse.AxisWidgets;
using Warehouse.Business;
using Warehouse.Business.Resv;
using Warehouse.Presentation;

namespace App.Hotel;

// Daily pulse: today's arrivals and departures, in-house count, dirty-room count, channel
// sync problems. Click a stay to show its detail; the rack button raises ShowInRack for it.
public sealed class ArrivalsPanel : Box {

	/// <summary>
	/// Refresh appends fresh widgets to metrics and columns on every call, and ShowDetail does the
	/// same for detail; nothing is patched in place.
	/// </summary>
	readonly Box metrics, columns, detail;
	/// <summary>
	/// Id of the stay shown in the detail pane. Any value of zero or below counts as no selection,
	/// and -1 is what the code stores for none.
	/// </summary>
	long selectedId;
	
	/// <summary>
	/// Raised only through OnBookingChanged, after the panel has already refreshed itself.
	/// </summary>
	public event EventHandler Changed;
	
	/// <summary>
	/// Carries the stay shown in the detail pane when its rack button is clicked; the panel does
	/// nothing else with it.
	/// </summary>
	public event EventHandler<Warehouse.Business.Resv.StayInfo> ShowInRack;

	public ArrivalsPanel () : base (Orientation.Vertical, 12)
	{
		// Must be set before the Refresh at the end of the constructor, which reads it to pick the
		// detail stay.
		selectedId = -1;
		MarginStart = MarginEnd = MarginTop = MarginBottom = 16;
		var top = new Box (Orientation.Horizontal, 8);
		metrics = new Box (Orientation.Horizontal, 8) { Hexpand = true };
		top.Append (metrics);
		// A non-null Booking returned here becomes the selection before OnBookingChanged runs, so
		// the refreshed panel opens its detail. A null result passes false, and nothing is
		// refreshed.
		var addButton = AppTheme.A (Translator.GetString (Resources.StringPool.GetString33 ()), true, Resources.StringPool.GetString34 (), Resources.StringPool.GetString35 ()); addButton.Hexpand = false; addButton.Valign = Align.Center; addButton.Clicked += (o, n) => { Warehouse.Business.Resv.Booking booking = NewBookingDialog.A (null, DateTime.Today); if (booking != null) { selectedId = booking.Id; } OnBookingChanged (booking != null); };
		top.Append (addButton);
		Append (top);
		var body = new Box (Orientation.Horizontal, 12) { Vexpand = true };
		columns = new Box (Orientation.Horizontal, 12) { Hexpand = true, Homogeneous = true };
		var centre = Warehouse.AxisWidgets.AxisLayout.VerticalScroll (columns);
		centre.Hexpand = true;
		centre.Vexpand = true;
		Warehouse.AxisWidgets.AxisLayout.Transparent (centre);
		body.Append (centre);
		detail = new Box (Orientation.Vertical, 8) { Valign = Align.Start };
		var detailScroll = Warehouse.AxisWidgets.AxisLayout.VerticalScroll (detail);
		detailScroll.SetSizeRequest (360, -1);
		detailScroll.Hexpand = false;
		detailScroll.Vexpand = true;
		Warehouse.AxisWidgets.AxisLayout.Transparent (detailScroll);
		body.Append (detailScroll);
		Append (body);
		Refresh ();
	}

	public void Refresh ()
	{
		System.Collections.Generic.List<Warehouse.Business.Resv.StayInfo> arrivals;
		System.Collections.Generic.List<Warehouse.Business.Resv.StayInfo> departures;
		System.Collections.Generic.List<Warehouse.Business.Resv.StayInfo> inHouse;
		// If any of the three fetches throws, all three lists fall back to empty, even one already
		// loaded, so the counts and columns agree with one another.
		try {
			var today = DateTime.Today;
			arrivals = Warehouse.Business.Resv.HotelService.Arrivals (today);
			inHouse = Warehouse.Business.Resv.HotelService.InHouse ();
			// Departures are in-house stays due out today or earlier, so an overdue stay counts
			// too. A stay due out yesterday and one due today are departures; one due tomorrow is
			// not.
			departures = inHouse.Where (stay => stay.DepartureDay <= today).ToList ();
		} catch (Exception ex)
		{
			ErrorHandling.LogException (ex, ErrorSeverity.Minor);
			arrivals = new System.Collections.Generic.List<Warehouse.Business.Resv.StayInfo> ();
			departures = new System.Collections.Generic.List<Warehouse.Business.Resv.StayInfo> ();
			inHouse = new System.Collections.Generic.List<Warehouse.Business.Resv.StayInfo> ();
		}
		AppTheme.A (metrics);
		metrics.Append (AppTheme.A (Translator.GetString (Resources.StringPool.GetString36 ()), arrivals.Count.ToString (), false));
		// The flag is true only when some departure is strictly before today.
		metrics.Append (AppTheme.A (Translator.GetString (Resources.StringPool.GetString37 ()), departures.Count.ToString (), departures.Any (stay => stay.DepartureDay < DateTime.Today)));
		metrics.Append (AppTheme.A (Translator.GetString (Resources.StringPool.GetString38 ()), inHouse.Count.ToString (), false));
		// Counts every room whose CleanState is anything other than 1.
		var dirty = Warehouse.Business.Resv.HotelService.GetRooms ().Count (room => room.CleanState != 1);
		metrics.Append (AppTheme.A (Translator.GetString (Resources.StringPool.GetString39 ()), dirty.ToString (), dirty > 0));
		// Starts empty so that a failed fetch leaves zero problems, and the problems metric below
		// is then left out.
		var problems = new System.Collections.Generic.List<Warehouse.Business.Resv.HotelChannelLink> ();
		try {
			problems = Warehouse.Business.Resv.HotelChannelLinks.Problems ();
		} catch (Exception ex)
		{
			ErrorHandling.LogException (ex, ErrorSeverity.Minor);
		}
		if (problems.Count > 0)
		{
			metrics.Append (AppTheme.A (Translator.GetString (Resources.StringPool.GetString40 ()), problems.Count.ToString (), true));
		}
		AppTheme.A (columns);
		columns.Append (BuildColumn (Translator.GetString (Resources.StringPool.GetString41 ()), arrivals, Translator.GetString (Resources.StringPool.GetString42 ())));
		columns.Append (BuildColumn (Translator.GetString (Resources.StringPool.GetString43 ()), departures, Translator.GetString (Resources.StringPool.GetString44 ())));
		// Only stays leaving after today go in this column, so each in-house stay lands in exactly
		// one of the departures or in-house columns, while the metric counts all of them. With
		// five in house and two leaving today or earlier, the columns show two and three, and the
		// metric shows five.
		columns.Append (BuildColumn (Translator.GetString (Resources.StringPool.GetString38 ()), inHouse.Where (stay => stay.DepartureDay > DateTime.Today).ToList (), Translator.GetString (Resources.StringPool.GetString45 ())));
		// ?? binds tighter than ?:, so for a positive id the three lists are searched first.
		// HotelService.Load is tried only when none of them holds the stay.
		var selected = selectedId <= 0 ? null : arrivals.Concat (departures).Concat (inHouse).FirstOrDefault (stay => stay.Id == selectedId) ?? Warehouse.Business.Resv.HotelService.Load (selectedId);
		ShowDetail (selected);
	}

	Gtk.Widget BuildColumn (string column, System.Collections.Generic.List<Warehouse.Business.Resv.StayInfo> stays, string emptyText)
	{
		var box = new Box (Orientation.Vertical, 6) { Valign = Align.Start };
		box.AddCssClass (Resources.StringPool.GetString46 ());
		box.Append (AppTheme.A (Resources.StringPool.GetString47 (), column + Resources.StringPool.GetString23 () + stays.Count.ToString ()));
		// An empty list gets the placeholder text instead of any cards.
		if (stays.Count == 0)
		{
			box.Append (AppTheme.A (Resources.StringPool.GetString48 (), emptyText));
		}
		foreach (var stay in stays)
		{
			box.Append (BuildStayItem (stay));
		}
		return box;
	}

	Widget BuildStayItem (Warehouse.Business.Resv.StayInfo stay)
	{
		var button = new Gtk.Button () { Name = Resources.StringPool.GetString49 (), Hexpand = true };
		button.AddCssClass (Resources.StringPool.GetString50 ());
		var item = new Box (Orientation.Vertical, 2);
		item.AddCssClass (Resources.StringPool.GetString51 ());
		// The highlight follows selectedId because each click rebuilds every card through Refresh,
		// not by toggling classes.
		if (stay.Id == selectedId)
		{
			item.AddCssClass (Resources.StringPool.GetString52 ());
		}
		var first = new Box (Orientation.Horizontal, 6);
		var name = AppTheme.A (Resources.StringPool.GetString53 (), stay.GuestName);
		name.Hexpand = true;
		name.Wrap = false;
		name.Ellipsize = Pango.EllipsizeMode.End;
		first.Append (name);
		if (Warehouse.Business.Resv.HotelGuests.HasBirthdayDuring (stay.Guest, stay.ArrivalDay, stay.DepartureDay))
		{
			first.Append (AppTheme.a (Resources.StringPool.GetString54 (), Resources.StringPool.GetString55 ()));
		}
		first.Append (AppTheme.a (stay.RoomsText, Resources.StringPool.GetString56 ()));
		item.Append (first);
		var detail = StayLabels.NightsText (stay.Nights) + Resources.StringPool.GetString23 () + StayLabels.FormatDate (stay.ArrivalDay) + Resources.StringPool.GetString57 () + StayLabels.FormatDate (stay.DepartureDay);
		// The no-show note appears only once the departure day has passed. A day-use stay shows
		// its status text instead, and the two branches exclude each other.
		if (stay.Status == BookingStatus.NoShow && stay.DepartureDay < DateTime.Today)
		{
			detail += Resources.StringPool.GetString23 () + Translator.GetString (Resources.StringPool.GetString58 ());
		}
		else if (stay.Status == BookingStatus.DayUse)
		{
			detail += Resources.StringPool.GetString23 () + StayLabels.StatusText (stay.Status);
		}
		var summary = AppTheme.A (Resources.StringPool.GetString59 (), detail);
		summary.Wrap = false;
		summary.Ellipsize = Pango.EllipsizeMode.End;
		item.Append (summary);
		button.Child = item;
		// Clicking only changes the selection and rebuilds the panel; Changed is not raised.
		button.Clicked += (o, n) => { selectedId = stay.Id; Refresh (); };
		return button;
	}

	void ShowDetail (Warehouse.Business.Resv.StayInfo stay)
	{
		AppTheme.A (detail);
		// Clearing selectedId here means a stay that can no longer be found is not looked up again
		// on later refreshes.
		if (stay == null)
		{
			selectedId = -1;
			var empty = AppTheme.A ();
			empty.Append (AppTheme.A (Resources.StringPool.GetString48 (), Translator.GetString (Resources.StringPool.GetString60 ()), 0.5f));
			detail.Append (empty);
			return;
		}
		// Passing OnBookingChanged lets changes made in the detail refresh this panel and notify
		// listeners.
		var applet = HotelRackPanel.BuildDetail (stay, OnBookingChanged, true);
		var porter = AppTheme.A (Translator.GetString (Resources.StringPool.GetString61 ()), false, Resources.StringPool.GetString62 (), Resources.StringPool.GetString63 ());
		porter.Clicked += (o, n) => { ShowInRack?.Invoke (this, stay); };
		applet.Append (porter);
		detail.Append (applet);
	}

	void OnBookingChanged (bool moved)
	{
		// A false report, such as from the add button when no booking comes back, leaves the panel
		// and listeners untouched.
		if (!moved)
		{
			return;
		}
		// Refresh runs before Changed, so listeners see the panel already updated.
		Refresh ();
		Changed?.Invoke (this, EventArgs.Empty);
	}
}
