namespace Api
{
	/// <summary>
	/// The payment gateways' fixed texts. Its values were written from its callers: the English words of dialog
	/// labels and messages (the source text Translator.GetString takes); the names of the settings that hold the
	/// gateways' base URLs (CloudHttp.CreateClient is handed the setting's name; they point at the local stand-in)
	/// and the endpoints as paths relative to them; header names and values, the token request's grant type and the
	/// authorization scheme; the keys of the dictionaries the payment dialog passes ("sale", "order", "id", as the
	/// ePayment managers of 004 take them); the custom config categories, profiles and keys, which only have to
	/// match themselves; the .ui resources and root objects the settings dialogs load, and icon names.
	/// </summary>
	internal static class ResourceKeys
	{
		// Alawao card debit (PaymentGateway.cs, Cards/PaymentGateway.Cards.cs)
		internal const string ALAWAO = "Alawao";
		internal const string APIUSER = "valtatro";
		// No token ships: the merchant's own account token goes here.
		internal const string APITOKEN = "";
		internal const string BASE_URL = "AlawaoServiceUrl";
		internal const string DEBIT_URL = "api/card/debit";
		internal const string ACCEPT_TYPE = "Accept";
		internal const string APPLICATION_JSON_VALUE = "application/json";
		// Not Content-Type itself: DefaultRequestHeaders refuses content headers (the body's StringContent has it).
		internal const string CONTENT_TYPE = "X-Content-Type";
		internal const string CONTENT_TYPE_VALUE = "application/json";
		internal const string CUP = "CUP";
		internal const string NOT_CURRENCY_ERROR = "The currency CUP is not defined.";
		internal const string SUCCESS_CODE = "00";
		internal const string TRANSACTION_LOCAL = " Local transaction: ";
		internal const string TRANSACTION_ALW = " Alawao transaction: ";
		internal const string NOT_PAY_MORE_ONE_ERROR = "The card payment must be the only payment of the sale.";
		internal const string CORRECT_CARD_ERROR = "Enter the card number and the PIN.";
		internal const string ERROR = "Error: ";
		internal const string CLIENT_DATA_DIALOG = "dlgAlawaoClientData";
		internal const string CLIENT_DATA_RESOURCES = "ValtaTro.ePaymentCuba.Dialogs.AlawaoClientData.glade";
		internal const string CLIENT_DATA_TITLE = "Card payment";
		internal const string OK_ICON = "Ok.png";
		internal const string CANCEL_ICON = "Cancel.png";
		internal const string OK = "OK";
		internal const string CANCEL = "Cancel";
		internal const string NUMERO_TARJETA = "Card number:";
		internal const string PINTARJETA = "PIN:";
		internal const string SETTINGS_DIALOG = "dlgAlawaoSettings";
		internal const string SETTINGS_RESOURCES = "ValtaTro.ePaymentCuba.Dialogs.EditAlawaoSettings.glade";
		internal const string SETTINGS = "Alawao settings";
		internal const string ENABLE = "Enable";
		internal const string PAYMENT_TYPE_USED = "Payment type used:";
		internal const string CURRENCY = "Currency:";
		internal const string PAYMENT_TYPE_CLASS_ID = "AlawaoPaymentType";
		internal const string CONFIG_CATEGORY = "ePayment";
		internal const string DEBIT = "debit";
		internal const string REVERSE = "reverse";
		internal const string DESC_DEBIT = "Card debit";
		internal const string DESC_REVERSE = "Card debit reversal";

		// Cloud e-payment link gateway (CloudEPaymentManager, PaymentValidator3, EPaymentConfig, EPaymentSettingsDialog)
		internal static string Getep_ecuba_url () => "CloudEPaymentUrl";
		internal static string Getep_ecuba_token_endpoint () => "api/oauth/token";
		internal static string Getep_ecuba_link_endpoint () => "api/payment-links";
		internal static string Getep_ecuba_payments_endpoint () => "api/transactions?reference=";
		// Not Content-Type itself: DefaultRequestHeaders refuses content headers (the body's StringContent has it).
		internal static string GetContentType () => "X-Content-Type";
		internal static string GetMediaType () => "application/json";
		internal static string GetAccept () => "Accept";
		internal static string GetAcceptMediaType () => "application/json";
		internal static string GetePaymentCubaAuthorizationType () => "Bearer";
		internal static string GetePaymentCubaGrantTypeDefaultValue () => "client_credentials";
		internal static string Get_ePaymentCubaName () => "Cloud e-payment";
		internal static string Get_ePaymentCubaCategory () => "ePayment";
		internal static string Get_ePaymentCuba () => "CloudEPayment";
		internal static string Get_ePaymentCubaClientIDDefaultValue () => "";
		internal static string Get_PaymentMonederoClientSecretDefaultValue () => "";
		internal static string GetePaymentCubaLot () => "EP-";
		internal static string Get_Sale () => "sale";
		internal static string GetRestaurantOrder () => "order";
		internal static string GeneratePaymentLinkReference () => "id";
		internal static string Get_Sale_Reference () => "Sale payment";
		internal static string GetePaymentCubaCurrency () => "CUP";
		internal static string GetePaymentCubaLang () => "es";
		internal static string GetePaymentCubaServiceDateFormat () => "yyyy-MM-dd";
		internal static string Get_ePaymentCubaReturnUrl () => "payment/return";
		internal static string Get_ePaymentCubaMultiplePayments () => "The e-payment link must be the only payment of the sale.";
		internal static string Get_ePaymentCubaMissingLink () => "No payment link was made for this sale.";
		internal static string Get_ePaymentCubaPaymentFailedDescription () => "The payment link has not been paid yet.";
		internal static string Get_ePaymentCubaDlgSettingsName () => "dlgeBioroSettings";
		internal static string Get_ePaymentCubaDlgGladePath () => "ValtaTro.ePaymentCuba.Dialogs.EditEPaymentSettings.glade";
		internal static string Get_ePaymentCubaDlgSettingsTitle () => "Cloud e-payment settings";
		internal static string GetAcceptIcon () => "Ok.png";
		internal static string GetCancelIcon () => "Cancel.png";
		internal static string Get_BtnOk () => "OK";
		internal static string Get_BtnCancel () => "Cancel";
		internal static string Get_ePaymentCubaEnable () => "Enable";
		internal static string Get_ePaymentCubaLblPaymentTypeUsed () => "Payment type used:";
		internal static string Get_ePaymentCubaLblClientId () => "Client ID:";
		internal static string Get_ePaymentCubaLblClientSecret () => "Client secret:";

		// Payment link gateway (PaymentGatewayManager, TokenRequest, PaymentValidator). a() to e() are also the
		// setting names of TropipayConfig.cs, the copy kept out of the build: the values are the built callers'.
		internal static string a () => "PaymentLinkServiceUrl";
		internal static string A () => "client_credentials";
		internal static string B () => "X-Content-Type";
		internal static string b () => "application/json";
		internal static string C () => "Accept";
		internal static string c () => "application/json";
		internal static string D () => "Payment links";
		internal static string d () => "The payment link has not been paid yet.";
		internal static string E () => "No payment link was made for this sale. Accept the payment without checking it?";
		internal static string e () => "Warning.png";
		internal static string F () => "The payment link must be the only payment of the sale.";
		// Only TropipayConfig.cs (out of the build) reads it: the name of its Enable setting.
		internal static string f () => "PaymentLinkEnable";
		internal static string o () => "sale";
		internal static string Q () => "order";
		internal static string ao () => "id";
		internal static string aK () => "PL-";
		internal static string ak () => "Sale payment";
		internal static string aL () => "USD";
		internal static string al () => "es";
		internal static string aM () => "yyyy-MM-dd";
		internal static string am () => "payment/return";
		internal static string aN () => "Bearer";
		internal static string an () => "api/payment-links";
		internal static string aO () => "api/oauth/token";
		internal static string aP () => "api/transactions?reference=";

		// Placeholder gateway's validator (PaymentValidator2)
		internal static string S () => "Only one payment is allowed with this payment type.";
		internal static string r () => "No payment link was made for this sale.";
		internal static string R () => "The payment has not been confirmed.";

		// Transfermovil settings and configs (TransfermovilSettingsDialog, LegacyTransfermovilSettingsDialog,
		// TransfermovilConfig2, LegacyTransfermovilConfig)
		internal static string s () => "ValtaTro.ePaymentCuba.Dialogs.EditTransfermovilSettings.glade";
		internal static string T () => "dlgTransfermovilSettings";
		internal static string g () => "Ok.png";
		internal static string H () => "Cancel.png";
		internal static string t () => "Transfermovil settings";
		internal static string i () => "OK";
		internal static string J () => "Cancel";
		internal static string j () => "Enable";
		internal static string U () => "Payment type used:";
		internal static string u () => "Client ID:";
		internal static string V () => "Client secret:";
		internal static string l () => "%";
		internal static string x () => "";
		internal static string Y () => "";
		internal static string h () => "TransfermovilPaymentType";
		internal static string n () => "ePayment";
		// The two profiles must differ, or the two configs would share one stored row.
		internal static string y () => "Transfermovil2";
		internal static string Z () => "LegacyTransfermovil";
	}
}
