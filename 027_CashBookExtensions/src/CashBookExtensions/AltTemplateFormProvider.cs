/*
 * Supplies a form layout to the documenting framework by loading an XML resource embedded in this
 * assembly and returning its root element.
 */
using System.Xml.Linq;
using App.Localization;
using ValtaTro.Addins;
using Warehouse.Business;
using Warehouse.Component.Documenting;

namespace CashBookExtensions
{
	[Extension("/Warehouse/Business/Documenting/FromTemplate")]
	internal class AltTemplateFormProvider : CustomFormProvider
	{
		#region ICustomFormProvider Members

		public override XElement GetFormRoot() => BusinessHelper.LoadXML(typeof(AltTemplateFormProvider).Assembly,
			StringTable.GetString54()).Root;

		#endregion
	}
}
