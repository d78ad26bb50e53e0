namespace Warehouse.Business
{
	public abstract partial class ConfigurationHolder
	{
		/// <summary>The largest quantity a line takes (0: no hard limit, the warning quantity is the cap).</summary>
		[ConfigurationMember ("0")]
		public double MaximumAllowedQuantity { get; set; }

		/// <summary>The quantity above which a line warns (0: none).</summary>
		[ConfigurationMember ("0")]
		public double WarningMaximumQuantity { get; set; }
	}
}

namespace Warehouse.Business.Entities
{
	public partial class Item
	{
		/// <summary>A price of this item with VAT, for showing to customers: items carry no VAT group of their own here,
		/// so a price is shown as it is kept.</summary>
		public double GetPriceWithVAT (double price)
		{
			return price;
		}
	}
}

namespace Warehouse.Business
{
	public abstract partial class ConfigurationHolder
	{
		/// <summary>Prices carry a sales tax instead of VAT (the restriction nodes name the tax so).</summary>
		[ConfigurationMember ("False")]
		public bool UseSalesTaxInsteadOfVAT { get; set; }
	}
}

namespace Warehouse.Business.Entities
{
	public partial class Payment
	{
		public Payment ()
		{
		}

		/// <summary>A payment of the whole of the document in the payment type, of the mode (<see cref="PaymentMode"/>).</summary>
		public Payment (Operations.Operation operation, long typeId, int mode)
		{
			ParentOperation = operation;
			OperationType = operation.OperationType;
			PartnerId = operation.PartnerId;
			LocationId = operation.LocationId;
			UserId = operation.UserId;
			Quantity = operation.TotalPlusVAT;
			TypeId = typeId;
			Mode = mode;
			Sign = 1;
		}
	}
}

namespace Warehouse.Presentation
{
	/// <summary>A page refuses to join the work book (the user may not open it); the message says why.</summary>
	public class WorkPageAddException : System.Exception
	{
		public WorkPageAddException (string message) : base (message)
		{
		}
	}
}
