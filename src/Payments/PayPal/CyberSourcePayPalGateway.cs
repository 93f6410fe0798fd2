/*
 * Processes PayPal payments for the commerce payment pipeline. The Mediachase overload delegates
 * to the IOrderGroup overload, which rejects calls with no HTTP context, a null payment or a
 * non-PayPal payment. The payment's transaction type selects the step. Other starts a PayPal
 * session, and on success switches the type to the configured one, so a later run of the same
 * payment performs that step. Authorization, Sale, Capture and Credit call the matching service
 * operation. Every response passes through PaymentUtilities.ProcessResult.
 */
using EPiServer.Commerce.Order;
using EPiServer.ServiceLocation;
using SELDAZO.EpiserverCyberSourceConnector.Core.Services;
using Mediachase.Commerce.Orders;
using Mediachase.Commerce.Plugins.Payment;
using System.Web;

namespace SELDAZO.EpiserverCyberSourceConnector.Core.Payments.PayPal
{
    public class CyberSourcePayPalGateway : AbstractPaymentGateway, IPaymentPlugin
    {
        private Injected<IPayPalService> _payPalService;
        private Injected<IPayPalConfiguration> _payPalConfiguration;
        private Injected<IPayPalUrlProvider> _payPalUrlProvider;

        public override bool ProcessPayment(Mediachase.Commerce.Orders.Payment payment, ref string message)
        {
            // Two parent steps up from the payment reach the order group that is passed on.
            var orderGroup = payment.Parent.Parent;

            var result = ProcessPayment(orderGroup, payment);
            message = result.Message;
            return result.IsSuccessful;
        }

        public PaymentProcessingResult ProcessPayment(IOrderGroup orderGroup, IPayment payment)
        {
            if (HttpContext.Current == null)
                return PaymentProcessingResult.CreateUnsuccessfulResult("ProcessPaymentNullHttpContext");

            if (payment == null)
                return PaymentProcessingResult.CreateUnsuccessfulResult("PaymentNotSpecified");

            if (payment is ICyberSourcePayPalPayment cyberSourcePayment)
                return ProcessPayPalPayment(orderGroup, cyberSourcePayment);

            return PaymentProcessingResult.CreateUnsuccessfulResult("Unsupported Payment Type");
        }

        private PaymentProcessingResult ProcessPayPalPayment(IOrderGroup orderGroup, ICyberSourcePayPalPayment payment)
        {
            // Other is the type that CyberSourcePayPalPaymentMethod.CreatePayment gives a new
            // payment, so every new PayPal payment starts here.
            if (payment.TransactionType == TransactionType.Other.ToString())
            {
                // Both URLs are set on the payment before Sessions is called; only the cancel URL
                // gets the language segment.
                payment.CyberSourcePayPalSuccessUrl =
                    _payPalUrlProvider.Service.GetAbsoluteUrl(_payPalConfiguration.Service.SuccessUrl, false);
                payment.CyberSourcePayPalCancelUrl =
                    _payPalUrlProvider.Service.GetAbsoluteUrl(_payPalConfiguration.Service.CancelUrl, true);

                var response = _payPalService.Service.Sessions(orderGroup, payment);

                if (response.IsSuccess)
                {
                    // The type changes only on success; a failed session leaves it at Other, so
                    // the next run repeats the session step.
                    payment.TransactionType = _payPalConfiguration.Service.CyberSourceTransactionType;
                }

                // The session reply's merchant URL becomes the result's return URL; it is null
                // when the reply is missing.
                return PaymentUtilities.ProcessResult(payment, response, orderGroup, response.ApSessionsReply?.merchantURL);
            }

            if (payment.TransactionType == TransactionType.Authorization.ToString())
            {
                var response = _payPalService.Service.Authorization(orderGroup, payment);
                return PaymentUtilities.ProcessResult(payment, response, orderGroup);
            }

            if (payment.TransactionType == TransactionType.Sale.ToString())
            {
                var response = _payPalService.Service.Sale(orderGroup, payment);
                return PaymentUtilities.ProcessResult(payment, response, orderGroup);
            }

            if (payment.TransactionType == TransactionType.Capture.ToString())
            {
                var response = _payPalService.Service.Capture(orderGroup, payment);
                return PaymentUtilities.ProcessResult(payment, response, orderGroup);
            }

            if (payment.TransactionType == TransactionType.Credit.ToString())
            {
                var response = _payPalService.Service.Refund(orderGroup, payment);
                return PaymentUtilities.ProcessResult(payment, response, orderGroup);
            }

            // Any other type, such as Void, fails without calling the service.
            return PaymentProcessingResult.CreateUnsuccessfulResult("Unsupported Transaction Type");
        }
    }
}
