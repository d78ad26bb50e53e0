/*
 * Add-in extension point for a Gtk status widget with a Refresh call and events for connection
 * notifications and phone numbers.
 */
namespace App.ItemImages
{
	using System;
	using Gtk;

	[ValtaTro.Addins.TypeExtensionPoint ("/Warehouse/SalesTouch/StatusWidget")]
	public interface IStatusWidgetProvider
	{
		event EventHandler<UrgentNotificationArgs> Connected;
		event EventHandler<PhoneNumberEventArgs> CallNumber;

		Widget StatusWidget { get; }
		void Refresh ();
	}
}
