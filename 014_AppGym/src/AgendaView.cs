/*
 * Shows one day of bookings as a grid with one column per resource and rows of 30-minute slots,
 * plus a side panel with the details and actions for the selected booking. Rebuild does the
 * central work: it reads the resources and the day's appointments, then redraws the count label,
 * the grid and the detail panel. It then restores the old vertical scroll offset, or jumps to a
 * chosen widget, in an idle callback. Navigation buttons go through GoTo, while dialogs that
 * create or edit resources, services or bookings report through NotifyChanged. NotifyChanged
 * rebuilds and raises Changed only when the dialog reports a change. The fields day, selectedId,
 * scrollToTarget and scrollTarget carry state between these calls.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Gtk;
using Warehouse.Business;
using Warehouse.Business.Resv;
using Warehouse.AxisWidgets;
using Warehouse.Presentation.Dialogs;
using App.Strings;
using PangoEllipsize = Pango.EllipsizeMode;

namespace App.Gym
{
	public sealed class AgendaView : Box
	{
		/// <summary>
		/// Minimum width request for each resource header button; the SizeGroup in Rooms gives the
		/// appointment columns the same width.
		/// </summary>
		const int ColumnMinWidth = 180;
		/// <summary>
		/// Grid granularity in minutes; every start, end and slot index in Rooms is rounded to this
		/// step.
		/// </summary>
		const int SlotMinutes = 30;
		/// <summary>
		/// Default visible range is 420 to 1320 minutes (07:00 to 22:00); Rooms widens it when
		/// shown appointments fall outside.
		/// </summary>
		const int DefaultFirstMinute = 7 * 60;
		const int DefaultLastMinute = 22 * 60;

		readonly Button btnDate, btnTrainer, btnRoom;
		readonly ToggleButton btnOnlyStaff;
		readonly Label lblCount;
		readonly Box agendaHost, detail;
		readonly ScrolledWindow agendaScroll;
		Widget scrollTarget;  //Se almacena el control donde hacemos la desplazamiento del scroll vertical

		/// <summary>
		/// When true, the next Rebuild scrolls to scrollTarget instead of keeping the previous
		/// offset; Rebuild sets it back to false each time it runs.
		/// </summary>
		bool scrollToTarget = true;

		DateTime day = DateTime.Today;
		/// <summary>
		/// -1 means nothing is selected; only values above zero are treated as a booking id.
		/// </summary>
		long selectedId = -1;

		/// <summary>
		/// Raised only by NotifyChanged after a dialog or action reports success, never for plain
		/// navigation or selection clicks.
		/// </summary>
		public event EventHandler Changed;

		public AgendaView() : base(Orientation.Vertical, 12)
		{
			this.MarginTop = this.MarginBottom = this.MarginStart = this.MarginEnd = 16;

			Box dayRow = new (Orientation.Horizontal, 8);
			Button btnToday = Styles.CreateButton(String.Empty, false, StringTable.GetString43(), StringTable.GetString44());
			btnToday.Hexpand = false;
			btnToday.Clicked += HandlerBtnToday;
			dayRow.Append(btnToday);

			btnDate = Styles.CreateButton(String.Empty, false, StringTable.GetString45(), StringTable.GetString46());
			btnDate.Hexpand = false;
			btnDate.Clicked += HandlerBtnDateClicked;
			dayRow.Append(btnDate);

			Button btnNext = Styles.CreateButton(String.Empty, false, StringTable.GetString47(), StringTable.GetString48());
			btnNext.Hexpand = false;
			btnNext.Clicked += HandlerBtnNextClicked;
			dayRow.Append(btnNext);

			Button btnGoDateNow = Styles.CreateButton(Translator.GetString(StringTable.GetString49()), false, StringTable.GetString50(), null);
			btnGoDateNow.Hexpand = false;
			btnGoDateNow.Clicked += HandlerBtnGoDateNowClicked;
			dayRow.Append(btnGoDateNow);

			btnOnlyStaff = new () { Label = MemberDisplay.OnlyStaff, Name = StringTable.GetString51(), Valign = Align.Center };
			btnOnlyStaff.AddCssClass(StringTable.GetString52());
			btnOnlyStaff.Toggled += HandlerBtnOnlyStaffToggled;
			dayRow.Append(btnOnlyStaff);

			lblCount = Styles.CreateLabel(StringTable.GetString53(), string.Empty, 1);
			lblCount.Hexpand = true;
			lblCount.Wrap = false;
			lblCount.Ellipsize = PangoEllipsize.End;
			dayRow.Append(lblCount);

			btnTrainer = Styles.CreateButton(MemberDisplay.NewStaff, false, StringTable.GetString54(), StringTable.GetString55());
			btnTrainer.Hexpand = false;
			btnTrainer.Clicked += HandlerBtnTrainerClicked;
			dayRow.Append(btnTrainer);

			btnRoom = Styles.CreateButton(MemberDisplay.NewRoom, false, StringTable.GetString56(), StringTable.GetString57());
			btnRoom.Hexpand = false;
			btnRoom.Clicked += HandlerBtnRoomClicked;
			dayRow.Append(btnRoom);

			Button btnService = Styles.CreateButton(Translator.GetString(StringTable.GetString58()), false, StringTable.GetString59(), StringTable.GetString60());
			btnService.Hexpand = false;
			btnService.Clicked += HandlerBtnServiceClicked;
			dayRow.Append(btnService);

			Button btnNew = Styles.CreateButton(Translator.GetString(StringTable.GetString61()), true, StringTable.GetString62(), StringTable.GetString60());
			btnNew.Hexpand = false;
			btnNew.Clicked += HandlerBtnNewClicked;
			dayRow.Append(btnNew);

			Append(dayRow);

			Box content = new (Orientation.Horizontal, 12) { Vexpand = true };
			agendaHost = new (Orientation.Vertical, 0) { Hexpand = true };
			agendaHost.AddCssClass(StringTable.GetString63());
			agendaScroll = AxisLayout.VerticalScroll(agendaHost, false);
			agendaScroll.HscrollbarPolicy = PolicyType.Automatic;
			agendaScroll.PropagateNaturalWidth = false;
			agendaScroll.Hexpand = true;
			agendaScroll.Vexpand = true;
			AxisLayout.Transparent(agendaScroll);
			content.Append(agendaScroll);

			detail = new (Orientation.Vertical, 8) { Valign = Align.Start };
			var detailScroll = AxisLayout.VerticalScroll(detail, false);
			detailScroll.SetSizeRequest(360, -1);
			detailScroll.Hexpand = false;
			detailScroll.Vexpand = true;
			AxisLayout.Transparent(detailScroll);
			content.Append(detailScroll);

			Append(content);
			// Must run after every widget field is assigned, because Rebuild reads btnDate,
			// btnOnlyStaff, lblCount, agendaHost, detail and agendaScroll.
			Rebuild();

			//Volvemos a restaurar la variable a true por si se refresca de nuevo el calendario
			scrollToTarget = true;
		}

		private void GoTo(DateTime x)
		{
			// Keeps only the date part and drops any selection, since the selected booking may not
			// belong to the new day.
			day = x.Date;
			selectedId = -1;

			// Cambiar de dia obliga a realizar la desplazamiento del scroll vertical
			scrollToTarget = true;

			Rebuild();
		}

		void ChooseDate()
		{
			// Only an OK response moves the agenda; the using block disposes the dialog on every
			// path.
			using (ChooseDate dialog = new (day))
				if (dialog.Run() == ResponseType.Ok)
					GoTo(dialog.Selection.Date);
		}

		/// <summary>
		/// Default start for a new booking. Other days get 09:00. Today gets the slot boundary
		/// after now, clamped to 360..1380 minutes. Example: 10:47 is 647 minutes, 647/30 = 21,
		/// (21+1)*30 = 660, giving 11:00. An exact boundary such as 10:30 also moves on to 11:00,
		/// and 23:50 is clamped to 23:00.
		/// </summary>
		DateTime DayDate()
		{
			if (day != DateTime.Today) return day.AddHours(9);
			var now = DateTime.Now;
			int minute = ((int)now.TimeOfDay.TotalMinutes / SlotMinutes + 1) * SlotMinutes;
			minute = Math.Max(DefaultFirstMinute - 60, Math.Min(DefaultLastMinute + 60, minute));
			return day.AddMinutes(minute);
		}

		/// <summary>
		/// A false argument means the dialog was cancelled or the action did nothing, so nothing is
		/// redrawn. The view is rebuilt before Changed handlers run.
		/// </summary>
		void NotifyChanged(bool refresh)
		{
			if (!refresh)
				return;
			scrollToTarget = true;
			Rebuild();
			Changed?.Invoke(this, EventArgs.Empty);
		}

		/// <summary>
		/// Re-applies the toolbar texts from MemberDisplay and rebuilds. It leaves scrollToTarget
		/// alone, so the current scroll offset is kept unless a jump was already requested.
		/// </summary>
		public void Refresh()
		{
			btnOnlyStaff.Label = MemberDisplay.OnlyStaff;
			Styles.SetButtonText(btnTrainer, MemberDisplay.NewStaff);
			Styles.SetButtonText(btnRoom, MemberDisplay.NewRoom);
			Rebuild();
		}

		public void Rebuild()
		{
			// Captured before the grid is cleared and replaced, so the old offset can be restored
			// once the new content is laid out.
			double previous = agendaScroll.Vadjustment?.Value ?? 0;
			btnDate.Child = Icon(StringTable.GetString46(), $"{MemberDisplay.GetDayName(MemberDisplay.GetIsoDayNumber(day))}{StringTable.GetString25()}{MemberDisplay.FormatDate(day)}");
			// The toggle state decides whether only staff resources get columns.
			var resources = BookingDialogs.GetResources(btnOnlyStaff.Active);
			var all = AppointmentService.GetAppointmentsForDate(day);
			var visible = all.Where(item => item.Booking.Status != BookingStatus.Cancelled).ToList();
			// Cancelled bookings are left out of the grid but counted here. Distinct ids keep
			// several items that share one booking from being counted twice.
			int cancelled = all.Where(item => item.Booking.Status == BookingStatus.Cancelled).Select(item => item.Booking.Id).Distinct().Count();
			lblCount.Text = string.Format(Translator.GetString(StringTable.GetString64()), visible.Select(item => item.Booking.Id).Distinct().Count());
			if (cancelled > 0)
				lblCount.Text += StringTable.GetString29() + string.Format(Translator.GetString(StringTable.GetString65()), cancelled);
			// Cleared so Rooms can pick a fresh target; it stays null when the empty placeholder
			// is shown instead of the grid.
			scrollTarget = null;


			Styles.ClearChildren(agendaHost);
			if (resources.Count == 0)
				agendaHost.Append(EmptyAgenda());
			else
				agendaHost.Append(Rooms(resources, visible));
			// The selection is looked up among all items, cancelled ones included. If it is not on
			// this day it is fetched by id. If both lookups fail, DetailAppointment resets
			// selectedId to -1.
			BookingView selected = selectedId > 0 ? all.FirstOrDefault(item => item.Booking.Id == selectedId) : null;
			if (selected == null && selectedId > 0)
				selected = AppointmentService.GetAppointmentById(selectedId);
			DetailAppointment(selected);

            // Both the flag and the target are copied into locals because the flag is reset at
            // once and a later Rebuild may replace scrollTarget before the idle callback runs.
            bool jump = scrollToTarget;

            // Resetear estado de la operacion de desplazamiento del scroll vertical
            scrollToTarget = false;
            Widget target = scrollTarget;
			// Deferred to idle so the new widgets have been laid out and TranslateCoordinates can
			// succeed. Returning false runs it once. Example: target y = 700, Upper = 2000,
			// PageSize = 600 gives 652, clamped to 0..1400. When the content is shorter than the
			// page, the Max call yields 0.
			GLib.Idle.Add(() => 
			{
				var adjustment = agendaScroll.Vadjustment;
				if (adjustment == null)
					return false;
				double value = previous;
				if (jump && target != null && target.TranslateCoordinates(agendaHost, 0, 0, out _, out double y))
					value = y - 48;
				adjustment.Value = Math.Max(0, Math.Min(value, adjustment.Upper - adjustment.PageSize));
				return false;
			});
		}

		/// <summary>
		/// Builds a centred icon-and-text box; Rebuild uses it as the date button's content.
		/// </summary>
		static Widget Icon(String icon, String text)
		{
			Box box = new (Orientation.Horizontal, 8) { Halign = Align.Center, Valign = Align.Center };
			box.Append(Icons.CreateIcon(icon, Styles.Ink, 20));
			box.Append(new Label(text));
			return box;
		}

		/// <summary>
		/// Placeholder shown when no resources match, with buttons to create the first staff member
		/// or room.
		/// </summary>
		Widget EmptyAgenda()
		{
			Box box = Styles.CreateColumn(null);
			box.Append(Styles.CreateLabel(StringTable.GetString66(), MemberDisplay.NoStaffYet, 0f));
			box.Append(Styles.CreateLabel(StringTable.GetString53(), MemberDisplay.NoStaffHint, 0f));
			Box row = new (Orientation.Horizontal, 8) { MarginTop = 8 };

			Button btnStaff = Styles.CreateButton(MemberDisplay.NewStaff, true, StringTable.GetString67(), StringTable.GetString55());
            btnStaff.Clicked += HanglerBtnStaffClicked;
            row.Append(btnStaff);

			Button btnRoomNew = Styles.CreateButton(MemberDisplay.NewRoom, false, StringTable.GetString68(), StringTable.GetString57());
            btnRoomNew.Clicked += HanglerBtnRoomNewClicked;
			row.Append(btnRoomNew);

			box.Append(row);
			return box;
		}

		/// <summary>
		/// Rebuilds only when the dialog returns a new resource.
		/// </summary>
		private void HanglerBtnRoomNewClicked(object o, EventArgs x)
        {
            NotifyChanged(BookingDialogs.NewResource(ResourceKind.Room) != null);
        }

        private void HanglerBtnStaffClicked(object o, EventArgs x)
        {
            NotifyChanged(BookingDialogs.NewResource(ResourceKind.Staff) != null);
        }

        /// <summary>
        /// Row 0 holds resource headers and column 0 holds time labels. Each resource column gets
        /// merged blocks of overlapping appointments, plus a clickable cell for every slot no block
        /// covers.
        /// </summary>
        Widget Rooms(List<Resource> resources, List<BookingView> appointments)
		{
			const int firstColumnWidth = 52;
			int first = DefaultFirstMinute, last = DefaultLastMinute;
			// Only appointments on a shown resource widen the range. A start on an earlier day
			// counts as minute 0, and an end on a later day as 1440.
			foreach (BookingView item in appointments.Where(x => x.Line != null && resources.Any(r => r.Id == x.Line.ResourceId)))
			{
				int start = item.Start.Date < day ? 0 : (int)item.Start.TimeOfDay.TotalMinutes;
				int end = item.End.Date > day ? 1440 : (int)item.End.TimeOfDay.TotalMinutes;
				// first rounds down and last rounds up to a slot. Example: 06:15 to 06:50 gives
				// start 375, so first = min(420, 360) = 360; end 410 rounds up to 420, so last
				// stays 1320.
				first = Math.Min(first, start / SlotMinutes * SlotMinutes);
				last = Math.Max(last, (end + SlotMinutes - 1) / SlotMinutes * SlotMinutes);
			}
			// With the default range this is (1320 - 420) / 30 = 30 slots; the Max keeps at least
			// one row.
			int slots = Math.Max(1, (last - first) / SlotMinutes);

			Grid grid = new () { ColumnSpacing = 4, RowSpacing = 0, Hexpand = true };
			Widget firstButton = null;
			Widget selectedButton = null;
			// Headers and appointment columns share one horizontal size group, so every resource
			// column gets the same width.
			SizeGroup columns = new(SizeGroupMode.Horizontal);

			for (int index = 0; index < resources.Count; index++)
			{
				Resource resource = resources[index];
				Button button = new () { Name = StringTable.GetString69(), Hexpand = true };
				button.AddCssClass(StringTable.GetString70());
				button.SetSizeRequest(ColumnMinWidth, -1);
				Box box = new (Orientation.Vertical, 0);
				Label nameButton = Styles.CreateLabel(StringTable.GetString71(), resource.Name, 0.5f);
				nameButton.Wrap = false;
				nameButton.Ellipsize = PangoEllipsize.End;
				box.Append(nameButton);
				string info = BookingDialogs.GetResourceKindName(resource.Kind);
				if (resource.Kind == ResourceKind.Staff && resource.CommissionPercent > 0)
					info += StringTable.GetString29() + resource.CommissionPercent.ToString(StringTable.GetString72()) + StringTable.GetString73();
				box.Append(Styles.CreateLabel(StringTable.GetString74(), info, 0.5f));
				button.Child = box;
				// EditResource returns a bool, passed straight to NotifyChanged.
				button.Clicked += (_, _) => NotifyChanged(BookingDialogs.EditResource(resource));
				columns.AddWidget(button);
				grid.Attach(button, index + 1, 0, 1, 1);
			}

			for (int slot = 0; slot < slots; slot++)
			{
				int minute = first + slot * SlotMinutes;
				// Full-hour labels get a different style name from half-hour ones.
				Label time = Styles.CreateLabel(minute % 60 == 0 ? StringTable.GetString75() : StringTable.GetString76(), MemberDisplay.FormatMinutes(minute), 1);
				time.Valign = Align.Start;
				time.Wrap = false;
				time.SetSizeRequest(firstColumnWidth, -1);
				// On today, the first slot whose end is after now becomes the scroll target.
				// Example: at 10:47 (647) the 10:30 slot ends at 660 > 647, so its label is
				// chosen. The null check keeps the first match, and any appointment button found
				// later replaces it.
				if (day == DateTime.Today && scrollTarget == null)
				{
					var now = DateTime.Now;
					if (minute + SlotMinutes > now.TimeOfDay.TotalMinutes)
						scrollTarget = time;
				}
				grid.Attach(time, 0, slot + 1, 1, 1);
			}

			for (int resourceIndex = 0; resourceIndex < resources.Count; resourceIndex++)
			{
				Resource resource = resources[resourceIndex];
				// Sorted by start so the grouping pass below can sweep in order.
				List<BookingView> resourceAppointments = appointments.Where(item => item.Line != null && item.Line.ResourceId == resource.Id).OrderBy(item => item.Start).ToList();
				bool[] occupied = new bool[slots];
				List<List<BookingView>> groups = new ();
				DateTime currentEnd = DateTime.MinValue;
				foreach (BookingView item in resourceAppointments)
				{
					// A new group starts when an item begins at or after the furthest end seen so
					// far; otherwise it joins and may extend that end. Example: 9:00-10:00,
					// 9:30-11:00 and 11:00-11:30 give two groups, because touching at 11:00 does
					// not overlap.
					if (groups.Count == 0 || item.Start >= currentEnd)
					{
						groups.Add(new ());
						currentEnd = item.End;
					}
					else if (item.End > currentEnd)
					{
						currentEnd = item.End;
					}
					groups[groups.Count - 1].Add(item);
				}
				foreach (List<BookingView> group in groups)
				{
					// The group span is turned into slot indices clamped to the grid, with at
					// least one slot. Example: first = 420, a 9:30 start gives (570 - 420) / 30 =
					// 5. An 11:00 end gives (240 + 29) / 30 = 8, so slots 5 to 7 are covered.
					int visibleStart = group.Min(x => x.Start.Date < day ? 0 : (int)x.Start.TimeOfDay.TotalMinutes);
					int visibleEnd = group.Max(x => x.End.Date > day ? 1440 : (int)x.End.TimeOfDay.TotalMinutes);
					int firstSlot = Math.Max(0, (visibleStart - first) / SlotMinutes);
					int lastSlot = Math.Min(slots, Math.Max(firstSlot + 1, (visibleEnd - first + SlotMinutes - 1) / SlotMinutes));
					for (int slot = firstSlot; slot < lastSlot; slot++)
						occupied[slot] = true;
					Box column = new (Orientation.Vertical, 2) { Hexpand = true };
					foreach (BookingView item in group)
					{
						Widget button = AppointmentButton(item);
						// Remembers the first appointment button built (by resource order, then
						// start) and the one for selectedId, for choosing the scroll target.
						if (item.Booking.Id == selectedId || firstButton == null)
						{
							if (item.Booking.Id == selectedId)
								selectedButton = button;
							firstButton ??= button;
						}
						column.Append(button);
					}
					// Slot rows are offset by one for the header row, and the column spans every
					// covered slot.
					grid.Attach(column, resourceIndex + 1, firstSlot + 1, 1, lastSlot - firstSlot);
					columns.AddWidget(column);
				}
				// Every slot not covered by a group gets a button that opens a new booking for
				// this resource at that time.
				for (int slot = 0; slot < slots; slot++)
				{
					if (!occupied[slot])
					{
						DateTime start = day.AddMinutes(first + slot * SlotMinutes);
						Button cell = new () { Name = StringTable.GetString77(), Hexpand = true };
						cell.AddCssClass(StringTable.GetString78());
						// Half-hour cells get an extra style class.
						if ((first + slot * SlotMinutes) % 60 != 0)
							cell.AddCssClass(StringTable.GetString79());
						cell.TooltipText = resource.Name + StringTable.GetString29() + MemberDisplay.FormatTimeOfDay(start.TimeOfDay);
						long resourceId = resource.Id;
						cell.Clicked += (_, _) => OpenAgenda(resourceId, start);
						grid.Attach(cell, resourceIndex + 1, slot + 1, 1, 1);
					}
				}
			}
			// Scroll priority is the selected booking, then the first appointment, then today's
			// current-time label.
			scrollTarget = selectedButton ?? firstButton ?? scrollTarget;
			return grid;
		}

		/// <summary>
		/// Card showing the time range, status chip, partner and item, and the resource list when
		/// the booking spans more than one resource.
		/// </summary>
		Widget AppointmentButton(BookingView item)
		{
			Button button = new () { Name = StringTable.GetString80(), Hexpand = true, Vexpand = true };
			button.AddCssClass(StringTable.GetString70());
			Box content = new (Orientation.Vertical, 2) { Vexpand = true };
			content.AddCssClass(StringTable.GetString81());
			// The status style class is built from a prefix plus the lower-cased enum name.
			content.AddCssClass(StringTable.GetString82() + item.Booking.Status.ToString().ToLowerInvariant());
			if (item.Booking.Id == selectedId)
				content.AddCssClass(StringTable.GetString83());
			Box firstLine = new (Orientation.Horizontal, 6);
			Label time = Styles.CreateLabel(StringTable.GetString84(), MemberDisplay.FormatTimeOfDay(item.Start.TimeOfDay) + StringTable.GetString85() + MemberDisplay.FormatTimeOfDay(item.End.TimeOfDay), 0);
			time.Hexpand = true;
			time.Wrap = false;
			firstLine.Append(time);
			firstLine.Append(Styles.CreateChip(MemberDisplay.GetBookingStatusLabel(item.Booking.Status), MemberDisplay.GetBookingStatusStyle(item.Booking.Status)));
			content.Append(firstLine);
			Label customer = Styles.CreateLabel(StringTable.GetString38(), item.PartnerName, 0);
			customer.Wrap = false;
			customer.Ellipsize = PangoEllipsize.End;
			content.Append(customer);
			Label itemLabel = Styles.CreateLabel(StringTable.GetString86(), item.ItemName, 0);
			itemLabel.Wrap = false;
			itemLabel.Ellipsize = PangoEllipsize.End;
			content.Append(itemLabel);
			if (item.Resources.Count > 1)
			{
				Label resourcesLabel = Styles.CreateLabel(StringTable.GetString86(), item.ResourcesText, 0);
				resourcesLabel.Wrap = false;
				resourcesLabel.Ellipsize = PangoEllipsize.End;
				content.Append(resourcesLabel);
			}
			button.Child = content;
			// Selecting only rebuilds without setting scrollToTarget, so the previous scroll
			// offset is restored.
			button.Clicked += (_, _) =>
			{
				selectedId = item.Booking.Id;
				Rebuild();
			};
			return button;
		}

		/// <summary>
		/// With null, it clears selectedId and shows a placeholder. Otherwise it lists the booking
		/// data and the commands allowed by its status.
		/// </summary>
		void DetailAppointment(BookingView appointment)
		{
			Styles.ClearChildren(detail);
			if (appointment == null)
			{
				selectedId = -1;
				Box empty = Styles.CreateColumn(null);
				empty.Append(Styles.CreateLabel(StringTable.GetString53(), Translator.GetString(StringTable.GetString87()), 0.5f));
				detail.Append(empty);
				return;
			}

			Booking booking = appointment.Booking;
			Box panel = Styles.CreateColumn(null);
			Box headRow = new (Orientation.Horizontal, 8);
			Label customer = Styles.CreateLabel(StringTable.GetString66(), appointment.PartnerName, 0f);
			customer.Hexpand = true;
			headRow.Append(customer);
			Label status = Styles.CreateChip(MemberDisplay.GetBookingStatusLabel(booking.Status), MemberDisplay.GetBookingStatusStyle(booking.Status));
			status.Name = StringTable.GetString88();
			headRow.Append(status);
			panel.Append(headRow);
			panel.Append(Styles.CreateLabel(StringTable.GetString86(), booking.Code, 0f));
			panel.Append(Styles.CreateLabel(StringTable.GetString38(), appointment.ItemName + StringTable.GetString29() + Warehouse.Business.Entities.Currency.ToString(appointment.Price), 0f));
			panel.Append(Styles.CreateLabel(StringTable.GetString38(), appointment.ResourcesText, 0f));
			panel.Append(Styles.CreateLabel(StringTable.GetString38(), MemberDisplay.GetDayName(MemberDisplay.GetIsoDayNumber(appointment.Start)) + StringTable.GetString25() + MemberDisplay.FormatDate(appointment.Start) + StringTable.GetString21() + MemberDisplay.FormatTimeOfDay(appointment.Start.TimeOfDay) + StringTable.GetString85() + MemberDisplay.FormatTimeOfDay(appointment.End.TimeOfDay), 0f));
			if (booking.AdvanceAmount > 0)
				panel.Append(Styles.CreateLabel(StringTable.GetString38(), string.Format(Translator.GetString(StringTable.GetString31()), Warehouse.Business.Entities.Currency.ToString(booking.AdvanceAmount)), 0f));
			if (booking.SaleId.HasValue)
				panel.Append(Styles.CreateLabel(StringTable.GetString86(), string.Format(Translator.GetString(StringTable.GetString89()), Warehouse.Business.Operations.Operation.GetFormattedOperationNumber(booking.SaleId.Value)), 0f));
			if (!string.IsNullOrEmpty(booking.Note))
				panel.Append(Styles.CreateLabel(StringTable.GetString86(), booking.Note, 0f));
			Grid commands = new () { RowSpacing = 8, ColumnSpacing = 8, ColumnHomogeneous = true, MarginTop = 8 };
			int col = 0, row = 0;
			// Lays commands out two per row; col and row are captured and advanced on each call.
			Action<Button> attachCommand = command =>
			{
				commands.Attach(command, col, row, 1, 1);
				if (++col == 2)
				{
					col = 0;
					row++;
				}
			};

			// Pending offers Confirm. Confirmed offers Attend, Checkout, Advance and No-show,
			// while Attended offers Checkout and Advance. Editable bookings add Edit and Cancel,
			// and completed bookings with a sale add Tip.
			bool pendingCheckout = booking.Status == BookingStatus.Confirmed || booking.Status == BookingStatus.Attended;
			if (booking.Status == BookingStatus.Confirmed)
			{
				Button btnAttend = Styles.CreateButton(Translator.GetString(StringTable.GetString40()), true, StringTable.GetString90(), StringTable.GetString42());
				btnAttend.Clicked += (_, _) => NotifyChanged(AppointmentService.ChangeBookingStatus(appointment, BookingStatus.Attended));
				attachCommand(btnAttend);
			}
			if (pendingCheckout)
			{
				Button btnCheckout = Styles.CreateButton(Translator.GetString(StringTable.GetString91()), booking.Status == BookingStatus.Attended, StringTable.GetString92(), StringTable.GetString93());
				btnCheckout.Clicked += (_, _) => NotifyChanged(AppointmentService.CheckoutBooking(appointment));
				attachCommand(btnCheckout);

				Button btnAdvance = Styles.CreateButton(Translator.GetString(StringTable.GetString94()), false, StringTable.GetString95(), StringTable.GetString96());
				btnAdvance.Clicked += (_, _) => NotifyChanged(AppointmentService.RegisterAdvancePayment(appointment));
				attachCommand(btnAdvance);
			}
			if (booking.Status == BookingStatus.Pending)
			{
				Button btnConfirm = Styles.CreateButton(Translator.GetString(StringTable.GetString97()), true, StringTable.GetString98(), StringTable.GetString42());
				btnConfirm.Clicked += (_, _) => NotifyChanged(AppointmentService.ChangeBookingStatus(appointment, BookingStatus.Confirmed));
				attachCommand(btnConfirm);
			}
			if (booking.IsEditable)
			{
				Button btnEdit = Styles.CreateButton(Translator.GetString(StringTable.GetString99()), false, StringTable.GetString100(), StringTable.GetString37());
				btnEdit.Clicked += (_, _) =>
				{
					// Passes the item's resource id, or 0 when it has no line, along with its
					// start.
					Booking updated = BookingDialogs.EditBooking(booking, null, appointment.Line?.ResourceId ?? 0, appointment.Start);
					NotifyChanged(updated != null);
				};
				attachCommand(btnEdit);
			}
			if (booking.Status == BookingStatus.Confirmed)
			{
				Button btnNoShow = Styles.CreateButton(Translator.GetString(StringTable.GetString26()), false, StringTable.GetString101(), StringTable.GetString102());
				btnNoShow.Clicked += (_, _) => NotifyChanged(AppointmentService.ChangeBookingStatus(appointment, BookingStatus.NoShow));
				attachCommand(btnNoShow);
			}
			if (booking.IsEditable)
			{
				Button btnCancel = Styles.CreateButton(Translator.GetString(StringTable.GetString103()), false, StringTable.GetString104(), StringTable.GetString105());
				btnCancel.Clicked += (_, _) => NotifyChanged(AppointmentService.ChangeBookingStatus(appointment, BookingStatus.Cancelled));
				attachCommand(btnCancel);
			}
			if (booking.Status == BookingStatus.Completed && booking.SaleId.HasValue)
			{
				Button btnTip = Styles.CreateButton(Translator.GetString(StringTable.GetString35()), false, StringTable.GetString106(), StringTable.GetString60());
				btnTip.Clicked += (_, _) => NotifyChanged(AppointmentService.RegisterTipPayment(appointment));
				attachCommand(btnTip);
			}

            // The command grid is added only if at least one command was attached.
            if (row > 0 || col > 0)
				panel.Append(commands);
			detail.Append(panel);
		}

        /// <summary>
        /// Opens the booking dialog preset with a resource and start; the toolbar passes resource
        /// 0. A cancel just rebuilds without raising Changed. On success the new booking is
        /// selected, the view moves to its day if different, and the grid jumps to it.
        /// </summary>
        void OpenAgenda(long resourceId, DateTime start)
		{
			Booking booking = BookingDialogs.EditBooking(null, null, resourceId, start);
			if (booking == null)
			{
				Rebuild();
				return;
			}
			selectedId = booking.Id;
			// The day is changed directly rather than through GoTo, so the new selection is kept.
			if (booking.StartDate.Date != day)
				day = booking.StartDate.Date;
			scrollToTarget = true;
			NotifyChanged(true);
		}

		/// <summary>
		/// Moves the agenda back one day.
		/// </summary>
		void HandlerBtnToday(object o, EventArgs x) => GoTo(day.AddDays(-1));
		void HandlerBtnDateClicked(object o, EventArgs x) => ChooseDate();
		void HandlerBtnNextClicked(object o, EventArgs x) => GoTo(day.AddDays(1));
		void HandlerBtnGoDateNowClicked(object o, EventArgs x) => GoTo(DateTime.Today);
		void HandlerBtnOnlyStaffToggled(object o, EventArgs x) => Rebuild();

		void HandlerBtnTrainerClicked(object o, EventArgs x) => NotifyChanged(BookingDialogs.NewResource(ResourceKind.Staff) != null);
        void HandlerBtnRoomClicked(object o, EventArgs x) => NotifyChanged(BookingDialogs.NewResource(ResourceKind.Room) != null);

		void HandlerBtnServiceClicked(object o, EventArgs x) => NotifyChanged(BookingDialogs.NewBookableService() != null);

		/// <summary>
		/// Opens a new booking with no preset resource, starting at the time DayDate computes.
		/// </summary>
		void HandlerBtnNewClicked(object o, EventArgs x) => OpenAgenda(0, DayDate());
	}
}
