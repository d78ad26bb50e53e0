/*
 * Hosts the time-clock tab: a side bar of toggle buttons and a cross-fading Stack with the clock,
 * employees, punch points and attendance panels. The clock entry is always present, and the other
 * three buttons appear only when TimeClockSecurity.CanManage allows. ShowSection is the single
 * path for switching: it syncs the toggles under the switching flag, shows the child and refreshes
 * it. Panel events are cross-wired so that punches reload attendance and employee or point edits
 * refresh the clock. Barcode scans are routed into the clock while this page is current, and
 * OnPageClose stops the clock and detaches the handlers.
 */
using System;
using System.Collections.Generic;
using App.Resources;
using Gtk;
using Warehouse.AxisWidgets;
using Warehouse.Business;
using Warehouse.Business.Devices;
using Warehouse.Component;
using Warehouse.Presentation;

namespace TimeClock
{
    /// <summary>Marcaje de entrada y salida de los empleados: reloj y PIN.</summary>
    public class TimeClockPage : WbpBase
    {
        private readonly Stack stack;
        private readonly PunchClockPanel clock;
        private readonly EmployeesPanel employees;
        private readonly PunchPointsPanel points;
        private readonly AttendancePanel hours;
        /// <summary>
        /// switching makes Toggled handlers ignore Active changes made by code; closing blocks
        /// barcodes once the page starts closing.
        /// </summary>
        private bool switching;
        private bool closing;

        /// <summary>Título de la pestaña en el menú lateral.</summary>
        public override string PageTitle => Translator.GetString(StringResources.GetString32());
        protected override string PageDescription => StringResources.GetString217();
        protected override bool PersistGridsState => false;

        /// <summary>
        /// Keyed by stack child name. It holds only the sections whose buttons were added, so
        /// ShowSection's loop touches existing buttons only.
        /// </summary>
        private readonly Dictionary<string, ToggleButton> navs = new Dictionary<string, ToggleButton>();

        public TimeClockPage()
        {
            Theme.ApplyTheme();

            Box root = new Box(Orientation.Horizontal, 0) { Hexpand = true, Vexpand = true };
            root.AddCssClass(StringResources.GetString218());

            Box side = new Box(Orientation.Vertical, 6) { Valign = Align.Fill };
            side.AddCssClass(StringResources.GetString219());
            root.Append(side);

            stack = new Stack { Hexpand = true, Vexpand = true, TransitionType = StackTransitionType.Crossfade, TransitionDuration = 150 };
            root.Append(stack);

            clock = new PunchClockPanel();
            employees = new EmployeesPanel();
            points = new PunchPointsPanel();
            // All four panels are created and added even without manage rights; in this page,
            // non-managers only ever reach the clock section.
            hours = new AttendancePanel();

            stack.AddNamed(clock, StringResources.GetString34());
            stack.AddNamed(employees, StringResources.GetString220());
            stack.AddNamed(points, StringResources.GetString221());
            stack.AddNamed(hours, StringResources.GetString222());

            AddNav(side, StringResources.GetString34(), StringResources.GetString34(), Translator.GetString(StringResources.GetString223()));

            bool manage = TimeClockSecurity.CanManage();

            if (manage)
            {
                AddNav(side, StringResources.GetString220(), StringResources.GetString224(), Translator.GetString(StringResources.GetString225()));
                AddNav(side, StringResources.GetString221(), StringResources.GetString172(), Translator.GetString(StringResources.GetString226()));
                AddNav(side, StringResources.GetString222(), StringResources.GetString227(), Translator.GetString(StringResources.GetString13()));
            }

            // manage is captured, so for non-managers a point request simply returns to the clock.
            clock.ChoosePointRequested += (_, _) => ShowSection(manage ? StringResources.GetString221() : StringResources.GetString34());
            clock.Changed += (_, _) => hours.Reload();
            employees.Changed += (_, _) => clock.Refresh();
            points.Changed += (_, _) => clock.Refresh();

            Add(root);
            root.ShowAll();

            ShowSection(StringResources.GetString34());

            // This is a static event; OnPageClose removes the handler.
            PresentationDomain.BarcodeRecognized += OnBarcodeRecognized;
        }

        /// <summary>Código de barras leído: si la pestaña está a la vista, lo pone en el código del reloj.</summary>
        private void OnBarcodeRecognized(object _, BarcodeScannedArgs e)
        {
            // Ignored while closing, when another page is current, or for null or blank barcodes.
            if (closing || PresentationDomain.MainForm?.WorkBook.CurrentPage != this || string.IsNullOrWhiteSpace(e?.Barcode))
                return;

            ShowSection(StringResources.GetString34());
            clock.PrefillCode(e.Barcode.Trim());
        }

        /// <summary>Corta el reloj de fondo y el lector de huellas al cerrar la pestaña.</summary>
        protected override void OnPageClose()
        {
            // closing is set before Shutdown so that a scan arriving meanwhile is ignored.
            closing = true;
            clock.Shutdown();
            PresentationDomain.BarcodeRecognized -= OnBarcodeRecognized;
            base.OnPageClose();
        }

        private void AddNav(Box side, string name, string icon, string titulo)
        {
            ToggleButton button = new ToggleButton { Name = StringResources.GetString228() + name };
            button.AddCssClass(StringResources.GetString229());

            Box box = new Box(Orientation.Vertical, 4) { Halign = Align.Center };
            // Two tinted copies of the icon; homogeneous sizing keeps the button from resizing
            // when they swap.
            Stack icons = new Stack { Hhomogeneous = true, Vhomogeneous = true };
            icons.AddNamed(TablerIcons.Image(icon, Theme.InkMuted, 26), StringResources.GetString230());
            icons.AddNamed(TablerIcons.Image(icon, Theme.Primary, 26), StringResources.GetString231());
            box.Append(icons);
            box.Append(new Label(titulo) { Xalign = 0.5f });
            button.Child = box;

            button.Toggled += (_, _) =>
            {
                // The icon swap runs even during switching, so changes made by code also update
                // the icon.
                icons.VisibleChildName = button.Active ? StringResources.GetString231() : StringResources.GetString230();

                if (switching)
                    return;

                // Unpressing the visible section's button presses it again, so one button stays
                // active; switching stops the nested Toggled from recursing.
                if (!button.Active)
                {
                    if (stack.VisibleChildName == name)
                    {
                        switching = true;
                        button.Active = true;
                        switching = false;
                    }
                    return;
                }

                ShowSection(name);
            };

            navs[name] = button;
            side.Append(button);
        }

        private void ShowSection(string name)
        {
            switching = true;
            // Every button's Active state is set to match; with switching true, their handlers
            // only swap icons.
            foreach (KeyValuePair<string, ToggleButton> pair in navs)
                pair.Value.Active = pair.Key == name;
            switching = false;

            stack.VisibleChildName = name;

            // Each visit reloads its section; the clock also gets focus on its code field.
            if (name == StringResources.GetString34())
            {
                clock.Refresh();
                clock.FocusCode();
            }
            else if (name == StringResources.GetString220())
            {
                employees.Refresh();
            }
            else if (name == StringResources.GetString221())
            {
                points.Refresh();
            }
            else if (name == StringResources.GetString222())
            {
                hours.Reload();
            }
        }
    }
}
