/*
 * Gives reports a caption for each field and a value kind for each field. Captions come from a
 * fixed table of translated texts. Value kinds are inferred from the field's name by a chain of
 * suffix and substring tests, where the first test that matches wins. Fields without a caption
 * show their own name.
 */
using System;
using System.Collections.Generic;
using Warehouse.Data;

namespace Warehouse.Business
{
	/// <summary>
	/// What reports know of the fields: the kind of value each holds and the column caption it is
	/// shown with.
	/// </summary>
	public static class ReportProvider
	{
		/// <summary>
		/// Each entry is a function, so the caption is translated again on every call and follows
		/// the current language. Several fields share the same caption, such as "Name".
		/// </summary>
		private static readonly Dictionary<DataField, Func<string>> captions = new Dictionary<DataField, Func<string>> {
			{ DataField.ItemName, () => Translator.GetString ("Name") }, { DataField.ItemCode, () => Translator.GetString ("Code") },
			{ DataField.ItemsGroupName, () => Translator.GetString ("Name") },
			{ DataField.PartnerName, () => Translator.GetString ("Company") },
			{ DataField.PartnerGroupName, () => Translator.GetString ("Name") },
			{ DataField.LocationName, () => Translator.GetString ("Name") },
			{ DataField.LocationGroupName, () => Translator.GetString ("Name") },
			{ DataField.OperationUserName, () => Translator.GetString ("Name") },
			{ DataField.OperationNumber, () => Translator.GetString ("Document number") },
			{ DataField.OperationType, () => Translator.GetString ("Type") },
			{ DataField.ReportValueOperationDate, () => Translator.GetString ("Date") },
			{ DataField.OperationTime, () => Translator.GetString ("Time") },
			{ DataField.ReportValueOperationItemQuantity, () => Translator.GetString ("Quantity") },
			{ DataField.ReportValueOperationSubtotal, () => Translator.GetString ("Amount") },
			{ DataField.ReportValueOperationCost, () => Translator.GetString ("Cost") },
			{ DataField.ReportValueOperationMargin, () => Translator.GetString ("Margin") },
			{ DataField.ReportValueOperationMarginRate, () => Translator.GetString ("Margin %") },
			{ DataField.ReportValueOperationHour, () => Translator.GetString ("Hour") },
			{ DataField.ReportValueOperationDayOfWeek, () => Translator.GetString ("Day of the week") },
			{ DataField.ReportValueOperationMonth, () => Translator.GetString ("Month") },
			{ DataField.ReportValueOperationWaiterName, () => Translator.GetString ("Operator") },
			{ DataField.ReportValueOperationPartnerName, () => Translator.GetString ("Partner") },
			{ DataField.ReportValueOperationPartnerTypeName, () => Translator.GetString ("Partners group") },
			{ DataField.ProductPrice, () => Translator.GetString ("Sale price") },
			{ DataField.PriceIn, () => Translator.GetString ("Purchase price") },
			{ DataField.Discount, () => Translator.GetString ("Discount") },
			{ DataField.TotalLiability, () => Translator.GetString ("Amount") },
			{ DataField.TotalProfit, () => Translator.GetString ("Margin") },
			{ DataField.CustomQueryOperationHour, () => Translator.GetString ("Hour") },
			{ DataField.CustomQueryOperationWeekday, () => Translator.GetString ("Day of the week") },
			{ DataField.CustomQueryOperationMonth, () => Translator.GetString ("Month") },
			{ DataField.CustomQueryOperationYear, () => Translator.GetString ("Year") },
			{ DataField.CustomQueryOperationMargin, () => Translator.GetString ("Margin") },
			{ DataField.CustomQueryOperationMarginPercent, () => Translator.GetString ("Margin %") },
			{ DataField.ReportValuePaymentShortDate, () => Translator.GetString ("Date") },
			{ DataField.ReportValuePaymentTypeId, () => Translator.GetString ("Type") },
			{ DataField.ReportValuePaymentHour, () => Translator.GetString ("Hour") },
			{ DataField.ReportValuePaymentId, () => Translator.GetString ("Payments") },
			{ DataField.ReportValuePaymentAmount, () => Translator.GetString ("Amount") },
			{ DataField.ReportValuePaymentPayMethod, () => Translator.GetString ("Name") },
			{ DataField.ReportValuePaymentUserName, () => Translator.GetString ("Name") },
			{ DataField.CustomQueryPaymentHour, () => Translator.GetString ("Hour") },
			{ DataField.CustomQueryPaymentWeekday, () => Translator.GetString ("Day of the week") },
			{ DataField.CustomQueryPaymentMonth, () => Translator.GetString ("Month") },
			{ DataField.CustomQueryPaymentYear, () => Translator.GetString ("Year") },
			{ DataField.ReportValueStoreQuantity, () => Translator.GetString ("Quantity") },
			{ DataField.ReportValueLotLotCode, () => Translator.GetString ("Lot") },
			{ DataField.ReportValueLotExpiryDate, () => Translator.GetString ("Expiry date") }
		};

		/// <summary>The caption of the field's column, or the field's name when it has none.</summary>
		public static string GetFieldCaption (DbField field)
		{
			// Only a DataField found in the table gets a caption; any other field falls back to
			// its ToString text.
			return field.StrongField is DataField f && captions.TryGetValue (f, out Func<string> caption) ? caption () : field.ToString ();
		}

		/// <summary>The kind of value of the field, from what its name says it holds.</summary>
		public static DataType GetDataFieldType (DbField field)
		{
			string name = field.ToString ();
			// The type fields are tested first, because ReportValuePaymentTypeId would otherwise
			// end in "Id" and become Long, and OperationType would become Text.
			if (name == nameof (DataField.OperationType) || name == nameof (DataField.ReportValueOperationType) || name == nameof (DataField.ReportValuePaymentTypeId))
				return DataType.NIntID;
			// This test runs before the Date test. For example, OperationTime becomes DateTime,
			// and any name ending in "Beginning" or holding "DateTime" anywhere does too.
			if (name.EndsWith ("DateTime") || name.EndsWith ("Time") || name.EndsWith ("Beginning") || name.Contains ("DateTime"))
				return DataType.DateTime;
			// For example, ReportValueOperationDate, ReportValuePaymentShortDate and
			// ReportValueLotExpiryDate all become Date.
			if (name.EndsWith ("Date"))
				return DataType.Date;
			// This is a substring test, so ReportValueOperationMarginRate becomes Decimal through
			// "Margin", and ReportValueOperationItemQuantity through "Quantity". Because it runs
			// before the Id test, a name holding one of these words becomes Decimal even if it
			// ends in "Id".
			foreach (string part in new [] { "Quantity", "Qtty", "Amount", "Price", "Subtotal", "Cost", "Margin", "Total", "Profit", "Liability", "Discount" })
				if (name.Contains (part))
					return DataType.Decimal;
			// For example, OperationNumber and ReportValuePaymentId become Long.
			if (name.EndsWith ("Id") || name.EndsWith ("ID") || name.EndsWith ("Number"))
				return DataType.Long;
			// Hour and year fields become Int. Month and weekday fields such as
			// CustomQueryOperationMonth match no test and end as Text.
			if (name.EndsWith ("Hour") || name.EndsWith ("Year"))
				return DataType.Int;
			return DataType.Text;
		}

		/// <summary>A data query with no filters set.</summary>
		public static DataQuery CreateDataQuery ()
		{
			// Every call returns a new query, so callers don't share filters.
			return new DataQuery ();
		}
	}
}
