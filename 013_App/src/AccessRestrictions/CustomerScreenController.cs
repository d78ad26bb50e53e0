/*
 * Shows, updates and closes a customer-facing window as CustomerScreen.Changed fires, after Start
 * subscribes once to that signal and to the quit and deinitialize signals. Every change goes
 * through Apply. For the idle mode or a disabled monitor it closes the window; otherwise it opens
 * the window on the configured monitor and renders the state. window and windowMonitor are set and
 * cleared together, and comparing windowMonitor with the setting decides whether the window is
 * reused or rebuilt. While RunDemo's timer is active, Apply ignores live changes.
 */
using System;
using Gdk;
using GLib;
using Gtk;
using Warehouse.Business;
using Warehouse.Business.Display;
using Warehouse.Component;
using Warehouse.Presentation;
using static System.Math;

namespace AccessRestrictions
{
	/// <summary>
	/// Keeps the customer-facing window in step with the customer screen state.
	/// </summary>
	public static class CustomerScreenController
	{
		/// <summary>
		/// Guards Start so a second call does not subscribe the handlers twice.
		/// </summary>
		static bool started;
		static CustomerScreenWindow window;
		/// <summary>
		/// Holds int.MinValue while no window is open. ShowWindow, DisposeWindow and the close
		/// handler always change it together with window.
		/// </summary>
		static int windowMonitor = int.MinValue;
		/// <summary>
		/// GLib timeout source id of a running demo, or 0. Apply returns early while it is nonzero,
		/// so live changes cannot overwrite the demo.
		/// </summary>
		static uint demoTimer;

		/// <summary>
		/// One-time subscription: domain change signal drives disposable window.
		/// </summary>
		public static void Start()
		{
			if (started) { return; }
			started = true;

			CustomerScreen.Changed += OnScreenChanged;
			PresentationDomain.Quitting += OnQuitting;
			BusinessDomain.Deinitialized += OnDeinitialized;
		}

		static void OnScreenChanged(object sender, CustomerScreenState state)
		{
			// Apply is handed to PresentationDomain.Invoke rather than called on the thread that
			// raised Changed.
			PresentationDomain.Invoke(() => Apply(state));
		}

		/// <summary>
		/// Closes the window when idle or when no monitor is configured,
		/// otherwise shows it on the configured monitor and updates it.
		/// </summary>
		static void Apply(CustomerScreenState state)
		{
			if (demoTimer != 0) { return; }

			try
			{
				CustomerScreenConfig        settings   = CustomerScreenConfig.Instance;
				// A monitor setting of -1, or no config at all, turns the screen off.
				if (state.Mode == CustomerScreenMode.Idle || settings == null || settings.CustomerScreenMonitor == -1)
				{
					DisposeWindow();
					return;
				}

				// The thanks time is at least 2 seconds: a setting of 0 gives 2, and a setting of
				// 5 gives 5.
				CustomerScreen.PaidSeconds = Max(2, settings.CustomerScreenThanksSeconds);
				if (window == null || windowMonitor != settings.CustomerScreenMonitor) { ShowWindow(settings); }
				window?.Render(state);
			}
			catch (Exception ex)
			{
				ErrorHandling.LogException(ex, ErrorSeverity.Error);
			}
		}

		static void ShowWindow(CustomerScreenConfig settings)
		{
			DisposeWindow();
			int monitor = settings.CustomerScreenMonitor;
			// Only non-negative settings are looked up. Another negative value leaves output null,
			// which gives a 1280x720 window that is not made fullscreen.
			Monitor output = monitor >= 0 ? ScreenInfo.GetMonitor(monitor) : null;
			// If the configured monitor is not found, no window is left. The caller's null checks
			// then skip rendering, and the next Apply tries again.
			if (monitor >= 0 && output == null) { return; }
			int width = 1280;
			int height = 720;
			if (output != null)
			{
				Rectangle bounds = output.Geometry;
				width  =             bounds.Width ;
				height =             bounds.Height;
			}

			window        = new CustomerScreenWindow(settings, width, height);
			windowMonitor = monitor;
			window.CloseRequest += delegate(object sender, CloseRequestArgs args) 
			{
				if (!(sender is CustomerScreenWindow closing))
				{
					return;
				}
	
				closing.StopTimers();
				// The fields are cleared only if this window is still the current one. That way,
				// closing a window that DisposeWindow already replaced cannot wipe out its
				// successor.
				if (window == closing) { window = null; windowMonitor = int.MinValue; }
			};
			if (output != null) { window.FullscreenOnMonitor(output); }
			window.Present();
			// The main form is presented after the customer window, so it is the last one
			// presented.
			PresentationDomain.MainForm?.Window?.Present();
		}

		static void DisposeWindow()
		{
			CustomerScreenWindow closing = window;
			// The fields are cleared before CloseScreen, so any close handler it raises finds that
			// window no longer equals the closing one.
			window = null;
			windowMonitor = int.MinValue;
			if (closing == null) { return; }
			closing.CloseScreen();
		}

		/// <summary>
		/// Applies changed settings to the open window and shows the current state again.
		/// </summary>
		public static void Refresh()
		{
			CustomerScreenConfig settings = CustomerScreenConfig.Instance;
			if (settings == null) { return; }

			CustomerScreen.PaidSeconds = Max(2, settings.CustomerScreenThanksSeconds);
			// On the same monitor, the settings are applied in place. Otherwise the window is
			// closed, and Apply reopens it on the new monitor.
			if (window != null && windowMonitor == settings.CustomerScreenMonitor) { window.ApplySettings(settings); }
			else { DisposeWindow(); }
			Apply(CustomerScreen.Current);
		}

		/// <summary>
		/// Plays a sample sequence of customer screen states, one every three seconds,
		/// then returns to the current state.
		/// </summary>
		public static void RunDemo()
		{
			CustomerScreenConfig settings = CustomerScreenConfig.Instance;
			if (settings == null || settings.CustomerScreenMonitor == -1) { return; }
			// Starting again cancels the timer of a running demo.
			if (demoTimer > 0) { Source.Remove(demoTimer); demoTimer = 0; }

			if (window == null || windowMonitor != settings.CustomerScreenMonitor) { ShowWindow(settings); }
			else { window.ApplySettings(settings); }
			// Null here means the configured monitor was not found.
			if (window == null) { return; }

			var lines = new[]
			{
				new CustomerScreenLine { Name = Translator.GetString("Sample") + " demo-espresso", Quantity = 2, Price = 3.5, Total = 7.00 },
				new CustomerScreenLine { Name = Translator.GetString("Sample") + " demo-filter", Quantity = 1, Price = 12, Total = 10.80, Discount = 10 },
				new CustomerScreenLine { Name = Translator.GetString("Sample") + " demo-pastry", Note = Translator.GetString("To go"), Quantity = 3, Price = 1.25, Total = 3.75 }
			};

			CustomerScreenState[] steps = {
				new CustomerScreenState { Mode = CustomerScreenMode.InvoiceReady },
				new CustomerScreenState { Mode = CustomerScreenMode.Total, Title = Translator.GetString("Invoice"), Lines = lines, Subtotal = 22.75, Discount = 1.20, Total = 21.55, ChangedLine = 2 },
				new CustomerScreenState { Mode = CustomerScreenMode.SelectPayment, Title = Translator.GetString("Invoice"), Lines = lines, Subtotal = 22.75, Discount = 1.20, Total = 21.55 },
				new CustomerScreenState { Mode = CustomerScreenMode.Change, Title = Translator.GetString("Invoice"), Lines = lines, Subtotal = 22.75, Discount = 1.20, Total = 21.55, Received = 25.00, Change = 3.45 },
				new CustomerScreenState { Mode = CustomerScreenMode.Paid, Message = new CustomerScreenMessage { Title = string.Format(Translator.GetString("{0} paid"), Translator.GetString("Invoice")), Subtitle = Translator.GetString("Sample"), Tone = CustomerScreenTone.Success } }
			};
			int step = 0;
			window.Render(steps[step]);
			// Each 3000 ms tick shows the next of the five steps. The fifth tick (step 5) or a
			// closed window ends the demo, so it lasts about 15 seconds. demoTimer is zeroed
			// before Apply, which would otherwise return early, and returning false removes the
			// source.
			demoTimer = Timeout.Add(3000, delegate
			{
				step++;
				if (step < steps.Length && window != null)
				{
					window.Render(steps[step]);
					return true;
				}
				demoTimer = 0;
				Apply(CustomerScreen.Current);
				return false;
			});
		}

		static void OnQuitting(object sender, QuittingEventArgs args) { DisposeWindow(); }
		static void OnDeinitialized(object sender, EventArgs args)
		{
			// Deinitialization goes through PresentationDomain.Invoke like OnScreenChanged, while
			// OnQuitting disposes directly.
			PresentationDomain.Invoke(() => DisposeWindow());
		}
	}
}
