/*
 * Adds the card credit reply to the shared reply fields.
 */
using CyberSource.Clients.SoapServiceReference;

namespace SELDAZO.EpiserverCyberSourceConnector.Core.Models
{
    public class CreditResponse : BaseResponse
    {
        public CCCreditReply CreditReply { get; set; }
    }
}
