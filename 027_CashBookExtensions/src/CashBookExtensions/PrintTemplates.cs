/*
 * Supplies printable form layouts loaded from XML resources embedded in this assembly, registered
 * at the document-template extension point. Each provider loads its resource by name and returns
 * the root element of the parsed document.
 */
using System.Xml.Linq;
using App.Localization;

namespace CashBookExtensions
{
	[ValtaTro.Addins.ExtensionAttribute("/Warehouse/Business/Documenting/FromTemplate")]
	internal class OfferFormProvider : Warehouse.Component.Documenting.CustomFormProvider
	{

		public override XElement GetFormRoot()
		{
			// GetExecutingAssembly is this add-in assembly, so the named resource must be embedded
			// in it.
			return Warehouse.Business.BusinessHelper.LoadXML(
				System.Reflection.Assembly.GetExecutingAssembly(),
				StringTable.GetString221()).Root;
		}
	}

	[ValtaTro.Addins.ExtensionAttribute("/Warehouse/Business/Documenting/FromTemplate")]
	internal class PurchaseOrderFormProvider : Warehouse.Component.Documenting.CustomFormProvider
	{

		public override XElement GetFormRoot()
		{
			return Warehouse.Business.BusinessHelper.LoadXML(
				System.Reflection.Assembly.GetExecutingAssembly(),
				StringTable.GetString245()).Root;
		}
	}

	[ValtaTro.Addins.ExtensionAttribute("/Warehouse/Business/Documenting/FromTemplate")]
	internal class SampleDocumentFormProvider : Warehouse.Component.Documenting.CustomFormProvider
	{

		/// <summary>
		/// This provider also supplies a SampleDocument as example data for its form.
		/// </summary>
		protected override Warehouse.Business.Documenting.DocumentBase CreateSampleDocument()
		{
			return new SampleDocument();
		}

		public override XElement GetFormRoot()
		{
			return Warehouse.Business.BusinessHelper.LoadXML(
				System.Reflection.Assembly.GetExecutingAssembly(),
				StringTable.GetString268()).Root;
		}
	}
}
