using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using Warehouse.Business;
using Warehouse.Business.Devices;
using Warehouse.Business.MOTranslator;
using Warehouse.Presentation.OS;

namespace Warehouse.Presentation
{
	public class QuittingEventArgs : EventArgs
	{
	}

	/// <summary>
	/// The program's user interface: it starts GTK, logs the user in and runs the main window.
	/// </summary>
	public static partial class PresentationDomain
	{
		private static Thread guiThread;
		private static bool restartQueued;

		/// <summary>The program is about to close.</summary>
		public static event EventHandler<QuittingEventArgs> Quitting;

		/// <summary>A barcode scanner that types like a keyboard read a code in the main window.</summary>
		public static event EventHandler<BarcodeScannedArgs> BarcodeRecognized;

		/// <summary>
		/// The factor of the program's sizes in pixels. GTK 4 sizes are logical pixels that it scales
		/// by the monitor's scale factor itself, so the factor stays 1.
		/// </summary>
		public static double ScreenRetinaScale => 1;

		public static FrmMain MainForm { get; private set; }

		public static OSIntegration OSIntegration { get; } = new OSIntegration ();

		/// <summary>
		/// Starts GTK on this thread, which becomes the thread of the user interface, and sends the
		/// errors of GTK's callbacks to the error log.
		/// </summary>
		public static void PreInit ()
		{
			if (guiThread != null)
				return;
			guiThread = Thread.CurrentThread;
			Gtk.Application.Init ();
			AppDomain.CurrentDomain.UnhandledException += (o, e) => ErrorHandling.LogException ((Exception) e.ExceptionObject, ErrorSeverity.Critical);
		}

		/// <summary>
		/// Runs the program: its settings, translations and database, then the login and the main
		/// window until the user quits; the accent colour tints the main window's bars.
		/// </summary>
		public static void Run (ResourcesProviderBase resourcesProvider, string accentColor)
		{
			PreInit ();
			FormHelper.Init (resourcesProvider);
			BusinessDomain.AppConfiguration = new ExeConfigurationHolder ();
			Translator.Init (new MOTranslationProvider ());
			BusinessDomain.InitDatabase ();

			MainForm = new FrmMain (accentColor);
			if (MainForm.Login ()) {
				MainForm.Show ();
				Gtk.Application.Run ();
			}
			MainForm.Window.Destroy ();
			MainForm = null;
			BusinessDomain.Deinitialize ();
			if (restartQueued)
				Restart ();
		}

		/// <summary>
		/// Closes the program; unless forced, the open pages may refuse (asking to save first).
		/// </summary>
		public static void Quit (bool force = false)
		{
			if (MainForm != null && !MainForm.WorkBook.CloseAllPages (!force))
				return;
			Quitting?.Invoke (null, new QuittingEventArgs ());
			Gtk.Application.Quit ();
		}

		/// <summary>Closes the dialogs open over the main window.</summary>
		public static void CloseAllDialogs ()
		{
			Dialogs.DialogBase.CloseAll ();
		}

		/// <summary>The program starts again once it has closed.</summary>
		public static void QueueRestart ()
		{
			restartQueued = true;
		}

		private static void Restart ()
		{
			// Under "dotnet ValtaTro.dll" the host is the process and the assembly its first argument.
			string [] args = Environment.GetCommandLineArgs ();
			bool host = Path.GetFileNameWithoutExtension (Environment.ProcessPath) == "dotnet";
			Process.Start (Environment.ProcessPath, host ? args : args.Skip (1));
		}

		/// <summary>
		/// Runs the action on the thread of the user interface: at once when called there (unless
		/// delayed), else from its main loop; wait blocks the caller until it has run.
		/// </summary>
		public static void Invoke (Action action, bool wait = false, bool forceDelay = false)
		{
			if (Thread.CurrentThread == guiThread && !forceDelay) {
				action ();
				return;
			}
			ManualResetEventSlim done = wait && Thread.CurrentThread != guiThread ? new ManualResetEventSlim () : null;
			GLib.Idle.Add (() => {
				try {
					action ();
				} catch (Exception ex) {
					ErrorHandling.LogException (ex);
				} finally {
					done?.Set ();
				}
				return false;
			});
			if (done == null)
				return;
			done.Wait ();
			done.Dispose ();
		}

		internal static void OnBarcodeRecognized (string barcode)
		{
			BarcodeRecognized?.Invoke (null, new BarcodeScannedArgs (barcode));
		}
	}
}
