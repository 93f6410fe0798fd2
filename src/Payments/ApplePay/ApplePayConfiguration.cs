/*
 * Reads the Apple Pay settings of the CyberSourceApplePay payment method from the back office: the
 * merchant certificate thumbprint, the display name and the initiative context. The public
 * constants name the parameters. GetParametersValues copies each setting into a string property
 * after running the base step. The Apple Pay payment method gets its payment method data from this
 * service.
 */
using EPiServer.ServiceLocation;
using Mediachase.Commerce.Orders;
using System.Security.Cryptography.X509Certificates;

namespace SELDAZO.EpiserverCyberSourceConnector.Core.Payments.ApplePay
{
    /// <summary>
    /// This service holds methods for dealing with the Apple Pay configuration values
    /// </summary>
    [ServiceConfiguration(typeof(IApplePayConfiguration))]
    public class ApplePayConfiguration : BaseConfiguration, IApplePayConfiguration
    {
        /// <summary>
        /// The x509 certificate with the private key.
        /// </summary>
        public const string ApplePayMerchantCertificateThumbprintParameter = "ApplePayMerchantCertificateThumbprint";

        /// <summary>
        /// The display name for Apple Pay.
        /// </summary>
        public const string ApplePayDisplayNameParameter = "ApplePayDisplayName";

        /// <summary>
        /// The domain name of the server to which you communicate.
        /// </summary>
        public const string ApplePayInitiativeContextParameter = "ApplePayInitiativeContext";

        /// <summary>
        /// The payment method system name (CyberSourceApplePay)
        /// </summary>
        public override string PaymentMethodSystemName => "CyberSourceApplePay";

        /// <summary>
        /// The thumbprint for the x509 Certificate with a private key.
        /// </summary>
        public string CertificateThumbprint { get; set; }

        /// <summary>
        /// The display name for Apple Pay.
        /// </summary>
        public string DisplayName { get; set; }

        /// <summary>
        /// The domain name of the server to which you communicate.
        /// </summary>
        public string InitiativeContext { get; set; }

        /// <summary>
        /// Get the Apple Pay payment method's parameters
        /// </summary>
        protected override void GetParametersValues()
        {
            // Runs the shared parameter step before the Apple Pay values are read.
            base.GetParametersValues();
            // With no settings, the three properties keep their previous values, which is null on
            // a new instance.
            if (Settings != null)
            {
                // Holds only the thumbprint text; this class doesn't load the certificate itself.
                CertificateThumbprint = GetParameterValue(ApplePayMerchantCertificateThumbprintParameter);
                DisplayName = GetParameterValue(ApplePayDisplayNameParameter);
                InitiativeContext = GetParameterValue(ApplePayInitiativeContextParameter);
            }
        }
    }
}
