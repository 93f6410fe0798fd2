/*
 * Card operations against the processor. Each takes the order group and a payment and returns a
 * typed response. Authorization and sale need the card payment type for its token; capture,
 * reversal, credit and void accept any IPayment.
 */
using EPiServer.Commerce.Order;
using SELDAZO.EpiserverCyberSourceConnector.Core.Models;
using SELDAZO.EpiserverCyberSourceConnector.Core.Payments.CreditCard;

namespace SELDAZO.EpiserverCyberSourceConnector.Core.Services
{
    public interface ICreditCardService
    {
        AuthorizationResponse Authorization(IOrderGroup orderGroup, ICyberSourceCreditCardPayment payment);
        SaleResponse Sale(IOrderGroup orderGroup, ICyberSourceCreditCardPayment payment);
        CaptureResponse Capture(IOrderGroup orderGroup, IPayment payment);
        AuthorizationReversalResponse AuthorizationReversal(IOrderGroup orderGroup, IPayment payment);
        CreditResponse Credit(IOrderGroup orderGroup, IPayment payment);
        VoidResponse Void(IOrderGroup orderGroup, IPayment payment);
    }
}
