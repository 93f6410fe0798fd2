/*
 * Replaces the platform's serializable cart builder with a singleton, so that carts kept in
 * serialized form get connector payment objects. CreatePayment tests the requested type against
 * the four connector payment interfaces in turn. It returns the matching serializable payment and
 * hands every other type to the base builder.
 */
using EPiServer.Commerce.Order;
using EPiServer.Commerce.Order.Internal;
using EPiServer.ServiceLocation;
using SELDAZO.EpiserverCyberSourceConnector.Core.Payments.ApplePay;
using SELDAZO.EpiserverCyberSourceConnector.Core.Payments.CreditCard;
using SELDAZO.EpiserverCyberSourceConnector.Core.Payments.GooglePay;
using SELDAZO.EpiserverCyberSourceConnector.Core.Payments.PayPal;
using System;

namespace SELDAZO.EpiserverCyberSourceConnector.Core.Payments
{
    [ServiceConfiguration(typeof(IOrderGroupBuilder), Lifecycle = ServiceInstanceScope.Singleton)]
    public class CyberSourceConnectorSerializableCartBuilder : SerializableCartBuilder, IOrderGroupBuilder
    {
        /// <summary>
        /// Declared with new, so this method is reached through the IOrderGroupBuilder interface
        /// that the class re-implements. A call through a SerializableCartBuilder reference gets
        /// the base method instead.
        /// </summary>
        public new IPayment CreatePayment(Type paymentType)
        {
            if (typeof(ICyberSourceCreditCardPayment).IsAssignableFrom(paymentType))
                return new SerializableCyberSourceCreditCardPayment();

            if (typeof(ICyberSourceGooglePayPayment).IsAssignableFrom(paymentType))
                return new SerializableCyberSourceGooglePayPayment();

            if (typeof(ICyberSourceApplePayPayment).IsAssignableFrom(paymentType))
                return new SerializableCyberSourceApplePayPayment();

            if (typeof(ICyberSourcePayPalPayment).IsAssignableFrom(paymentType))
                return new SerializableCyberSourcePayPalPayment();

            return base.CreatePayment(paymentType);
        }

        /// <summary>
        /// Sort value this builder reports through IOrderGroupBuilder.
        /// </summary>
        public int SortOrder => 1000;
    }
}
