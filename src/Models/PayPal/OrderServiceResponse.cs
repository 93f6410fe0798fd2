/*
 * Response for a PayPal order request, carrying the payer and order IDs and the order reply.
 */
using CyberSource.Clients.SoapServiceReference;

namespace SELDAZO.EpiserverCyberSourceConnector.Core.Models.PayPal
{
    public class OrderServiceResponse : BaseResponse
    {
        public string PayerId { get; set; }
        public string OrderId { get; set; }
        public APOrderReply ApOrderReply { get; set; }
    }
}
