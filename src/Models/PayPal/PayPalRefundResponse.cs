/*
 * Adds the PayPal refund reply to the shared reply fields.
 */
using CyberSource.Clients.SoapServiceReference;

namespace SELDAZO.EpiserverCyberSourceConnector.Core.Models.PayPal
{
    public class PayPalRefundResponse : BaseResponse
    {
        public APRefundReply ApRefundReply { get; set; }
    }
}
