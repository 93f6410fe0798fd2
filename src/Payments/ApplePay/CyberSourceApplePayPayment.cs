/*
 * Stores an Apple Pay payment for an order as a commerce meta-data object and adds five processor
 * fields to the base payment: the request id, decision data, device fingerprint, the Apple Pay
 * data and the chosen card type. The meta class is loaded once, kept in a static field and shared
 * by every instance. Both constructors fix the payment type and the implementation class name
 * after the base class has set up its state. Each field is read and written under a string key
 * equal to its property name, the same keys the JSON variant uses in its property bag.
 */
using EPiServer.ServiceLocation;
using Mediachase.Commerce.Orders;
using Mediachase.MetaDataPlus.Configurator;
using System;
using System.Runtime.Serialization;

namespace SELDAZO.EpiserverCyberSourceConnector.Core.Payments.ApplePay
{
    /// <summary>
    /// Defines a service for an Apple Pay payment.
    /// </summary>
    [ServiceConfiguration(typeof(ICyberSourceApplePayPayment))]
    [Serializable]
    public class CyberSourceApplePayPayment : Payment, ICyberSourceApplePayPayment
    {
        /// <summary>
        /// Name passed to MetaClass.Load to find the Apple Pay payment's meta class.
        /// </summary>
        private const string MetaClassName = "CyberSourceApplePayPayment";
        private static MetaClass _metaClass;

        /// <summary>
        /// Return the CyberSource Apple Pay payment meta class
        /// </summary>
        /// <returns>MetaClass</returns>
        public static MetaClass CyberSourceApplePaymentMetaClass
        {
            get
            {
                // Loaded on the first read and cached afterwards, so every constructor call reuses
                // one MetaClass.
                return _metaClass ?? (_metaClass = MetaClass.Load(OrderContext.MetaDataContext, MetaClassName));
            }
        }

        /// <summary>
        /// Create a new instance of the CyberSourceApplePayPayment
        /// </summary>
        public CyberSourceApplePayPayment() : base(CyberSourceApplePaymentMetaClass)
        {
            PaymentType = PaymentType.Other;
            // Records the runtime type's full name, or a subclass's name when a subclass is
            // created.
            ImplementationClass = GetType().AssemblyQualifiedName;
        }

        /// <summary>
        /// Create a new instance of the CyberSourceApplePayPayment
        /// </summary>
        /// <param name="info"></param>
        /// <param name="context"></param>
        protected CyberSourceApplePayPayment(SerializationInfo info, StreamingContext context) : base(info, context)
        {
            // Applied after the base class has restored the serialized state, so these two values
            // always come from this code.
            PaymentType = PaymentType.Other;
            ImplementationClass = GetType().AssemblyQualifiedName;
        }

        /// <summary>
        /// The CyberSource request id
        /// </summary>
        public string CyberSourceRequestId
        {
            get => GetString("CyberSourceRequestId");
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
        /// The Apple Pay encoded data
        /// </summary>
        public string CyberSourceApplePayData
        {
            get => GetString("CyberSourceApplePayData");
            // Kept as a single string under the property's own name; this class doesn't parse or
            // check it.
            set => this["CyberSourceApplePayData"] = value;
        }        
        
        /// <summary>
        /// The Selected Apple Pay Card Type
        /// </summary>
        public string CyberSourceApplePayCardType
        {
            get => GetString("CyberSourceApplePayCardType");
            // The key must match the getter's key and the key used by the serializable Apple Pay
            // payment, or the card type would be lost between the two types.
            set => this["CyberSourceApplePayCardType"] = value;
        }
    }
}
