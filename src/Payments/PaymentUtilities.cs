/*
 * Turns a payment service response into the processing result the gateways return. The whole
 * response is serialized to JSON as the result message. On success, the response's request id is
 * stored on the payment and the order group is saved before a successful result with the optional
 * return URL is returned.
 */
using EPiServer.Commerce.Order;
using EPiServer.ServiceLocation;
using SELDAZO.EpiserverCyberSourceConnector.Core.Models;
using Newtonsoft.Json;

namespace SELDAZO.EpiserverCyberSourceConnector.Core.Payments
{
    public static class PaymentUtilities
    {
        private static Injected<IOrderRepository> _orderRepository;

        public static PaymentProcessingResult ProcessResult<TResponse>(IBaseCyberSourcePayment payment, TResponse response,
            IOrderGroup orderGroup, string returnUrl = null) where TResponse : BaseResponse
        {
            var message = JsonConvert.SerializeObject(response);

            if (response.IsSuccess)
            {
                payment.CyberSourceRequestId = response.RequestId;

                _orderRepository.Service.Save(orderGroup);

                return PaymentProcessingResult.CreateSuccessfulResult(message, returnUrl);
            }

            return PaymentProcessingResult.CreateUnsuccessfulResult(message);
        }
    }
}
