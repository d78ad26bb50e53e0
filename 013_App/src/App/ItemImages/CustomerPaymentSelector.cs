using System;
using System.Linq;
using Warehouse.Business;
using Warehouse.Data;
using Warehouse.Component;

namespace App.ItemImages
{
	/// <summary>
	/// Represents an item of the <see cref="PartnerSalesScreen"/> class
	/// </summary>
	public class SaleRow
	{
		/// <summary>
		/// Gets the id of the partner
		/// </summary>
		[DbColumn("PartnerId")]
		public long PartnerId { get; set; }
		/// <summary>
		/// Gets the name of the partner of the selected payment
		/// </summary>
		[DbColumn("PartnerName")]
		public string PartnerName { get; set; }
		/// <summary>
		/// Gets the total of the last payment associated with the selected pay method
		/// </summary>
		[DbColumn("Total")]
		public double Total { get; set; }
		/// <summary>
		/// Gets the id of the Payment
		/// </summary>
		[DbColumn("Id")]
		public long Id { get; set; }
		/// <summary>
		/// Gets the id of the user of the selected payment
		/// </summary>
		[DbColumn("UserId")]
		public long UserId { get; set; }
		/// <summary>
		/// Gets the name of the user of the selected payment
		/// </summary>
		[DbColumn("UserName")]
		public string UserName { get; set; }
		/// <summary>
		/// Gets the note of the selected payment
		/// </summary>
		[DbColumn("Note")]
		public string Note { get; set; }
		/// <summary>
		/// Gets the tips of the selected payment
		/// </summary>
		[DbColumn("Tips")]
		public double Tips { get; set; }
	}

	/// <summary>
	/// This widget allows to choose a partner related to the selected pay method
	/// </summary>
	public class PartnerSalesScreen : ElementPicker<SaleRow>
	{
		/// <summary>
		/// Zero or negative means no location, and LoadElements then leaves the list empty.
		/// </summary>
		protected long locationId;
		
		/// <summary>
		/// Creates a new selecotr
		/// </summary>
		public PartnerSalesScreen (long locationId) : base (-1, -1)
		{
			// Must be set before LoadElements, which reads it. The base constructor runs first,
			// while this field is still 0.
			this.locationId = locationId;
			LoadElements ();
			BuildLayout ();
		}
		
		/// <summary>
		/// Fills the item list
		/// </summary>
		protected override void LoadElements ()
		{
			// Starts empty so a location id of zero or less gives an empty picker rather than a
			// null array.
			elementsArray = new SaleRow[0];
			
			if (locationId > 0) {
				allElements = BusinessDomain.DataAccessProvider.GetLastSalesPayment<SaleRow> (locationId);
				elementsArray = allElements.ToArray ();
			}
		}

		protected override void LoadStrings ()
		{
			strChooseElement = Translator.GetString ("Choose a customer...");
			strElementNotFound = Translator.GetString ("Customer not found");
			strDefaultFormat = Translator.GetString ("{0}  {1:0.00}  {2}  {3}  {4:0.00}");
		}

		protected string strDefaultFormat;
		
		protected override string MatchesSearch (int index)
		{
			// strDefaultFormat receives five arguments in this order: partner name, total, note,
			// user name, tips.
			return string.Format (strDefaultFormat, elementsArray[index].PartnerName, elementsArray[index].Total, elementsArray[index].Note, elementsArray[index].UserName, elementsArray[index].Tips);
		}
		
		/// <summary>
		/// Criteria is compared with the payment Id written in invariant culture, so "1234" matches
		/// Id 1234 in any locale. Returns null when no row has that Id.
		/// </summary>
		protected override SaleRow MatchesSearch (string criteria)
		{
			return elementsArray.Where (delegate(SaleRow obj) {
				return obj.Id.ToString (System.Globalization.CultureInfo.InvariantCulture) == criteria;
			}).FirstOrDefault ();
		}

		protected override bool MatchesSearch (SaleRow element)
		{
			var strSearch = searchElement.Text.ToLowerInvariant ();
			// Total is turned into text with the current culture, so a typed decimal matches only
			// when it uses that culture's separator.
			return (element.Note.ToLowerInvariant ().Contains (strSearch)) || (element.PartnerName.ToLowerInvariant ().Contains (strSearch)) || element.Total.ToString ().ToLowerInvariant ().Contains (strSearch);
		}
	}
}
