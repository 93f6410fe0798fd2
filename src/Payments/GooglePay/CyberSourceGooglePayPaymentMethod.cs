/*
 * Registers Google Pay as a checkout payment method and builds pending Google Pay payments for an
 * order. The constructor asks the injected Google Pay configuration for the payment method data.
 * It copies the id, name and description from the first row and leaves them unset when there is no
 * row. CreatePayment reuses that stored data: it reads the configured transaction type, has the
 * order group factory build a payment of the Google Pay payment type, and fills in that payment.
 * ValidateData does no checks.
 */
using EPiServer.Commerce.Order;
using EPiServer.ServiceLocation;
using Mediachase.Commerce.Orders;
using SELDAZO.EpiserverCyberSourceConnector.Core.Payments;
using System.Linq;

namespace SELDAZO.EpiserverCyberSourceConnector.Core.Payments.GooglePay
{
    /// <summary>
    /// The Google Pay payment method
    /// </summary>
    [ServiceConfiguration(typeof(IPaymentMethod))]
    public class CyberSourceGooglePayPaymentMethod : PaymentMethodBase
    {
        /// <summary>
        /// The keyword that represents Google Pay
        /// </summary>
        public const string Keyword = "CyberSourceGooglePay";
        /// <summary>
        /// Resolved from the service locator when first read, which happens in the constructor.
        /// </summary>
        private Injected<IGooglePayConfiguration> _googlePayConfiguration;

        /// <summary>
        /// Gets the system keyword for CyberSource Google Pay
        /// </summary>
        public override string SystemKeyword => Keyword;

        /// <summary>
        /// Create a new instance of the GooglePay payment method
        /// </summary>
        public CyberSourceGooglePayPaymentMethod() : 
            base(ServiceLocator.Current.GetInstance<IOrderGroupFactory>())
        {
            // The null-conditional reads that follow cover both a null DTO and an empty method
            // table; either one leaves PaymentMethod null.
            PaymentMethodDto = _googlePayConfiguration.Service.GetPaymentMethod();
            PaymentMethod = PaymentMethodDto?.PaymentMethod?.FirstOrDefault();
            
            if(PaymentMethod == null)
            {
                // Returns early, so PaymentMethodId, Name and Description keep their defaults when
                // the back office has no Google Pay method.
                return;
            }

            PaymentMethodId = PaymentMethod.PaymentMethodId;
            Name = PaymentMethod.Name;
            Description = PaymentMethod.Description;
        }

        /// <summary>
        /// Create a new payment object for the GooglePay payment method
        /// </summary>
        /// <param name="amount"></param>
        /// <param name="orderGroup"></param>
        /// <returns>IPayment</returns>
        public override IPayment CreatePayment(decimal amount, IOrderGroup orderGroup)
        {
            // Looked up in the DTO loaded by the constructor; it is not reloaded on each call.
            var transactionTypeParameter = ConfigurationHelper.GetParameterByName(PaymentMethodDto, "CyberSourceTransactionType");
            var payment = OrderGroupFactory.CreatePayment(orderGroup, typeof(ICyberSourceGooglePayPayment));

            // A factory result that isn't a Google Pay payment is returned without changes.
            if (payment is ICyberSourceGooglePayPayment cybersourceGooglePayPayment)
            {
                cybersourceGooglePayPayment.PaymentMethodId = PaymentMethodId;
                cybersourceGooglePayPayment.PaymentMethodName = PaymentMethod.Name;
                cybersourceGooglePayPayment.Amount = amount;
                cybersourceGooglePayPayment.Status = PaymentStatus.Pending.ToString();
                // Falls back to Authorization when the parameter is missing or has a null value.
                // For example, with no CyberSourceTransactionType parameter the payment gets
                // "Authorization"; with the parameter set to "Sale" it gets "Sale".
                cybersourceGooglePayPayment.TransactionType = transactionTypeParameter?.Value ?? TransactionType.Authorization.ToString();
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
            // Always accepts, so no cart data such as a billing address is checked before payment.
            return true;
        }
    }
}
