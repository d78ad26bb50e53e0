/*
 * Holds the gateway settings and moves them to and from SPConfiguration. The constructor is
 * private and reads six values, so Load is the only way to get an instance and each call reads
 * storage afresh. CommitChanges writes the same six properties under the same keys, so a later
 * Load returns what was committed.
 */
using Warehouse.Business.BusinessDomain;

namespace App.PaymentGateway
{
    public class TropipayConfig
	{
		private TropipayConfig()
		{
			this.ClientId = SPConfiguration.GetValue(Api.ResourceKeys.a(), 0, true);
			this.ClientSecret = SPConfiguration.GetValue(Api.ResourceKeys.b(), 0, true);
			this.PaymentTypeId = SPConfiguration.GetValue(Api.ResourceKeys.c(), 0, 0);
			this.Currency = SPConfiguration.GetValue(Api.ResourceKeys.d(), 0, 0);
			this.ApiUrl = SPConfiguration.GetValue(Api.ResourceKeys.e(), 0, true);
			this.Enable = SPConfiguration.GetValue(Api.ResourceKeys.f(), 0, false);
		}

        public static TropipayConfig Load()
        {
            return new TropipayConfig();
        }

		/// <summary>
		/// Writes every property, changed or not; nothing is persisted before this call.
		/// </summary>
		public void CommitChanges()
		{
			SPConfiguration.SetValue(Api.ResourceKeys.a(), ClientId);
			SPConfiguration.SetValue(Api.ResourceKeys.b(), ClientSecret);
			SPConfiguration.SetValue(Api.ResourceKeys.c(), PaymentTypeId);
			SPConfiguration.SetValue(Api.ResourceKeys.d(), Currency);
			SPConfiguration.SetValue(Api.ResourceKeys.e(), ApiUrl);
			SPConfiguration.SetValue(Api.ResourceKeys.f(), Enable);
		}

		public string ClientId { get; set; }
		public string ClientSecret { get; set; }
		public int PaymentTypeId { get; set; }
		public int Currency { get; set; }
		public string ApiUrl { get; set; }
		public bool Enable { get; set; }
	}
}
