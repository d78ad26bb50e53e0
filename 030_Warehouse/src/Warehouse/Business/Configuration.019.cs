using Warehouse.Business.Entities;

namespace Warehouse.Business
{
	/// <summary>Whether to ask before a step (Default), or the answer remembered (Yes, No).</summary>
	public enum AskDialogState
	{
		Default,
		Yes,
		No
	}

	/// <summary>The settings the retail sale page (019) reads.</summary>
	public abstract partial class ConfigurationHolder
	{
		/// <summary>The country rules the program follows (its string id, e.g. <see cref="ArgentinaLocalization.StringId"/>); empty for none.</summary>
		[ConfigurationMember ("")]
		public string Localization { get; set; }

		/// <summary>A customer receipt is printed with every sale.</summary>
		[ConfigurationMember ("False")]
		public bool PrintAlwaysCustomerReceipt { get; set; }

		/// <summary>The change is given back in cash (remembered from the payment dialog).</summary>
		[ConfigurationMember ("True")]
		public bool SaleChangeIsReturned { get; set; }

		/// <summary>The item cells complete names with the entry's own completion.</summary>
		[ConfigurationMember ("False")]
		public bool UseDefaultEntryAutocomplete { get; set; }

		[ConfigurationMember ("False")]
		public bool AllowItemExpirationDate { get; set; }

		[ConfigurationMember ("False")]
		public bool AllowItemLocation { get; set; }

		[ConfigurationMember ("False")]
		public bool AllowItemLotName { get; set; }

		[ConfigurationMember ("False")]
		public bool AllowItemManufacturedDate { get; set; }

		[ConfigurationMember ("False")]
		public bool AllowItemSerialNumber { get; set; }

		/// <summary>Lines take a discount in percent (a column of its own).</summary>
		[ConfigurationMember ("True")]
		public bool AllowPercentDiscounts { get; set; }

		/// <summary>Lines take a discount as a value (a column of its own).</summary>
		[ConfigurationMember ("False")]
		public bool AllowValueDiscounts { get; set; }

		/// <summary>Whether a copy of the sale's receipt is printed: asked, or the answer remembered.</summary>
		[ConfigurationMember ("Default")]
		public AskDialogState AskBeforeDocumentPrint { get; set; }

		/// <summary>An invoice is made for every sale paid.</summary>
		[ConfigurationMember ("False")]
		public bool AutoCreateInvoiceOnSale { get; set; }

		/// <summary>Items sold short are made on the spot, so no lot is asked.</summary>
		[ConfigurationMember ("False")]
		public bool AutoProduction { get; set; }

		[ConfigurationMember ("False")]
		public bool EnableItemCode { get; set; }

		[ConfigurationMember ("False")]
		public bool EnableLineNumber { get; set; }

		/// <summary>Every change of a document not saved is written to the history.</summary>
		[ConfigurationMember ("False")]
		public bool LogAllChangesInOperations { get; set; }

		/// <summary>The digits after the point of percents.</summary>
		[ConfigurationMember ("2")]
		public int PercentPrecision { get; set; }

		/// <summary>A code that finds no item offers items of similar names.</summary>
		[ConfigurationMember ("False")]
		public bool ShowItemSuggestionsWhenNotFound { get; set; }

		/// <summary>Whether the document is printed: the cash receipt printer is set up to print it.</summary>
		public bool IsPrintingAvailable (string document)
		{
			return BusinessDomain.DeviceManager?.CashReceiptPrinterDriver != null;
		}
	}

	/// <summary>The Argentine rules (customer-order tickets for items of the nailed VAT group).</summary>
	public static class ArgentinaLocalization
	{
		public const string StringId = "es-AR";
	}
}
