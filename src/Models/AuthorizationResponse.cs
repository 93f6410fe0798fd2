/*
 * Adds the card authorization reply and the AFS reply to the shared reply fields.
 */
using CyberSource.Clients.SoapServiceReference;

namespace SELDAZO.EpiserverCyberSourceConnector.Core.Models
{
    public class AuthorizationResponse : BaseResponse
    {
        public CCAuthReply AuthorizationReply { get; set; }
        public AFSReply AfsReply { get; set; }
    }
}
