/*
 * Lists the payment types with their name and the label of their base payment method, and edits
 * the name, the method and the drawer flag in a generic form. BaseTypeName supplies the translated
 * label both for the grid column and for the method choices, so the two always match. EditEntity
 * copies the form back only on OK and returns the result of CommitChanges.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Gtk;
using Warehouse.Business;
using Warehouse.Business.Entities;
using Warehouse.Data;

namespace Warehouse.Presentation.Dialogs
{
	/// <summary>The payment types: name, how they move money, and whether they open the cash drawer.</summary>
	public class ChooseEditPaymentType : ChooseEdit<PaymentType, EmptyGroup>
	{
		/// <summary>
		/// All the payment types. The callers pass their own settings' key (or an empty one) as the
		/// second argument, not a text to find, so it narrows nothing.
		/// </summary>
		public ChooseEditPaymentType (bool pickMode = false, string settingsKey = null)
		{
			this.pickMode = pickMode;
			Initialize ();
		}

		protected override void InitializeFormStrings ()
		{
			base.InitializeFormStrings ();
			dlgChooseEdit.Title = Translator.GetString ("Payment types");
		}

		/// <summary>
		/// Cash, BankTransfer and Card each get their own label; every other value is shown as
		/// Coupon.
		/// </summary>
		private static string BaseTypeName (BasePaymentType type)
		{
			return type switch {
				BasePaymentType.Cash => Translator.GetString ("Cash"),
				BasePaymentType.BankTransfer => Translator.GetString ("Bank transfer"),
				BasePaymentType.Card => Translator.GetString ("Card"),
				_ => Translator.GetString ("Coupon")
			};
		}

		protected override void InitializeGrid ()
		{
			AddColumn (Translator.GetString ("Name"), p => p.Name);
			AddColumn (Translator.GetString ("Payment method"), p => BaseTypeName (p.BaseType));
		}

		protected override void GetAllEntities ()
		{
			entities = PaymentType.GetAll ();
		}

		protected override PaymentType EditEntity (PaymentType entity)
		{
			entity ??= new PaymentType ();
			using EditNewEntity editor = new EditNewEntity (Translator.GetString (entity.Id > 0 ? "Edit payment type" : "New payment type"));
			Entry name = editor.AddEntry ("txtName", Translator.GetString ("Name:"), entity.Name, true);
			ComboBoxText method = editor.AddChoice ("cboPaymentMethod", Translator.GetString ("Payment method:"),
				Enum.GetValues<BasePaymentType> ().Select (t => new KeyValuePair<long, string> ((long) t, BaseTypeName (t))), (long) entity.BaseType);
			CheckButton drawer = editor.AddCheck ("chkOpenDrawer", Translator.GetString ("Open the cash drawer"), entity.OpenDrawer);
			if (editor.Run () != ResponseType.Ok)
				return null;
			entity.Name = name.Text.Trim ();
			// The chosen long is cast back to the enum; OpenDrawer takes the check's state.
			entity.BaseType = (BasePaymentType) EditNewEntity.GetChoice (method, (long) entity.BaseType);
			entity.OpenDrawer = drawer.Active;
			return entity.CommitChanges ();
		}

		/// <summary>
		/// Reports success once Delete returns.
		/// </summary>
		protected override bool DeleteEntity (PaymentType entity)
		{
			entity.Delete ();
			return true;
		}

		protected override string GetName (PaymentType entity) => entity.Name;
	}
}
