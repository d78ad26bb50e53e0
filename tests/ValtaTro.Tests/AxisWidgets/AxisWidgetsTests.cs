/*
 * Tests the touch widgets by building them on the GUI thread through Gui.Run and working them
 * through their own buttons and entries. The constructor swaps BusinessDomain.AppConfiguration for
 * an in-memory holder that starts empty and saves nothing. Dispose restores the holder it found,
 * so settings touched by the widgets leave no trace. Modal dialogs are driven with RunWith, which
 * queues the test's actions on the main loop that the dialog's Run enters.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Gtk;
using ValtaTro.Tests.Presentation;
using Warehouse.AxisWidgets;
using Warehouse.Business;
using Xunit;

namespace ValtaTro.Tests.AxisWidgets
{
	/// <summary>
	/// The touch widgets under a real GTK (Xvfb), on the tests' user interface thread, driven through
	/// their own buttons and entries.
	/// </summary>
	public class AxisWidgetsTests : IDisposable
	{
		private class MemoryConfiguration : ConfigurationHolder
		{
			protected override IDictionary<string, string> LoadValues () => new Dictionary<string, string> ();

			protected override void SaveValues (IDictionary<string, string> values)
			{
			}
		}

		private readonly ConfigurationHolder configuration = BusinessDomain.AppConfiguration;

		public AxisWidgetsTests ()
		{
			BusinessDomain.AppConfiguration = new MemoryConfiguration ();
		}

		public void Dispose ()
		{
			BusinessDomain.AppConfiguration = configuration;
		}

		/// <summary>Clicks the keypad's keys; the dot key shows the culture's decimal separator.</summary>
		private static void Press (Widget keypad, string keys)
		{
			foreach (char key in keys) {
				string label = key == '.' ? CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator : key.ToString ();
				// Looks for the first AxisButton under the keypad whose label matches. First
				// throws when no key shows that label, which fails the test at that key.
				Gui.Descendants (keypad).OfType<AxisButton> ().First (b => b.Label == label).Click ();
			}
		}

		/// <summary>
		/// Runs the dialog (its Run shows it and waits in a main loop) while <paramref name="inside"/>
		/// acts on it from that loop; a failure inside, or five seconds, closes it.
		/// </summary>
		private static T RunWith<T> (Func<T> run, Action inside, Action close)
		{
			Exception failure = null;
			// Closes the dialog after 5000 ms if the actions never do. Returning false makes each
			// callback run only once.
			uint timeout = GLib.Timeout.Add (5000, () => { close (); return false; });
			// The idle callback runs only once Run has entered its main loop, so the actions work
			// on a shown dialog. A failure is kept and the dialog closed, so Run still returns.
			GLib.Idle.Add (() => {
				try {
					inside ();
				} catch (Exception e) {
					failure = e;
					close ();
				}
				return false;
			});
			T result = run ();
			// Removed as soon as Run returns, so the timeout cannot call close after the test has
			// moved on.
			GLib.Timeout.Remove (timeout);
			// The failure from inside the loop is rethrown here, after the dialog is gone, so the
			// test fails with the original exception.
			if (failure != null)
				throw failure;
			return result;
		}

		[Fact]
		public void NumberDialogClampsATypedPercentAndKeepsItsModesExclusive ()
		{
			Gui.Run (() => {
				AxisNumValueDialog dialog = new AxisNumValueDialog (0, true) { PercentDiscount = true };
				Entry entry = Gui.Descendants (dialog.Window).OfType<Entry> ().Single ();

				// Typing 150 in percent mode leaves the entry showing 150, but Value clamps it to
				// 100. A typed -5 clamps to 0.
				AxisDialogResult result = RunWith (() => dialog.Run (), () => {
					Press (dialog.Window, "150");
					dialog.Window.OptionsButton.Click ();
				}, () => dialog.Window.KillWindow (false));

				Assert.Equal (AxisDialogResult.OK, result);
				Assert.Equal ("150", entry.Text);
				Assert.Equal (100, dialog.Value);
				entry.Text = "-5";
				Assert.Equal (0, dialog.Value);

				// The text 2*3.333 is evaluated to 6.666 and rounded to 6.67. Choosing one
				// discount mode clears the one set before it, and the value stays the same in
				// either value mode.
				entry.Text = "2*3.333";
				dialog.ValueDiscount = true;
				Assert.False (dialog.PercentDiscount);
				Assert.Equal (6.67, dialog.Value);
				dialog.ValueDiscountByTotal = true;
				Assert.False (dialog.ValueDiscount);
				Assert.Equal (6.67, dialog.Value);
				// Text that does not parse as a number or expression gives 0.
				entry.Text = "12,5 x";
				Assert.Equal (0, dialog.Value);
			});
		}

		[Fact]
		public void NumberDialogWithoutModesReadsAPlainNumberAndCancels ()
		{
			Gui.Run (() => {
				AxisNumValueDialog dialog = new AxisNumValueDialog (2.5);

				AxisDialogResult result = RunWith (() => dialog.Run (), () => {
					Press (dialog.Window, "7.25");
					dialog.Window.HideButton.Click ();
				}, () => dialog.Window.KillWindow (false));

				// The hide button gives Cancel, yet Value still reads the typed 7.25. A dialog
				// built without modes has no check buttons.
				Assert.Equal (AxisDialogResult.Cancel, result);
				Assert.Equal (7.25, dialog.Value);
				Assert.Empty (Gui.Descendants (dialog.Window).OfType<CheckButton> ());
			});
		}

		[Fact]
		public void SpinBoxSnapsToItsStepWrapsWhenCyclicAndClampsOtherwise ()
		{
			Gui.Run (() => {
				// Value 7, range 0 to 20, step 5. Up from 7 snaps to 10, which is one change. Then
				// up to 15, down to 10 and down to 5 make four changes in all.
				AxisSpinBox spin = new AxisSpinBox (7, 0, 20, 5);
				int changes = 0;
				spin.ValueChanged += (o, e) => changes++;
				AxisButton[] buttons = Gui.Descendants (spin.Container).OfType<AxisButton> ().ToArray ();
				AxisButton up = buttons [0], down = buttons [1];

				up.Click ();
				Assert.Equal (10, spin.Value);
				Assert.Equal (1, changes);
				up.Click ();
				down.Click ();
				down.Click ();
				Assert.Equal (5, spin.Value);
				Assert.Equal (4, changes);

				// A wrapping 0 to 59 box with step 5. Up from 55 wraps to 0, which is shown as 00;
				// down from 0 wraps to 59.
				AxisSpinBox minutes = new AxisSpinBox (55, 0, 59, 5, 0, true, true);
				AxisButton[] minuteButtons = Gui.Descendants (minutes.Container).OfType<AxisButton> ().ToArray ();
				minuteButtons [0].Click ();
				Assert.Equal (0, minutes.Value);
				Assert.Contains (Gui.Descendants (minutes.Container).OfType<Label> (), l => l.Text == "00");
				minuteButtons [1].Click ();
				Assert.Equal (59, minutes.Value);

				bool maxReached = false;
				spin.MaxReached += (o, e) => maxReached = true;
				changes = 0;
				// Setting 25 on the box that does not wrap clamps it to 20, raises MaxReached and
				// counts one change. Pressing up at the maximum stays at 20.
				spin.Value = 25;
				Assert.Equal (20, spin.Value);
				Assert.True (maxReached);
				Assert.Equal (1, changes);
				up.Click ();
				Assert.Equal (20, spin.Value);
			});
		}

		[Fact]
		public void SpinBoxShowsItsNumberAboveOrBelowItsButtons ()
		{
			Gui.Run (() => {
				AxisSpinBox spin = new AxisSpinBox (3, 0, 9, 1, 0, false, false, AxisOrientation.Vertical, ValtaTroition.Top);

				// Only a label whose direct parent is the container counts, and it must show the
				// value 3.
				Assert.Contains (Gui.Descendants (spin.Container).OfType<Label> (), l => l.Parent == spin.Container && l.Text == "3");
			});
		}

		[Fact]
		public void NumPadKeepsDigitsWithinItsMaximumQuantity ()
		{
			Gui.Run (() => {
				Label display = new Label ();
				AxisNumPad pad = new AxisNumPad (null, display, true) { MaxQuantity = 50 };

				// With MaxQuantity 50, typing 4999 keeps 4 and 49. The digits that would push the
				// number past 50 are refused, so the pad holds 49.
				Press (pad, "4999");

				Assert.Equal (49, pad.GetNumber ());
				Assert.Contains (pad.OkButton, Gui.Descendants (pad).OfType<AxisButton> ());
				// A value of 2.34567 is shown with three decimals, as 2.346.
				Assert.Equal ("2.346", new AxisNumPad (2.34567, new Label (), false).GetString ());
			});
		}

		[Fact]
		public void MessageEntryAcceptsWithEnterAndMasksAPassword ()
		{
			Gui.Run (() => {
				// The final true argument masks the entry. The second message, built without that
				// argument, keeps its text visible.
				AxisMessageEntry message = new AxisMessageEntry ("Password", null, "Type it", null, true);
				Entry entry = Gui.Descendants (message.DialogControl).OfType<Entry> ().Single ();

				ResponseType result = RunWith (() => message.Run (), () => {
					entry.Text = "s3cret";
					// Activate, the Enter key, answers Ok. The close action sends DeleteEvent only
					// if the test stalls.
					entry.Activate ();
				}, () => message.DialogControl.Respond (ResponseType.DeleteEvent));

				Assert.Equal (ResponseType.Ok, result);
				Assert.Equal ("s3cret", message.Text);
				Assert.False (entry.Visibility);
				Assert.True (Gui.Descendants (new AxisMessageEntry ("Name", null, "Type it", null).DialogControl).OfType<Entry> ().Single ().Visibility);
			});
		}
	}
}
