using Warehouse.Data;

namespace Warehouse.Presentation.Visualization
{
	/// <summary>
	/// A report that brings how it is shown: its visualizer, its print template and its preset filters.
	/// </summary>
	public interface IReportPresentation
	{
		VisualizerSettingsCollection VisualizerSettings { get; }

		string DocumentFormName { get; }

		DataQuery PresetQuery { get; }
	}
}
