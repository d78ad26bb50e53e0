/*
 * Lists the set-up purposes as radio choices inside a message with OK and Cancel, ticks the first
 * choice, and exposes the ticked purpose as Selected.
 */
using System;
using Gtk;
using Warehouse.Business;
using Warehouse.Data;
using Warehouse.Presentation.Dialogs;

namespace Warehouse.Presentation.SetupAssistant
{
	/// <summary>
	/// Asks what the program is for, one choice per set-up purpose, the first chosen at first.
	/// </summary>
	public class PurposeDialog : Message
	{
		private readonly PurposeBase [] purposes;
		private readonly CheckButton [] choices;

		public PurposeDialog (PurposeBase [] purposes)
			: base (Translator.GetString ("Set-up"), null, string.Format (Translator.GetString ("What will you use {0} for?"), DataHelper.ProductName), null)
		{
			this.purposes = purposes;
			choices = new CheckButton [purposes.Length];
			RadioButton group = null;
			for (int i = 0; i < purposes.Length; i++) {
				// All choices share one radio group, which the first purpose creates and which is
				// passed on by reference, so only one can be active. choices keeps each purpose's
				// button at the same index as the purpose.
				vboContents.Append (purposes [i].GetSelectionWidget (ref group));
				choices [i] = purposes [i].Button;
			}
			choices [0].Active = true;
			Buttons = MessageButtons.OkCancel;
		}

		public PurposeBase Selected => purposes [Array.FindIndex (choices, c => c.Active)];
	}
}
