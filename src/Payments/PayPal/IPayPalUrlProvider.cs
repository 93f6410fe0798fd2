/*
 * Turns a relative URL into an absolute one, with an optional language segment.
 */
namespace SELDAZO.EpiserverCyberSourceConnector.Core.Payments.PayPal
{
    public interface IPayPalUrlProvider
    {
        string GetAbsoluteUrl(string relativeUrl, bool addLanguageSegment);
    }
}
