/*
 * Adds the card authorization reversal reply to the shared reply fields.
 */
using CyberSource.Clients.SoapServiceReference;

namespace SELDAZO.EpiserverCyberSourceConnector.Core.Models
{
    public class AuthorizationReversalResponse : BaseResponse
    {
        public CCAuthReversalReply AuthorizationReversalReply { get; set; }
    }
}
