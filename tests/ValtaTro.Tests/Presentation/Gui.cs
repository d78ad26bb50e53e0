using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Runtime.InteropServices;
using System.Runtime.ExceptionServices;
using System.Threading;
using Gtk;
using Warehouse.Presentation;
using Warehouse.Presentation.Dialogs;
using Xunit;

// The presentation tests and the core tests share the core's static state (data folder,
// configuration, database), so the assembly's tests run one at a time.
[assembly: CollectionBehavior (DisableTestParallelization = true)]

namespace ValtaTro.Tests.Presentation
{
	/// <summary>
	/// The thread of the user interface the tests share: it starts GTK as the program does and spins
	/// a main loop; the tests hand it work through PresentationDomain.Invoke.
	/// </summary>
	internal static class Gui
	{
		private static readonly Lazy<bool> started = new Lazy<bool> (() => {
			ManualResetEventSlim ready = new ManualResetEventSlim ();
			new Thread (() => {
				PresentationDomain.PreInit ();
				ready.Set ();
				new GLib.MainLoop ().Run ();
			}) { IsBackground = true }.Start ();
			ready.Wait ();
			return true;
		});

		/// <summary>Runs the action there and waits for it; what it throws is thrown here.</summary>
		public static void Run (Action action)
		{
			_ = started.Value;
			Exception error = null;
			PresentationDomain.Invoke (() => {
				try {
					action ();
				} catch (Exception ex) {
					error = ex;
				}
			}, true);
			if (error != null)
				ExceptionDispatchInfo.Throw (error);
		}

		/// <summary>Starts the action there, for one that runs a dialog and so returns only later.</summary>
		public static void Start (Action action)
		{
			_ = started.Value;
			PresentationDomain.Invoke (action);
		}

		public static T Get<T> (Func<T> func)
		{
			T result = default;
			Run (() => result = func ());
			return result;
		}

		public static void WaitFor (Func<bool> condition)
		{
			Stopwatch watch = Stopwatch.StartNew ();
			while (!Get (condition)) {
				Assert.True (watch.Elapsed < TimeSpan.FromSeconds (30), "Timed out waiting for the user interface.");
				Thread.Sleep (100);
			}
		}

		[DllImport ("libgtk-4.so.1")]
		private static extern IntPtr gtk_window_list_toplevels ();

		[DllImport ("libglib-2.0.so.0")]
		private static extern void g_list_free (IntPtr list);

		/// <summary>The windows shown (a dialog opened by the code under test among them).</summary>
		public static List<Window> Toplevels ()
		{
			List<Window> windows = new List<Window> ();
			IntPtr list = gtk_window_list_toplevels ();
			for (IntPtr l = list; l != IntPtr.Zero; l = Marshal.ReadIntPtr (l, IntPtr.Size))
				if (GLib.Object.TryGetObject (Marshal.ReadIntPtr (l)) is Window window && window.Visible)
					windows.Add (window);
			g_list_free (list);
			return windows;
		}

		/// <summary>Answers the messages shown one after another (as Cancel), at most so many, and gives their texts.</summary>
		public static List<string> AnswerMessages (int most)
		{
			List<string> texts = new List<string> ();
			for (int shown = 0; shown < most; shown++) {
				Stopwatch watch = Stopwatch.StartNew ();
				while (!Get (() => DialogBase.TopWindow is Dialog) && watch.ElapsedMilliseconds < 2000)
					Thread.Sleep (50);
				if (!Get (() => DialogBase.TopWindow is Dialog))
					break;
				Run (() => {
					Dialog dialog = (Dialog) DialogBase.TopWindow;
					texts.AddRange (Descendants (dialog).OfType<Label> ().Select (l => l.Text));
					dialog.Respond (ResponseType.Cancel);
				});
				Thread.Sleep (100);
			}
			return texts;
		}

		public static IEnumerable<Widget> Descendants (Widget widget)
		{
			return widget.Children.SelectMany (c => Descendants (c).Prepend (c));
		}
	}
}
