/*
 * Registers Apple Pay as a checkout payment method and builds pending Apple Pay payments for an
 * order. The constructor asks the injected Apple Pay configuration for the payment method data. It
 * copies the id, name and description from the first row, or leaves them unset when there is none.
 * CreatePayment reuses that stored data: it reads the configured transaction type, asks the order
 * group factory for an Apple Pay payment and fills it in. ValidateData does no checks.
 */
using EPiServer.Commerce.Order;
using EPiServer.ServiceLocation;
using Mediachase.Commerce.Orders;
using SELDAZO.EpiserverCyberSourceConnector.Core.Payments;
using System.Linq;

namespace SELDAZO.EpiserverCyberSourceConnector.Core.Payments.ApplePay
{
    /// <summary>
    /// The Apple Pay payment method
    /// </summary>
    [ServiceConfiguration(typeof(IPaymentMethod))]
    public class CyberSourceApplePayPaymentMethod : PaymentMethodBase
    {
        /// <summary>
        /// The keyword that represents Apple Pay
        /// </summary>
        public const string Keyword = "CyberSourceApplePay";
        /// <summary>
        /// Resolved from the service locator on first read, which happens in the constructor.
        /// </summary>
        private Injected<IApplePayConfiguration> _applePayConfiguration;

        /// <summary>
        /// Gets the system keyword for CyberSource Apple Pay
        /// </summary>
        public override string SystemKeyword => Keyword;

        /// <summary>
        /// Create a new instance of the ApplePay payment method
        /// </summary>
        public CyberSourceApplePayPaymentMethod() : 
            base(ServiceLocator.Current.GetInstance<IOrderGroupFactory>())
        {
            PaymentMethodDto = _applePayConfiguration.Service.GetPaymentMethod();
            // A null DTO and an empty method table both leave PaymentMethod null.
            PaymentMethod = PaymentMethodDto?.PaymentMethod?.FirstOrDefault();
            
            if(PaymentMethod == null)
            {
                // Returns early, so PaymentMethodId, Name and Description keep their defaults when
                // no Apple Pay method is configured.
                return;
            }

            PaymentMethodId = PaymentMethod.PaymentMethodId;
            Name = PaymentMethod.Name;
            Description = PaymentMethod.Description;
        }

        /// <summary>
        /// Create a new payment object for the ApplePay payment method
        /// </summary>
        /// <param name="amount"></param>
        /// <param name="orderGroup"></param>
        /// <returns>IPayment</returns>
        public override IPayment CreatePayment(decimal amount, IOrderGroup orderGroup)
        {
            // Looked up in the DTO loaded by the constructor, not reloaded on each call.
            var transactionTypeParameter = ConfigurationHelper.GetParameterByName(PaymentMethodDto, "CyberSourceTransactionType");
            var payment = OrderGroupFactory.CreatePayment(orderGroup, typeof(ICyberSourceApplePayPayment));

            // A factory result of another payment type is returned without changes.
            if (payment is ICyberSourceApplePayPayment cybersourceApplePayPayment)
            {
                cybersourceApplePayPayment.PaymentMethodId = PaymentMethodId;
                cybersourceApplePayPayment.PaymentMethodName = PaymentMethod.Name;
                cybersourceApplePayPayment.Amount = amount;
                cybersourceApplePayPayment.Status = PaymentStatus.Pending.ToString();
                // Defaults to "Authorization" when the parameter is missing or has a null value.
                // For example, a configured "Capture" is copied through as "Capture".
                cybersourceApplePayPayment.TransactionType = transactionTypeParameter?.Value ?? TransactionType.Authorization.ToString();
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
            // Always accepts, so no cart data is checked before payment.
            return true;
        }
    }
}
