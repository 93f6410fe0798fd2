/*
 * Holds the five Apple Pay processor fields in a plain Hashtable so the payment can be written to
 * and read from JSON through PaymentConverter. The properties are marked JsonIgnore, so their
 * values appear in JSON only as entries of Properties under their property names. Every read and
 * write goes through the private GetString and SetString helpers. Those helpers rely on the
 * constructor having created the Hashtable.
 */
using Mediachase.Commerce.Orders;
using Newtonsoft.Json;
using System.Collections;

namespace SELDAZO.EpiserverCyberSourceConnector.Core.Payments.ApplePay
{
    /// <summary>
    /// Serializable version of CyberSourceApplePayPayment
    /// </summary>
    [JsonConverter(typeof(PaymentConverter))]
    public class SerializableCyberSourceApplePayPayment : EPiServer.Commerce.Order.Internal.SerializablePayment, ICyberSourceApplePayPayment
    {

        /// <summary>
        /// Create a new instance of the SerializableCyberSourceApplePayPayment
        /// </summary>
        public SerializableCyberSourceApplePayPayment()
        {
            PaymentType = PaymentType.Other;
            ImplementationClass = GetType().AssemblyQualifiedName;
            // Created before any property is used; a null bag would make both helpers fail.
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
        /// The Apple Pay encoded data
        /// </summary>
        [JsonIgnore]
        public string CyberSourceApplePayData
        {
            get => GetString("CyberSourceApplePayData");
            set => SetString("CyberSourceApplePayData", value);
        }

        /// <summary>
        /// The Selected Apple Pay Card Type
        /// </summary>
        [JsonIgnore]
        public string CyberSourceApplePayCardType
        {
            get => GetString("CyberSourceApplePayCardType");
            set => SetString("CyberSourceApplePayCardType", value);
        }

        private string GetString(string name)
        {
            // Returns null for a key that was never set, because the Hashtable indexer gives null
            // for a missing key.
            return Properties[name]?.ToString();
        }

        private void SetString(string name, string value)
        {
            // Checked first because Hashtable.Add throws on a duplicate key. For example, choosing
            // a second card type replaces the stored CyberSourceApplePayCardType.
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
