/*
 * Builds and runs modal editors for an employee record and for a punch point. Each editor stacks
 * captioned fields in a vertical box, wraps it in a window of capped width, and calls Run in a
 * loop until the input passes validation or the user leaves without Ok. Both accept null to create
 * a new record with defaults, save through the entity's CommitChanges, and look the record up
 * again when its Id is still zero or below after the commit. The employee editor writes the PIN
 * and the optional biometric number against the committed Id, so those steps must come after the
 * commit. The punch point editor can rebind this terminal through SetCurrentPointId, which saves
 * the shared application configuration.
 */
using System;
using System.Globalization;
using System.Linq;
using App.Resources;
using Warehouse.AxisWidgets;
using Warehouse.Business;
using Warehouse.Business.Biometrics;
using Warehouse.Business.Entities;
using Warehouse.Business.Hr;
using Warehouse.Component;
using Warehouse.Presentation.Dialogs;

namespace TimeClock
{
    // Maintenance editors for employees and punch points.
    public static class DialogBuilder
    {
        // The shortest accepted employee PIN.
        public const int MinPinLength = 4;

        // Wraps a field in a vertical box with its muted caption above it.
        public static Gtk.Box CreateLabeledRow(string i, Gtk.Widget j)
        {
            // The spacing of 4 separates the caption from the field. The caller gets back the
            // whole box, so it appends caption and field as one unit.
            var l = new Gtk.Box(Gtk.Orientation.Vertical, 4);
            var k = new Gtk.Label(i) { Xalign = 0f };
            // EditPunchPoint applies this same resource class to its hint label, so captions and
            // the hint share one style.
            k.AddCssClass(StringResources.GetString48());
            l.Append(k);
            l.Append(AxisLayout.Field(j, AxisSurface.Card));
            return l;
        }

        // Window width capped at 640 and kept inside the screen.
        private static AxisWindow CreateWindow(Gtk.Box i, string j, string k)
        {
            // Width is the screen width minus 40, capped at 640. A 600-pixel screen gives 560 and
            // a 1024-pixel screen gives 640. Height -1 leaves the height free.
            int l = Math.Min(ScreenInfo.Width - 40, 640);
            var m = new AxisWindow(i, j, Gtk.WindowType.Toplevel, false, l, -1)
            {
                Heading = k
            };
            // The window's stock options and hide buttons get translated captions and fixed
            // touch-sized requests of 200x56 and 180x56.
            m.OptionsButton.Label = Translator.GetString(StringResources.GetString49());
            m.OptionsButton.SetSizeRequest(200, 56);
            m.HideButton.Label = Translator.GetString(StringResources.GetString50());
            m.HideButton.SetSizeRequest(180, 56);
            return m;
        }

        // An entry tagged for the on screen keyboard.
        private static Gtk.Entry CreateEntry(string i, string j, int k, bool l = false)
        {
            var m = new Gtk.Entry { Hexpand = true, Name = i };
            // Null text becomes empty, so a missing field value opens as a blank entry.
            m.Text = j ?? string.Empty;
            m.MaxLength = k;
            // Passing true for l hides the typed characters. The PIN field is the only caller that
            // does this.
            m.Visibility = !l;
            AxisKeyboard.Attach(m, 1d, true, true);
            return m;
        }

        // The next "E" code after the highest one in use.
        private static string NextEmployeeCode()
        {
            // Holds the highest numeric suffix seen so far. Starting at 0 means that, with no
            // matching codes, the suffix becomes 1.
            int i = 0;
            foreach (Employee p in Employee.GetAll())
            {
                string k = p.Code ?? string.Empty;
                // Counts only codes longer than one character that start with E or e and whose
                // remainder parses with NumberStyles.None, which rejects signs and spaces. For
                // codes "E007", "e12", "X5" and "E", the maximum is 12 and the next suffix is 13.
                if (k.Length > 1 && (k[0] == 'E' || k[0] == 'e')
                    && int.TryParse(k.Substring(1), NumberStyles.None, CultureInfo.InvariantCulture, out int l))
                {
                    i = Math.Max(i, l);
                }
            }
            // The suffix is formatted with a resource-held format string in the invariant culture,
            // so the result does not depend on the user's locale.
            return StringResources.GetString51() + (i + 1).ToString(StringResources.GetString52(), CultureInfo.InvariantCulture);
        }

        // True when the employee was actually committed. A null will get a fresh one created.
        public static bool EditEmployee(Employee i)
        {
            // Marks a new employee. Later steps use it to choose the title, to skip the PIN and
            // biometric lookups, and to require at least one way to clock in.
            bool flag = (object)i == null;
            Employee employee = i;
            if ((object)i == null)
            {
                employee = new Employee();
                employee.Code = DialogBuilder.NextEmployeeCode();
                employee.IsActive = true;
                employee.HireDate = DateTime.Today;
            }
            var b = employee;
            // True only for an existing employee who already has a PIN. It chooses the PIN
            // placeholder and shows the checkbox that clears the PIN.
            bool flag2 = !flag && EmployeePin.GetEmployeeIdsWithPin().Contains(b.Id);

            Gtk.Box box = new Gtk.Box(Gtk.Orientation.Vertical, 10);
            var box2 = DialogBuilder.CreateEntry(StringResources.GetString53(), b.Code, 50, false);
            box.Append(DialogBuilder.CreateLabeledRow(Translator.GetString(StringResources.GetString54()), box2));
            var box3 = DialogBuilder.CreateEntry(StringResources.GetString55(), b.FirstName, 255, false);
            box.Append(DialogBuilder.CreateLabeledRow(Translator.GetString(StringResources.GetString56()), box3));
            var box4 = DialogBuilder.CreateEntry(StringResources.GetString57(), b.LastName, 255, false);
            box.Append(DialogBuilder.CreateLabeledRow(Translator.GetString(StringResources.GetString58()), box4));

            var combo = new Gtk.ComboBoxText { Hexpand = true, Name = StringResources.GetString59() };
            combo.Append(StringResources.GetString60(), Translator.GetString(StringResources.GetString61()));
            // Lists users with a positive Id, sorted by name, after the fixed first entry. Ids are
            // stored as invariant strings so the save step can parse them back.
            foreach (User item2 in from u in Warehouse.Business.Entities.User.GetAll()
                                   where u.Id > 0
                                   orderby u.Name
                                   select u)
            {
                combo.Append(item2.Id.ToString(CultureInfo.InvariantCulture), item2.Name);
            }
            // A null UserId looks for id "0". If no entry carries the wanted id, Active stays
            // negative and falls back to the first entry.
            combo.ActiveId = (b.UserId ?? 0L).ToString(CultureInfo.InvariantCulture);
            if (combo.Active < 0) combo.Active = 0;
            box.Append(DialogBuilder.CreateLabeledRow(Translator.GetString(StringResources.GetString62()), combo));

            // The PIN entry always opens empty, so a stored PIN is never shown. It takes at most
            // 12 characters.
            var box5 = DialogBuilder.CreateEntry(StringResources.GetString63(), string.Empty, 12, true);
            box5.PlaceholderText = flag2 ? Translator.GetString(StringResources.GetString65())
                : string.Format(Translator.GetString(StringResources.GetString64()), DialogBuilder.MinPinLength);
            box.Append(DialogBuilder.CreateLabeledRow(Translator.GetString(StringResources.GetString66()), box5));
            var checkButton = new Gtk.CheckButton
            {
                Label = Translator.GetString(StringResources.GetString67()),
                Name = StringResources.GetString68(),
                Visible = flag2
            };
            box.Append(checkButton);

            Gtk.Entry entry = null;
            // The biometric field appears only when a punch-capable device exists. Otherwise entry
            // stays null, and every later use checks for that.
            if (BiometricDevice.AnyFor(BiometricPurpose.Punch))
            {
                // A new employee has no stored identity to look up, so the field starts blank.
                BiometricIdentity bi = flag ? null
                    : BiometricIdentity.GetByPerson(BiometricPersonKind.Employee, b.Id);
                entry = DialogBuilder.CreateEntry(StringResources.GetString69(), (bi?.DeviceUserId), 9);
                // The placeholder suggests an id derived from the code as it was when the editor
                // opened. Typed codes do not update it.
                entry.PlaceholderText = string.Format(Translator.GetString(StringResources.GetString70()), BiometricIdentity.SuggestUserId(b.Code));
                box.Append(DialogBuilder.CreateLabeledRow(Translator.GetString(StringResources.GetString71()), entry));
            }

            var checkButton2 = new Gtk.CheckButton
            {
                Label = Translator.GetString(StringResources.GetString72()),
                Active = b.IsActive,
                Name = StringResources.GetString73()
            };
            box.Append(checkButton2);

            var box6 = DialogBuilder.CreateWindow(box, StringResources.GetString74(),
                flag ? Translator.GetString(StringResources.GetString75()) : b.FullName);
            string code;
            string text;
            while (true)
            {
                // Result is reset before each Run so the check reads only this pass's outcome.
                box6.Result = AxisDialogResult.None;
                // Leaving without Ok returns before any field is copied to the record, so nothing
                // is changed or committed.
                if (box6.Run(false) != AxisDialogResult.Ok)
                {
                    return false;
                }

                code = box2.Text.Trim();
                text = box5.Text.Trim();
                // Holds the first failing check's message. The checks are tried in order, so one
                // message is shown per pass.
                string text2 = null;
                if (code.Length == 0)
                {
                    text2 = Translator.GetString(StringResources.GetString76());
                }
                else if (box3.Text.Trim().Length == 0 && box4.Text.Trim().Length == 0)
                {
                    text2 = Translator.GetString(StringResources.GetString77());
                }
                else if (Employee.GetAll().Any(e => e.Id != b.Id
                        && string.Equals(e.Code?.Trim(), code, StringComparison.OrdinalIgnoreCase)))
                {
                    text2 = Translator.GetString(StringResources.GetString78());
                }
                else
                {
                    // An empty PIN is allowed. A non-empty one needs at least 4 characters, all
                    // digits: "123" and "12a4" fail, and "0042" passes.
                    if (text.Length > 0 && (text.Length < DialogBuilder.MinPinLength || !text.All(char.IsDigit)))
                    {
                        text2 = string.Format(Translator.GetString(StringResources.GetString79()), DialogBuilder.MinPinLength);
                    }
                    else if (flag && text.Length == 0 && (entry == null || entry.Text.Trim().Length == 0))
                    {
                        // A new employee clocks in by one route or the other, never neither.
                        text2 = Translator.GetString(StringResources.GetString80());
                    }
                    else if (entry != null)
                    {
                        // Reached only when the PIN checks pass. A null result from Validate
                        // counts as acceptable, and a string is shown as the error.
                        text2 = BiometricIdentity.Validate(entry.Text, BiometricPersonKind.Employee, b.Id);
                    }
                }
                if (text2 == null)
                {
                    break;
                }

                // The same window runs again with the widgets still holding what the user typed.
                MessageError.ShowDialog(text2);
            }

            b.Code = code;
            b.FirstName = box3.Text.Trim();
            b.LastName = box4.Text.Trim();
            // A failed parse leaves 0, which, like any value of 0 or below, becomes a null UserId.
            long.TryParse(combo.ActiveId, out long result);
            b.UserId = result > 0 ? result : default(long?);
            b.IsActive = checkButton2.Active;
            b.CommitChanges();
            // The committed record is found again by its code, which the uniqueness check kept
            // distinct. If no match is found, the unsaved object is kept.
            if (b.Id <= 0)
            {
                b = Employee.GetAll().FirstOrDefault(e => string.Equals(e.Code?.Trim(), code,
                        StringComparison.OrdinalIgnoreCase)) ?? b;
            }
            // A typed PIN replaces the stored one. With no typed PIN, a checked clear box removes
            // it. Otherwise the stored PIN stays as it was.
            if (text.Length > 0)
            {
                EmployeePin.Set(b.Id, text);
            }
            else if (checkButton.Active)
            {
                EmployeePin.Set(b.Id, null);
            }
            // The biometric number is written only once the record has a positive Id. A failure
            // message is shown, but the method still returns true because the employee is already
            // committed.
            if (entry != null && b.Id > 0)
            {
                string text3 = BiometricIdentity.SetNumber(entry.Text, BiometricPersonKind.Employee, b.Id,
                    BusinessDomain.LoggedUser?.Id ?? 0);
                if (text3 != null)
                {
                    MessageError.ShowDialog(text3);
                }
            }

            return true;
        }

        // True when the punch point was committed.
        public static bool EditPunchPoint(PunchPoint i)
        {
            // A new point starts active and is named after this machine.
            bool isNew = (object)i == null;
            PunchPoint punchPoint = i;
            if ((object)i == null)
            {
                punchPoint = new PunchPoint();
                punchPoint.Name = Environment.MachineName;
                punchPoint.IsActive = true;
            }

            i = punchPoint;
            Gtk.Box box = new Gtk.Box(Gtk.Orientation.Vertical, 10);

            var box2 = DialogBuilder.CreateEntry(StringResources.GetString81(), i.Name, 255);
            box.Append(DialogBuilder.CreateLabeledRow(Translator.GetString(StringResources.GetString82()), box2));
            var checkButton = new Gtk.CheckButton
            {
                Label = Translator.GetString(StringResources.GetString72()),
                Active = i.IsActive,
                Name = StringResources.GetString83()
            };
            box.Append(checkButton);
            var chkEntryOnly = new Gtk.CheckButton
            {
                Label = Translator.GetString(StringResources.GetString84()),
                Active = i.EntryOnly,
                Name = StringResources.GetString85()
            };
            box.Append(chkEntryOnly);
            // The hint appears only when the point requires location or photo. This editor does
            // not change those two flags.
            if (i.RequireLocation || i.RequirePhoto)
            {
                var hint = new Gtk.Label(Translator.GetString(StringResources.GetString86()))
                { Xalign = 0f, Wrap = true };
                hint.AddCssClass(StringResources.GetString48());
                box.Append(hint);
            }
            // Starts checked for a new point, or when the configuration already binds this
            // terminal to this point.
            var checkButton2 = new Gtk.CheckButton
            {
                Label = Translator.GetString(StringResources.GetString87()),
                Active = isNew || TimeClockConfiguration.Current.PointId == i.Id,
                Name = StringResources.GetString88()
            };
            box.Append(checkButton2);

            var box3 = DialogBuilder.CreateWindow(box, StringResources.GetString89(),
                isNew ? Translator.GetString(StringResources.GetString90()) : i.Name);
            string text;
            while (true)
            {
                box3.Result = AxisDialogResult.None;
                if (box3.Run(false) != AxisDialogResult.Ok)
                {
                    return false;
                }

                // Only the name is validated. An empty name shows the same message resource that
                // the employee editor uses when both names are blank.
                text = box2.Text.Trim();
                if (text.Length != 0)
                {
                    break;
                }

                MessageError.ShowDialog(Translator.GetString(StringResources.GetString77()));
            }
            // Computed before EntryOnly is overwritten, so it is true only when entry-only is
            // switched on, not when it is switched off.
            bool flag = chkEntryOnly.Active && !i.EntryOnly;

            i.Name = text;
            i.IsActive = checkButton.Active;
            i.EntryOnly = chkEntryOnly.Active;
            i.CommitChanges();
            // A freshly committed point is looked up by its Token to get its stored Id.
            if (i.Id <= 0)
            {
                i = PunchPoint.GetByToken(i.Token) ?? i;
            }
            if (flag)
            {
                // Attendance is recomputed only when entry-only was switched on.
                PunchService.RecomputeRecentAttendance();
            }
            // Binds the terminal when the box is checked and the Id is valid, and unbinds it with
            // -1 when the box is unchecked while this point is bound. A new point whose Id is
            // still 0 or below is never bound.
            if (checkButton2.Active && i.Id > 0)
            {
                DialogBuilder.SetCurrentPointId(i.Id);
            }
            else if (!checkButton2.Active && TimeClockConfiguration.Current.PointId == i.Id)
            {
                DialogBuilder.SetCurrentPointId(-1L);
            }

            return true;
        }

        // Binds this terminal to a punch point and saves the configuration.
        public static void SetCurrentPointId(long i)
        {
            // The configuration is saved right away, so the binding lasts past this session.
            TimeClockConfiguration.Current.PointId = i;
            BusinessDomain.AppConfiguration.Save(false);
        }
    }
}
