/*
 * Exposes Bitcoin as an electronic payment option whose state is one BitcoinXmlConfig, loaded when
 * the manager is created. The settings dialog edits that same instance, and CommitChanges persists
 * it. GeneratePaymentLink builds a bitcoin: URI from the sale total and hands it to DeviceManager
 * for QR display. It also marks the restaurant order's details so the validator can later read a
 * lot value back.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Threading.Tasks;
using ValtaTro.Addins;
using Gtk;
using Warehouse.Business;
using static Warehouse.Business.BusinessDomain;
using Warehouse.Business.Entities;
using Warehouse.Business.Operations;
using Warehouse.Presentation;
using Warehouse.Presentation.Dialogs;

namespace ValtaTro.ePayment.Bitcoin
{
    [Extension("/Warehouse/Payments/ePayment")]
    public class BitcoinManager : EPaymentManager
    {
        private readonly BitcoinXmlConfig config = BitcoinXmlConfig.GetConfig();

        public string Name => "Bitcoin";


        public bool Enable
        {
            get => config.Enable;
            set => config.Enable = value;
        }

        public override string GetName()
        {
            return Name;
        }

        public override long GetPaymentTypeUsed()
        {
            return config.PaymentTypeId;
        }

        public override bool IsEnable()
        {
            return config.Enable;
        }

        public override Task<bool> GeneratePaymentLink(Dictionary<string, object> dic)
        {
            var sale = (Sale)dic["sale"];
            var cur = Currency.GetById(config.Currency);
            DeviceManager.QrUrlNote = config.ClientId;
            // The amount is the sale total divided by the configured currency's exchange rate,
            // written with up to eight decimals and an invariant-culture point; for example 150 /
            // 30000 gives amount=0.005.
            DeviceManager.QrUrl = $"bitcoin:{config.ClientSecret}?amount={(sale.TotalPlusVAT / cur.ExchangeRate).ToString("0.########", CultureInfo.InvariantCulture)}";
            if (dic["order"] is RestaurantOrder order)
            {
                foreach (var det in order.Details)
                {
                    // Each detail gets lot "1" and the order is committed; BitcoinPaymentValidator
                    // passes the first detail's lot as the "id" argument to VerifyPayment.
                    det.Lot = "1";
                }

                order.Commit();
            }
            return Task.FromResult(true);
        }

        public override Task<bool> VerifyPayment(Dictionary<string, object> dic)
        {
            return Task.FromResult(true);
        }
        
        public override ResponseType ShowSettingsDialog()
        {
            using var dial = new BitcoinSettingsDialog(config);
            return dial.Run();
        }


        public override void CommitChanges()
        {
            config.CommitChanges();
        }
    }
}
