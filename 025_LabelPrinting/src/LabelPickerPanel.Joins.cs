using Warehouse.Business;

namespace LabelPrinting
{
	/// <summary>
	/// The names the designer page calls for the picked rows (the panel's SetPickedItems/SetPickedPartners), and
	/// C, which takes the order number typed for the cash order source into the picked ids.
	/// </summary>
	public partial class LabelPickerPanel
	{
		public void ShowItems(System.Collections.Generic.IEnumerable<Warehouse.Business.Entities.Item> items) => SetPickedItems(items);

		public void ShowPartners(System.Collections.Generic.IEnumerable<Warehouse.Business.Entities.Partner> partners) => SetPickedPartners(partners);

		void C()
		{
			string number = txtOrder.Text.Trim();
			bool valid = long.TryParse(number, out long id) && id > 0;
			lblOrderError.Text = valid ? string.Empty : Translator.GetString("Type the number of an order");
			lblOrderError.Visible = !valid;
			if (!valid)
				return;
			AddPicked(id, number);
			txtOrder.Text = string.Empty;
		}
	}
}
