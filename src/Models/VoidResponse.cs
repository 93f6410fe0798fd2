/*
 * Adds the void reply to the shared reply fields.
 */
using CyberSource.Clients.SoapServiceReference;

namespace SELDAZO.EpiserverCyberSourceConnector.Core.Models
{
    public class VoidResponse : BaseResponse
    {
        public VoidReply VoidReply { get; set; }
    }
}
