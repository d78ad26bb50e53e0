using Warehouse.Business.Operations;

namespace Warehouse.Presentation
{
	/// <summary>
	/// An add-in the sales pages ask before a line joins the sale (at <see cref="AddinPath"/>); false
	/// keeps the line out.
	/// </summary>
	[ValtaTro.Addins.TypeExtensionPoint (AddinPath)]
	public interface ISellExtenderAddin
	{
		public const string AddinPath = "/Warehouse/Presentation/SellExtender";

		bool AddSaleDetail (SaleDetail detail);
	}
}
