using System;
using System.Reflection;
using Restaurant;
using ValtaTro.Tests.Presentation;
using Warehouse.Presentation;

namespace ValtaTro.Tests.Restaurant
{
	/// <summary>What closing 018's page ends, for a page a test opened: its timers and its scanner handler, so it acts on no later test's database.</summary>
	internal static class RestaurantPages
	{
		public static void Close (EntityPicker page)
		{
			if (page == null)
				return;
			foreach (string flag in new [] { "isRunning", "keepRuning" })
				typeof (EntityPicker).GetField (flag, BindingFlags.NonPublic | BindingFlags.Instance).SetValue (page, false);
			EventInfo scan = typeof (PresentationDomain).GetEvent ("BarcodeRecognized");
			Delegate handler = Delegate.CreateDelegate (scan.EventHandlerType, page, "OnBarcodeScanned");
			Gui.Run (() => { for (int i = 0; i < 3; i++) scan.RemoveEventHandler (null, handler); });
		}
	}
}
