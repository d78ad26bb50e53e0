/*
 * Registers, at the documenting FromTemplate extension point, a form provider whose form is the
 * root element of an XML resource embedded in this assembly and named by StringTable.GetString159.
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
	internal class ConsignmentFormProvider : Warehouse.Component.Documenting.CustomFormProvider
	{
		public override System.Xml.Linq.XElement GetFormRoot ()
		{
			return Warehouse.Business.BusinessHelper.LoadXML (System.Reflection.Assembly.GetExecutingAssembly (), StringTable.GetString159 ()).Root;
		}
	}
}
