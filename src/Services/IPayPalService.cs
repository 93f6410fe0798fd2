/*
 * PayPal operations against the processor: sessions, status check, order, sale, authorization,
 * capture and refund. Each takes the order group and a PayPal payment and returns a
 * PayPal-specific response. There is no void or reversal here; a refund takes that place.
 */
using EPiServer.Commerce.Order;
using SELDAZO.EpiserverCyberSourceConnector.Core.Models.PayPal;
using SELDAZO.EpiserverCyberSourceConnector.Core.Payments.PayPal;

namespace SELDAZO.EpiserverCyberSourceConnector.Core.Services
{
    public interface IPayPalService
    {
        /// <summary>
        /// The sessions reply also carries an AFS reply, which the other PayPal steps do not,
        /// except authorization.
        /// </summary>
        SessionsResponse Sessions(IOrderGroup orderGroup, ICyberSourcePayPalPayment payment);

        CheckStatusResponse CheckStatus(IOrderGroup orderGroup, ICyberSourcePayPalPayment payment);

        OrderServiceResponse OrderService(IOrderGroup orderGroup, ICyberSourcePayPalPayment payment);

        PayPalSaleResponse Sale(IOrderGroup orderGroup,
            ICyberSourcePayPalPayment payment);

        PayPalAuthorizationResponse Authorization(IOrderGroup orderGroup,
            ICyberSourcePayPalPayment payment);

        PayPalCaptureResponse Capture(IOrderGroup orderGroup,
            ICyberSourcePayPalPayment payment);

        PayPalRefundResponse Refund(IOrderGroup orderGroup,
            ICyberSourcePayPalPayment payment);
    }
}
