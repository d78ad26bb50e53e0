/*
 * Lists currencies with their symbol, name and exchange rate in a choose-and-edit dialog, and
 * edits, adds and deletes them. pickMode is set before Initialize builds the dialog.
 */
using Gtk;
using Warehouse.Business;
using Warehouse.Business.Entities;
using Warehouse.Data;

namespace Warehouse.Presentation.Dialogs
{
	/// <summary>The currencies: name, symbol and exchange rate (to the first, the program's own).</summary>
	public class ChooseEditCurrency : ChooseEdit<Currency, EmptyGroup>
	{
		public ChooseEditCurrency (bool pickMode)
		{
			this.pickMode = pickMode;
			Initialize ();
		}

		protected override void InitializeFormStrings ()
		{
			base.InitializeFormStrings ();
			dlgChooseEdit.Title = Translator.GetString ("Currencies");
		}

		protected override void InitializeGrid ()
		{
			AddColumn (Translator.GetString ("Symbol"), c => c.Symbol);
			AddColumn (Translator.GetString ("Name"), c => c.Name);
			AddColumn (Translator.GetString ("Exchange rate"), c => Number.ToString (c.ExchangeRate));
		}

		protected override void GetAllEntities ()
		{
			entities = Currency.GetAll ();
		}

		protected override Currency EditEntity (Currency entity)
		{
			// A null entity starts a new Currency; the title checks Id > 0 to tell editing from
			// adding.
			entity ??= new Currency ();
			using EditNewEntity editor = new EditNewEntity (Translator.GetString (entity.Id > 0 ? "Edit currency" : "New currency"));
			Entry name = editor.AddEntry ("txtName", Translator.GetString ("Name:"), entity.Name, true);
			Entry symbol = editor.AddEntry ("txtSymbol", Translator.GetString ("Symbol:"), entity.Symbol);
			Entry description = editor.AddEntry ("txtDescription", Translator.GetString ("Description:"), entity.Description);
			Entry rate = editor.AddNumber ("txtExchangeRate", Translator.GetString ("Exchange rate:"), entity.ExchangeRate);
			// Cancelling returns null and leaves the entity's fields untouched.
			if (editor.Run () != ResponseType.Ok)
				return null;
			// Text is trimmed before it is stored.
			entity.Name = name.Text.Trim ();
			entity.Symbol = symbol.Text.Trim ();
			entity.Description = description.Text.Trim ();
			entity.ExchangeRate = EditNewEntity.GetNumber (rate);
			// Returns the entity as CommitChanges gives it back.
			return entity.CommitChanges ();
		}

		protected override bool DeleteEntity (Currency entity)
		{
			entity.Delete ();
			// Always reports success; an exception from Delete propagates to the caller.
			return true;
		}

		protected override string GetName (Currency entity) => entity.Name;
	}
}
