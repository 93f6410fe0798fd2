/*
 * Google Pay operations against the processor. Each takes the order group and a payment and
 * returns a typed response. Authorization and sale need the Google Pay payment type for its data;
 * capture, reversal and void accept any IPayment.
 */
using EPiServer.Commerce.Order;
using SELDAZO.EpiserverCyberSourceConnector.Core.Models;
using SELDAZO.EpiserverCyberSourceConnector.Core.Payments.GooglePay;

namespace SELDAZO.EpiserverCyberSourceConnector.Core.Services
{
    public interface IGooglePayService
    {
        AuthorizationResponse Authorization(IOrderGroup orderGroup, ICyberSourceGooglePayPayment payment);
        SaleResponse Sale(IOrderGroup orderGroup, ICyberSourceGooglePayPayment payment);
        CaptureResponse Capture(IOrderGroup orderGroup, IPayment payment);
        AuthorizationReversalResponse AuthorizationReversal(IOrderGroup orderGroup, IPayment payment);
        VoidResponse Void(IOrderGroup orderGroup, IPayment payment);
    }
}
