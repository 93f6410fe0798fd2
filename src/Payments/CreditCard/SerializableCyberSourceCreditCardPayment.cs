/*
 * Holds the card processor fields, including the stored-card token, in a plain Hashtable so the
 * payment can be written to and read from JSON through PaymentConverter. The four properties are
 * marked JsonIgnore, so their values reach JSON only as entries of Properties under their property
 * names. Every read and write goes through the private GetString and SetString helpers. Those
 * helpers depend on the constructor having created the bag.
 */
using Mediachase.Commerce.Orders;
using Newtonsoft.Json;
using System.Collections;

namespace SELDAZO.EpiserverCyberSourceConnector.Core.Payments.CreditCard
{
    /// <summary>
    /// Serializable version of CyberSourceCreditCardPayment
    /// </summary>
    [JsonConverter(typeof(PaymentConverter))]
    public class SerializableCyberSourceCreditCardPayment : EPiServer.Commerce.Order.Internal.SerializablePayment, ICyberSourceCreditCardPayment
    {

        /// <summary>
        /// Create a new instance of the SerializableCyberSourceCreditCardPayment
        /// </summary>
        public SerializableCyberSourceCreditCardPayment()
        {
            PaymentType = PaymentType.Other;
            ImplementationClass = GetType().AssemblyQualifiedName;
            // Created here so the helpers never work on a null bag.
            Properties = new Hashtable();
            // Starts with an empty billing address instead of null.
            BillingAddress = new EPiServer.Commerce.Order.Internal.SerializableOrderAddress();
        }

        /// <summary>
        /// The CyberSource request id
        /// </summary>
        [JsonIgnore]
        public string CyberSourceRequestId
        {
            get => GetString("CyberSourceRequestId");
            set => SetString("CyberSourceRequestId", value);
        }

        /// <summary>
        /// The CyberSource Decision Manager Information
        /// </summary>
        [JsonIgnore]
        public string DecisionManagerInformation
        {
            get => GetString("DecisionManagerInformation");
            set => SetString("DecisionManagerInformation", value);
        }
        /// <summary>
        /// The CyberSource device fingerprint id
        /// </summary>
        [JsonIgnore]
        public string CyberSourceDeviceFingerprintId
        {
            get => GetString("CyberSourceDeviceFingerprintId");
            set => SetString("CyberSourceDeviceFingerprintId", value);
        }

        /// <summary>
        /// The CyberSource Token (for subscription/customer storage)
        /// </summary>
        [JsonIgnore]
        public string CyberSourceToken
        {
            get => GetString("CyberSourceToken");
            set => SetString("CyberSourceToken", value);
        }

        private string GetString(string name)
        {
            // A missing key reads as null, because the Hashtable indexer returns null when the key
            // is absent.
            return Properties[name]?.ToString();
        }

        private void SetString(string name, string value)
        {
            // Checked first because Hashtable.Add throws on an existing key. For example, a second
            // CyberSourceToken write replaces the first value.
            if(Properties.ContainsKey(name))
            {
                Properties[name] = value;
            }
            else
            {
                Properties.Add(name, value);
            }
        }
    }
}
