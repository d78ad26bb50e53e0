using System;
using Warehouse.Business;
using Warehouse.Business.Entities;
using Warehouse.Business.Reporting;

namespace Warehouse.Reports
{
	/// <summary>
	/// A ready-made report definition offered when creating a new custom report. A template
	/// builds a complete <see cref="CustomReportDefinition"/>.
	/// </summary>
	/// <remarks>
	/// Name and Description are read at call time, so they follow whatever wording and
	/// language are in effect when the manager is opened.
	/// </remarks>
	public class CustomReportTemplate
	{
		/// <summary>
		/// Gets the final, already de-duplicated name and returns the finished definition, which
		/// the caller saves.
		/// </summary>
		private readonly Func<string, CustomReportDefinition> create;

		/// <summary>Suggests a name for the report when it is added.</summary>
		public Func<string> Name { get; }
		/// <summary>What the report shows and which special options it offers.</summary>
		public Func<string> Description { get; }

		public CustomReportTemplate (Func<string> name, Func<string> description,
			Func<string, CustomReportDefinition> create)
		{
			Name = name;
			Description = description;
			this.create = create;
		}

		/// <summary>
		/// Builds the report definition under the given name.
		/// </summary>
		public CustomReportDefinition Create (string name) => create (name);
	}
}
