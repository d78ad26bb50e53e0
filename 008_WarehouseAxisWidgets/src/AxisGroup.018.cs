using Gtk;

namespace Warehouse.AxisWidgets
{
	public partial class AxisGroup
	{
		Widget headerWidget;
		bool expanded = true;

		/// <summary>A widget shown at the top of the group, above its caption and child (018's order card header).</summary>
		public Widget HeaderWidget {
			get { return headerWidget; }
			set {
				if (headerWidget != null)
					Remove (headerWidget);
				headerWidget = value;
				if (value != null)
					Prepend (value);
			}
		}

		/// <summary>Where the caption sits; the caption is always drawn at the top left.</summary>
		public ValtaTroition LabelPosition { get; set; } = ValtaTroition.TopLeft;

		/// <summary>Whether the group shows its child (in an <see cref="AxisGroupList"/>, the current group does).</summary>
		public bool Expanded {
			get { return expanded; }
			set {
				expanded = value;
				if (Child != null && Child != headerWidget)
					Child.Visible = value;
			}
		}
	}

	/// <summary>A group and the data it stands for.</summary>
	public class AxisGroupOrderPair<TGroup, TData>
	{
		public TGroup group;
		public TData customData;
	}
}
