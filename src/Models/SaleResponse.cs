/*
 * A sale carries both an authorization reply and a capture reply, plus the AFS reply, on top of
 * the shared fields.
 */
using CyberSource.Clients.SoapServiceReference;

namespace SELDAZO.EpiserverCyberSourceConnector.Core.Models
{
    public class SaleResponse : BaseResponse
    {
        public CCAuthReply AuthorizationReply { get; set; }
        public CCCaptureReply CaptureReply { get; set; }
        public AFSReply AfsReply { get; set; }
    }
}
