/*
 * Runs a punch-clock kiosk: a header with the live clock and the current punch point, a central
 * stage that shows one screen at a time, and a side list of employees currently inside. A PIN
 * punch goes through ResetStage (form or point warning), the on-screen keypad or Enter keys,
 * Identify (which authenticates and stores a claim without recording anything), then Confirm, and
 * ends on ShowPunched or ShowError. ScheduleReset later returns to ResetStage. Fingerprint punches
 * arrive through the static BiometricRouter.Recorded event and reuse ShowPunched only when the
 * form is idle. The form entries, claim, reset timer and disposed flag are shared across these
 * steps. Shutdown must be called when the page closes, so that the periodic timers stop and the
 * event is released.
 */
using System;
using System.Collections.Generic;
using App.Resources;
using Gtk;
using Warehouse.AxisWidgets;
using Warehouse.Business;
using Warehouse.Business.Biometrics;
using Warehouse.Business.Hr;
using Warehouse.Component;
using Warehouse.Presentation;

namespace TimeClock
{
    /// <summary>Reloj del empleado: kiosco con teclado numérico, código + PIN y lector de huella.</summary>
    public sealed class PunchClockPanel : Box
    {
        /// <summary>
        /// UpdateClock rewrites the clock and date labels every second; ResetStage rewrites the
        /// point label with the current point's name.
        /// </summary>
        private readonly Label lblClock;
        private readonly Label lblDate;
        private readonly Label lblPoint;
        /// <summary>
        /// Every screen method clears the stage before it appends its own card, so only one screen
        /// is visible at a time.
        /// </summary>
        private readonly Box stage;
        /// <summary>
        /// RefreshInside rebuilds this list from scratch each time.
        /// </summary>
        private readonly Box insideList;
        private readonly Label lblInsideTitle;

        /// <summary>
        /// These are null only after ResetStage finds no usable point; after Identify they still
        /// point to the removed form entries.
        /// </summary>
        private Entry txtCode;
        private Entry txtPin;
        /// <summary>
        /// This is the entry the on-screen keypad writes to, and it is updated by the focus
        /// controllers from TrackFocus.
        /// </summary>
        private Entry focused;
        /// <summary>
        /// Identify sets this; Confirm and ResetStage clear it. While it is non-null, the
        /// confirmation card is on screen and fingerprint results do not replace it.
        /// </summary>
        private PunchClaim claim;
        /// <summary>
        /// This holds the GLib source id of the pending auto-reset; 0 means none is pending.
        /// </summary>
        private uint resetTimer;
        /// <summary>
        /// Shutdown sets this; the timeouts return !disposed, so GLib drops them on their next
        /// tick.
        /// </summary>
        private bool disposed;

        /// <summary>Un marcaje se registró (huella o PIN) o cambió el personal adentro.</summary>
        public event EventHandler Changed;

        /// <summary>Se pidió elegir el punto de marcaje.</summary>
        public event EventHandler ChoosePointRequested;

        public PunchClockPanel() : base(Orientation.Horizontal, 16)
        {
            MarginTop = MarginBottom = 16;
            MarginStart = MarginEnd = 16;

            // The left column stacks the header card above the stage; the right card holds the
            // inside list.
            Box izq = new Box(Orientation.Vertical, 12) { Hexpand = true };

            Box header = Theme.CreateCard(null);
            lblClock = Theme.CreateLabel(StringResources.GetString162(), null, 0.5f);
            lblDate = Theme.CreateLabel(StringResources.GetString163(), null, 0.5f);
            lblPoint = Theme.CreateLabel(StringResources.GetString5(), null, 0.5f);
            header.Append(lblClock);
            header.Append(lblDate);
            header.Append(lblPoint);
            izq.Append(header);

            stage = new Box(Orientation.Vertical, 12) { Vexpand = true, Halign = Align.Center };
            // The stage has a fixed width of 440 with its natural height (-1).
            stage.SetSizeRequest(440, -1);
            izq.Append(stage);
            Append(izq);

            Box der = Theme.CreateCard(null);
            der.Hexpand = false;
            der.SetSizeRequest(300, -1);
            lblInsideTitle = Theme.CreateLabel(StringResources.GetString1(), Translator.GetString(StringResources.GetString164()), 0f);
            der.Append(lblInsideTitle);
            insideList = new Box(Orientation.Vertical, 6);
            ScrolledWindow lista = AxisLayout.VerticalScroll(insideList, false);
            lista.Vexpand = true;
            AxisLayout.Transparent(lista);
            der.Append(lista);
            Append(der);

            // Called once here so the labels are not blank during the first second.
            UpdateClock();
            // Returning false removes a GLib timeout, so this ticks until Shutdown.
            GLib.Timeout.Add(1000, () => { if (!disposed) UpdateClock(); return !disposed; });
            GLib.Timeout.Add(30000, () =>
            {
                // The list is refreshed only while the panel is shown; the exception is caught and
                // logged, so the callback still returns and the timer keeps running.
                if (!disposed && IsMapped)
                {
                    try { RefreshInside(); }
                    catch (Exception ex) { ErrorHandling.LogException(ex, ErrorSeverity.Error); }
                }
                return !disposed;
            });

            // Builds the first stage and list before fingerprint events can arrive.
            Refresh();
            // This is a static event, so the router holds a reference to the panel until Shutdown
            // removes the handler.
            BiometricRouter.Recorded += OnBiometricRecorded;
        }

        /// <summary>Corta el reloj de fondo y el lector de huellas al cerrar la página.</summary>
        public void Shutdown()
        {
            // The flag is set first, so any timer or invoked delegate that runs afterwards does
            // nothing.
            disposed = true;
            CancelReset();
            BiometricRouter.Recorded -= OnBiometricRecorded;
        }

        /// <summary>Marcaje del lector de huellas: actualiza el personal adentro y, si el reloj está en reposo, muestra el resultado como al marcar por PIN.</summary>
        private void OnBiometricRecorded(object _, BiometricMovement movement)
        {
            // Only punch-purpose devices and employee movements are handled; other movements are
            // ignored.
            if (movement.Device.Purpose != BiometricPurpose.Punch || movement.PersonKind != BiometricPersonKind.Employee)
                return;

            // disposed is checked again inside the delegate, since the panel may have been shut
            // down by the time it runs.
            PresentationDomain.Invoke(() =>
            {
                if (disposed) return;
                try
                {
                    RefreshInside();
                    Changed?.Invoke(this, EventArgs.Empty);

                    // The result card replaces only the idle form: no pending claim, the form
                    // present with both fields empty, and the panel mapped. HoursToday is looked
                    // up only for exits, and a null value hides the hours line.
                    if (claim == null && txtCode != null && txtCode.Text.Length == 0 && (txtPin == null || txtPin.Text.Length == 0) && IsMapped)
                        ShowPunched(Employee.GetById(movement.PersonId)?.FullName, new PunchResult
                        {
                            Direction = movement.IsExit ? PunchDirection.Exit : PunchDirection.Entry,
                            Moment = movement.Moment,
                            HoursToday = movement.IsExit ? Attendance.GetForDay(movement.PersonId, movement.Moment.Date)?.Hours : null
                        });
                }
                catch (Exception ex) { ErrorHandling.LogException(ex, ErrorSeverity.Error); }
            }, false, false);
        }

        private void UpdateClock()
        {
            // Uses BusinessDomain.Now, so the displayed time follows the business clock.
            DateTime now = BusinessDomain.Now;
            lblClock.Text = now.ToString(StringResources.GetString165());
            lblDate.Text = now.ToString(StringResources.GetString166());
        }

        /// <summary>Vuelve a la pantalla inicial y actualiza el personal adentro.</summary>
        public void Refresh()
        {
            ResetStage();
            RefreshInside();
        }

        /// <summary>Pone el foco en el código para marcar con el lector.</summary>
        public void FocusCode()
        {
            // Does nothing while the no-point warning is shown.
            txtCode?.GrabFocus();
        }

        /// <summary>Mete un código desde el lector y deja el foco en el PIN.</summary>
        public void PrefillCode(string cod)
        {
            // Rebuilds the form when it is missing or when a confirmation is pending, which
            // discards that claim.
            if (txtCode == null || claim != null)
                ResetStage();

            // The point is still unavailable, so the scanned code is dropped.
            if (txtCode == null)
                return;

            txtCode.Text = cod;
            // The PIN is cleared so that digits typed earlier are not paired with the new code.
            txtPin.Text = string.Empty;
            txtPin.GrabFocus();
        }

        /// <summary>Vuelve a la entrada inicial: formulario si hay punto de marcaje, aviso de que hay que configurar uno si no.</summary>
        private void ResetStage()
        {
            // A pending reset is cancelled so that it cannot rebuild the screen again while
            // someone is typing.
            CancelReset();
            claim = null;
            Theme.ClearChildren(stage);
            txtCode = txtPin = null;

            // The point is looked up again on every reset, so changes made in the points section
            // show after Refresh.
            PunchPoint point = PunchService.FindCurrentPunchPoint();
            string pointMessage = PunchService.ValidatePointAvailability(point);

            lblPoint.Text = point != null ? point.Name : string.Empty;

            // A non-null message means the point cannot be used; null means the form is built.
            if (pointMessage != null)
            {
                Box aviso = Theme.CreateCard(StringResources.GetString167());
                aviso.Append(Theme.CreateLabel(StringResources.GetString168(), Translator.GetString(StringResources.GetString169()), 0f));
                aviso.Append(Theme.CreateLabel(StringResources.GetString4(), pointMessage, 0f));

                // Managers get a button that raises ChoosePointRequested; everyone else gets a
                // plain label instead.
                if (TimeClockSecurity.CanManage())
                {
                    Button jump = Theme.CreateButton(Translator.GetString(StringResources.GetString170()), true, StringResources.GetString171(), StringResources.GetString172());
                    jump.Clicked += (_, _) => ChoosePointRequested?.Invoke(this, EventArgs.Empty);
                    aviso.Append(jump);
                }
                else
                {
                    aviso.Append(Theme.CreateLabel(StringResources.GetString5(), Translator.GetString(StringResources.GetString173()), 0f));
                }

                stage.Append(aviso);
                return;
            }

            Box formulario = Theme.CreateCard(null);
            formulario.Append(Theme.CreateLabel(StringResources.GetString1(), Translator.GetString(StringResources.GetString174()), 0f));

            // The code allows 50 characters; the PIN allows 12 and is masked by Visibility =
            // false.
            txtCode = new Entry { Hexpand = true, Name = StringResources.GetString175(), MaxLength = 50, PlaceholderText = Translator.GetString(StringResources.GetString54()) };
            txtCode.AddCssClass(StringResources.GetString176());
            txtPin = new Entry { Hexpand = true, Name = StringResources.GetString177(), MaxLength = 12, Visibility = false, PlaceholderText = Translator.GetString(StringResources.GetString178()) };
            txtPin.AddCssClass(StringResources.GetString176());

            // Enter in the code field moves to the PIN only when the code is not blank; Enter in
            // the PIN always calls Identify, and the service judges an empty PIN.
            txtCode.Activated += (_, _) => { if (txtCode.Text.Trim().Length > 0) txtPin.GrabFocus(); };
            txtPin.Activated += (_, _) => Identify();

            TrackFocus(txtCode);
            TrackFocus(txtPin);

            formulario.Append(txtCode);
            formulario.Append(txtPin);
            formulario.Append(CreateKeypad());
            stage.Append(formulario);

            // Preset so the keypad writes to the code field even before any focus event fires.
            focused = txtCode;
            // The focus grab is deferred to idle and runs once (it returns false); txtCode?.
            // covers a stage rebuilt without the form by then.
            GLib.Idle.Add(() =>
            {
                txtCode?.GrabFocus();
                return false;
            });
        }

        /// <summary>Marca el campo con el que se esta tipeando para que el teclado en pantalla escriba ahi.</summary>
        private void TrackFocus(Entry entry)
        {
            // Only focus entering is tracked, so focused keeps the last entry even after focus
            // moves elsewhere.
            EventControllerFocus focus = new EventControllerFocus();
            focus.Enter += (_, _) => focused = entry;
            entry.AddController(focus);
        }

        /// <summary>Teclado numérico sobre el campo del texto.</summary>
        private Grid CreateKeypad()
        {
            // The 12 keys fill 3 columns, giving 4 rows.
            Grid grid = new Grid { RowSpacing = 8, ColumnSpacing = 8, Halign = Align.Center, RowHomogeneous = true, ColumnHomogeneous = true };
            string[] keys =
            {
                StringResources.GetString179(), StringResources.GetString180(), StringResources.GetString181(),
                StringResources.GetString182(), StringResources.GetString183(), StringResources.GetString184(),
                StringResources.GetString185(), StringResources.GetString186(), StringResources.GetString187(),
                StringResources.GetString188(), StringResources.GetString60(), StringResources.GetString189()
            };

            for (int i = 0; i < keys.Length; i++)
            {
                string k = keys[i];
                // FocusOnClick = false keeps focus in the entry, so Target does not change when a
                // key is pressed.
                Button key = new Button { Name = StringResources.GetString190() + k, FocusOnClick = false };
                key.AddCssClass(StringResources.GetString191());

                // Two keys are recognised by comparing to their resource strings; the first gets
                // an icon and deletes, the second submits, and the rest append their own label.
                if (k == StringResources.GetString188())
                {
                    key.Child = TablerIcons.Image(StringResources.GetString192(), Theme.Ink, 26);
                    key.Clicked += (_, _) => Backspace();
                }
                else if (k == StringResources.GetString189())
                {
                    key.AddCssClass(StringResources.GetString154());
                    key.AddCssClass(StringResources.GetString155());
                    key.Label = Translator.GetString(StringResources.GetString193());
                    key.Clicked += (_, _) => SubmitKey();
                }
                else
                {
                    key.Label = k;
                    key.Clicked += (_, _) => AppendDigit(k);
                }

                // The column is i % 3 and the row is i / 3; for example, i = 10 lands in column 1,
                // row 3.
                grid.Attach(key, i % 3, i / 3, 1, 1);
            }

            return grid;
        }

        /// <summary>
        /// Falls back to the code field when no entry has been focused yet.
        /// </summary>
        private Entry Target => focused ?? txtCode;

        private void AppendDigit(string value)
        {
            Entry active = Target;

            if (active == null)
                return;

            active.Text += value;
            // The cursor is moved to the end so that the next digit follows this one.
            active.Position = active.Text.Length;
        }

        private void Backspace()
        {
            Entry active = Target;

            if (active == null || active.Text.Length == 0)
                return;

            // Always removes the last character, whatever the cursor position is.
            active.Text = active.Text.Substring(0, active.Text.Length - 1);
            active.Position = active.Text.Length;
        }

        private void SubmitKey()
        {
            if (txtCode == null)
                return;

            // On the code field with an empty PIN, the submit key acts like Enter. For example,
            // code "123" with an empty PIN moves to the PIN, while code "123" with PIN "45" goes
            // straight to Identify.
            if (Target == txtCode && txtPin.Text.Length == 0)
            {
                if (txtCode.Text.Trim().Length > 0)
                    txtPin.GrabFocus();
                return;
            }

            Identify();
        }

        /// <summary>Paso 1 del marcaje por PIN: identifica al empleado y entrega el cartel, sin marcar nada.</summary>
        private void Identify()
        {
            if (txtCode == null)
                return;

            // The raw, untrimmed code and PIN are passed. A null result carries the reason in
            // error, and nothing is recorded at this step.
            PunchClaim d = PunchService.AuthenticatePunch(PunchService.FindCurrentPunchPoint(), txtCode.Text, txtPin.Text, out string error);

            if (d == null)
            {
                // On failure only the PIN is cleared, and the error screen is shown.
                txtPin.Text = string.Empty;
                ShowError(error);
                return;
            }

            claim = d;
            Theme.ClearChildren(stage);
            // The card style and the second line depend on Inside; NextDirection picks the confirm
            // button's text and icon.
            Box title = Theme.CreateCard(d.Inside ? StringResources.GetString194() : null);
            title.Append(Theme.CreateLabel(StringResources.GetString195(), d.FullName, 0f));
            title.Append(Theme.CreateLabel(StringResources.GetString196(), d.Inside ? string.Format(Translator.GetString(StringResources.GetString198()), d.InsideSince.Value.ToString(StringResources.GetString46())) : Translator.GetString(StringResources.GetString197()), 0f));

            bool exit = d.NextDirection == PunchDirection.Exit;
            Button confirm = Theme.CreateButton(exit ? Translator.GetString(StringResources.GetString200()) : Translator.GetString(StringResources.GetString199()), true, StringResources.GetString201(), exit ? StringResources.GetString203() : StringResources.GetString202());
            confirm.AddCssClass(StringResources.GetString204());
            confirm.Clicked += (_, _) => Confirm();
            title.Append(confirm);

            Button non = Theme.CreateButton(Translator.GetString(StringResources.GetString205()), false, StringResources.GetString206(), null);
            non.Clicked += (_, _) => ResetStage();
            title.Append(non);

            stage.Append(title);
            // Focus on confirm lets Enter accept. After 45 seconds without action, ResetStage
            // drops the claim.
            confirm.GrabFocus();
            ScheduleReset(45);
        }

        /// <summary>Paso 2: se confirma el marcaje de la persona del cartel.</summary>
        private void Confirm()
        {
            // The claim is cleared whether or not completion succeeds, so a failed attempt goes
            // back through the error screen and a new Identify.
            PunchResult d = PunchService.CompleteClaimedPunch(claim, out string error);
            claim = null;

            if (d == null)
            {
                ShowError(error);
                return;
            }

            // Passing null omits the name line on the result card.
            ShowPunched(null, d);
        }

        /// <summary>Muestra que el marcaje quedó registrado.</summary>
        private void ShowPunched(string person, PunchResult d)
        {
            // The PIN path passes no name. The fingerprint path passes the employee's name, which
            // is null if the lookup finds no one, so the line is omitted.
            bool exit = d.Direction == PunchDirection.Exit;

            Theme.ClearChildren(stage);
            Box box = Theme.CreateCard(exit ? StringResources.GetString207() : StringResources.GetString194());

            if (!string.IsNullOrEmpty(person))
                box.Append(Theme.CreateLabel(StringResources.GetString4(), person, 0f));

            box.Append(Theme.CreateLabel(StringResources.GetString168(), exit ? string.Format(Translator.GetString(StringResources.GetString209()), d.Moment.ToString(StringResources.GetString46())) : string.Format(Translator.GetString(StringResources.GetString208()), d.Moment.ToString(StringResources.GetString46())), 0f));

            if (exit)
            {
                // The hours line appears only on exits that carry a value.
                if (d.HoursToday.HasValue)
                    box.Append(Theme.CreateLabel(StringResources.GetString4(), string.Format(Translator.GetString(StringResources.GetString210()), Theme.FormatTwoDecimals(d.HoursToday.Value)), 0f));
            }

            Button ok = Theme.CreateButton(Translator.GetString(StringResources.GetString211()), true, StringResources.GetString212(), null);
            ok.Clicked += (_, _) => ResetStage();
            box.Append(ok);
            stage.Append(box);

            // Changed lets the page reload attendance. The reset waits at least 2 seconds:
            // ResetSeconds 0 gives 2, and 10 gives 10.
            RefreshInside();
            Changed?.Invoke(this, EventArgs.Empty);
            ScheduleReset(Math.Max(2, TimeClockConfiguration.Current.ResetSeconds));
        }

        /// <summary>Pantalla de un mensaje con un botón para reintentar.</summary>
        private void ShowError(string error)
        {
            Theme.ClearChildren(stage);
            Box box = Theme.CreateCard(StringResources.GetString167());
            box.Append(Theme.CreateLabel(StringResources.GetString168(), error, 0f));
            Button retry = Theme.CreateButton(Translator.GetString(StringResources.GetString213()), true, StringResources.GetString214(), null);
            retry.Clicked += (_, _) => ResetStage();
            box.Append(retry);
            stage.Append(box);
            retry.GrabFocus();
            ScheduleReset(Math.Max(2, TimeClockConfiguration.Current.ResetSeconds));
        }

        /// <summary>Vuelve a la pantalla de reposo después de N segundos.</summary>
        private void ScheduleReset(int seconds)
        {
            // Any earlier timer is cancelled, so at most one reset is pending; 45 seconds becomes
            // 45000 ms.
            CancelReset();
            resetTimer = GLib.Timeout.Add((uint)(seconds * 1000), () =>
            {
                // The id is cleared before ResetStage calls CancelReset, so that call does not
                // remove a source that is already finishing; returning false ends it.
                resetTimer = 0;
                if (!disposed)
                    ResetStage();
                return false;
            });
        }

        private void CancelReset()
        {
            // GLib never hands out source id 0, so 0 serves as "no timer".
            if (resetTimer == 0)
                return;

            GLib.Source.Remove(resetTimer);
            resetTimer = 0;
        }

        /// <summary>Lista del personal que está ahora.</summary>
        private void RefreshInside()
        {
            Theme.ClearChildren(insideList);
            List<InsideEmployee> staff = PunchService.GetCurrentlyInside();
            // The title is formatted with the number of people inside.
            lblInsideTitle.Text = string.Format(Translator.GetString(StringResources.GetString215()), staff.Count);

            // An empty result shows a single placeholder label instead of rows.
            if (staff.Count == 0)
            {
                insideList.Append(Theme.CreateLabel(StringResources.GetString5(), Translator.GetString(StringResources.GetString216()), 0f));
                return;
            }

            foreach (InsideEmployee p in staff)
            {
                Box fila = new Box(Orientation.Horizontal, 8);
                fila.AddCssClass(StringResources.GetString3());
                Label name = Theme.CreateLabel(StringResources.GetString4(), p.FullName, 0f);
                // The name does not wrap and is ellipsized at the end, so long names do not widen
                // the 300-wide column; Hexpand pushes the time chip to the right.
                name.Wrap = false;
                name.Ellipsize = Pango.EllipsizeMode.End;
                name.Hexpand = true;
                fila.Append(name);
                fila.Append(Theme.CreateChip(p.Since.ToString(StringResources.GetString46()), StringResources.GetString23()));
                insideList.Append(fila);
            }
        }
    }
}
