/*
 * Response for a PayPal authorization: the payer and order IDs, plus the authorization,
 * check-status, order and AFS replies.
 */
using CyberSource.Clients.SoapServiceReference;

namespace SELDAZO.EpiserverCyberSourceConnector.Core.Models.PayPal
{
    public class PayPalAuthorizationResponse : BaseResponse
    {
        public string PayerId { get; set; }
        public string OrderId { get; set; }
        public APAuthReply ApAuthReply { get; set; }
        public APCheckStatusReply ApCheckStatusReply { get; set; }
        public APOrderReply ApOrderReply { get; set; }
        public AFSReply AfsReply { get; set; }
    }
}
