namespace App.Export
{
	/// <summary>
	/// The fixed texts of the Norvivan automatic transfer (menu, licence, dialogs). Its values were written from
	/// its callers: the menu and restriction name (also its label), the anchor 026's own menus use, the .ui
	/// resources and root ids the two dialogs load, the images of their buttons and labels' English words.
	/// </summary>
	internal static class GlobalNorvivan
	{
		internal const string Norvivan = "Norvivan";
		internal const string ReportsMenu = "MenuReports";
		internal const string LicenseKey = "Back office";
		internal const string XmlConfiegurationDialogLocal = "App.Export.AutoTransferDialog.ui";
		internal const string ConfigurationDialog = "dlgPrintServer";
		internal const string XmlSelectDateLocal = "App.Export.DateSelectDialog.ui";
		internal const string NorvivanSelectDate = "dlgAutoTransferSelectDate";
		internal const string OKGlade = "Ok.png";
		internal const string CancelGlade = "Cancel.png";
		internal const string InfoGlade = "Information.png";
		internal const string LocationGlade = "Risorse/Transfer.png";
		internal const string PlusGlade = "Risorse/Actions/list-add.png";
		internal const string MinusGlade = "Risorse/Actions/list-remove.png";
		internal const string GreenMarkGlade = "Risorse/Groups_Add.png";
		internal const string TransferAtDate = "Transfer at date...";
		internal const string Date = "Date:";
		internal const string Cancel = "Cancel";
	}
}
