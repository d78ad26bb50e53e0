/*
 * Shows a dialog with a calendar and Cancel and OK buttons, starting on a given day or on
 * BusinessDomain.Today, and gives the picked day through Selection.
 */
using System;
using Gtk;
using Warehouse.Business;

namespace Warehouse.Presentation.Dialogs
{
	/// <summary>Asks for a date on a calendar; <see cref="Selection"/> is the day picked.</summary>
	public class ChooseDate : DialogBase
	{
		private readonly DateTime initial;
		private Dialog dlgChooseDate;
		private Calendar calendar;

		public ChooseDate (DateTime date)
		{
			// InitializeForm reads initial, so it must be set before the form is built.
			initial = date;
			Initialize ();
		}

		public override Dialog DialogControl => dlgChooseDate;

		public ChooseDate () : this (Business.BusinessDomain.Today)
		{
		}

		/// <summary>
		/// Reads and writes the calendar directly, so it works only after the form has been built.
		/// </summary>
		public DateTime Selection { get => calendar.Date; set => calendar.Date = value; }

		public new DialogResponse Run ()
		{
			return new DialogResponse (base.Run ());
		}

		protected override void InitializeForm ()
		{
			dlgChooseDate = new Dialog { Title = Translator.GetString ("Choose a date") };
			calendar = new Calendar { Date = initial, MarginTop = 12, MarginStart = 12, MarginEnd = 12 };

			Box buttons = new Box (Orientation.Horizontal, 6) { Halign = Align.End, MarginBottom = 12, MarginEnd = 12 };
			Button btnCancel = new Button { Label = Translator.GetString ("Cancel") };
			btnCancel.Clicked += (o, e) => dlgChooseDate.Respond (ResponseType.Cancel);
			Button btnOk = new Button { Label = Translator.GetString ("OK") };
			btnOk.Clicked += (o, e) => dlgChooseDate.Respond (ResponseType.Ok);
			buttons.Append (btnCancel);
			buttons.Append (btnOk);

			dlgChooseDate.ContentArea.Append (calendar);
			dlgChooseDate.ContentArea.Append (buttons);
			// The base class finishes setting up after the content is in place.
			base.InitializeForm ();
		}
	}
}
