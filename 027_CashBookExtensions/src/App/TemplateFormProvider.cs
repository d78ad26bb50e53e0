/*
 * Registers a from-template form provider. Its form root is the root element of XML loaded from
 * this assembly under a name taken from the string table.
 */
using App.Localization;
using Warehouse.Business;
using Warehouse.Component;
using Warehouse.Component.Documenting;
using System.Reflection;

namespace App
{
	[ValtaTro.Addins.ExtensionAttribute("/Warehouse/Business/Documenting/FromTemplate")]
	internal class TemplateFormProvider : CustomFormProvider
	{
		public override System.Xml.Linq.XElement GetFormRoot()
		{
			return BusinessHelper.LoadXML(System.Reflection.Assembly.GetExecutingAssembly(), StringTable.GetString311()).Root;
		}
	}
}
