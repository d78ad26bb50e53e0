/*
 * Supplies the same embedded XML form as ConsignmentFormProvider, from the same extension path and
 * resource name, and returns only the loaded document's root element.
 */
using System.Reflection;
using System.Xml;
using App.Localization;
using ValtaTro.Addins;
using Warehouse.Business;
using Warehouse.Component.Documenting;

namespace CashBookExtensions
{
	[Extension("/Warehouse/Business/Documenting/FromTemplate")]
	internal class ConsignmentFormTemplateProvider : Warehouse.Component.Documenting.CustomFormProvider
	{
		public override System.Xml.Linq.XElement GetFormRoot ()
		{
			return Warehouse.Business.BusinessHelper.LoadXML (System.Reflection.Assembly.GetExecutingAssembly (), StringTable.GetString159 ()).Root;
		}
	}
}
