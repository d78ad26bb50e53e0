using Gtk;

namespace Warehouse.Presentation.SetupAssistant
{
	/// <summary>
	/// A use of the program offered at the first start ("/Warehouse/Presentation/SetupAssistant/Purpose"),
	/// lowest ordinal first; choosing it sets up the program for it (e.g. its start page).
	/// </summary>
	public abstract partial class PurposeBase
	{
		public abstract int Ordinal { get; }

		/// <summary>The modules the purpose works with.</summary>
		public abstract string [] Modules { get; }

		protected abstract string Label { get; }

		public abstract Image Image { get; }

		/// <summary>Sets up the program for the purpose.</summary>
		public abstract void Select ();

		/// <summary>What the user picks the purpose by: its image over its label.</summary>
		public virtual Widget GetSelectionWidget ()
		{
			Box box = new Box (Orientation.Vertical, 6);
			box.Append (Image);
			box.Append (new Label (Label));
			return box;
		}
	}
}
