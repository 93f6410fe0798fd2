/*
 * Response for a PayPal sessions request, with the sessions reply and an AFS reply.
 */
using CyberSource.Clients.SoapServiceReference;

namespace SELDAZO.EpiserverCyberSourceConnector.Core.Models.PayPal
{
    public class SessionsResponse: BaseResponse
    {
        public APSessionsReply ApSessionsReply { get; set; }
        public AFSReply AfsReply { get; set; }
    }
}
