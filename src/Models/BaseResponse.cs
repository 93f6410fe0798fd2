/*
 * Holds the reply fields shared by every processor response type.
 */
namespace SELDAZO.EpiserverCyberSourceConnector.Core.Models
{
    public class BaseResponse
    {
        /// <summary>
        /// Success rests only on ReasonCode being exactly "100"; Decision is not consulted, and a
        /// null or any other code counts as failure.
        /// </summary>
        public bool IsSuccess => ReasonCode == ReasonCodes.ReasonCodeSuccess;
        public string ReasonCode { get; set; }
        public string Decision { get; set; }
        public string RequestId { get; set; }
        public string AdditionalInformation { get; set; }
        public string AdditionalProcessorResponse { get; set; }
        public string[] InvalidFields { get; set; }
        public string[] MissingFields { get; set; }
    }
}
