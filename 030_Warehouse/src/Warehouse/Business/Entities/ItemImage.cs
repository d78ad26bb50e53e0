using System.Linq;
using Warehouse.Data;

namespace Warehouse.Business.Entities
{
	/// <summary>A picture of an item (table itemimages): by item, index, and whether it is the full-size one.</summary>
	public partial class ItemImage : DbEntity<ItemImage>
	{
		protected override string TableName => "itemimages";

		[DbColumn ("GoodID")]
		public long ItemId { get; set; }

		[DbColumn ("ImageIndex")]
		public int Index { get; set; }

		[DbColumn ("FullSize")]
		public bool FullSize { get; set; }

		[DbColumn ("Format")]
		public string Format { get; set; } = string.Empty;

		[DbColumn ("Data")]
		public byte [] Data { get; set; }

		public static ItemImage Get (long itemId, int index, bool fullSize)
		{
			return Load ("GoodID = @item AND ImageIndex = @index AND FullSize = @full",
				new DbParam ("item", itemId), new DbParam ("index", index), new DbParam ("full", fullSize)).FirstOrDefault ();
		}
	}
}
