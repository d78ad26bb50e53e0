/*
 * Exposes a second electronic payment method through the EPaymentManager contract, backed by a
 * TransfermovilConfig2 instance. Name, enabled state and the received payment type all come from
 * that configuration, and CommitChanges forwards to it. GeneratePaymentLink expects the order
 * under "RestaurantOrder". It sets the static QR target from the client credentials, writes one
 * link into the Lot of every order detail and commits the order. ThirdPaymentValidator later
 * matches this manager by its exact type and asks VerifyPayment about that Lot.
 */
using System.Collections.Generic;
using Gtk;
using Warehouse.Business;
using Warehouse.Business.Entities;
using Warehouse.Business.Operations;
using Warehouse.Presentation;
using static Warehouse.Business.BusinessDomain;

namespace App.PaymentGateway
{
    public class ThirdPaymentManager : EPaymentManager
    {
        /// <summary>
        /// One configuration per manager instance. The settings dialog edits this same object, so
        /// its OK changes are visible here before CommitChanges.
        /// </summary>
        private readonly TransfermovilConfig2 config = TransfermovilConfig2.Load();
        public string Name
        {
            get { return "Transfermovil 2"; }
        }

        public bool Enable
        {
            set { config.Enable = value; }
            get { return config.Enable; }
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

        public override System.Threading.Tasks.Task<bool> GeneratePaymentLink(Dictionary<string, object> data)
        {
            // A missing "Sale" or "RestaurantOrder" key throws before any state changes.
            Sale sale = (Sale)data["Sale"];

            Warehouse.Business.Entities.Currency.GetById(config.Currency);

            // Static fields shared with the other managers, so whichever generates a link last
            // sets what the QR display shows.
            DeviceManager.QrUrlNote = config.ClientId;
            DeviceManager.QrUrl = $"https://www.tropipay.com/cart/add-popup?access_token={config.ClientId}&referenceId={config.ClientSecret}";

            RestaurantOrder order = (RestaurantOrder)data["RestaurantOrder"];

            // The Lot written here is what ThirdPaymentValidator reads from the first detail and
            // passes as "Identifier".
            foreach (RestaurantOrderDetail detail in order.Details)
            {
                detail.Lot = @"https://ds.tropipay.com/api/rs/YOUR_PAYMENT_LINK_ID";
            }

            // Persists the order after every detail has its Lot, so the validator sees the stamped
            // value.
            order.Commit();

            return System.Threading.Tasks.Task.FromResult(true);
        }

        public override System.Threading.Tasks.Task<bool> VerifyPayment(Dictionary<string, object> data)
        {
            // Resolves to true for any input, so the validator's verification step passes whenever
            // it is reached.
            return System.Threading.Tasks.Task.FromResult(true);
        }

        public override ResponseType ShowSettingsDialog()
        {
            // The dialog is disposed when the using block ends, after Run has returned the
            // response.
            using (var dlg = new TransfermovilSettingsDialog(config))
            {
                return dlg.Run();
            }
        }

        public override void CommitChanges()
        {
            config.CommitChanges();
        }
    }
}
