/*
 * Apple Pay settings added to the common ones: a certificate thumbprint, a display name and an
 * initiative context.
 */
namespace SELDAZO.EpiserverCyberSourceConnector.Core.Payments.ApplePay
{
    public interface IApplePayConfiguration: IConfiguration
    {
        string CertificateThumbprint { get; set; }
        string DisplayName { get; set; }
        string InitiativeContext { get; set; }
    }
}
