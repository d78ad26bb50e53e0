using System.IO;
using System.Reflection;
using System.Xml.Linq;
using Warehouse.Business.Documenting;

namespace Warehouse.Component.Documenting
{
	/// <summary>
	/// A print form of a document, from a template ("/Warehouse/Business/Documenting/FromTemplate"):
	/// its XML root names the form (attribute formName) and the fields it shows.
	/// </summary>
	public abstract class CustomFormProvider
	{
		public const string FromTemplatePath = "/Warehouse/Business/Documenting/FromTemplate";

		public abstract XElement GetFormRoot ();

		/// <summary>The name of the document the form prints (its root's formName).</summary>
		public string FormName => (string) GetFormRoot ()?.Attribute ("formName") ?? string.Empty;

		/// <summary>A document to show the form with when no real one is at hand; none by default.</summary>
		protected virtual DocumentBase CreateSampleDocument ()
		{
			return null;
		}

		public DocumentBase GetSampleDocument ()
		{
			return CreateSampleDocument ();
		}
	}
}

namespace Warehouse.Business.Documenting
{
	/// <summary>A document a print form is filled from.</summary>
	public abstract class DocumentBase : Entities.Document
	{
	}
}

namespace Warehouse.Business
{
	public static class BusinessHelper
	{
		/// <summary>The XML embedded in the assembly under the name; null when there is none.</summary>
		public static XDocument LoadXML (Assembly assembly, string resourceName)
		{
			using Stream stream = assembly.GetManifestResourceStream (resourceName);
			return stream == null ? null : XDocument.Load (stream);
		}
	}
}
