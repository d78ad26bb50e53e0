namespace Warehouse.Business
{
	public abstract partial class ConfigurationHolder
	{
		/// <summary>Ask before price rules apply to a document.</summary>
		[ConfigurationMember ("True")]
		public bool ConfirmPriceRules { get; set; }
	}
}
