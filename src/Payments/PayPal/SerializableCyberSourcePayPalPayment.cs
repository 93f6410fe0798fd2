/*
 * PayPal payment used in serialized carts; the connector's cart builder creates it. It holds the
 * same connector values as the stored PayPal payment, under the same key names, in its Properties
 * hashtable. Each property is marked JsonIgnore and reads or writes that hashtable, and
 * PaymentConverter handles its JSON form.
 */
using EPiServer.Commerce.Order;
using EPiServer.Commerce.Order.Internal;
using Mediachase.Commerce.Orders;
using Newtonsoft.Json;

namespace SELDAZO.EpiserverCyberSourceConnector.Core.Payments.PayPal
{
    [JsonConverter(typeof(PaymentConverter))]
    public class SerializableCyberSourcePayPalPayment : SerializablePayment, ICyberSourcePayPalPayment
    {
        public SerializableCyberSourcePayPalPayment()
        {
            PaymentType = PaymentType.Other;
            ImplementationClass = GetType().AssemblyQualifiedName;
            // Created here because GetString and SetString index Properties directly; left null,
            // every property access would throw.
            Properties = new System.Collections.Hashtable();
            BillingAddress = new SerializableOrderAddress();
        }

        [JsonIgnore]
        public string CyberSourceRequestId
        {
            get => GetString("CyberSourceRequestId");
            set => SetString("CyberSourceRequestId", value);
        }

        [JsonIgnore]
        public string DecisionManagerInformation
        {
            get => GetString("DecisionManagerInformation");
            set => SetString("DecisionManagerInformation", value);
        }

        [JsonIgnore]
        public string CyberSourceDeviceFingerprintId
        {
            get => GetString("CyberSourceDeviceFingerprintId");
            set => SetString("CyberSourceDeviceFingerprintId", value);
        }

        [JsonIgnore]
        public string CyberSourcePayPalPayerId
        {
            get => GetString("CyberSourcePayPalPayerId");
            set => SetString("CyberSourcePayPalPayerId", value);
        }

        [JsonIgnore]
        public string CyberSourcePayPalSuccessUrl
        {
            get => GetString("CyberSourcePayPalSuccessUrl");
            set => SetString("CyberSourcePayPalSuccessUrl", value);
        }

        [JsonIgnore]
        public string CyberSourcePayPalCancelUrl
        {
            get => GetString("CyberSourcePayPalCancelUrl");
            set => SetString("CyberSourcePayPalCancelUrl", value);
        }

        private string GetString(string name)
        {
            // A missing key gives null; any other value comes back through ToString.
            return Properties[name]?.ToString();
        }

        private void SetString(string name, string value)
        {
            // An existing key is overwritten because Hashtable.Add throws on a duplicate key. A
            // null value is stored as an entry, and reading it back gives null.
            if (Properties.ContainsKey(name))
                Properties[name] = value;
            else
                Properties.Add(name, value);
        }
    }
}
