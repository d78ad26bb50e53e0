using System;
using Gtk;
using Warehouse.Business.Operations;

namespace Warehouse.Presentation.Suggestion
{
	/// <summary>
	/// What a provider of "/Warehouse/Presentation/EntityMissing" offers for a value that matched no entity (026's
	/// providers: a bar code of 12 to 14 digits, a name of letters); 019's EntityMissing.ShowItemMissing asks them.
	/// </summary>
	public interface ISuggestionProvider
	{
		event EventHandler<EntitySuggestedEventArgs> EntitySuggested;

		/// <summary>Where among the providers its widgets go, lowest first.</summary>
		int Order { get; }

		SuggestionEntityType SupportedEntities { get; }

		/// <summary>Whether it has something to offer for the value typed on the line.</summary>
		bool CheckAvailableFor (string value, OperationDetail detail);

		/// <summary>The widgets offering it.</summary>
		Widget [] GetWidget (string value, Operation operation, OperationDetail detail);
	}

	/// <summary>The kinds of entity a provider suggests.</summary>
	[Flags]
	public enum SuggestionEntityType
	{
		None = 0,
		Items = 1,
		Partners = 2
	}

	/// <summary>The entity a provider suggests in place of the missing one.</summary>
	public class EntitySuggestedEventArgs : EventArgs
	{
		public EntitySuggestedEventArgs (object entity)
		{
			Entity = entity;
		}

		public object Entity { get; }
	}
}

namespace Warehouse.Component
{
	/// <summary>GTK 3's alignment: a box holding one child, placed and stretched by the four numbers, with paddings.</summary>
	public class AlignBox : Box
	{
		public AlignBox (float xalign, float yalign, float xscale, float yscale) : base (Orientation.Vertical, 0)
		{
			Halign = xscale >= 1 ? Align.Fill : xalign <= 0 ? Align.Start : xalign >= 1 ? Align.End : Align.Center;
			Valign = yscale >= 1 ? Align.Fill : yalign <= 0 ? Align.Start : yalign >= 1 ? Align.End : Align.Center;
		}

		public int TopPadding { get => MarginTop; set => MarginTop = value; }

		public int BottomPadding { get => MarginBottom; set => MarginBottom = value; }

		public int LeftPadding { get => MarginStart; set => MarginStart = value; }

		public int RightPadding { get => MarginEnd; set => MarginEnd = value; }
	}
}
