using System;
using System.Collections.Generic;
using ValtaTro.Addins;
using Warehouse.Business;

namespace App.Hotel
{
	[Extension ("/Warehouse/Business/Config")]
	public class ChannelConfig : IConfigurationAddin
	{
		/// <summary>
		/// This casts the stored add-in directly. Instance is the variant that returns null when
		/// the add-in is not registered.
		/// </summary>
		public static ChannelConfig Current => (ChannelConfig)BusinessDomain.AppConfiguration.Addins [typeof (ChannelConfig)];

		// Null cuando el plugin aún no está cargado (p. ej. durante el arranque).
		public static ChannelConfig Instance =>
			BusinessDomain.AppConfiguration?.Addins != null
			&& BusinessDomain.AppConfiguration.Addins.TryGetValue (typeof (ChannelConfig), out IConfigurationAddin addin)
				? addin as ChannelConfig : null;

		int rackDays = 14;
		bool showOnCustomerScreen = true;
		bool dirtyRoomWarning = true;
		string boardItemIds = string.Empty;
		bool offerConfirmationMail = true;
		string confirmationSubject = string.Empty;
		string confirmationBody = string.Empty;
		bool syncChannels = false;
		/// <summary>
		/// The value is kept between 7 and 31: 3 becomes 7 and 40 becomes 31.
		/// </summary>
		[ConfigurationMember ("14")] public int RackDays { get => rackDays; set => rackDays = value < 7 ? 7 : value > 31 ? 31 : value; }
		[ConfigurationMember ("True")] public bool ShowOnCustomerScreen { get => showOnCustomerScreen; set => showOnCustomerScreen = value; }
		/// <summary>
		/// Null is stored as an empty string, so GetBoardItemIdList can always split it.
		/// </summary>
		[ConfigurationMember ("")] public string BoardItemIds { get => boardItemIds; set => boardItemIds = value ?? string.Empty; }
		// Ids ligados al hotel, separados por comas.
		public List<long> GetBoardItemIdList ()
		{
			List<long> r = new List<long> ();
			// Blank, non-numeric and non-positive parts are skipped: "3, x,,0,12" gives [3, 12].
			foreach (string p in boardItemIds.Split (new[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
				if (long.TryParse (p.Trim (), out long v) && v > 0) r.Add (v);
			return r;
		}
		// Correo de confirmación que se ofrece al confirmar una reserva.
		[ConfigurationMember ("True")] public bool OfferConfirmationMail { get => offerConfirmationMail; set => offerConfirmationMail = value; }
		[ConfigurationMember ("")] public string ConfirmationSubject { get => confirmationSubject; set => confirmationSubject = value ?? string.Empty; }
		[ConfigurationMember ("")] public string ConfirmationBody { get => confirmationBody; set => confirmationBody = value ?? string.Empty; }
		// Envío automático a los canales de venta online.
		[ConfigurationMember ("False")] public bool SyncChannels { get => syncChannels; set => syncChannels = value; }
		// Avisar al facturar una reserva con la habitación marcada sin limpiar.
		[ConfigurationMember ("True")] public bool DirtyRoomWarning { get => dirtyRoomWarning; set => dirtyRoomWarning = value; }
	}
}
