/*
 * Processes Google Pay payments for the commerce payment pipeline. The Mediachase overload takes
 * the order group two parents above the payment and delegates to the IOrderGroup overload. That
 * overload fails with no HTTP context, a null payment, or a payment that is not Google Pay. The
 * transaction type selects Authorization, Sale, Capture or Void, and every response goes through
 * PaymentUtilities.ProcessResult, which saves the order group on success. Unlike the PayPal
 * gateway, there is no session step and no refund branch.
 */
using EPiServer.Commerce.Order;
using EPiServer.ServiceLocation;
using SELDAZO.EpiserverCyberSourceConnector.Core.Services;
using Mediachase.Commerce.Orders;
using Mediachase.Commerce.Plugins.Payment;
using System.Web;

namespace SELDAZO.EpiserverCyberSourceConnector.Core.Payments.GooglePay
{
    public class CyberSourceGooglePayGateway : AbstractPaymentGateway, IPaymentPlugin
    {
        private Injected<IGooglePayService> _googlePayService;

        public override bool ProcessPayment(Mediachase.Commerce.Orders.Payment payment, ref string message)
        {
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

            if (payment is ICyberSourceGooglePayPayment cyberSourcePayment)
                return ProcessGooglePayPayment(orderGroup, cyberSourcePayment);

            return PaymentProcessingResult.CreateUnsuccessfulResult("Unsupported Payment Type");
        }

        private PaymentProcessingResult ProcessGooglePayPayment(IOrderGroup orderGroup, ICyberSourceGooglePayPayment payment)
        {
            if (payment.TransactionType == TransactionType.Authorization.ToString())
            {
                var response = _googlePayService.Service.Authorization(orderGroup, payment);
                return PaymentUtilities.ProcessResult(payment, response, orderGroup);
            }

            if (payment.TransactionType == TransactionType.Sale.ToString())
            {
                var response = _googlePayService.Service.Sale(orderGroup, payment);
                return PaymentUtilities.ProcessResult(payment, response, orderGroup);
            }

            if (payment.TransactionType == TransactionType.Capture.ToString())
            {
                var response = _googlePayService.Service.Capture(orderGroup, payment);
                return PaymentUtilities.ProcessResult(payment, response, orderGroup);
            }

            // Void maps to a reversal of the earlier authorization, not to a refund.
            if (payment.TransactionType == TransactionType.Void.ToString())
            {
                var response = _googlePayService.Service.AuthorizationReversal(orderGroup, payment);
                return PaymentUtilities.ProcessResult(payment, response, orderGroup);
            }

            // Credit, Other and any other type fail without a service call.
            return PaymentProcessingResult.CreateUnsuccessfulResult("Unsupported Transaction Type");
        }
    }
}
