using System;
using System.Collections.Generic;
using System.Linq;
using Gtk;

namespace Warehouse.Presentation.Dialogs
{
	/// <summary>
	/// A dialog of the program: the subclass builds <see cref="DialogControl"/> in
	/// <see cref="InitializeForm"/> (which <see cref="Initialize"/> calls) and sets its texts in
	/// <see cref="InitializeFormStrings"/>. Dialogs open over the one opened last
	/// (<see cref="PushModalDialog"/>); F1 opens the help page named after the dialog's class.
	/// </summary>
	public abstract class DialogBase : IDisposable
	{
		private static readonly List<Window> modalDialogs = new List<Window> ();
		private static readonly Dictionary<Type, (int, int)> sizes = new Dictionary<Type, (int, int)> ();

		public abstract Dialog DialogControl { get; }

		/// <summary>The id of the dialog in its layout: "dlg" and the class name without "Dialog".</summary>
		protected virtual string DialogXmlId => "dlg" + GetType ().Name.Replace ("Dialog", string.Empty);

		/// <summary>The resource name of the dialog's layout: the class's full name with ".ui".</summary>
		protected virtual string DialogXmlGladeFile => GetType ().FullName + ".ui";

		/// <summary>Whether the dialog opens again at the size it was left at, while the program runs.</summary>
		protected virtual bool SaveDialogSettings => true;

		/// <summary>The window over which a new dialog opens: the last modal dialog shown, else the main window when shown.</summary>
		public static Window TopWindow => modalDialogs.Prepend (PresentationDomain.MainForm?.Window).LastOrDefault (w => w != null && w.Visible);

		protected void Initialize ()
		{
			InitializeForm ();
		}

		/// <summary>Builds the dialog; an override calls this once its DialogControl exists.</summary>
		protected virtual void InitializeForm ()
		{
			Dialog dialog = DialogControl;
			if (dialog.TransientFor == null)
				dialog.TransientFor = TopWindow;
			if (SaveDialogSettings && sizes.TryGetValue (GetType (), out (int width, int height) size))
				dialog.SetDefaultSize (size.width, size.height);
		}

		protected virtual void InitializeFormStrings ()
		{
		}

		/// <summary>Shows the dialog modal until it responds, then hides it.</summary>
		public virtual ResponseType Run ()
		{
			Dialog dialog = DialogControl;
			PushModalDialog (dialog, GetType ().Name);
			try {
				return dialog.Run ();
			} finally {
				PopModalDialog (dialog);
				if (SaveDialogSettings)
					sizes [GetType ()] = (dialog.Width, dialog.Height);
				dialog.Hide ();
			}
		}

		/// <summary>
		/// Puts the dialog over the window on top and makes it the top one, until it is popped or hidden;
		/// F1 in it opens the help page helpName.
		/// </summary>
		public static void PushModalDialog (Window dialog, string helpName = null)
		{
			if (dialog.TransientFor == null && TopWindow != dialog)
				dialog.TransientFor = TopWindow;
			dialog.Modal = true;
			if (helpName != null) {
				if (dialog.Data ["help"] == null)
					dialog.KeyPressEvent += OnHelpKey;
				dialog.Data ["help"] = helpName;
			}
			modalDialogs.Remove (dialog);
			modalDialogs.Add (dialog);
		}

		private static void OnHelpKey (object o, KeyPressEventArgs args)
		{
			if (args.Event.Key == Gdk.Key.F1)
				FormHelper.ShowWindowHelp ((string) ((Window) o).Data ["help"]);
		}

		/// <summary>The dialog, pushed with the help page helpName, is no longer on top.</summary>
		public static void PopModalDialog (Window dialog, string helpName = null)
		{
			modalDialogs.Remove (dialog);
		}

		/// <summary>Closes the modal dialogs, the one on top first.</summary>
		internal static void CloseAll ()
		{
			foreach (Window dialog in Enumerable.Reverse (modalDialogs.ToArray ()))
				dialog.Close ();
		}

		public virtual void Dispose ()
		{
			DialogControl?.Destroy ();
		}
	}
}
