using System.Linq;
using Warehouse.Data;

namespace Warehouse.Business.Entities
{
	/// <summary>A good or service that is bought and sold.</summary>
	public class Item : DbEntity<Item>
	{
		protected override string TableName => "goods";

		[DbColumn ("Code")]
		public string Code { get; set; } = string.Empty;

		[DbColumn ("Name")]
		public string Name { get; set; } = string.Empty;

		[DbColumn ("BarCode1")]
		public string BarCode { get; set; } = string.Empty;

		[DbColumn ("Measure1")]
		public string MUnit { get; set; } = string.Empty;

		[DbColumn ("PriceIn")]
		public double PriceIn { get; set; }

		[DbColumn ("PriceOut1")]
		public double PriceOut { get; set; }

		[DbColumn ("GroupID")]
		public long GroupId { get; set; } = 1;

		public static Item GetByBarCode (string barCode)
		{
			return string.IsNullOrEmpty (barCode) ? null : Load ("@code IN (BarCode1, BarCode2, BarCode3)", new DbParam ("code", barCode)).FirstOrDefault ();
		}
	}
}
