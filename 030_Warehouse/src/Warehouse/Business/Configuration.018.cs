namespace Warehouse.Business
{
	/// <summary>The restaurant screen's settings (018).</summary>
	public abstract partial class ConfigurationHolder
	{
		/// <summary>The digits after the point of quantities.</summary>
		[ConfigurationMember ("3")]
		public int QuantityPrecision { get; set; }

		/// <summary>The price rules are applied to the lines the waiters' phones send, as the restaurant reads them.</summary>
		[ConfigurationMember ("False")]
		public bool ApplyPriceRulesFromAndroid { get; set; }
	}
}
