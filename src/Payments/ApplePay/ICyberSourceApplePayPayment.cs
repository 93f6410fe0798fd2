/*
 * An Apple Pay payment adds its payment data and card type as strings; the gateway processes only
 * payments that implement this contract.
 */
using SELDAZO.EpiserverCyberSourceConnector.Core.Payments;

namespace SELDAZO.EpiserverCyberSourceConnector.Core.Payments.ApplePay
{
    public interface ICyberSourceApplePayPayment: IBaseCyberSourcePayment
    {
        string CyberSourceApplePayData { get; set; }

        string CyberSourceApplePayCardType { get; set; }
    }
}
