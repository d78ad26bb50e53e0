/*
 * Receipt document whose properties feed a printed form, each FormMemberMapping attribute tying a
 * property to a named form member. Static labels are rebuilt from the translator and string table
 * on every read, so they follow the current language and company. The date and people fields are
 * plain settable values kept in protected fields that subclasses can reach.
 */
namespace Buffers
{
	using App.Text;
	using Warehouse.Data;
	using Warehouse.Business;
	using Documenting = Warehouse.Business.Documenting;
	using Entities = Warehouse.Business.Entities;

	public class ReceiptDocument : Entities.Document
	{
		/// <summary>
		/// Backing fields for the mapped instance properties; subclasses may fill them directly
		/// instead of through the setters.
		/// </summary>
		protected string strDate;
		protected string strAcceptedBy;
		protected string strFor;
		protected string strReceivedBy;
		protected string strHeadAccountant;
		[Documenting.FormMemberMapping("numberLabel")]
		public static string NumberLabel { get { return StringTable.GetString1(); } }
		/// <summary>
		/// Most labels here append the same string-table suffix to a translated text.
		/// </summary>
		[Documenting.FormMemberMapping("dateLabel")]
		public static string DateLabel { get { return Translator.GetString(StringTable.GetString2()) + StringTable.GetString3(); } }
		[Documenting.FormMemberMapping("companyLabel")]
		public static string CompanyLabel { get { return Translator.GetString(StringTable.GetString4()) + StringTable.GetString3(); } }
		[Documenting.FormMemberMapping("forLabel")]
		public static string ForLabel { get { return Translator.GetString(StringTable.GetString10()) + StringTable.GetString3(); } }
		[Documenting.FormMemberMapping("label")]
		public static string AmountLabel { get { return Translator.GetString(StringTable.GetString11()) + StringTable.GetString3(); } }

		/// <summary>
		/// Reads the current company name on each access rather than storing it.
		/// </summary>
		[Documenting.FormMemberMapping("company")]
		public static string Company { get { return BusinessDomain.CurrentCompany.Name; } }

		/// <summary>
		/// Falls back to a fixed string-table text only when the translator returns null; an empty
		/// translation is kept.
		/// </summary>
		[Documenting.FormMemberMapping("headAccountantLabel")]
		public static string HeadAccountantLabel { get { return Translator.GetString(StringTable.GetString22()) ?? StringTable.GetString23(); } }

		/// <summary>
		/// Uses the same fallback text as HeadAccountantLabel.
		/// </summary>
		[Documenting.FormMemberMapping("cashierLabel")]
		public static string CashierLabel { get { return Translator.GetString(StringTable.GetString24()) ?? StringTable.GetString23(); } }

		/// <summary>
		/// Built from three parts, with only the middle one translated.
		/// </summary>
		[Documenting.FormMemberMapping("signatureLabel")]
		public static string SignatureLabel { get { return StringTable.GetString14() + Translator.GetString(StringTable.GetString15()) + StringTable.GetString16(); } }

		[Documenting.FormMemberMapping("sealLabel")]
		public static string SealLabel { get { return Translator.GetString(StringTable.GetString17()); } }

		[Documenting.FormMemberMapping("date")]
		public string Date
		{
			get { return strDate; }
			set { strDate = value; }
		}
		[Documenting.FormMemberMapping("acceptedBy")]
		public string AcceptedBy
		{
			get { return strAcceptedBy; }
			set { strAcceptedBy = value; }
		}
		[Documenting.FormMemberMapping("for")]
		public string For
		{
			get { return strFor; }
			set { strFor = value; }
		}
		[Documenting.FormMemberMapping("receivedBy")]
		public string ReceivedBy
		{
			get { return strReceivedBy; }
			set { strReceivedBy = value; }
		}
		[Documenting.FormMemberMapping("headAccountant")]
		public string HeadAccountant
		{
			get { return strHeadAccountant; }
			set { strHeadAccountant = value; }
		}
		/// <summary>
		/// Name and FormName override the Document base, while the static properties below supply
		/// title texts to the form.
		/// </summary>
		public override string Name { get { return Translator.GetString(StringTable.GetString25()); } }

		[Documenting.FormMemberMapping("titleLabel")]
		public static string Title { get { return Translator.GetString(StringTable.GetString26()); } }

		[Documenting.FormMemberMapping("receiptTitle")]
		public static string ReceiptTitle { get { return Translator.GetString(StringTable.GetString20()); } }
		[Documenting.FormMemberMapping("receiptSubTitle")]
		public static string ReceiptSubTitle { get { return Translator.GetString(StringTable.GetString27()); } }
		public override string FormName { get { return StringTable.GetString28(); } }
	}
}
