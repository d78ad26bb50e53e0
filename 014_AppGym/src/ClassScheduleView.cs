/*
 * Shows recurring classes as a seven-column week grid above a detail panel for the one selected
 * class, and lets staff add, edit or delete classes and enrol or unenrol members. Refresh is the
 * single rebuild path: it reloads classes and gym-class resources, redraws every column through
 * BuildClassCard, then calls ShowClassDetail for the selection. The selection lives only in
 * selectedId, which card clicks set and Refresh checks against the reloaded classes. Enrolments
 * come from booking lines on the class's resource during its next occurrence, filtered by
 * BookingsForSession. Every successful change reruns Refresh and then raises Changed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Gtk;
using Pango;
using App.Strings;
using Warehouse.AxisWidgets;
using Warehouse.Business;
using Warehouse.Business.Entities;
using Warehouse.Business.Resv;
using Warehouse.Presentation.Dialogs;
using Item = Warehouse.Business.Entities.Item;

namespace App.Gym
{
    /// <summary>
    /// Parcours "Cours" : vue hebdomadaire des cours récurrents
    /// + panneau de détail avec contrôle des places restantes.
    /// Inscription d'un membre → réservation liée au cours.
    /// </summary>
    public sealed class ClassScheduleView : Box
    {
        /// <summary>
        /// Day columns container; emptied and refilled on each Refresh.
        /// </summary>
        private readonly Box week;
        /// <summary>
        /// Detail container; ShowClassDetail clears and rebuilds it on each Refresh.
        /// </summary>
        private readonly Box detail;
        private readonly Label lblCount;
        /// <summary>
        /// Id of the selected class, or -1 for none; it outlives the widgets because every card and
        /// detail row is recreated on each Refresh.
        /// </summary>
        private long selectedId = -1;

        /// <summary>
        /// Raised after a successful add, edit, delete, enrol, unenrol or resource creation, always
        /// after the view has already refreshed itself.
        /// </summary>
        public event EventHandler Changed;

        public ClassScheduleView()
            : base(Orientation.Vertical, 12)
        {
            MarginStart = MarginEnd = MarginTop = MarginBottom = 16;

            var header = new Box(Orientation.Horizontal, 8);
            lblCount = Styles.CreateLabel("📅", string.Empty, 0f);
            lblCount.Hexpand = true;
            header.Append(lblCount);
            Button btnMgr = Styles.CreateButton(Translator.GetString("Cours..."), false,
                                                StringTable.GetString185(), null);
            btnMgr.Hexpand = false;
            // This button opens the new-resource prompt through OnCmdReload and rebuilds the view
            // only if a resource was created.
            btnMgr.Clicked += OnCmdReload;
            header.Append(btnMgr);
            Button btnNew = Styles.CreateButton(Translator.GetString("Nouveau cours"), true,
                                                StringTable.GetString187(), null);
            btnNew.Hexpand = false;
            btnNew.Clicked += (s, ev) => AddClass();
            header.Append(btnNew);
            Append(header);

            // Homogeneous gives the seven day columns equal width; Valign Start keeps columns from
            // stretching to the tallest one.
            week = new Box(Orientation.Horizontal, 8) { Homogeneous = true, Valign = Align.Start };
            ScrolledWindow weekScroll = AxisLayout.VerticalScroll(week);
            weekScroll.Vexpand = true;
            AxisLayout.Transparent(weekScroll);
            Append(weekScroll);

            detail = new Box(Orientation.Vertical, 8) { Valign = Align.Start };
            ScrolledWindow detailScroll = AxisLayout.VerticalScroll(detail);
            detailScroll.Vexpand = true;
            AxisLayout.Transparent(detailScroll);
            Append(detailScroll);

            // Builds the initial content so the view is populated before it is first shown.
            Refresh();
        }

        /// <summary>
        /// Reloads all data and rebuilds both panels from scratch; card clicks and every mutating
        /// action call it, so nothing is updated incrementally.
        /// </summary>
        public void Refresh()
        {
            List<ClassSchedule> classes = ClassSchedule.GetAll().ToList();
            List<Resource> rooms = Resource.GetAll()
                                           .Where(x => x.Kind == ResourceKind.GymClass)
                                           .ToList();

            // Classes are counted whether active or not, while equipment counts only active
            // gym-class resources; e.g. 5 classes and 3 rooms of which 2 are active give "5 cours
            // / semaine • 2 équipement(s)".
            lblCount.Text = string.Format(Translator.GetString("{0} cours / semaine"), classes.Count)
                            + " \u2022 "
                            + string.Format(Translator.GetString("{0} équipement(s)"), rooms.Count(x => x.IsActive));

            // If the selected class was deleted or is no longer returned, the selection falls back
            // to none so the detail panel shows its placeholder.
            ClassSchedule selected = classes.FirstOrDefault(x => x.Id == selectedId);
            if (selected == null)
                selectedId = -1;

            // --- Vue hebdo ---
            Styles.ClearChildren(week);
            // Today's ISO day number, used only to give today's column a different header icon.
            int today = MemberDisplay.GetIsoDayNumber(DateTime.Today);
            for (int iso = 1; iso <= 7; iso++)
            {
                Box col = new Box(Orientation.Vertical, 6) { Hexpand = true, Valign = Align.Start };
                col.AddCssClass("week-col");

                Label head = Styles.CreateLabel(iso == today ? "\U0001f4c5" : "\U0001f4c6", MemberDisplay.GetDayName(iso), 0.5f);
                col.Append(head);

                // Classes are placed in the column matching their DayOfWeek and ordered by
                // ascending StartMinutes, e.g. 540 before 1080.
                foreach (ClassSchedule sch in classes.Where(x => x.DayOfWeek == iso)
                                                    .OrderBy(x => x.StartMinutes))
                    col.Append(BuildClassCard(sch, rooms));

                week.Append(col);
            }

            ShowClassDetail(selected, rooms);
        }

        /// <summary>
        /// Builds one clickable tile; when the product or resource lookup finds nothing, a fallback
        /// string replaces the name.
        /// </summary>
        private Widget BuildClassCard(ClassSchedule sch, List<Resource> rooms)
        {
            Item item = Item.Cache.GetById(sch.ItemId);
            Resource room = rooms.FirstOrDefault(x => x.Id == sch.ResourceId);

            Button card = new Button { Name = "class-card" };
            card.AddCssClass("tile-item");

            Box content = new Box(Orientation.Vertical, 2);
            content.AddCssClass(StringTable.GetString36());
            content.AddCssClass("tile-content");
            // The highlight follows selectedId because cards are rebuilt on each Refresh.
            if (sch.Id == selectedId)
                content.AddCssClass("tile-selected");
            if (!sch.IsActive)
                content.AddCssClass("tile-disabled");

            content.Append(Styles.CreateLabel("⏰", MemberDisplay.FormatMinutes(sch.StartMinutes) + " \u2022 "
                          + string.Format(Translator.GetString("{0} min"), sch.DurationMinutes), 0f));
            Label lblProd = Styles.CreateLabel(StringTable.GetString38(), item != null ? item.Name : StringTable.GetString20(), 0f);
            lblProd.Wrap = false;
            lblProd.Ellipsize = EllipsizeMode.End;
            content.Append(lblProd);
            Label lblRoom = Styles.CreateLabel(StringTable.GetString86(), room != null ? room.Name : StringTable.GetString20(), 0f);
            lblRoom.Wrap = false;
            lblRoom.Ellipsize = EllipsizeMode.End;
            content.Append(lblRoom);

            card.Child = content;
            // Clicking selects the class and rebuilds the whole view, so both the highlight and
            // the detail panel update together.
            card.Clicked += (s, ev) =>
            {
                selectedId = sch.Id;
                Refresh();
            };
            return card;
        }

        /// <summary>
        /// Renders the selected class: title, spot chip, next session line, action buttons and the
        /// list of members enrolled in that next session.
        /// </summary>
        private void ShowClassDetail(ClassSchedule sch, List<Resource> rooms)
        {
            Styles.ClearChildren(detail);
            if (sch == null)
            {
                // With no selection, the message depends on whether any class exists at all.
                detail.Append(Styles.CreateLabel("📅", ClassSchedule.GetAll().Count == 0
                    ? Translator.GetString("Aucun cours programmé. Cliquez « Nouveau cours » pour commencer.")
                    : Translator.GetString(StringTable.GetString197()), 0.5f));
                return;
            }

            Item item = Item.Cache.GetById(sch.ItemId);
            Resource room = rooms.FirstOrDefault(x => x.Id == sch.ResourceId);

            // Prochaine occurrence pour le contrôle des places.
            DateTime start = sch.NextOccurrence(DateTime.Now);
            // The session window is start plus duration, e.g. a 45-minute class starting at 18:00
            // ends at 18:45; the spot count, the enrolment list and enrolment itself all use this
            // window.
            DateTime end = start.AddMinutes(sch.DurationMinutes);

            Box top = Styles.CreateColumn(null);
            Box summary = new Box(Orientation.Horizontal, 8);
            Label lblTitle = Styles.CreateLabel(StringTable.GetString66(), string.Format("{0} — {1} {2}",
                                   item != null ? item.Name : StringTable.GetString20(),
                                   MemberDisplay.GetDayName(sch.DayOfWeek),
                                   MemberDisplay.FormatMinutes(sch.StartMinutes)), 0f);
            lblTitle.Hexpand = true;
            summary.Append(lblTitle);

            // Spots used are overlapping reservations on the class's resource in that window;
            // without a resource, used and capacity are both 0.
            long used = room != null
                ? BusinessDomain.DataAccessProvider.CountResvOverlaps(room.Id, start, end, -1L)
                : 0L;
            int capacity = room != null ? room.Capacity : 0;
            // The chip style switches once used reaches capacity, e.g. 12 of 12; with no resource,
            // 0 >= 0 also picks that style.
            Label lblSpots = Styles.CreateChip(string.Format("{0} / {1} places", used, capacity),
                                               used >= capacity ? StringTable.GetString126() : StringTable.GetString125());
            lblSpots.Name = "class-spots";
            summary.Append(lblSpots);
            top.Append(summary);

            string slot = string.Format(Translator.GetString("Prochaine séance : {0} à {1} ({2} min)"),
                                        MemberDisplay.FormatDate(start),
                                        MemberDisplay.FormatTimeOfDay(start.TimeOfDay),
                                        sch.DurationMinutes)
                         + " \u2022 " + (room != null ? room.Name : Translator.GetString("aucun équipement"));
            if (!sch.IsActive) slot += " \u2022 " + Translator.GetString("inactif");
            top.Append(Styles.CreateLabel(StringTable.GetString86(), slot, 0f));

            Box actions = new Box(Orientation.Horizontal, 8) { MarginTop = 4 };
            Button btnEnrol = Styles.CreateButton(MemberDisplay.EnrollMember, true,
                                                  StringTable.GetString205(), null);
            // Enrolling needs both a resource and a product for the class.
            btnEnrol.Sensitive = room != null && item != null;
            // start and end are captured here, so enrolment targets the occurrence shown even if
            // time passes before the click.
            btnEnrol.Clicked += (s, ev) => EnrollMember(sch, start, end);
            actions.Append(btnEnrol);
            Button btnEdit = Styles.CreateButton(Translator.GetString("Modifier"), false,
                                                 StringTable.GetString207(), null);
            btnEdit.Clicked += (s, ev) =>
            {
                // Refresh and Changed run only when the edit dialog reports a save.
                if (!BookingDialogs.EditClassSchedule(sch))
                    return;
                Refresh();
                Changed?.Invoke(this, EventArgs.Empty);
            };
            actions.Append(btnEdit);
            Button btnDelete = Styles.CreateButton(Translator.GetString("Supprimer"), false,
                                                   StringTable.GetString209(), null);
            btnDelete.Clicked += (s, ev) => DeleteClass(sch, item);
            actions.Append(btnDelete);
            top.Append(actions);

            top.Append(Styles.CreateLabel(StringTable.GetString66(), Translator.GetString("Inscriptions à cette séance"), 0f));

            // Without a resource there are no booking lines to match, so the list stays empty.
            List<Booking> enrollments = room != null
                ? BookingsForSession(room, start, end)
                : new List<Booking>();
            if (enrollments.Count == 0)
                top.Append(Styles.CreateLabel("📅", Translator.GetString("Aucune inscription pour cette séance."), 0f));

            foreach (Booking cap in enrollments)
            {
                Box row = new Box(Orientation.Horizontal, 12);
                row.AddCssClass(StringTable.GetString36());
                Partner member = Partner.Cache.GetById(cap.PartnerId);
                string name = member != null ? member.Name : StringTable.GetString20();
                Label avatar = new Label(Styles.GetInitials(name)) { Valign = Align.Center };
                avatar.AddCssClass("avatar-text");
                row.Append(avatar);
                Box left = new Box(Orientation.Vertical, 2) { Hexpand = true };
                Label l1 = Styles.CreateLabel(StringTable.GetString38(), name, 0f);
                l1.Wrap = false;
                l1.Ellipsize = EllipsizeMode.End;
                left.Append(l1);
                Label l2 = Styles.CreateLabel(StringTable.GetString86(), cap.Code + " \u2022 "
                                 + string.Format(Translator.GetString("Réservation donnée le {0}"),
                                                 MemberDisplay.FormatDate(cap.CreatedAt)), 0f);
                l2.Wrap = false;
                l2.Ellipsize = EllipsizeMode.End;
                left.Append(l2);
                row.Append(left);
                // Only Presence shows as present; the other status BookingsForSession lets
                // through, WaitingConfirmation, shows as absent.
                row.Append(Styles.CreateChip(cap.Status == BookingStatus.Presence
                                   ? Translator.GetString("Présent")
                                   : Translator.GetString("Absent"), StringTable.GetString125()));
                Button btnUnenrol = Styles.CreateButton(Translator.GetString("Désinscrire"), false,
                                                        StringTable.GetString216(), null);
                btnUnenrol.Hexpand = false;
                btnUnenrol.Clicked += (s, ev) => UnenrollMember(cap, name);
                row.Append(btnUnenrol);
                top.Append(row);
            }

            detail.Append(top);
        }

        /// <summary>Réservations d'événement en attente ou présentes
        /// sur l'équipement pendant la séance, par date de création.</summary>
        private static List<Booking> BookingsForSession(Resource room, DateTime start, DateTime end)
        {
            // Scans booking lines in the window on this resource and keeps their parent bookings
            // once each.
            var items = new List<Booking>();
            // A booking can own several lines in the window; seen keeps it from being added twice.
            var seen = new HashSet<long>();
            foreach (BookingLine line in BookingLine.GetInRange(start, end)
                                                    .Where(x => x.ResourceId == room.Id))
            {
                if (!seen.Add(line.BookingId))
                    continue;
                Booking cap = Booking.GetById(line.BookingId);
                if (cap == null)
                    continue;
                // Only event bookings that are waiting confirmation or present count, so cancelled
                // enrolments drop out of the list and the duplicate check.
                if (cap.Kind != BookingKind.Event)
                    continue;
                if (cap.Status != BookingStatus.WaitingConfirmation
                    && cap.Status != BookingStatus.Presence)
                    continue;
                items.Add(cap);
            }
            // Oldest enrolment first.
            return items.OrderBy(x => x.CreatedAt).ToList();
        }

        private void AddClass()
        {
            // When no schedulable resource exists, the user is asked to create one first;
            // cancelling that prompt aborts.
            if (BookingDialogs.LoadSchedulableResources().Count == 0
                && BookingDialogs.PromptNewResource() == null)
                return;

            var created = new ClassSchedule();
            if (!BookingDialogs.EditClassSchedule(created))
                return;
            // Selecting the new class by its Id opens the detail panel on it after the rebuild.
            selectedId = created.Id;
            Refresh();
            Changed?.Invoke(this, EventArgs.Empty);
        }

        private void DeleteClass(ClassSchedule sch, Item item)
        {
            // The access check runs before the confirmation dialog, so a denied user is never
            // asked.
            if (GymAccessRestrictions.IsDenied(StringTable.GetString217()))
                return;

            using (MessageOkCancel dlg = new MessageOkCancel(Translator.GetString("Supprimer ce cours"), string.Empty,
                            string.Format(Translator.GetString("Supprimer le cours « {0} » du {1} à {2} (les réservations déjà enregistrées sont conservées) ?"),
                                          item != null ? item.Name : StringTable.GetString20(),
                                          MemberDisplay.GetDayName(sch.DayOfWeek),
                                          MemberDisplay.FormatMinutes(sch.StartMinutes)),
                            StringTable.GetString6()))
            {
                // The using block disposes the dialog whether or not the user confirms.
                if (dlg.Run() != ResponseType.Ok)
                    return;
            }

            // Only the schedule is removed; the selection is cleared because its Id no longer
            // exists.
            ClassSchedule.Delete(sch.Id);
            selectedId = -1;
            Refresh();
            Changed?.Invoke(this, EventArgs.Empty);
        }

        private void EnrollMember(ClassSchedule sch, DateTime start, DateTime end)
        {
            // Nothing happens if no member is chosen.
            Partner partner = CheckInFlows.ChoosePartner();
            if (partner == null)
                return;
            // The resource is looked up again here, not taken from the list used to draw the
            // detail panel.
            Resource room = Resource.GetAll().FirstOrDefault(x => x.Id == sch.ResourceId);
            if (room != null)
            {
                // Blocks a second enrolment of the same member in the same session window,
                // counting only bookings that BookingsForSession keeps.
                if (BookingsForSession(room, start, end)
                    .Any(x => x.PartnerId == partner.Id))
                {
                    string memberName = partner.Name;
                    MessageError.ShowDialog(
                        string.Format(Translator.GetString("Impossible de confirmer : « {0} » a déjà une réservation à cette date."),
                                      memberName), ErrorSeverity.Error);
                    return;
                }
            }
            try
            {
                // Service failures arrive as InvalidOperationException; their message is shown and
                // the view is not refreshed.
                ResvBookingService.EnrollInClass(sch, start, partner.Id, BusinessDomain.LoggedUser.Id);
            }
            catch (InvalidOperationException ex)
            {
                MessageError.ShowDialog(ex.Message, ErrorSeverity.Error);
                return;
            }
            Refresh();
            Changed?.Invoke(this, EventArgs.Empty);
        }

        private void UnenrollMember(Booking cap, string fullName)
        {
            using (MessageOkCancel dlg = new MessageOkCancel(Translator.GetString("Désinscrire du cours"), string.Empty,
                            string.Format(Translator.GetString("Retirer « {0} » de la liste des inscrits ? L'enregistrement du cours reste créé."),
                                          fullName),
                            StringTable.GetString6()))
            {
                if (dlg.Run() != ResponseType.Ok)
                    return;
            }

            // Unenrolment changes the status instead of deleting, so the booking stays stored but
            // BookingsForSession no longer lists it.
            cap.Status = BookingStatus.Cancelled;
            cap.ModifiedAt = DateTime.Now;
            cap.CommitChanges();
            Refresh();
            Changed?.Invoke(this, EventArgs.Empty);
        }

        private void OnCmdReload(object o, EventArgs x)
        {
            // Refreshes and raises Changed only when a new resource was actually created.
            if (BookingDialogs.PromptNewResource() == null)
                return;
            Refresh();
            Changed?.Invoke(this, EventArgs.Empty);
        }
    }
}
