using System;
using System.Linq.Expressions;
using Warehouse.Business;
using Warehouse.Business.Entities;
using Warehouse.Business.Resv;
using Warehouse.Presentation.Dialogs;

namespace App.Gym
{
	/// <summary>The filters the desk's pickers list by: what can be sold as a plan or booked, what can be scheduled.</summary>
	internal static class CommonCriteria
	{
		/// <summary>An item with a name (the list already leaves the deleted ones out).</summary>
		public static readonly Expression<Func<Item, bool>> GymPlanItem = x => !string.IsNullOrWhiteSpace (x.Name);

		/// <summary>A room still in use (the classes are held in rooms).</summary>
		public static readonly Expression<Func<Resource, bool>> IsActiveResource = x => x.IsActive && x.Kind == ResourceKind.GymClass;
	}
}

namespace Warehouse.FrontOffice.Common
{
	/// <summary>The front office's common confirmation.</summary>
	internal static class CommonR
	{
		/// <summary>Asks OK or Cancel about the text; true when OK.</summary>
		public static bool ConfirmWindow (string text)
		{
			using (var confirm = new MessageOkCancel (Translator.GetString ("Confirm"), string.Empty, text, "Warning.png"))
				return confirm.Run () == Gtk.ResponseType.Ok;
		}
	}
}
