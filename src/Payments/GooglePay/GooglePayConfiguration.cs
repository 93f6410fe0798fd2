/*
 * Google Pay settings read from the payment method whose system name is CyberSourceGooglePay: the
 * base values plus a Secure Acceptance transaction type, which is empty when the parameter is
 * missing.
 */
using EPiServer.ServiceLocation;

namespace SELDAZO.EpiserverCyberSourceConnector.Core.Payments.GooglePay
{
    [ServiceConfiguration(typeof(IGooglePayConfiguration))]
    public class GooglePayConfiguration : BaseConfiguration, IGooglePayConfiguration
    {
        public override string PaymentMethodSystemName => "CyberSourceGooglePay";

        public const string SecureAcceptanceTransactionTypeParameter = "SecureAcceptanceTransactionType";

        public string SecureAcceptanceTransactionType { get; set; }

        protected override void GetParametersValues()
        {
            base.GetParametersValues();

            if (Settings != null)
            {
                SecureAcceptanceTransactionType = GetParameterValue(SecureAcceptanceTransactionTypeParameter);
            }
        }
    }
}
