/*
 * Replaces Episerver's order group builder so that creating a payment of a concrete CyberSource
 * payment class is narrowed to that class's connector interface before the base builder runs. It
 * is registered as a singleton IOrderGroupBuilder and holds no state.
 */
using System;
using EPiServer.Commerce.Order;
using EPiServer.Commerce.Order.Internal;
using EPiServer.ServiceLocation;
using SELDAZO.EpiserverCyberSourceConnector.Core.Payments.CreditCard;

namespace SELDAZO.EpiserverCyberSourceConnector.Core.Payments
{
    [ServiceConfiguration(typeof(IOrderGroupBuilder), Lifecycle = ServiceInstanceScope.Singleton)]
    public class CyberSourceConnectorOrderGroupBuilder : OrderGroupBuilder, IOrderGroupBuilder
    {
        /// <summary>
        /// `new` hides the base method instead of overriding it. Because the class lists
        /// IOrderGroupBuilder again, calls made through that interface reach this version, while
        /// calls through an OrderGroupBuilder reference reach the base.
        /// </summary>
        public new IPayment CreatePayment(Type paymentType)
        {
            var newPaymentType = paymentType;

            // The checks run in this order and the first match wins. For example, a type
            // implementing ICyberSourceCreditCardPayment becomes
            // typeof(ICyberSourceCreditCardPayment). Types matching none pass through unchanged.
            if (typeof(ICyberSourceCreditCardPayment).IsAssignableFrom(paymentType))
            {
                newPaymentType = typeof(ICyberSourceCreditCardPayment);
            }
            else if (typeof(GooglePay.ICyberSourceGooglePayPayment).IsAssignableFrom(paymentType))
            {
                newPaymentType = typeof(GooglePay.ICyberSourceGooglePayPayment);
            }
            else if (typeof(ApplePay.ICyberSourceApplePayPayment).IsAssignableFrom(paymentType))
            {
                newPaymentType = typeof(ApplePay.ICyberSourceApplePayPayment);
            }
            else if (typeof(PayPal.ICyberSourcePayPalPayment).IsAssignableFrom(paymentType))
            {
                newPaymentType = typeof(PayPal.ICyberSourcePayPalPayment);
            }
            
            return base.CreatePayment(newPaymentType);
        }

        public int SortOrder
        {
            get { return 1000; }
        }
    }
}
