/*
 * Copies the shared reply fields of a response into a new response of type T, so one reply can be
 * passed on as another response type.
 */
using SELDAZO.EpiserverCyberSourceConnector.Core.Models;

namespace SELDAZO.EpiserverCyberSourceConnector.Core.Extensions
{
    public static class BaseResponseExtensions
    {
        public static T Clone<T>(this BaseResponse original) where T : BaseResponse, new()
        {
            // The arrays are assigned by reference, so the clone and the original share the same
            // InvalidFields and MissingFields arrays. The subtype's own reply properties stay
            // null, and IsSuccess matches because it derives from ReasonCode.
            var clone = new T
            {
                ReasonCode = original.ReasonCode,
                RequestId = original.RequestId,
                InvalidFields = original.InvalidFields,
                AdditionalInformation = original.AdditionalInformation,
                AdditionalProcessorResponse = original.AdditionalProcessorResponse,
                MissingFields = original.MissingFields,
                Decision = original.Decision
            };

            return clone;
        }
    }
}
