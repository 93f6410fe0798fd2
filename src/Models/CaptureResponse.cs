/*
 * Adds the card capture reply to the shared reply fields.
 */
using CyberSource.Clients.SoapServiceReference;

namespace SELDAZO.EpiserverCyberSourceConnector.Core.Models
{
    public class CaptureResponse : BaseResponse
    {
        public CCCaptureReply CaptureReply { get; set; }
    }
}
