/*
 * Stores one payment method's settings in the same shape as TransfermovilConfig: client
 * credentials, enabled flag, currency id and payment type id. Values are read and written through
 * CustomConfig for the current default warehouse. Load falls back to a default instance when
 * nothing is stored or reading fails. Setters flag the entity dirty, and CommitChanges saves this
 * one record.
 */
using System;
using System.Xml.Serialization;
using System.Threading;
using Warehouse.Business.Entities;
using Warehouse.Business;
using Warehouse.Data;

namespace App.PaymentGateway
{
	public class TropipayConfig : XmlEntityBase<TropipayConfig>
	{
		public static string PROFILE = "Default";
		public static string CATEGORY_NAME = "ValtaTro";

		#region Implementation of Entity

		protected override string EntitiesFile
		{
			// Like FileLock below, it throws if the base class ever asks for file storage.
			get { throw new NotImplementedException(); }
		}

		protected override TropipayConfig[] EntityCache { get; set; }

		protected override Mutex FileLock
		{
			get { throw new NotImplementedException(); }
		}

		private string clientId = "";
		private string clientSecret = "";
		private bool enable = false;
		private long currency = 1;
		/// <summary>
		/// Zero means no payment type chosen; TropipaySettingsDialog only resolves a name for ids
		/// above zero.
		/// </summary>
		private long paymentTypeId = 0;

		#endregion

		public TropipayConfig()
		{
		}


		/// <summary>
		/// Retorna la configuración del servicio tropipay.net.
		/// </summary>
		public static TropipayConfig Load()
		{
			try
			{
				// The lookup is keyed by category, profile and the warehouse current when Load
				// runs.
				TropipayConfig[] configs = CustomConfig.Get<TropipayConfig>(CATEGORY_NAME, PROFILE, Configuration.CurrentDefaultWarehouseId);

				if (configs.Length > 0)
				{
					return configs[0];
				}
			}
			catch
			{
				// Read errors are swallowed and treated the same as no stored record.
				return new TropipayConfig();
			}

			return new TropipayConfig();
		}

		/// <summary>
		/// Guarda todos los cambios pendientes en la caché y el sistema de archivos persistente.
		/// </summary>
		/// <returns>this.</returns>
		public override TropipayConfig CommitChanges()
		{
			// Writes only this instance; it returns this so calls can be chained.
			CustomConfig.CommitChanges(new[] { this }, CATEGORY_NAME, PROFILE, Configuration.CurrentDefaultWarehouseId);

			return this;
		}

		[DbColumn("Enable")]
		public bool Enable
		{
			set
			{
				enable = value;
				// Every assignment marks the entity dirty, whether or not the value changed.
				isDirty = true;
			}
			get { return enable; }
		}
		[DbColumn("PaymentTypeId")]
		public long PaymentTypeId
		{
			set
			{
				paymentTypeId = value;
				isDirty = true;
			}
			get { return paymentTypeId; }
		}

		[DbColumn("ClientId")]
		public string ClientId
		{
			set
			{
				clientId = value;
				isDirty = true;
			}
			get
			{
				return clientId;
			}
		}

		[DbColumn("ClientSecret")]
		public string ClientSecret
		{
			set
			{
				clientSecret = value;
				isDirty = true;
			}
			get
			{
				return clientSecret;
			}
		}

		[DbColumn("Currency")]
		public long Currency
		{
			set
			{
				currency = value;
				isDirty = true;
			}
			get
			{
				return currency;
			}
		}
	}
}
