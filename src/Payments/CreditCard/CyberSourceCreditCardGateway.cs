/*
 * Routes a card payment from the commerce payment pipeline to the card service and turns the
 * outcome into a pipeline result. The older entry point walks from the payment up to its order
 * group, calls the newer overload and copies back the message and the success flag. The newer
 * overload rejects a call with no current web request, no payment or a payment of another kind,
 * then hands card payments to ProcessCreditCardPayment. That method chooses the card service call
 * from the payment's TransactionType string and passes every service result through
 * PaymentUtilities.ProcessResult.
 */
using EPiServer.Commerce.Order;
using EPiServer.ServiceLocation;
using Mediachase.Commerce.Orders;
using Mediachase.Commerce.Plugins.Payment;
using SELDAZO.EpiserverCyberSourceConnector.Core.Services;
using System.Web;

namespace SELDAZO.EpiserverCyberSourceConnector.Core.Payments.CreditCard
{
    /// <summary>
    /// Represents CyberSourceCreditCard payment plugin
    /// </summary>
    public class CyberSourceCreditCardGateway : AbstractPaymentGateway, IPaymentPlugin
    {
        /// <summary>
        /// Resolved from the service locator on first use; each transaction type calls the same
        /// card service.
        /// </summary>
        private Injected<ICreditCardService> _creditCardService;

        /// <summary>
        /// Processes the CyberSource Credit Card payment method during checkout and returns true if the process
        /// succeeded and false otherwise.
        /// </summary>
        /// <param name="payment">Payment instance</param>
        /// <param name="message">Message text</param>
        /// <returns>True if process was successfull (mandatory)</returns>
        /// <remarks>Use plugin manager <code>PaymentManager.ProcessPayment()</code> to call this function</remarks>
        public override bool ProcessPayment(Mediachase.Commerce.Orders.Payment payment, ref string message)
        {
            // A payment's parent is its order form, and that form's parent is the order group.
            var orderGroup = payment.Parent.Parent;
            var processPaymentResult = ProcessPayment(orderGroup, payment);
            // The message is copied back whether or not the payment succeeded.
            message = processPaymentResult.Message;

            return processPaymentResult.IsSuccessful;
        }

        /// <summary>
        /// To add this method as per interface signature.
        /// </summary>
        /// <remarks>Other overloads of method are obsolete.</remarks>
        /// <param name="orderGroup">The order group.</param>
        /// <param name="payment">The payment.</param>
        /// <returns></returns>
        public PaymentProcessingResult ProcessPayment(IOrderGroup orderGroup, IPayment payment)
        {
            // Checked first, so a call outside a web request fails with this message key before
            // the payment is looked at.
            if (HttpContext.Current == null)
            {
                return PaymentProcessingResult.CreateUnsuccessfulResult("ProcessPaymentNullHttpContext");
            }

            if (payment == null)
            {
                return PaymentProcessingResult.CreateUnsuccessfulResult("PaymentNotSpecified");
            }

            if (payment is ICyberSourceCreditCardPayment cybersourceCreditCardPayment)
            {
                return ProcessCreditCardPayment(orderGroup, cybersourceCreditCardPayment);
            }

            // Any payment that is not of the card payment type ends here.
            return PaymentProcessingResult.CreateUnsuccessfulResult("Unsupported Payment Type");
        }

        private PaymentProcessingResult ProcessCreditCardPayment(IOrderGroup orderGroup,
            ICyberSourceCreditCardPayment payment)
        {
            // Plain string comparison, so it is case-sensitive. For example, "authorization"
            // matches no branch and falls through to the final result.
            if (payment.TransactionType == TransactionType.Authorization.ToString())
            {
                var result = _creditCardService.Service.Authorization(orderGroup, payment);
                return PaymentUtilities.ProcessResult(payment, result, orderGroup);
            }

            if (payment.TransactionType == TransactionType.Sale.ToString())
            {
                var result = _creditCardService.Service.Sale(orderGroup, payment);
                return PaymentUtilities.ProcessResult(payment, result, orderGroup);
            }

            if (payment.TransactionType == TransactionType.Capture.ToString())
            {
                var result = _creditCardService.Service.Capture(orderGroup, payment);
                return PaymentUtilities.ProcessResult(payment, result, orderGroup);
            }

            // A Credit transaction refunds the captured amount.
            if (payment.TransactionType == TransactionType.Credit.ToString())
            {
                var result = _creditCardService.Service.Credit(orderGroup, payment);
                return PaymentUtilities.ProcessResult(payment, result, orderGroup);
            }

            // Any other TransactionType value, including null, gets this unsuccessful result.
            return PaymentProcessingResult.CreateUnsuccessfulResult("Unsupported Transaction Type");
        }
    }
}
