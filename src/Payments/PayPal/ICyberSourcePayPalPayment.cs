/*
 * A PayPal payment adds the payer ID and the success and cancel URLs to the shared payment fields.
 */
using EPiServer.Commerce.Order;

namespace SELDAZO.EpiserverCyberSourceConnector.Core.Payments.PayPal
{
    public interface ICyberSourcePayPalPayment : IBaseCyberSourcePayment
    {
        string CyberSourcePayPalPayerId { get; set; }
        string CyberSourcePayPalSuccessUrl { get; set; }
        string CyberSourcePayPalCancelUrl { get; set; }
    }
}
