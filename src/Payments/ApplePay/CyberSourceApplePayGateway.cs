/*
 * Sends an Apple Pay order payment to the processor and reports the outcome. The legacy
 * ProcessPayment overload climbs from the payment to its order group and hands off to the
 * IOrderGroup overload. That overload checks for a live web request and a payment, and accepts
 * only ICyberSourceApplePayPayment. It then picks one IApplePayService call from the payment's
 * TransactionType string. Each service response goes to PaymentUtilities.ProcessResult with the
 * payment and order group, and that result supplies the message and the success flag.
 */
using System.Web;
using EPiServer.Commerce.Order;
using EPiServer.ServiceLocation;
using SELDAZO.EpiserverCyberSourceConnector.Core.Models;
using SELDAZO.EpiserverCyberSourceConnector.Core.Services;
using Mediachase.Commerce.Plugins.Payment;

namespace SELDAZO.EpiserverCyberSourceConnector.Core.Payments.ApplePay
{
    public class CyberSourceApplePayGateway : AbstractPaymentGateway, IPaymentPlugin
    {
        /// <summary>
        /// Resolved through the service locator when Service is read, so the gateway needs no
        /// constructor arguments.
        /// </summary>
        private readonly Injected<IApplePayService> _applePayService;

        public override bool ProcessPayment(Mediachase.Commerce.Orders.Payment payment, ref string message)
        {
            // Payment.Parent is the order form and its Parent is the order group, so the payment
            // must already be attached to both or this line throws before any check runs.
            var orderGroup = payment.Parent.Parent;

            // The Apple Pay branch is only reached when the concrete payment class also implements
            // ICyberSourceApplePayPayment.
            var result = ProcessPayment(orderGroup, payment);
            message = result.Message;
            return result.IsSuccessful;
        }

        public PaymentProcessingResult ProcessPayment(IOrderGroup orderGroup, IPayment payment)
        {
            // This check runs before the null payment check, so a call outside a web request
            // returns this message even when the payment is null.
            if (HttpContext.Current == null)
            {
                return PaymentProcessingResult.CreateUnsuccessfulResult("ProcessPaymentNullHttpContext");
            }

            if (payment == null)
            {
                return PaymentProcessingResult.CreateUnsuccessfulResult("PaymentNotSpecified");
            }

            if (payment is ICyberSourceApplePayPayment cyberSourceApplePayPayment)
            {
                return ProcessApplePayPayment(orderGroup, cyberSourceApplePayPayment);
            }

            return PaymentProcessingResult.CreateUnsuccessfulResult("Unsupported Payment Type");
        }

        private PaymentProcessingResult ProcessApplePayPayment(IOrderGroup orderGroup,
            ICyberSourceApplePayPayment payment)
        {
            // TransactionType is compared by exact, case-sensitive string against the enum names,
            // for example "Authorization" or "Sale".
            if (payment.TransactionType == Mediachase.Commerce.Orders.TransactionType.Authorization.ToString())
            {
                var response = _applePayService.Service.Authorization(orderGroup, payment);

                return PaymentUtilities.ProcessResult<AuthorizationResponse>(payment, response, orderGroup: orderGroup);
            }

            if (payment.TransactionType == Mediachase.Commerce.Orders.TransactionType.Sale.ToString())
            {
                var response = _applePayService.Service.Sale(orderGroup, payment);

                return PaymentUtilities.ProcessResult<SaleResponse>(payment, response, orderGroup: orderGroup);
            }

            if (payment.TransactionType == Mediachase.Commerce.Orders.TransactionType.Capture.ToString())
            {
                var response = _applePayService.Service.Capture(orderGroup, payment);

                return PaymentUtilities.ProcessResult<CaptureResponse>(payment, response, orderGroup: orderGroup);
            }

            // A Void transaction is sent as an authorization reversal, not to the service's Void
            // method.
            if (payment.TransactionType == Mediachase.Commerce.Orders.TransactionType.Void.ToString())
            {
                var response = _applePayService.Service.AuthorizationReversal(orderGroup, payment);

                return PaymentUtilities.ProcessResult<AuthorizationReversalResponse>(payment, response,
                    orderGroup: orderGroup);
            }

            // Any other transaction type, such as Credit, reaches this result without calling the
            // service.
            return PaymentProcessingResult.CreateUnsuccessfulResult("Unsupported Transaction Type");
        }
    }
}
