/*
 * Reads the card settings of the CyberSourceCreditCard payment method from the back office into
 * six string properties: keys, profile id, unsigned fields, the phone-number flag and the hosted
 * transaction type. The public constants name the parameters that GetParametersValues looks up, so
 * other code can refer to the same names. The override first runs the base step and then copies
 * each value through GetParameterValue. All values stay strings, so the phone-number flag is text,
 * not a bool, and callers parse values themselves. The system name matches the keyword of the card
 * payment method, which creates this class directly.
 */
namespace SELDAZO.EpiserverCyberSourceConnector.Core.Payments.CreditCard
{
    /// <summary>
    /// This service holds methods for dealing with Credit Card configuration values
    /// </summary>
    [EPiServer.ServiceLocation.ServiceConfiguration(typeof(ICreditCardConfiguration))]
    public class CreditCardConfiguration : BaseConfiguration, ICreditCardConfiguration
    {

        /// <summary>
        /// The secret key parameter.
        /// </summary>
        public const string SecretKeyParameter = "SecretKey";
        /// <summary>
        /// The access key parameter.
        /// </summary>
        public const string AccessKeyParameter = "AccessKey";
        /// <summary>
        /// The profile id parameter.
        /// </summary>
        public const string ProfileIdParameter = "ProfileId";
        /// <summary>
        /// The unsigned fields parameter.
        /// </summary>
        public const string UnsignedFieldsParameter = "UnsignedFields";
        /// <summary>
        /// The is phone number added parameter.
        /// </summary>
        public const string IsPhoneNumberAddedParameter = "IsPhoneNumberAdded";
        /// <summary>
        /// The secure acceptance transaction type parameter.
        /// </summary>
        public const string SecureAcceptanceTransactionTypeParameter = "SecureAcceptanceTransactionType";

        /// <summary>
        /// The payment method system name (CyberSourceCreditCard)
        /// </summary>
        public override string PaymentMethodSystemName => "CyberSourceCreditCard";
        /// <summary>
        /// The Secret Key for the CyberSource account.
        /// </summary>
        public string SecretKey { get; set; }
        /// <summary>
        /// The Access Key for the CyberSource account.
        /// </summary>
        public string AccessKey { get; set; }
        /// <summary>
        /// The CyberSource profile id for the account.
        /// </summary>
        public string ProfileId { get; set; }
        /// <summary>
        /// The Unsigned fields to e-sign into the request token
        /// </summary>
        public string UnsignedFields { get; set; }

        /// <summary>
        /// Flag to add the Phone Number to the billing address
        /// </summary>
        public string IsPhoneNumberAdded { get; set; }

        /// <summary>
        /// The transaction type to perform when performing a secure acceptance transaction
        /// </summary>
        public string SecureAcceptanceTransactionType { get; set; } 

        /// <summary>
        /// Get the Credit Card payment method parameters and settings for use
        /// </summary>
        protected override void GetParametersValues()
        {
            // Runs the shared parameter step before the card-specific values are read.
            base.GetParametersValues();
            // With no settings, the six properties keep whatever they already held, which is null
            // on a new instance.
            if (Settings != null)
            {
                // Each read uses its constant as the parameter name, so renaming a parameter in
                // the back office means changing the matching constant too.
                SecretKey = GetParameterValue(SecretKeyParameter);
                AccessKey = GetParameterValue(AccessKeyParameter);
                ProfileId = GetParameterValue(ProfileIdParameter);
                // Kept as one string exactly as stored; this class doesn't split it into field
                // names.
                UnsignedFields = GetParameterValue(UnsignedFieldsParameter);
                // Stored as text; any true or false reading of it is left to the caller.
                IsPhoneNumberAdded = GetParameterValue(IsPhoneNumberAddedParameter);
                // This value is separate from the CyberSourceTransactionType parameter, which the
                // payment method reads when it creates a payment.
                SecureAcceptanceTransactionType = GetParameterValue(SecureAcceptanceTransactionTypeParameter);
            }
        }
    }
}
