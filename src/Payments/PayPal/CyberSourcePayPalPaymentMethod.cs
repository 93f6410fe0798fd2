/*
 * Checkout payment method for PayPal, registered as an IPaymentMethod. Its constructor loads the
 * method's data through the PayPal configuration and copies the id, name and description from the
 * first row; with no row, they stay unset. CreatePayment produces a pending payment of transaction
 * type Other, which the PayPal gateway treats as the start of a session.
 */
using EPiServer.Commerce.Order;
using EPiServer.ServiceLocation;
using Mediachase.Commerce.Orders;
using System.Linq;

namespace SELDAZO.EpiserverCyberSourceConnector.Core.Payments.PayPal
{
    [ServiceConfiguration(typeof(IPaymentMethod))]
    public class CyberSourcePayPalPaymentMethod : PaymentMethodBase
    {
        /// <summary>
        /// PayPalConfiguration also uses this value as the system name it looks the method up by.
        /// </summary>
        public const string Keyword = "CyberSourcePayPal";

        private Injected<IPayPalConfiguration> _payPalConfiguration;

        public override string SystemKeyword => Keyword;

        public CyberSourcePayPalPaymentMethod() : base(ServiceLocator.Current.GetInstance<IOrderGroupFactory>())
        {
            PaymentMethodDto = _payPalConfiguration.Service.GetPaymentMethod();
            // Null-conditional access lets a missing method leave the properties at their defaults
            // instead of throwing.
            PaymentMethod = PaymentMethodDto?.PaymentMethod?.FirstOrDefault();
            if (PaymentMethod == null)
                return;

            PaymentMethodId = PaymentMethod.PaymentMethodId;
            Name = PaymentMethod.Name;
            Description = PaymentMethod.Description;
        }

        public override IPayment CreatePayment(decimal amount, IOrderGroup orderGroup)
        {
            var transactionType = TransactionType.Other.ToString();

            // The factory is asked for the PayPal interface; for serialized carts the connector's
            // cart builder answers with SerializableCyberSourcePayPalPayment.
            var payment = OrderGroupFactory.CreatePayment(orderGroup, typeof(ICyberSourcePayPalPayment));
            if (payment is ICyberSourcePayPalPayment cyberSourcePayment)
            {
                cyberSourcePayment.PaymentMethodId = PaymentMethodId;
                // Reads PaymentMethod.Name, so the constructor must have found a method row.
                cyberSourcePayment.PaymentMethodName = PaymentMethod.Name;
                cyberSourcePayment.Amount = amount;
                cyberSourcePayment.Status = PaymentStatus.Pending.ToString();
                cyberSourcePayment.TransactionType = transactionType;
            }
            return payment;
        }

        public override bool ValidateData()
        {
            // There is no method-specific data to check, so validation always passes.
            return true;
        }
    }
}
