using System;
using System.Globalization;
using Warehouse.Business.Operations;

namespace Warehouse.Business
{
	public static partial class BusinessDomain
	{
		private static DateTime closeOperationsDatetime = DateTime.MinValue;

		/// <summary>The main menu's anchors and items of the documents (their menu and restriction ids).</summary>
		public const string MnuOperSales = "mnuOperSales";
		public const string MnuOperDeliveries = "mnuOperDeliveries";
		public const string MnuOperWaste = "mnuOperWaste";
		public const string MnuOperTransfer = "mnuOperTransfer";
		public const string MnuEditAdminRevision = "mnuEditAdminRevision";
		public const string MnuOperProductionComplexProducing = "mnuOperProductionComplexProducing";

		/// <summary>Whether the logged user may use the menu item or action of that id.</summary>
		public static bool IsAllowed (string name)
		{
			return RestrictionTree.GetRestriction (name) != Entities.UserRestrictionState.Restricted;
		}

		/// <summary>Documents and cash-book entries dated before this moment can no longer change.</summary>
		public static DateTime GetCloseOperationsDatetime ()
		{
			return closeOperationsDatetime;
		}

		public static void SetCloseOperationsDatetime (DateTime value)
		{
			closeOperationsDatetime = value;
		}

		public static string GetFormattedDateTime (DateTime date)
		{
			return date.ToString ("g", CultureInfo.CurrentCulture);
		}

		/// <summary>The date typed in the text; <see cref="DateTime.MinValue"/> when it is none.</summary>
		public static DateTime GetDateValue (string text)
		{
			return DateTime.TryParse (text, CultureInfo.CurrentCulture, DateTimeStyles.None, out DateTime date) ? date.Date : DateTime.MinValue;
		}

		/// <summary>
		/// Whether the document may be edited: not when it is dated before the close of operations, in
		/// which case it may only be viewed (readOnly) and message says why.
		/// </summary>
		public static bool CanEditOperation (Operation operation, ref string message, ref bool readOnly)
		{
			readOnly = false;
			if (operation == null)
				return false;
			DateTime close = GetCloseOperationsDatetime ();
			if ((AppConfiguration.Mode24Hours ? operation.TimeStamp : operation.Date) >= close)
				return true;
			readOnly = true;
			message = string.Format (Translator.GetString ("The document is dated before the close of operations ({0}) and can only be viewed."), GetFormattedDateTime (close));
			return false;
		}
	}
}
