/*
 * Response for a PayPal sale: the payer and order IDs, plus the sale, check-status and order
 * replies, without an AFS reply.
 */
using CyberSource.Clients.SoapServiceReference;

namespace SELDAZO.EpiserverCyberSourceConnector.Core.Models.PayPal
{
    public class PayPalSaleResponse : BaseResponse
    {
        public string PayerId { get; set; }
        public string OrderId { get; set; }
        public APSaleReply ApSaleReply { get; set; }
        public APCheckStatusReply ApCheckStatusReply { get; set; }
        public APOrderReply ApOrderReply { get; set; }
    }
}
