/*
 * Stores a Google Pay payment for an order as a commerce meta-data object and adds four processor
 * fields to the base payment. The meta class is loaded once, kept in a static field and shared by
 * every instance, and the normal constructor passes it to the base class. The deserializing
 * constructor instead hands the serialized state to the base class. Each processor field is kept
 * in the payment's own field storage under a string key equal to its property name, the same keys
 * the JSON variant uses in its property bag, so both types carry the same data under the same
 * names.
 */
using EPiServer.ServiceLocation;
using Mediachase.Commerce.Orders;
using Mediachase.MetaDataPlus.Configurator;
using System;
using System.Runtime.Serialization;

namespace SELDAZO.EpiserverCyberSourceConnector.Core.Payments.GooglePay
{
    /// <summary>
    /// Defines a service for a Google Pay payment.
    /// </summary>
    [ServiceConfiguration(typeof(ICyberSourceGooglePayPayment))]
    [Serializable]
    public class CyberSourceGooglePayPayment : Payment, ICyberSourceGooglePayPayment
    {
        /// <summary>
        /// Name passed to MetaClass.Load; it keeps this payment's meta class apart from the card
        /// and Apple Pay ones.
        /// </summary>
        private const string MetaClassName = "CyberSourceGooglePayPayment";
        private static MetaClass _metaClass;

        /// <summary>
        /// Return the CyberSource Google Pay payment meta class
        /// </summary>
        /// <returns>MetaClass</returns>
        public static MetaClass CyberSourceGooglePayPaymentMetaClass
        {
            get
            {
                // The first read loads the meta class and later reads return the cached one, so
                // every constructor call reuses a single MetaClass.
                return _metaClass ?? (_metaClass = MetaClass.Load(OrderContext.MetaDataContext, MetaClassName));
            }
        }

        /// <summary>
        /// Create a new instance of the CyberSourceGooglePayPayment
        /// </summary>
        public CyberSourceGooglePayPayment() : base(CyberSourceGooglePayPaymentMetaClass)
        {
            PaymentType = PaymentType.Other;
            // Records the runtime type's full name; GetType() gives a subclass's name if a
            // subclass is created.
            ImplementationClass = GetType().AssemblyQualifiedName;
        }

        /// <summary>
        /// Create a new instance of the CyberSourceGooglePayPayment
        /// </summary>
        /// <param name="info"></param>
        /// <param name="context"></param>
        protected CyberSourceGooglePayPayment(SerializationInfo info, StreamingContext context) : base(info, context)
        {
            // Runs after the base constructor has restored the serialized state, so these two
            // values come from this code, not from the stream.
            PaymentType = PaymentType.Other;
            ImplementationClass = GetType().AssemblyQualifiedName;
        }

        /// <summary>
        /// The CyberSource request id
        /// </summary>
        public string CyberSourceRequestId
        {
            get => GetString("CyberSourceRequestId");
            // The setter key must match the getter key exactly, or the property would write one
            // field and read another.
            set => this["CyberSourceRequestId"] = value;
        }

        /// <summary>
        /// The CyberSource Decision Manager Information
        /// </summary>
        public string DecisionManagerInformation
        {
            get => GetString("DecisionManagerInformation");
            set => this["DecisionManagerInformation"] = value;
        }

        /// <summary>
        /// The CyberSource device fingerprint id
        /// </summary>
        public string CyberSourceDeviceFingerprintId
        {
            get => GetString("CyberSourceDeviceFingerprintId");
            set => this["CyberSourceDeviceFingerprintId"] = value;
        }

        /// <summary>
        /// The CyberSource Google Pay data
        /// </summary>
        public string CyberSourceGooglePayData
        {
            get => GetString("CyberSourceGooglePayData");
            set => this["CyberSourceGooglePayData"] = value;
        }
    }
}
