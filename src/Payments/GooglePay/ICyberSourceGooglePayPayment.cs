/*
 * A Google Pay payment adds its payment data string to the shared fields.
 */
namespace SELDAZO.EpiserverCyberSourceConnector.Core.Payments.GooglePay
{
    public interface ICyberSourceGooglePayPayment : IBaseCyberSourcePayment
    {
        string CyberSourceGooglePayData { get; set; }
    }
}
