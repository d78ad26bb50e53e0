using Gtk;

namespace Warehouse.Presentation.SetupAssistant
{
	public abstract partial class PurposeBase
	{
		/// <summary>The purpose's choice in the set-up dialog, once <see cref="GetSelectionWidget(ref RadioButton)"/> made it.</summary>
		protected RadioButton button;

		public RadioButton Button => button;

		/// <summary>
		/// The purpose's choice joined to the group of the others (the first one starts the group): a radio
		/// button around <see cref="GetSelectionWidget()"/>. A purpose may put more beside it.
		/// </summary>
		public virtual Widget GetSelectionWidget (ref RadioButton group)
		{
			button = new RadioButton (group, null) { Child = GetSelectionWidget () };
			group ??= button;
			return button;
		}
	}
}
