/*
 * Edits a partner through labelled rows that the EditNewEntity base lays out and, on OK, copies
 * the trimmed entries and both choices back into the partner. The group choice lists every partner
 * group, read when the dialog is built. The price group choice lists the two sale prices from
 * PriceGroups, which other editors can reuse. When the caller asks for no commit, Run leaves
 * saving the partner to the caller, which reads the filled-in object through GetPartner; the extra
 * pages are saved either way.
 */
using System.Collections.Generic;
using System.Linq;
using Gtk;
using Warehouse.Business;
using Warehouse.Business.Entities;

namespace Warehouse.Presentation.Dialogs
{
	/// <summary>
	/// The editor of a partner: code, name, group, tax number, address, city, phone, e-mail, card
	/// number, price group and note. OK saves it unless the caller saves it itself.
	/// </summary>
	public partial class EditNewPartner : EditNewEntity
	{
		private readonly Partner partner;
		/// <summary>
		/// False when the caller saves the partner itself; Run then skips CommitChanges but still
		/// calls SavePages.
		/// </summary>
		private readonly bool commit;
		private readonly Entry txtCode;
		private readonly Entry txtName;
		private readonly ComboBoxText cboGroup;
		private readonly Entry txtTaxNumber;
		private readonly Entry txtAddress;
		private readonly Entry txtCity;
		private readonly Entry txtPhone;
		private readonly Entry txtEmail;
		private readonly Entry txtCardNumber;
		private readonly ComboBoxText cboPriceGroup;
		private readonly Entry txtNote;

		/// <summary>A new partner goes into the group given, when given.</summary>
		public EditNewPartner (Partner partner, long? groupId = null, bool commit = true)
			: base (Translator.GetString (partner == null || partner.Id <= 0 ? "New partner" : "Edit partner"))
		{
			this.partner = partner ?? new Partner ();
			this.commit = commit;
			// Only a new partner (Id zero or below) takes the given group, and only a positive
			// one. A null groupId compares false, so an existing partner always keeps its own
			// group.
			if (this.partner.Id <= 0 && groupId > 0)
				this.partner.GroupId = groupId.Value;
			txtCode = AddEntry ("txtCode", Translator.GetString ("Code:"), this.partner.Code);
			txtName = AddEntry ("txtName", Translator.GetString ("Name:"), this.partner.Name, true);
			cboGroup = AddChoice ("cboGroup", Translator.GetString ("Group:"),
				PartnersGroup.GetAllFlat ().Select (g => new KeyValuePair<long, string> (g.Id, g.Name)), this.partner.GroupId);
			txtTaxNumber = AddEntry ("txtTaxNumber", Translator.GetString ("Tax number:"), this.partner.TaxNumber);
			txtAddress = AddEntry ("txtAddress", Translator.GetString ("Address:"), this.partner.Address);
			txtCity = AddEntry ("txtCity", Translator.GetString ("City:"), this.partner.City);
			txtPhone = AddEntry ("txtPhone", Translator.GetString ("Phone:"), this.partner.Telephone);
			txtEmail = AddEntry ("txtEmail", Translator.GetString ("E-mail:"), this.partner.Email);
			txtCardNumber = AddEntry ("txtCardNumber", Translator.GetString ("Card number:"), this.partner.CardNumber);
			// The enum is cast to long so it can be matched against the keys that PriceGroups
			// yields.
			cboPriceGroup = AddChoice ("cboPriceGroup", Translator.GetString ("Price group:"), PriceGroups (), (long) this.partner.PriceGroup);
			txtNote = AddEntry ("txtNote", Translator.GetString ("Note:"), this.partner.Note);
			AddPages ();
		}

		/// <summary>The sale prices a partner or location can use, by price group.</summary>
		internal static IEnumerable<KeyValuePair<long, string>> PriceGroups ()
		{
			// Keys are the PriceGroup values as long, so Run can cast the chosen key straight back
			// to the enum.
			yield return new KeyValuePair<long, string> ((long) PriceGroup.Retail, Translator.GetString ("Retail price"));
			yield return new KeyValuePair<long, string> ((long) PriceGroup.Wholesale, Translator.GetString ("Wholesale price"));
		}

		/// <summary>The partner with the fields as entered.</summary>
		public Partner GetPartner ()
		{
			// Returns the same object the dialog edits, so its fields hold the entered values only
			// after Run has returned OK.
			return partner;
		}

		public override ResponseType Run ()
		{
			ResponseType response = base.Run ();
			if (response != ResponseType.Ok)
				return response;
			partner.Code = txtCode.Text.Trim ();
			partner.Name = txtName.Text.Trim ();
			partner.GroupId = GetChoice (cboGroup, partner.GroupId);
			partner.TaxNumber = txtTaxNumber.Text.Trim ();
			partner.Address = txtAddress.Text.Trim ();
			partner.City = txtCity.Text.Trim ();
			partner.Telephone = txtPhone.Text.Trim ();
			partner.Email = txtEmail.Text.Trim ();
			partner.CardNumber = txtCardNumber.Text.Trim ();
			partner.PriceGroup = (PriceGroup) GetChoice (cboPriceGroup, (long) partner.PriceGroup);
			partner.Note = txtNote.Text.Trim ();
			if (commit)
				partner.CommitChanges ();
			SavePages ();
			return response;
		}
	}
}
