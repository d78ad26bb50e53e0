namespace Warehouse.Business
{
	public static partial class Translator
	{
		/// <summary>The key of the shifts' list title.</summary>
		public const string ACTIVITIES = "Activities";
	}

	public abstract partial class ConfigurationHolder
	{
		/// <summary>Customer orders and the shift's slips print on the order printer.</summary>
		[ConfigurationMember ("False")]
		public bool CustomerOrdersPrinterEnabled { get; set; }
	}
}
