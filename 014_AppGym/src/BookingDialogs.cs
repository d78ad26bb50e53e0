/*
 * Builds the gym's booking popups as Gtk dialogs and turns what is entered into records: a member
 * sale, a staff member or room, a bookable service, and a booking. The dialog entry points
 * EditPartnerAgenda, EditResource, NewBookableService and EditBooking first check
 * GymAccessRestrictions and stop on denial. Each then lays out a vertical Gtk.Box, hands it to
 * CreateDialogWindow, and reads the fields back only when Run returns Yes. The shared combo
 * helpers store values as invariant-culture integer ids, so they survive the round trip through
 * ActiveId. EditBooking chains into NewBookableService and NewResource when the catalogue or the
 * resource list is empty, so a first booking can be taken from an empty setup.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using App.Strings;
using Warehouse.AxisWidgets;
using Warehouse.Business;
using Warehouse.Business.Entities;
using Warehouse.Business.Hr;
using Warehouse.Business.Resv;
using Warehouse.Presentation.Dialogs;

namespace App.Gym
{
    /// <summary>
    /// Booking popups: pay for a member, create or edit bookings, add staff or rooms, add a service.
    /// </summary>
    public static partial class BookingDialogs
    {
        /// <summary>Minute of day the editable agenda starts at (06:00).</summary>
        public const int AgendaFirstMinute = 6 * 60;

        /// <summary>Minute of day the editable agenda ends at (23:00).</summary>
        public const int AgendaLastMinute = 23 * 60;

        #region Partner

        /// <summary>Pay dialog for a member — true when the sale was recorded.</summary>
        public static bool EditPartnerAgenda(Partner partner)
        {
            // Refused access ends as if the dialog were cancelled, before any widget is built; a
            // null member likewise returns false.
            if (GymAccessRestrictions.IsDenied(StringTable.GetString2())) {
                return false;
            }

            if (partner == null) {
                return false;
            }

            // The lines list, the reference and the charge flag live outside the loop, so each
            // re-shown dialog starts with what the cashier entered last time; the panel is handed
            // this same list object, so lines added there are what Count checks below.
            var lines = new List<SaleLine>();
            string reference = string.Empty;
            var chargeToAccount = false;
            bool ok;

            // "Nothing to pay" does not really need blocking: it only says the dialog was
            // empty. So warn and re-show the dialog, until there is something to pay or
            // the cashier cancels.
            do {
                ok = RunPartnerAgendaDialog(partner, lines, ref reference,
                    ref chargeToAccount);
                // A cancel on any pass discards everything and records no sale.
                if (!ok) {
                    return false;
                }

                if (lines.Count == 0) {
                    MessageError.ShowDialog(
                        Warehouse.Business.Translator.GetString("Nothing is listed to pay. Add the sale lines."),
                        ErrorSeverity.Warning);
                }
            } while (lines.Count == 0);

            // Reached only with at least one line; the result of GymBilling.RecordSale becomes the
            // dialog's result.
            return GymBilling.RecordSale(partner, lines, reference, chargeToAccount);
        }

        /// <summary>
        /// Builds and runs one pass of the pay dialog. The form reads its start values from the ref
        /// parameters and writes them back, so values typed before a rerun are kept; the return is
        /// true only for a Yes result.
        /// </summary>
        static bool RunPartnerAgendaDialog(Partner partner, List<SaleLine> lines, ref string reference, ref bool chargeToAccount)
        {
            // The panel carries the state shared by the line list, the total label and the
            // add-items button; its refresh delegate is set to RebuildLines and called once, so
            // lines already present on a rerun show with their total.
            var panel = new OrderLinesPanel();
            panel.lines = lines;
            panel.partner = partner;

            var box = new Gtk.Box(Gtk.Orientation.Vertical, 10);
            var lblPartner = new Gtk.Label(panel.partner.Name) {
                Xalign = 0f
            };
            lblPartner.AddCssClass(StringTable.PartnerNameCssClass());
            box.Append(lblPartner);

            // The debt row appears only for a positive balance; a zero or negative balance adds
            // nothing.
            double debt = GymBilling.GetDebt(panel.partner.Id);
            if (debt > 0d) {
                box.Append(Styles.CreateLabel(StringTable.GetString86(),
                    string.Format(Warehouse.Business.Translator.GetString(StringTable.DebtFormat()),
                        Currency.ToString(debt, PriceType.Sale)), 0f));
            }

            panel.list = new Gtk.Box(Gtk.Orientation.Vertical, 6);
            Gtk.ScrolledWindow scroll = AxisLayout.VerticalScroll(panel.list, false);
            // A 240-pixel minimum height together with Vexpand keeps the list visible even when
            // empty and lets it grow with the window.
            scroll.SetSizeRequest(-1, 240);
            scroll.Vexpand = true;
            AxisLayout.Transparent(scroll);
            box.Append(scroll);

            var bottomRow = new Gtk.Box(Gtk.Orientation.Horizontal, 8);
            Gtk.Button btnAddItems = Styles.CreateButton(
                Warehouse.Business.Translator.GetString(StringTable.AddItemsText()), false,
                StringTable.AddItemsIcon(), StringTable.GetString60());
            bottomRow.Append(btnAddItems);
            panel.lblTotal = Styles.CreateLabel(StringTable.GetString66(), string.Empty, 1f);
            panel.lblTotal.Hexpand = true;
            panel.lblTotal.Valign = Gtk.Align.Center;
            bottomRow.Append(panel.lblTotal);
            box.Append(bottomRow);

            panel.refresh = panel.RebuildLines;
            panel.refresh();
            btnAddItems.Clicked += panel.OnAddItemsClick;

            var txtReference = new Gtk.Entry {
                Hexpand = true,
                MaxLength = 255,
                Name = StringTable.ReferenceEntryName(),
                Text = reference
            };
            box.Append(LabeledField(Warehouse.Business.Translator.GetString(StringTable.ReferenceLabel()), txtReference));
            AxisKeyboard.Attach(txtReference);

            var chkChargeToAccount = new Gtk.CheckButton {
                Label = Warehouse.Business.Translator.GetString(StringTable.ChargeToAccountLabel()),
                Active = chargeToAccount,
                Name = StringTable.ChargeToAccountCheckName()
            };
            box.Append(chkChargeToAccount);

            AxisWindow frm = CreateDialogWindow(box, StringTable.PaymentDialogName(), MemberDisplay.ChargeToMemberAccount);
            frm.OptionsButton.Label = Warehouse.Business.Translator.GetString(StringTable.GetString165());
            // The fields are copied back whatever the result; only ok tells the caller whether to
            // use them.
            bool ok = frm.Run() == AxisDialogResult.Yes;
            reference = txtReference.Text;
            chargeToAccount = chkChargeToAccount.Active;
            return ok;
        }

        #endregion

        #region Resources

        /// <summary>
        /// No IsActive filter is applied, so inactive staff and rooms are returned too; the list is
        /// rebuilt from Resource.GetAll on every call.
        /// </summary>
        public static List<Resource> GetResources(bool onlyStaff = false)
        {
            // Rooms are dropped only when onlyStaff is set; lockers and hotel rooms never come. Ties
            // in the cached sort flag fall back to Ordinal, then Name.
            var resources = Resource.GetAll()
                .Where(r => r.Kind == ResourceKind.Staff || (!onlyStaff && r.Kind == ResourceKind.Room))
                .OrderBy(SelectorCache.Instance.GetResourceSortFlag)
                .ThenBy(r => r.Ordinal)
                .ThenBy(r => r.Name)
                .ToList();
            return resources;
        }

        /// <summary>The bookable services offered for booking, by name.</summary>
        public static List<BookableService> GetBookableServices()
        {
            // Inactive services are dropped; EditBooking uses this list both to decide whether any
            // service exists and to map an existing booking's item back to a service.
            var services = BookableService.GetAll()
                .Where(s => s.IsActive)
                .OrderBy(s => s.Name)
                .ToList();
            return services;
        }

        /// <summary>
        /// Any kind other than Staff, Room or Class, including ResourceKind.Any in the service
        /// dialog, falls back to the generic translated "Resource" label.
        /// </summary>
        public static string GetResourceKindName(ResourceKind kind)
        {
            switch (kind) {
                case ResourceKind.Staff: return MemberDisplay.StaffWord;
                case ResourceKind.Room: return MemberDisplay.RoomWord;
                case ResourceKind.Class: return Warehouse.Business.Translator.GetString("Class");
                default: return Warehouse.Business.Translator.GetString("Resource");
            }
        }

        #endregion

        #region Add resource (staff or room)

        /// <summary>
        /// Builds a combo whose ids are the invariant-culture digits of each value and whose labels
        /// come from labelFor. A current value missing from the options is inserted in order so it
        /// can still be selected: options 15, 30, 45 with current 20 give 15, 20, 30, 45 with 20
        /// active.
        /// </summary>
        static Gtk.ComboBoxText CreateNumberCombo(string name, IEnumerable<int> options, int current, Func<int, string> labelFor)
        {
            var combo = new Gtk.ComboBoxText {
                Hexpand = true,
                Name = name
            };
            // ToList makes a new list, so adding current does not alter the caller's array.
            var values = options.ToList();
            if (!values.Contains(current)) {
                values.Add(current);
                values.Sort();
            }

            foreach (int value in values) {
                combo.Append(value.ToString(System.Globalization.CultureInfo.InvariantCulture),
                    labelFor(value));
            }

            combo.ActiveId = current.ToString(System.Globalization.CultureInfo.InvariantCulture);
            return combo;
        }

        /// <summary>
        /// Reads back the integer id written by CreateNumberCombo; when ActiveId does not parse,
        /// for example with no selection, the fallback is returned.
        /// </summary>
        static int ReadComboInt(Gtk.ComboBoxText combo, int fallback)
        {
            return int.TryParse(combo.ActiveId, System.Globalization.NumberStyles.Integer,
                       System.Globalization.CultureInfo.InvariantCulture, out int minutes)
                ? minutes
                : fallback;
        }

        /// <summary>
        /// Tries prefix 1, prefix 2 and so on, and returns the first code not already taken,
        /// compared without case: with "Staff 1" and "staff 2" in use and prefix Staff, the result
        /// is "Staff 3". Gaps are reused, so once "Staff 2" is gone the next code is "Staff 2"
        /// again.
        /// </summary>
        static string MakeUniqueResourceCode(List<Resource> existing, string prefix)
        {
            var used = new HashSet<string>(existing.Select(r => r.Code), StringComparer.OrdinalIgnoreCase);
            for (int i = 1; ; i++) {
                string candidate = string.Format("{0} {1}", prefix, i);
                if (!used.Contains(candidate)) {
                    return candidate;
                }
            }
        }

        /// <summary>
        /// Returns the resource only when the edit dialog saved it; a cancel, denied access or a
        /// failed check gives null and nothing is stored.
        /// </summary>
        public static Resource NewResource(ResourceKind preset)
        {
            var created = new Resource {
                Kind = preset,
                Capacity = 1,
                // A new resource is scheduled right away — a way to park one uses the
                // edit dialog.
                IsActive = true
            };
            return EditResource(created) ? created : null;
        }

        /// <summary>
        /// Add or edit a staff member or a room. The code and the ordinal of a new one
        /// are assigned automatically.
        /// </summary>
        public static bool EditResource(Resource resource)
        {
            if (GymAccessRestrictions.IsDenied(StringTable.GetString217())) {
                return false;
            }

            if (resource == null) {
                return false;
            }

            // Any id of zero or below counts as unsaved. This decides whether a code and an
            // ordinal are assigned and whether the Active box is shown.
            bool isNew = resource.Id <= 0;

            var box = new Gtk.Box(Gtk.Orientation.Vertical, 10);
            var txtName = new Gtk.Entry {
                Hexpand = true,
                MaxLength = 255,
                Name = "ResourceNameEntry",
                Text = resource.Name ?? string.Empty
            };
            box.Append(LabeledField(Warehouse.Business.Translator.GetString("Name"), txtName));
            AxisKeyboard.Attach(txtName);

            var cmbKind = new Gtk.ComboBoxText {
                Hexpand = true,
                Name = "ResourceKindCombo"
            };
            cmbKind.Append(((int)ResourceKind.Staff).ToString(), GetResourceKindName(ResourceKind.Staff));
            cmbKind.Append(((int)ResourceKind.Room).ToString(), GetResourceKindName(ResourceKind.Room));
            // Any kind other than Room is shown as Staff, since only these two kinds are offered
            // here.
            cmbKind.ActiveId = ((int)(resource.Kind == ResourceKind.Room
                    ? ResourceKind.Room
                    : ResourceKind.Staff))
                .ToString();
            box.Append(LabeledField(Warehouse.Business.Translator.GetString("Kind"), cmbKind));

            // Commission is staff-only and collapsed for a room.
            var txtCommission = new Gtk.Entry {
                Hexpand = true,
                MaxLength = 10,
                Name = "CommissionPercentEntry",
                Text = resource.CommissionPercent.ToString(StringTable.GetString72(),
                    System.Globalization.CultureInfo.CurrentCulture)
            };
            var rowCommission = LabeledField(Warehouse.Business.Translator.GetString("Commission %"), txtCommission);
            box.Append(rowCommission);
            AxisKeyboard.Attach(txtCommission);

            // Employee is staff-only too.
            var cmbEmployee = new Gtk.ComboBoxText {
                Hexpand = true,
                Name = "EmployeeCombo"
            };
            cmbEmployee.Append(StringTable.NoEmployeeId(),
                Warehouse.Business.Translator.GetString("(None)"));
            foreach (var employee in Employee.GetAll()
                         .Where(e => e.IsActive && !Warehouse.Business.Hr.Employee.IsDefault(e.Id))
                         .OrderBy(e => e.FullName)) {
                cmbEmployee.Append(employee.Id.ToString(System.Globalization.CultureInfo.InvariantCulture),
                    employee.FullName);
            }

            // When the stored id matches no row (no link, an inactive employee or the default
            // one), Active is below zero and the (None) row at index 0 is selected instead.
            cmbEmployee.ActiveId = (resource.EmployeeId ?? 0L).ToString(System.Globalization.CultureInfo.InvariantCulture);
            if (cmbEmployee.Active < 0) {
                cmbEmployee.Active = 0;
            }

            var rowEmployee = LabeledField(Warehouse.Business.Translator.GetString("Employee"), cmbEmployee);
            box.Append(rowEmployee);

            // syncKind hides the commission and employee rows whenever the kind combo does not
            // hold Staff; it runs once now for the starting kind and again on every change.
            Action syncKind = null;
            syncKind = () => {
                bool staff = int.TryParse(cmbKind.ActiveId,
                                 System.Globalization.CultureInfo.InvariantCulture,
                                 out int kindInt) &&
                             (Warehouse.Business.Resv.ResourceKind)kindInt ==
                             Warehouse.Business.Resv.ResourceKind.Staff;
                rowCommission.Visible = staff;
                rowEmployee.Visible = staff;
            };
            cmbKind.Changed += (_, _) => syncKind();
            syncKind();

            // The box is hidden for a new resource, and the save step ORs in isNew, so a new
            // resource is stored as active whatever the box holds.
            var chkActive = new Gtk.CheckButton {
                Label = Warehouse.Business.Translator.GetString("Active"),
                Active = resource.IsActive,
                Name = "ResourceActiveCheck",
                Visible = !isNew
            };
            box.Append(chkActive);

            string title = isNew
                ? (resource.Kind == ResourceKind.Room ? MemberDisplay.NewRoom : MemberDisplay.NewStaff)
                : MemberDisplay.EditStaffOrRoom;
            AxisWindow frm = CreateDialogWindow(box, "ResourceDialog", title);
            if (frm.Run() != AxisDialogResult.Yes) {
                return false;
            }

            // Validation runs only after the dialog has closed, so a blank name or a bad
            // commission ends the whole edit with false rather than re-showing the form.
            string name = txtName.Text.Trim();
            if (name.Length == 0) {
                MessageError.ShowDialog(
                    MemberDisplay.EnterStaffOrRoomName,
                    ErrorSeverity.Warning);
                return false;
            }

            var kind = (ResourceKind)int.Parse(cmbKind.ActiveId);
            double commission = 0d;
            long employeeId = 0L;
            // Rooms skip this block, so they are saved with zero commission and no employee,
            // whatever was stored before.
            if (kind == ResourceKind.Staff) {
                // The percent sign is stripped and an empty field means 0. Otherwise the value
                // must parse in the current culture and lie from 0 to 100 inclusive, so whether
                // 12,5 or 12.5 is accepted depends on the locale.
                string rawCommission = txtCommission.Text.Trim().Replace("%", string.Empty);
                if (rawCommission.Length > 0
                    && (!double.TryParse(rawCommission, System.Globalization.NumberStyles.Number,
                            System.Globalization.CultureInfo.CurrentCulture, out commission)
                        || commission < 0 || commission > 100)) {
                    MessageError.ShowDialog(
                        Warehouse.Business.Translator.GetString("Commission % must be a number between 0 and 100."),
                        ErrorSeverity.Warning);
                    return false;
                }

                // A failed parse of the selected id leaves employeeId at 0.
                long.TryParse(cmbEmployee.ActiveId, out employeeId);
            }

            // For a new resource the ordinal is the count of all resources before it is added, so
            // with 4 existing rows it gets 4; the code prefix is the literal Staff or Room, by the
            // chosen kind.
            var existing = Resource.GetAll().ToList();
            if (isNew) {
                resource.Code = MakeUniqueResourceCode(existing,
                    kind == ResourceKind.Room
                        ? "Room"
                        : "Staff");
                resource.Ordinal = existing.Count;
                resource.Capacity = 1;
            }

            resource.Name = name;
            resource.Kind = kind;
            resource.CommissionPercent = commission;
            // A zero id clears the employee link — staff isn't tied to a payroll record.
            resource.EmployeeId = employeeId <= 0 ? null : employeeId;
            resource.IsActive = isNew || chkActive.Active;
            // Only this call persists the change; every early return above leaves the resource
            // object unchanged.
            resource.CommitChanges();
            return true;
        }

        #endregion

        #region Services

        /// <summary>
        /// Add a service: makes a sellable item that is not bookable yet into a
        /// <see cref="Warehouse.Business.Resv.BookableService"/> with its duration,
        /// clean-up time, deposit and the kind of resource it needs.
        /// </summary>
        public static BookableService NewBookableService()
        {
            if (GymAccessRestrictions.IsDenied(StringTable.GetString217())) {
                return null;
            }

            // Items already linked to a bookable service, active or not, are left out, so each
            // item can back at most one service created here.
            var used = new HashSet<long>(BookableService.GetAll().Select(b => b.ItemId));
            var itemServices = LoadSellableItems()
                .Where(item => !used.Contains(item.Id))
                .ToList();

            // With nothing left to offer, the dialog is not built and null is returned.
            if (itemServices.Count == 0) {
                MessageError.ShowDialog(
                    Warehouse.Business.Translator.GetString("Add a service first from the grid."),
                    ErrorSeverity.Warning);
                return null;
            }

            var box = new Gtk.Box(Gtk.Orientation.Vertical, 10);
            var cmbItem = CreateItemCombo(itemServices, null);
            cmbItem.Name = "ServiceItemCombo";
            box.Append(LabeledField(Warehouse.Business.Translator.GetString("Service"), cmbItem));

            string minutes = Warehouse.Business.Translator.GetString("min");
            // The defaults are 60 minutes, no clean-up and no deposit, and each combo is read back
            // with the same value as its fallback.
            var cmbDuration = CreateNumberCombo("DurationCombo", new[] { 15, 30, 45, 60, 75, 90, 120, 150, 180 },
                60, v => v + " " + minutes);
            box.Append(LabeledField(Warehouse.Business.Translator.GetString("Duration"), cmbDuration));

            var cmbBuffer = CreateNumberCombo("BufferCombo", new[] { 0, 5, 10, 15, 20, 30 },
                0, v => v + " " + minutes);
            box.Append(LabeledField(Warehouse.Business.Translator.GetString("Clean‑up"), cmbBuffer));

            var cmbDeposit = CreateNumberCombo("DepositCombo", new[] { 0, 10, 20, 25, 30, 50, 100 },
                0,
                v => v + " %");
            box.Append(LabeledField(Warehouse.Business.Translator.GetString("Pay now"), cmbDeposit));

            var cmbKind = new Gtk.ComboBoxText {
                Hexpand = true,
                Name = "RequiredKindCombo"
            };
            // Any is appended first, so index 0 below selects it.
            foreach (var kind in new[] { ResourceKind.Any, ResourceKind.Staff, ResourceKind.Room }) {
                cmbKind.Append(((int)kind).ToString(), GetResourceKindName(kind));
            }

            cmbKind.Active = 0; // No preference
            box.Append(LabeledField(Warehouse.Business.Translator.GetString("Needs"), cmbKind));

            AxisWindow frm = CreateDialogWindow(box, "ServiceDialog",
                Warehouse.Business.Translator.GetString(StringTable.NewServiceTitle()));
            if (frm.Run() != AxisDialogResult.Yes) {
                return null;
            }

            // A selected id of zero or below returns null without a message.
            long itemId = ReadSelectedId(cmbItem);
            if (itemId <= 0) {
                return null;
            }

            // The new service starts active, so GetBookableServices lists it right away.
            var service = new BookableService {
                ItemId = itemId,
                DurationMinutes = ReadComboInt(cmbDuration, 60),
                BufferMinutes = ReadComboInt(cmbBuffer, 0),
                DepositPercent = ReadComboInt(cmbDeposit, 0),
                RequiredKind = (ResourceKind)int.Parse(cmbKind.ActiveId),
                IsActive = true
            };
            service.CommitChanges();
            return service;
        }
        #endregion

        #region New booking

        /// <summary>
        /// New-booking / edit-booking dialog. Pass <paramref name="existing"/> to edit a
        /// booking: the dialog pre-fills member, service, resources, time and note
        /// from its lines, and on Save calls
        /// <see cref="Warehouse.Business.Resv.ResvBookingService.SaveAppointment"/> for that booking.
        /// Pass null to add a new booking.
        /// </summary>
        public static Booking EditBooking(Booking existing, Partner partner, long resourceId, DateTime start)
        {
            if (GymAccessRestrictions.IsDenied(StringTable.NewBookingAccessKey())) {
                return null;
            }

            // A booking needs a catalogue service and at least one resource to be
            // taken here.
            var services = GetBookableServices();
            // When no active service exists, the user may create one on the spot. Declining, or
            // cancelling that dialog, ends with null; otherwise the list is reloaded so the new
            // service is offered.
            if (services.Count == 0) {
                using (var msgNoSvc = new MessageOkCancel(
                           Warehouse.Business.Translator.GetString(StringTable.GetString61()), string.Empty,
                           Warehouse.Business.Translator.GetString("First add a service in the list on Services - then add bookings to it."),
                           StringTable.GetString6())) {
                    if (msgNoSvc.Run() != Gtk.ResponseType.Ok) {
                        return null;
                    }
                }

                if (NewBookableService() == null) {
                    return null;
                }

                services = GetBookableServices();
            }

            // An empty staff-and-room list prompts for a new staff member in the same way; a setup
            // with rooms only passes this check.
            if (GetResources(false).Count == 0) {
                using (var msgNoStaff = new MessageOkCancel(
                           Warehouse.Business.Translator.GetString(StringTable.GetString61()), string.Empty,
                           MemberDisplay.NoStaffAddNow, StringTable.GetString6())) {
                    if (msgNoStaff.Run() != Gtk.ResponseType.Ok) {
                        return null;
                    }
                }

                if (NewResource(Warehouse.Business.Resv.ResourceKind.Staff) == null) {
                    return null;
                }
            }

            // The draft holds the form state across reruns. Minutes is minutes past midnight of
            // start, so 09:30 gives 570, and the save rebuilds the time as Date plus Minutes.
            var draft = new BookingDraft {
                Partner = partner,
                ResourceId = resourceId,
                Date = start.Date,
                Minutes = (int)start.TimeOfDay.TotalMinutes,
                Note = existing?.Note
            };

            // When editing, pre-fill the dialog from the existing booking's first line
            // (resource & service) and the extra lines.
            if (existing != null) {
                var lines = Warehouse.Business.Resv.BookingLine
                    .GetForBooking(existing.Id)
                    .OrderBy(l => l.Id)
                    .ToList();
                var primary = lines.FirstOrDefault();
                if (primary != null) {
                    draft.ResourceId = primary.ResourceId;
                    // The service is found by matching the line's SPLocId to a service's ItemId
                    // among active services only; no match sets ServiceId to 0.
                    draft.ServiceId = services.FirstOrDefault(s => s.ItemId == primary.SPLocId)?.Id ?? 0L;

                    // Every line past the first is one of the typed extras → pre-select their
                    // resources in the "Extra resources" list.
                    draft.ExtraResourceIds = lines
                        .Skip(1)
                        .Select(l => l.ResourceId)
                        .Distinct()
                        .Where(id => id > 0L)
                        .ToList();
                }

                // A partner passed in takes precedence; only a null one is looked up from the
                // booking's PartnerId.
                draft.Partner = draft.Partner ?? Warehouse.Business.Entities.Partner.Cache.GetById(existing.PartnerId);
            }

            Warehouse.Business.Resv.Booking created;
            // Each pass re-shows the form with the draft, so a warning keeps what the user
            // entered; only a cancel returns null, and only a successful save leaves the loop.
            while (true) {
                if (!EditBooking(existing, draft, services)) {
                    return null;
                }

                // A ServiceId with no active match yields null, which is passed to SaveAppointment
                // as it is.
                var bookingService = services.FirstOrDefault(s => s.Id == draft.ServiceId);

                var allResources = Warehouse.Business.Resv.Resource.GetAll().ToList();
                var chosenResources = new List<Warehouse.Business.Resv.Resource>();
                // The primary resource goes first, the extras follow, and duplicates are removed:
                // primary 3 with extras 3 and 5 gives 3, 5. Ids not found in Resource.GetAll, such
                // as 0, are dropped without a message.
                foreach (long chosenId in new[] { draft.ResourceId }.Concat(draft.ExtraResourceIds).Distinct()) {
                    var resource = allResources.FirstOrDefault(r => r.Id == chosenId);
                    if (resource != null) {
                        chosenResources.Add(resource);
                    }
                }

                // Checked after the resources are gathered but before any save; without a member
                // the loop goes round again.
                if (draft.Partner == null) {
                    MessageError.ShowDialog(
                        MemberDisplay.ChooseMemberForAppointment,
                        ErrorSeverity.Warning);
                    continue;
                }

                // Only InvalidOperationException is treated as a refusal shown to the user with
                // its message, after which the form is re-shown; any other exception leaves the
                // method.
                try {
                    created = Warehouse.Business.Resv.ResvBookingService.SaveAppointment(existing, draft.Partner.Id,
                        bookingService, chosenResources, draft.Date.AddMinutes(draft.Minutes),
                        draft.Note, BusinessDomain.LoggedUser.Id);
                } catch (InvalidOperationException ex) {
                    MessageError.ShowDialog(ex.Message, ErrorSeverity.Warning);
                    continue;
                }

                break;
            }

            return created;
        }
        #endregion
    }
}
