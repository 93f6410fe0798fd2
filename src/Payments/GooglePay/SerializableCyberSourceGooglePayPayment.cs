/*
 * Holds the same Google Pay processor fields as the meta-data payment, but in a plain Hashtable,
 * so the payment can be written to and read from JSON through PaymentConverter. The four
 * properties are marked JsonIgnore, so their values reach JSON only as entries of Properties,
 * keyed by property name. Every read and write goes through the private GetString and SetString
 * helpers. Those helpers rely on the constructor having created the bag.
 */
using Mediachase.Commerce.Orders;
using Newtonsoft.Json;
using System.Collections;

namespace SELDAZO.EpiserverCyberSourceConnector.Core.Payments.GooglePay
{
    /// <summary>
    /// Serializable version of CyberSourceGooglePayPayment
    /// </summary>
    [JsonConverter(typeof(PaymentConverter))]
    public class SerializableCyberSourceGooglePayPayment : EPiServer.Commerce.Order.Internal.SerializablePayment, ICyberSourceGooglePayPayment
    {

        /// <summary>
        /// Create a new instance of the SerializableCyberSourceGooglePayPayment
        /// </summary>
        public SerializableCyberSourceGooglePayPayment()
        {
            PaymentType = PaymentType.Other;
            ImplementationClass = GetType().AssemblyQualifiedName;
            // Creates the bag before any property is used; without it GetString and SetString
            // would fail on a null Properties.
            Properties = new Hashtable();
            // Starts with an empty billing address, so code reading BillingAddress finds an object
            // instead of null.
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
        /// The CyberSource Google Pay data
        /// </summary>
        [JsonIgnore]
        public string CyberSourceGooglePayData
        {
            get => GetString("CyberSourceGooglePayData");
            set => SetString("CyberSourceGooglePayData", value);
        }

        private string GetString(string name)
        {
            // An unset key reads as null, because the Hashtable indexer returns null for a missing
            // key.
            return Properties[name]?.ToString();
        }

        private void SetString(string name, string value)
        {
            // Hashtable.Add throws on a duplicate key, so an existing entry is overwritten
            // instead. For example, setting CyberSourceRequestId twice keeps only the second
            // value.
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
