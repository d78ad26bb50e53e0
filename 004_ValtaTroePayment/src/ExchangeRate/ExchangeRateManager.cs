/*
 * Registers an ePayment extension that takes no online payment. When asked for a payment link, it
 * copies the exchange rate of the configured currency onto the shared device manager, and
 * verification always succeeds. Settings live in one ExchangeRateXmlConfig loaded when the
 * instance is built. Enable, IsEnable and the payment type read that object, the settings dialog
 * edits it, and CommitChanges saves it.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using ValtaTro.Addins;
using Warehouse.Business;
using Warehouse.Business.Entities;
using Warehouse.Presentation;

namespace ValtaTro.ePayment.ExchangeRate;

[Extension("/Warehouse/Payments/ePayment")]
public class ExchangeRateManager : EPaymentManager
{
    readonly ExchangeRateXmlConfig config = ExchangeRateXmlConfig.GetConfig();

    public ExchangeRateManager()
    {
    }

    public string Name => "Print by Exchange Rate";

    public bool Enable
    {
        get => config.Enable;
        set => config.Enable = value;
    }

    public override Task<bool> VerifyPayment(Dictionary<string, object> dic)
    {
        return Task.FromResult(true);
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

    public override async Task<bool> GeneratePaymentLink(Dictionary<string, object> dic)
    {
        // The currency id comes from config.Currency. The rate is written to the shared
        // DeviceManager rather than returned, and the dictionary argument is not read.
        BusinessDomain.DeviceManager.ExchangeRate = Currency.GetById(config.Currency).ExchangeRate;
        return true;
    }

    public override Gtk.ResponseType ShowSettingsDialog()
    {
        using (var dlg = new ExchangeRateSettingsDialog(config))
        {
            return dlg.Run();
        }
    }

    public override void CommitChanges()
    {
        config.CommitChanges();
    }
}
