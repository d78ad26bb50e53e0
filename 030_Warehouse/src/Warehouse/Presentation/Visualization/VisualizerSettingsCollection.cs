using System;

namespace Warehouse.Presentation.Visualization
{
	/// <summary>
	/// How a report's result is shown: the visualizer (a table unless set) kept by its type's name.
	/// </summary>
	public class VisualizerSettingsCollection : ICloneable
	{
		public string VisualizerTypeName { get; set; }

		public Type GetVisualizerType ()
		{
			return (VisualizerTypeName == null ? null : Type.GetType (VisualizerTypeName)) ?? typeof (TableVisualizer);
		}

		public void SetVisualizerType (Type type)
		{
			VisualizerTypeName = type.AssemblyQualifiedName;
		}

		public object Clone ()
		{
			return MemberwiseClone ();
		}
	}
}
