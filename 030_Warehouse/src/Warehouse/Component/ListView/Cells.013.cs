using System;
using System.Collections.Generic;
using System.Globalization;
using Warehouse.Business.Entities;

namespace Warehouse.Component.ListView
{
	/// <summary>A text cell (the front office's name for the plain <see cref="Cell"/>).</summary>
	public partial class CellText : Cell
	{
		public CellText (string propertyName) : base (propertyName)
		{
		}

	}

	/// <summary>A number with <see cref="FixedFaction"/> digits after the point; zero left empty when asked.</summary>
	public class CellTextDouble : CellText
	{
		public CellTextDouble (string propertyName) : base (propertyName)
		{
		}

		public int FixedFaction { get; set; } = 2;

		public bool HideZeroValues { get; set; }

		public override string Format (object value)
		{
			if (value == null)
				return string.Empty;
			double number = Convert.ToDouble (value, CultureInfo.CurrentCulture);
			if (HideZeroValues && number == 0)
				return string.Empty;
			return number.ToString ("F" + Math.Clamp (FixedFaction, 0, 15), CultureInfo.CurrentCulture);
		}
	}

	public class CellTextCurrency : CellTextDouble
	{
		private readonly PriceType priceType;

		public CellTextCurrency (string propertyName, PriceType priceType = PriceType.None) : base (propertyName)
		{
			this.priceType = priceType;
		}

		public override string Format (object value)
		{
			return value == null ? string.Empty : Currency.ToString (Convert.ToDouble (value, CultureInfo.CurrentCulture), priceType);
		}
	}

	public class CellTextQuantity : CellTextDouble
	{
		public CellTextQuantity (string propertyName) : base (propertyName)
		{
		}

		public override string Format (object value)
		{
			return value == null ? string.Empty : Quantity.ToString (Convert.ToDouble (value, CultureInfo.CurrentCulture));
		}
	}

	/// <summary>A quantity of an item.</summary>
	public class CellTextItemQuantity : CellTextQuantity
	{
		public CellTextItemQuantity (string propertyName) : base (propertyName)
		{
		}
	}

	/// <summary>Shows the name the value is looked up under (the value itself when it has none).</summary>
	public class CellTextLookup<T> : CellText
	{
		public CellTextLookup (string propertyName) : base (propertyName)
		{
		}

		public Dictionary<T, string> Lookup { get; set; } = new Dictionary<T, string> ();

		public override string Format (object value)
		{
			if (value == null)
				return string.Empty;
			T key = (T) Convert.ChangeType (value is Enum ? Convert.ToInt64 (value) : value, typeof (T), CultureInfo.InvariantCulture);
			return Lookup.TryGetValue (key, out string name) ? name : base.Format (value);
		}
	}

	/// <summary>A cell showing what a function makes of its whole row.</summary>
	public class CellFunc<T> : Cell
	{
		private readonly Func<T, string> text;

		public CellFunc (Func<T, string> text) : base (null)
		{
			this.text = text;
		}

		public override string Format (object value)
		{
			return value is T row ? text (row) ?? string.Empty : string.Empty;
		}
	}
}
