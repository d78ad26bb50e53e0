/*
 * Exposes the point-of-sale settings as a configuration add-in, registered under the business
 * config extension path. Each setting is a plain property over a private field, and each carries a
 * ConfigurationMember attribute with a text value. The static Addin property fetches the instance
 * held by the application configuration.
 */
using ValtaTro.Addins;
using Newtonsoft.Json;
using Warehouse.Business;
using Warehouse.Business.Operations;
using Warehouse.Data;
using Warehouse.Presentation;

namespace App.ItemImages
{
	[Extension ("/Warehouse/Business/Config")]
	public class PosConfigAddin : IConfigurationAddin
	{
		private bool showDetailsForSelectedPayment;
		private bool showReservationsPreview;
		/// <summary>
		/// Starts true before any configured value is assigned; the other fields start at their
		/// type defaults.
		/// </summary>
		private bool touchKeyboard = true;
		private long lastPartersGroupShown;
		private bool showItemsCode;
		private string sortItemsBy;

		public static PosConfigAddin Addin {
			get {
				// Looks the add-in up in the configuration's Addins by its type and casts it.
				// Anything else stored under that key makes the cast throw.
				return (PosConfigAddin) BusinessDomain.AppConfiguration.Addins [typeof (PosConfigAddin)];
			}
		}

		[ConfigurationMember ("True")]
		public bool ShowDetailsForSelectedPayment {
			get {
				return showDetailsForSelectedPayment;
			}
			set {
				showDetailsForSelectedPayment = value;
			}
		}

		[ConfigurationMember ("True")]
		public bool ShowReservationsPreview {
			get {
				return showReservationsPreview;
			}
			set {
				showReservationsPreview = value;
			}
		}

		[ConfigurationMember ("1")]
		public long LastPartnersGroupShown {
			get {
				return lastPartersGroupShown;
			}
			set {
				lastPartersGroupShown = value;
			}
		}

		[ConfigurationMember ("False")]
		public bool ShowItemsCode {
			get {
				return showItemsCode;
			}
			set {
				showItemsCode = value;
			}
		}

		[ConfigurationMember ("True")]
		public bool TouchKeyboard {
			get {
				return touchKeyboard;
			}
			set {
				touchKeyboard = value;
			}
		}

		/// <summary>
		/// Holds the text "name" as its attribute value; the other settings carry "True", "False"
		/// or "1".
		/// </summary>
		[ConfigurationMember ("name")]
		public string SortItemsBy {
			get {
				return sortItemsBy;
			}
			set {
				sortItemsBy = value;
			}
		}
	}
}
