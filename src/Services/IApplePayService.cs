/*
 * Apple Pay operations against the processor. Each takes the order group and a payment and returns
 * a typed response. Only authorization and sale require the Apple Pay payment type; capture,
 * reversal and void accept any IPayment.
 */
using EPiServer.Commerce.Order;
using SELDAZO.EpiserverCyberSourceConnector.Core.Models;
using SELDAZO.EpiserverCyberSourceConnector.Core.Payments.ApplePay;
using SELDAZO.EpiserverCyberSourceConnector.Core.Payments.CreditCard;

namespace SELDAZO.EpiserverCyberSourceConnector.Core.Services
{
    public interface IApplePayService
    {
        AuthorizationResponse Authorization(IOrderGroup orderGroup, ICyberSourceApplePayPayment payment);
        SaleResponse Sale(IOrderGroup orderGroup, ICyberSourceApplePayPayment payment);
        CaptureResponse Capture(IOrderGroup orderGroup, IPayment payment);
        /// <summary>
        /// The gateway routes Void transactions here rather than to Void.
        /// </summary>
        AuthorizationReversalResponse AuthorizationReversal(IOrderGroup orderGroup, IPayment payment);
        VoidResponse Void(IOrderGroup orderGroup, IPayment payment);
    }
}
