/*
 * Google Pay settings added to the common configuration: a Secure Acceptance transaction type.
 */
namespace SELDAZO.EpiserverCyberSourceConnector.Core.Payments.GooglePay
{
    public interface IGooglePayConfiguration: IConfiguration
    {
        string SecureAcceptanceTransactionType { get; set; }
    }
}
