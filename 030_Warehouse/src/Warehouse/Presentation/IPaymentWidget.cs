using System;
using Gtk;
using Warehouse.Business.Operations;

namespace Warehouse.Presentation
{
	/// <summary>
	/// A widget an add-in puts in the payment window of a document ("/Warehouse/Presentation/PaymentWidget"):
	/// the window initializes it with the document, shows its widget (none when null) and calls its
	/// handler once the document is saved.
	/// </summary>
	public interface IPaymentWidget
	{
		bool Enable { get; }

		void Initialize (Operation operation);

		Widget MainWidget { get; }

		EventHandler<OperationSavedEventArgs> GetAfterOperationSavedHandler ();
	}
}
