/*
 * Extends the commerce payment with the fields that the card, Apple Pay, Google Pay and PayPal
 * payment contracts share: request ID, Decision Manager information as a string, and device
 * fingerprint ID.
 */
using EPiServer.Commerce.Order;

namespace SELDAZO.EpiserverCyberSourceConnector.Core.Payments
{
    public interface IBaseCyberSourcePayment : IPayment
    {
        string CyberSourceRequestId { get; set; }
        string DecisionManagerInformation { get; set; }
        string CyberSourceDeviceFingerprintId { get; set; }
    }
}
