/*
 * Stored PayPal payment for the commerce order system, backed by the CyberSourcePayPalPayment meta
 * class. Each connector property reads and writes a meta field of the same name through the
 * payment's field indexer, so those fields must exist on that meta class. Both constructors mark
 * the payment as type Other and record this class's assembly-qualified name as its implementation
 * class. The serialization constructor does so after the base has restored its state.
 */
using Mediachase.Commerce.Orders;
using Mediachase.MetaDataPlus.Configurator;
using System;
using System.Runtime.Serialization;
using EPiServer.ServiceLocation;

namespace SELDAZO.EpiserverCyberSourceConnector.Core.Payments.PayPal
{
    [Serializable]
    [ServiceConfiguration(typeof(ICyberSourcePayPalPayment))]
    public class CyberSourcePayPalPayment : Payment, ICyberSourcePayPalPayment
    {
        private const string MetaClassName = "CyberSourcePayPalPayment";
        /// <summary>
        /// Cached after the first load and shared by all instances; a null load result is not kept,
        /// so the next access tries again.
        /// </summary>
        private static MetaClass _metaClass;

        public static MetaClass CyberSourcePayPalPaymentMetaClass
        {
            get { return _metaClass ?? (_metaClass = MetaClass.Load(OrderContext.MetaDataContext, MetaClassName)); }
        }

        public CyberSourcePayPalPayment() : base(CyberSourcePayPalPaymentMetaClass)
        {
            PaymentType = PaymentType.Other;
            ImplementationClass = GetType().AssemblyQualifiedName;
        }

        /// <summary>
        /// Runtime serialization constructor; it must set the same type and implementation class as
        /// the public one.
        /// </summary>
        protected CyberSourcePayPalPayment(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
            PaymentType = PaymentType.Other;
            ImplementationClass = GetType().AssemblyQualifiedName;
        }

        public string CyberSourceRequestId
        {
            get { return GetString("CyberSourceRequestId"); }
            set { this["CyberSourceRequestId"] = value; }
        }

        public string DecisionManagerInformation
        {
            get { return GetString("DecisionManagerInformation"); }
            set { this["DecisionManagerInformation"] = value; }
        }

        public string CyberSourceDeviceFingerprintId
        {
            get { return GetString("CyberSourceDeviceFingerprintId"); }
            set { this["CyberSourceDeviceFingerprintId"] = value; }
        }

        public string CyberSourcePayPalPayerId
        {
            get { return GetString("CyberSourcePayPalPayerId"); }
            set { this["CyberSourcePayPalPayerId"] = value; }
        }

        public string CyberSourcePayPalSuccessUrl
        {
            get { return GetString("CyberSourcePayPalSuccessUrl"); }
            set { this["CyberSourcePayPalSuccessUrl"] = value; }
        }

        public string CyberSourcePayPalCancelUrl
        {
            get { return GetString("CyberSourcePayPalCancelUrl"); }
            set { this["CyberSourcePayPalCancelUrl"] = value; }
        }
    }
}
