/*
 * Adds the PayPal capture reply to the shared reply fields.
 */
using CyberSource.Clients.SoapServiceReference;

namespace SELDAZO.EpiserverCyberSourceConnector.Core.Models.PayPal
{
    public class PayPalCaptureResponse : BaseResponse
    {
        public APCaptureReply ApCaptureReply { get; set; }
    }
}
