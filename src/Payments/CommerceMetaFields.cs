/*
 * Meta field names for connector data on payments, such as the request id, device fingerprint,
 * PayPal payer id and redirect URLs. The strings match the keys that the PayPal payment classes
 * read and write.
 */
namespace SELDAZO.EpiserverCyberSourceConnector.Core.Payments
{
    public class CommerceMetaFields
    {
        public const string CyberSourceRequestIdPropertyName = "CyberSourceRequestId";
        public const string CyberSourceDeviceFingerprintIdPropertyName = "CyberSourceDeviceFingerprintId";
        public const string CyberSourceTokenPropertyName = "CyberSourceToken";
        public const string DecisionManagerInformationPropertyName = "DecisionManagerInformation";
        public const string CyberSourcePayPalPayerIdPropertyName = "CyberSourcePayPalPayerId";
        public const string CyberSourcePayPalSuccessUrlPropertyName = "CyberSourcePayPalSuccessUrl";
        public const string CyberSourcePayPalCancelUrlPropertyName = "CyberSourcePayPalCancelUrl";
        /// <summary>
        /// Apple Pay and Google Pay field names; neither PayPal payment class uses these keys.
        /// </summary>
        public const string CyberSourceApplePayDataPropertyName = "CyberSourceApplePayData";
        public const string CyberSourceApplePayCardTypePropertyName = "CyberSourceApplePayCardType";
        public const string CyberSourceGooglePayDataPropertyName = "CyberSourceGooglePayData";
    }
}
