/*
 * Stores a card payment for an order as a commerce meta-data object and adds four processor fields
 * to the base payment, including the token used for stored-card payments. The meta class is loaded
 * once, cached in a static field and shared by every instance. Both constructors fix the payment
 * type and the implementation class name after the base class has set up its state. Each field is
 * read and written under a string key equal to its property name, the same keys the JSON variant
 * keeps in its property bag.
 */
using EPiServer.ServiceLocation;
using Mediachase.Commerce.Orders;
using Mediachase.MetaDataPlus.Configurator;
using System;
using System.Runtime.Serialization;

namespace SELDAZO.EpiserverCyberSourceConnector.Core.Payments.CreditCard
{
    /// <summary>
    /// Defines a service for a credit card payment.
    /// </summary>
    [ServiceConfiguration(typeof(ICyberSourceCreditCardPayment))]
    [Serializable]
    public class CyberSourceCreditCardPayment : Payment, ICyberSourceCreditCardPayment
    {
        /// <summary>
        /// Name passed to MetaClass.Load to find the card payment's meta class.
        /// </summary>
        private const string MetaClassName = "CyberSourceCreditCardPayment";
        private static MetaClass _metaClass;

        /// <summary>
        /// Return the CyberSource Credit Card payment meta class
        /// </summary>
        /// <returns>MetaClass</returns>
        public static MetaClass CyberSourceCreditCardPaymentMetaClass
        {
            get
            {
                // Loads on the first read and reuses the cached result afterwards, so every
                // constructor call shares one MetaClass.
                return _metaClass ?? (_metaClass = MetaClass.Load(OrderContext.MetaDataContext, MetaClassName));
            }
        }

        /// <summary>
        /// Create a new instance of the CyberSourceCreditCardPayment
        /// </summary>
        public CyberSourceCreditCardPayment() : base(CyberSourceCreditCardPaymentMetaClass)
        {
            PaymentType = PaymentType.Other;
            // Records the runtime type's full name, or a subclass's name when a subclass is
            // created.
            ImplementationClass = GetType().AssemblyQualifiedName;
        }

        /// <summary>
        /// Create a new instance of the CyberSourceCreditCardPayment
        /// </summary>
        /// <param name="info"></param>
        /// <param name="context"></param>
        protected CyberSourceCreditCardPayment(SerializationInfo info, StreamingContext context) : base(info, context)
        {
            // Set after the base constructor has restored the serialized state, so the stream
            // never decides these two values.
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
        /// The CyberSource subscription id for tokenization
        /// </summary>
        public string CyberSourceToken
        {
            get => GetString("CyberSourceToken");
            // Uses the same key as the serializable card payment, so a token set on either type is
            // found under CyberSourceToken.
            set => this["CyberSourceToken"] = value;
        }
    }
}
