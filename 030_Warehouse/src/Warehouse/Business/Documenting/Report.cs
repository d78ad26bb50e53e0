using System.Data;

namespace Warehouse.Business.Documenting
{
	/// <summary>A table printed as a report: its title, its date and its rows.</summary>
	public class Report : DocumentBase
	{
		[FormMemberMapping ("reportName")]
		public string ReportName { get; set; } = string.Empty;

		[FormMemberMapping ("reportDate")]
		public string ReportDate { get; set; } = string.Empty;

		[FormMemberMapping ("reportDetails", FormMemberType.Detail)]
		public DataTable ReportDetails { get; set; }

		public override string Name => ReportName;

		public override string FormName => "Report";
	}
}
