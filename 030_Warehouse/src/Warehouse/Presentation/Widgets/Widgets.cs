using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Gtk;
using Warehouse.Business;
using Warehouse.Business.Entities;
using Warehouse.Data;

namespace Warehouse.Presentation.Widgets
{
	/// <summary>A toggle button with an image before its text.</summary>
	public class PictureToggleButton : ToggleButton
	{
		private readonly Box box = new Box (Orientation.Horizontal, 4);
		private readonly Label label = new Label ();

		public PictureToggleButton ()
		{
			box.Append (label);
			Child = box;
		}

		public void SetImage (Image image)
		{
			box.Prepend (image);
		}

		public void SetText (string text)
		{
			label.SetText (text);
		}
	}

	/// <summary>
	/// Counts money by its notes and coins (the default currency's, else 500 down to 0.01): a count per
	/// value, and their total.
	/// </summary>
	public class ChooseMoneyPanel : Box
	{
		private readonly List<(double value, Entry count)> counts = new List<(double, Entry)> ();

		public ChooseMoneyPanel () : this (PriceType.Sale)
		{
		}

		public ChooseMoneyPanel (PriceType priceType) : this (priceType, Currency.Default?.BankNotesAndCoins)
		{
		}

		/// <summary>Counts the notes and coins listed (values separated by ';', ',' or spaces), else the default ones.</summary>
		public ChooseMoneyPanel (PriceType priceType, string values) : base (Orientation.Vertical, 2)
		{
			IEnumerable<double> denominations = string.IsNullOrWhiteSpace (values) ? new [] { 500, 200, 100, 50, 20, 10, 5, 2, 1, 0.5, 0.2, 0.1, 0.05, 0.01 } :
				values.Split (new [] { ';', ',', ' ' }, StringSplitOptions.RemoveEmptyEntries).Select (v => double.Parse (v, CultureInfo.InvariantCulture));
			foreach (double value in denominations) {
				Box row = new Box (Orientation.Horizontal, 4);
				Entry count = new Entry { Text = "0" };
				count.Changed += (o, e) => TotalChanged?.Invoke (this, EventArgs.Empty);
				row.Append (new Label (value.ToString ("0.00", CultureInfo.CurrentCulture)) { Xalign = 1 });
				row.Append (count);
				Append (row);
				counts.Add ((value, count));
			}
		}

		public event EventHandler TotalChanged;

		public double GetTotal ()
		{
			return Math.Round (counts.Sum (c => c.value * Number.ParseExpression (c.count.Text)), 2);
		}

		/// <summary>The pieces counted, by their value; the values counted only.</summary>
		public Dictionary<double, double> GetAmounts ()
		{
			return counts.Select (c => (c.value, pieces: Number.ParseExpression (c.count.Text))).Where (c => c.pieces > 0)
				.ToDictionary (c => c.value, c => c.pieces);
		}

		/// <summary>Counts pieces of the value: as its count when replace, else added to it.</summary>
		public void AddMoney (double value, int pieces, bool replace)
		{
			foreach ((double v, Entry count) in counts.Where (c => c.value == value))
				count.Text = (replace ? pieces : Number.ParseExpression (count.Text) + pieces).ToString (CultureInfo.CurrentCulture);
		}
	}
}
