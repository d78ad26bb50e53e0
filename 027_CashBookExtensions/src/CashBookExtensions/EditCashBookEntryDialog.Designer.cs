using System;
using Gtk;
using Warehouse.Business;
using Warehouse.Business.Entities;
using Warehouse.Component;
using Warehouse.Presentation.Widgets;
using Action = System.Action;
using UI = Gtk.Builder.ObjectAttribute;

// ReSharper disable InconsistentNaming
#pragma warning disable 1591

// ReSharper disable once CheckNamespace

namespace CashBookExtensions
{
	internal partial class EditCashBookEntryDialog
	{
		[UI] protected Dialog dlgEditNewCashBookEntry = null;

		[UI] protected Grid tblMain = null;

		[UI] protected Label lblDate = null;
		[UI] protected Label lblDescription = null;
		[UI] protected Label lblLocation = null;
		[UI] protected Label lblType = null;
		[UI] protected Label lblAmount = null;
		[UI] protected Label lblAmountBase = null;

		[UI] protected Entry txtDate = null;

		[UI] protected ComboBox cbeDescriptions = null;

		[UI] protected Entry txtLocation = null;

		[UI] protected Button btnLocation = null;

		[UI] protected ComboBox cboTypes = null;
		[UI] protected Entry txtAmount = null;
		[UI] protected Entry txtAmountBase = null;

		[UI] protected ToggleButton tbtnMoney = null;
		[UI] protected CheckButton chkPrintCashOrder = null;

		[UI] protected Button btnOK = null;
		[UI] protected Button btnCancel = null;
		[UI] protected Button btnSaveAndNew = null;

		[UI] protected SpinButton spbHours = null;
		[UI] protected SpinButton spbMinutes = null;
		public override Dialog DialogControl => dlgEditNewCashBookEntry;
	}
}

#pragma warning restore 1591
