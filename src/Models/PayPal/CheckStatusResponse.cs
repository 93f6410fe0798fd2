/*
 * Response for a PayPal status check, with the payer ID and the check-status reply.
 */
using CyberSource.Clients.SoapServiceReference;

namespace SELDAZO.EpiserverCyberSourceConnector.Core.Models.PayPal
{
    public class CheckStatusResponse : BaseResponse
    {
        public string PayerId { get; set; }
        public APCheckStatusReply ApCheckStatusReply { get; set; }
    }
}
