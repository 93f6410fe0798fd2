/*
 * Registers card payment as a checkout payment method and builds pending card payments for an
 * order. The constructor creates its own CreditCardConfiguration instead of an injected one. From
 * it, the constructor takes the payment method data and copies the id, name and description of the
 * first row, leaving them unset when there is none. CreatePayment reuses that data: it reads the
 * configured transaction type, asks the order group factory for a card payment and fills it in.
 * The TransactionType it sets later decides which service call the card gateway makes.
 * ValidateData does no checks.
 */
using EPiServer.Commerce.Order;
using EPiServer.ServiceLocation;
using Mediachase.Commerce.Orders;
using SELDAZO.EpiserverCyberSourceConnector.Core.Payments;
using System.Linq;

namespace SELDAZO.EpiserverCyberSourceConnector.Core.Payments.CreditCard
{
    /// <summary>
    /// The CyberSource Credit Card payment method
    /// </summary>
    [ServiceConfiguration(typeof(IPaymentMethod))]
    public class CyberSourceCreditCardPaymentMethod : PaymentMethodBase
    {
        /// <summary>
        /// The keyword that represents CyberSource Credit Card
        /// </summary>
        public const string Keyword = "CyberSourceCreditCard";           

        /// <summary>
        /// Gets the system keyword for CyberSource Credit Card
        /// </summary>
        public override string SystemKeyword => Keyword;

        /// <summary>
        /// Create a new instance of the CyberSourceCreditCard payment method
        /// </summary>
        public CyberSourceCreditCardPaymentMethod() : 
            base(ServiceLocator.Current.GetInstance<IOrderGroupFactory>())
        {
            // A new instance is built on each construction, so settings are read through this
            // concrete class, not through an injected service.
            var creditCardConfiguration = new CreditCardConfiguration();
            PaymentMethodDto = creditCardConfiguration.GetPaymentMethod();
            // Either a null DTO or an empty method table leaves PaymentMethod null.
            PaymentMethod = PaymentMethodDto?.PaymentMethod?.FirstOrDefault();
            
            if(PaymentMethod == null)
            {
                // Returns early and leaves PaymentMethodId, Name and Description at their defaults
                // when no card method is configured.
                return;
            }

            PaymentMethodId = PaymentMethod.PaymentMethodId;
            Name = PaymentMethod.Name;
            Description = PaymentMethod.Description;
        }

        /// <summary>
        /// Create a new payment object for the CyberSourceCreditCard payment method
        /// </summary>
        /// <param name="amount"></param>
        /// <param name="orderGroup"></param>
        /// <returns>IPayment</returns>
        public override IPayment CreatePayment(decimal amount, IOrderGroup orderGroup)
        {
            // Looked up in the DTO loaded by the constructor, not reloaded on each call.
            var transactionTypeParameter = ConfigurationHelper.GetParameterByName(PaymentMethodDto, "CyberSourceTransactionType");
            var payment = OrderGroupFactory.CreatePayment(orderGroup, typeof(ICyberSourceCreditCardPayment));

            // A factory result of another payment type is returned without changes.
            if(payment is ICyberSourceCreditCardPayment cybersourceCreditCardPayment)
            {
                cybersourceCreditCardPayment.PaymentMethodId = PaymentMethodId;
                cybersourceCreditCardPayment.PaymentMethodName = PaymentMethod.Name;
                cybersourceCreditCardPayment.Amount = amount;
                cybersourceCreditCardPayment.Status = PaymentStatus.Pending.ToString();
                // Defaults to "Authorization" when the parameter is missing or null. The gateway
                // matches this string exactly, so a configured value of "Sale" leads to a sale and
                // "sale" leads to no branch.
                cybersourceCreditCardPayment.TransactionType = transactionTypeParameter?.Value ?? TransactionType.Authorization.ToString();
            }

            return payment;
        }

        /// <summary>
        /// Not currently doing anything here because we don't actually have a shipping page in our sample, normally you would check cart here 
        /// to make sure it has a billing address and such.
        /// </summary>
        /// <returns></returns>
        public override bool ValidateData()
        {
            // Always accepts, so the cart isn't checked before payment.
            return true;
        }
    }
}
