/*
 * Loads the appointment bookings for a day, or for one booking, and wraps each booking line in a
 * BookingView that carries its booking, all sibling lines, the resolved resources and the item.
 * The front-desk actions build on those views: changing status, taking an advance, checking out
 * into a sale, taking a tip, and drawing a section of the member panel. Status changes, advances,
 * checkout and tips are written through ResvBookingService. The three charging actions first check
 * the BookCharge permission. An InvalidOperationException from the service is shown in an error
 * dialog and the action returns false.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Warehouse.Business;
using Warehouse.Business.Entities;
using Warehouse.Business.Operations;
using Warehouse.Business.Resv;
using Warehouse.Data;
using Warehouse.Presentation;
using Warehouse.Presentation.Dialogs;
using Gtk;

namespace App.Gym
{
    /// <summary>
    /// Orquestra os atendimentos (<see cref="BookingView"/>) da FrontOffice: lista os atendimentos
    /// do dia, marca presença, ausência ou cancelamento, finaliza (gerando uma venda), registra
    /// sinal (antecipado) e gorjeta.
    /// </summary>
    public static class AppointmentService
    {
        /// <summary>
        /// Read from the logged user on every access, so each write records whoever is logged in at
        /// that moment.
        /// </summary>
        private static long UserId { get { return BusinessDomain.LoggedUser.Id; } }

        /// <summary>
        /// Lista todos os atendimentos cuja data de início é <paramref name="date"/>
        /// (de 00:00:00 até antes de 00:00:00 do dia seguinte), ordenados por horário de início.
        /// </summary>
        public static List<BookingView> GetAppointmentsForDate(DateTime date)
        {
            // The range is half-open from midnight to the next midnight, so a booking starting
            // exactly at the next 00:00 belongs to the following day.
            DateTime from = date.Date;
            DateTime to = date.Date.AddDays(1);

            // Keyed by id so that lines can be matched to their booking. The early return below
            // skips loading resources and lines when the day has no appointments.
            Dictionary<long, Booking> bookings = Booking.GetInRange(from, to)
                .Where(b => b.Kind == BookingKind.Appointment)
                .ToDictionary(b => b.Id);
            if (bookings.Count == 0) return new List<BookingView>();

            // All resources are loaded once and searched in memory for every line, instead of
            // being looked up per line.
            List<Resource> resources = Resource.GetAll().ToList();

            List<BookingView> appointments = new List<BookingView>();
            // Records which bookings produced at least one view, so that the remaining bookings
            // can get an empty entry afterwards.
            HashSet<long> withLine = new HashSet<long>();

            // Only lines in the same day range that belong to an appointment booking are kept,
            // grouped per booking and ordered by line id.
            foreach (KeyValuePair<long, List<BookingLine>> grouped in BookingLine.GetInRange(from, to)
                .Where(l => bookings.ContainsKey(l.BookingId))
                .GroupBy(l => l.BookingId)
                .ToDictionary(g => g.Key, g => g.OrderBy(l => l.Id).ToList()))
            {
                Booking booking = bookings[grouped.Key];
                withLine.Add(booking.Id);

                var group = grouped.Value;
                 // Resource ids with no match are dropped here, but a single line's own Resource
                 // below can still be null.
                 List<Resource> attributedResources = group.Select(l => resources.FirstOrDefault(r => r.Id == l.ResourceId)).Where(r => r != null).ToList();
                // One view per line: a booking with three lines yields three views that all share
                // the same Lines and Resources lists.
                foreach (BookingLine line in group)
                {
                    appointments.Add(new BookingView {
                        Booking = booking,
                        Line = line,
                        Lines = group,
                        Resources = attributedResources,
                        Resource = resources.FirstOrDefault(r => r.Id == line.ResourceId),
                        Item = Item.Cache.GetById(line.ItemId)
                    });
                }
            }

            // atendimentos sem linhas viram uma entrada "vazia" só para aparecerem na lista
            foreach (Booking booking in bookings.Values.Where(b => !withLine.Contains(b.Id)))
                appointments.Add(new BookingView { Booking = booking });

            // Booking id breaks ties between views with equal start times. OrderBy is stable, so
            // lines of the same booking keep their id order when their starts are equal.
            return appointments.OrderBy(c => c.Start).ThenBy(c => c.Booking.Id).ToList();
        }

        public static BookingView GetAppointmentById(long bookingId)
        {
            Booking booking = Booking.GetById(bookingId);
            if (booking == null) return null;

            // Unlike the day listing, this takes every line of the booking regardless of date. The
            // lowest-id line becomes the representative Line.
            var group = BookingLine.GetForBooking(bookingId).OrderBy(l => l.Id).ToList();
            BookingLine line = group.FirstOrDefault();
            List<Resource> resources = Resource.GetAll().ToList();
            // With no lines, Line, Resource and Item stay null and Lines is an empty list,
            // matching the empty entries of the day listing.
            return new BookingView {
            Booking = booking,
            Line = line,
            Lines = group,
            Resources = group.Select(l => resources.FirstOrDefault(r => r.Id == l.ResourceId)).Where(r => r != null).ToList(),
            Resource = line != null ? resources.FirstOrDefault(r => r.Id == line.ResourceId) : null,
            Item = line != null ? Item.Cache.GetById(line.ItemId) : null
        };
        }

        /// <summary>Atendimentos de hoje do cliente que estão confirmados ou com presença marcada, um por reserva.</summary>
        public static List<BookingView> GetPartnerAppointmentsToday(long partnerId)
        {
            // The day listing has one view per line. GroupBy keeps source order, so First takes
            // the earliest-starting view of each booking.
            return GetAppointmentsForDate(DateTime.Today)
                .Where(c => c.Booking.PartnerId == partnerId
                    && (c.Booking.Status == BookingStatus.Confirmed || c.Booking.Status == BookingStatus.Arrived))
                .GroupBy(c => c.Booking.Id)
                .Select(g => g.First())
                .ToList();
        }

        /// <summary>Sinal ainda não coberto por pagamento = preço × percentual do serviço − já antecipado (nunca negativo).</summary>
        public static double GetDepositDue(BookingView appointment)
        {
            // Empty entries, which have no line, owe no deposit.
            if (appointment?.Line == null) return 0;
            // The percentage comes from the first bookable service with the line's item, or 0 when
            // there is none. Example: price 150 at 30% gives 45.00 expected; with 20 already
            // advanced, 25 is due; with 50 advanced, the −5 result is clamped to 0.
            double percent = BookableService.GetAll().FirstOrDefault(s => s.ItemId == appointment.Line.ItemId)?.DepositPercent ?? 0;
            double expected = Math.Round(appointment.Price * percent / 100.0, 2);
            double remaining = expected - appointment.Booking.AdvanceAmount;
            return remaining > 0 ? remaining : 0;
        }

        public static bool ChangeBookingStatus(BookingView appointment, BookingStatus status)
        {
            if (appointment == null) return false;
            // Only cancelling and marking a no-show need the BookCheckin permission and a
            // confirmation. Other statuses, such as Arrived, are set directly.
            if (status == BookingStatus.Cancelled || status == BookingStatus.NoShow)
                if (GymAccessRestrictions.IsDenied (OperationType.BookCheckin.ToString ())) return false;

            string message = null;
            if (status == BookingStatus.Cancelled) message = string.Format(Translator.GetString(MessageResources.USER_SEND_TO_WAIT), appointment.PartnerName, MemberDisplay.FormatTimeOfDay(appointment.Start.TimeOfDay));
            else if (status == BookingStatus.NoShow) message = string.Format(Translator.GetString(MessageResources.USER_DID_NOT_SHOW), appointment.PartnerName, MemberDisplay.FormatTimeOfDay(appointment.Start.TimeOfDay));
            if (message != null)
            {
                // When an advance exists, the dialog text adds a note showing the advance amount.
                if (appointment.Booking.AdvanceAmount > 0)
                    message += MessageResources.INFORM_LBL + string.Format(MemberDisplay.AdvanceStaysAsBalance, Currency.ToString(appointment.Booking.AdvanceAmount));
                using (MessageOkCancel dialog = new MessageOkCancel(status == BookingStatus.Cancelled ? Translator.GetString(MessageResources.CUSTOMER_ARRIVED_QUESTION) : Translator.GetString(MessageResources.CUSTOMER_ABSENT_QUESTION), string.Empty, message, MessageResources.CONFIRM_LBL))
                    if (dialog.Run() != ResponseType.Ok) return false;
            }

            // Only InvalidOperationException is turned into a dialog. Any other exception from
            // SetStatus reaches the caller.
            try { ResvBookingService.SetStatus(appointment.Booking, status); return true; }
            catch (InvalidOperationException ex) { MessageError.ShowDialog(ex.Message); return false; }
        }

        private static long GetLocationId(BookingView appointment)
        {
            // A missing view, a missing resource or a location id of zero or less all fall back to
            // location 1.
            long locationId = appointment?.Resource?.LocationId ?? 0;
            return locationId > 0 ? locationId : 1;
        }

        /// <summary>
        /// Registra um sinal antecipado na reserva e, se o pagamento for em dinheiro, abre a gaveta.
        /// Retorna <c>true</c> se o sinal foi registrado.
        /// </summary>
        public static bool RegisterAdvancePayment(BookingView appointment)
        {
            // The permission is checked before the null test, so a denied user gets false even for
            // a null appointment.
            if (GymAccessRestrictions.IsDenied (OperationType.BookCharge.ToString ())) return false;
            if (appointment == null) return false;

            Booking booking = appointment.Booking;
            string title = appointment.PartnerName + MessageResources.NT_HYPHEN + appointment.ItemName + MessageResources.NT_HYPHEN + string.Format(Translator.GetString(MessageResources.POS_PROMO_FULL_PRICE), Currency.ToString(appointment.Price));
            if (booking.AdvanceAmount > 0)
                title += MessageResources.NT_HYPHEN + string.Format(Translator.GetString(MessageResources.APPOINTMENT_ADVANCE), Currency.ToString(booking.AdvanceAmount));

            double amount; long paymentTypeId;
            // The prompt is pre-filled with the deposit still due. The chosen payment type also
            // decides whether the drawer opens afterwards.
            if (!BookingDialogs.PromptAmount(Translator.GetString(MessageResources.NEW_ADVANCE), title, GetDepositDue(appointment), true, out amount, out paymentTypeId)) return false;

            // An InvalidOperationException is shown without its exception details, while any other
            // failure is passed along with the message.
            try { ResvBookingService.RegisterAdvance(booking, amount, paymentTypeId, GetLocationId(appointment), UserId); }
            catch (Exception ex) { MessageError.ShowDialog(ex.Message, ErrorSeverity.Warning, ex is InvalidOperationException ? null : ex); return false; }

            // pagamento em dinheiro: abre a gaveta
            PaymentType fiscalType = PaymentType.GetById(paymentTypeId);
            // The advance is already recorded at this point, so a drawer failure is only logged
            // and the method still returns true.
            if (fiscalType != null && fiscalType.BaseType == BasePaymentType.Cash)
                try { BusinessDomain.DeviceManager.OpenCashDrawer(null); } catch (Exception ex) { ErrorHandling.LogException(ex, ErrorSeverity.Error); }

            return true;
        }

        /// <summary>
        /// Monta a venda a partir das linhas da reserva e envia o pagamento; ao concluir,
        /// vincula a venda à reserva.
        /// </summary>
        public static bool CheckoutBooking(BookingView appointment)
        {
            if (GymAccessRestrictions.IsDenied (OperationType.BookCharge.ToString ())) return false;
            if (appointment == null) return false;
            Booking booking = appointment.Booking;
            // Checkout is refused for any status other than Confirmed or Arrived.
            if (booking.Status != BookingStatus.Confirmed && booking.Status != BookingStatus.Arrived)
            {
                MessageError.ShowDialog(Translator.GetString(MessageResources.CANNOT_FINALIZE_CANCELED_OR_NO_SHOW));
                return false;
            }

            // The partner cache is tried first, then the store.
            Partner member = Partner.Cache.GetById(booking.PartnerId) ?? Partner.GetById(booking.PartnerId);
            if (member == null) { MessageError.ShowDialog(Translator.GetString(MessageResources.BOOKING_PARTNER_NOT_FOUND)); return false; }

            // The lines are reloaded from the store rather than taken from the view, so lines
            // outside the listed day are included in the sale.
            List<BookingLine> lines = BookingLine.GetForBooking(booking.Id).ToList();
            Sale sale;
            try { sale = ResvBookingService.BuildCheckoutSale(booking, lines, GetLocationId(appointment), UserId); }
            catch (InvalidOperationException ex) { MessageError.ShowDialog(ex.Message); return false; }
            // The lambda reads sale.Id when the callback runs, not when the lambda is created.
            return CheckInFlows.ProcessSale(sale, member, () => { ResvBookingService.ApplyCheckout(booking, lines, sale.Id); });
        }

        public static bool RegisterTipPayment(BookingView appointment)
        {
            if (GymAccessRestrictions.IsDenied (OperationType.BookCharge.ToString ())) return false;
            if (appointment == null) return false;
            double amount; long paymentTypeId;
            string title = appointment.PartnerName + MessageResources.NT_HYPHEN + appointment.ResourcesText;
            // The prompt starts at 0 and, unlike the advance prompt, passes false for the flag.
            if (!BookingDialogs.PromptAmount(Translator.GetString(MessageResources.APPOINTMENT_TIP), title, 0, false, out amount, out paymentTypeId)) return false;
            // Every exception type is caught and shown with its details.
            try { ResvBookingService.RegisterTip(appointment.Booking, amount, GetLocationId(appointment), UserId); return true; }
            catch (Exception ex) { MessageError.ShowDialog(ex.Message, ErrorSeverity.Warning, ex); return false; }
        }

        /// <summary>
        /// Seção do painel do cliente: uma linha por atendimento de hoje, com botão de presença
        /// para os confirmados.
        /// </summary>
        public static Widget BuildAppointmentsWidget(Partner member, Action changed)
        {
            // A null result means no section: when there is no member, when loading fails
            // (logged), or when the member has no appointments today.
            if (member == null) return null;
            List<BookingView> appointments;
            try { appointments = GetPartnerAppointmentsToday(member.Id); }
            catch (Exception ex) { ErrorHandling.LogException(ex, ErrorSeverity.Error); return null; }
            if (appointments.Count == 0) return null;

            Box box = new Box(Orientation.Vertical, 6);
            // Appointments come one per booking, so each booking gets a single row.
            foreach (BookingView appointment in appointments)
            {
                Box row = new Box(Orientation.Horizontal, 10);
                row.AddCssClass(Styles.CARD_CSS);
                row.Append(Icons.CreateIcon(Icons.ACADEMY, Styles.Accent, 22));
                Label info = Styles.CreateLabel(MessageResources.SERVICE_TITLE, string.Format(Translator.GetString(MessageResources.CLIENT_NUMBER), MemberDisplay.FormatTimeOfDay(appointment.Start.TimeOfDay), appointment.ResourcesText) + MessageResources.NT_HYPHEN + appointment.ItemName, 0f);
                info.Hexpand = true;
                row.Append(info);
                // Only Confirmed or Arrived bookings reach this point, so the chip branch shows
                // Arrived bookings.
                if (appointment.Booking.Status == BookingStatus.Confirmed)
                {
                    Button arrived = Styles.CreateButton(Translator.GetString(MessageResources.PRESENCE), true, Styles.ACTION_BUTTON_POSITIVE_CSS, IconResources.PERFIL);
                    arrived.Hexpand = false;
                    // Each iteration has its own appointment variable, so each button changes its
                    // own booking. The changed callback is invoked only when the status change
                    // succeeded.
                    arrived.Clicked += (s, e) => { if (ChangeBookingStatus(appointment, BookingStatus.Arrived)) changed?.Invoke(); };
                    row.Append(arrived);
                }
                else row.Append(Styles.CreateChip(MemberDisplay.GetBookingStatusLabel(appointment.Booking.Status), MemberDisplay.GetBookingStatusStyle(appointment.Booking.Status)));
                box.Append(row);
            }
            return box;
        }
    }
}
