/*
 * Two card request shapes that differ only in their defaults: a debit request and a reversal
 * request, each presetting its transaction type and description before being posted as JSON.
 */
using Api;
using App.PaymentGateway;

namespace App.PaymentGateway.Cards;

public class CardPaymentRequest : CardRequestBase
{
    public string transactiontype = ResourceKeys.DEBIT;

    public CardPaymentRequest()
    {
        this.description = ResourceKeys.DESC_DEBIT;
    }
}

public class CardStatusRequest : CardRequestBase
{
    public string transactiontype = ResourceKeys.REVERSE;

    public CardStatusRequest()
    {
        this.description = ResourceKeys.DESC_REVERSE;
    }
}
