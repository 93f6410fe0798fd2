/*
 * Runs PayPal transactions through CyberSource. Sessions, CheckStatus, OrderService, Capture and
 * Refund are each a single request and reply. Sale and Authorization chain three round trips in a
 * fixed order: a status check, then the order-service call, then the sale or authorization itself.
 * The chain stops at the first step whose response is not successful and returns that step's
 * result, reshaped by a ReplyMessageMapper ParseTo method. Between the second and third steps, the
 * order-service request id is written onto the payment's extended properties, so it is already
 * present when the final request is built.
 */
using CyberSource.Clients;
using EPiServer.Commerce.Order;
using EPiServer.ServiceLocation;
using SELDAZO.EpiserverCyberSourceConnector.Core.Mappers;
using SELDAZO.EpiserverCyberSourceConnector.Core.Models;
using SELDAZO.EpiserverCyberSourceConnector.Core.Payments.PayPal;
using SELDAZO.EpiserverCyberSourceConnector.Core.Models.PayPal;
using EPiServer.Commerce.Storage;

namespace SELDAZO.EpiserverCyberSourceConnector.Core.Services
{
    [ServiceConfiguration(typeof(IPayPalService))]
    public class PayPalService : IPayPalService
    {
        private readonly IPayPalConfiguration _payPalConfiguration;

        /// <summary>
        /// The configuration is passed only to the sessions and authorization request builders.
        /// </summary>
        public PayPalService(IPayPalConfiguration payPalConfiguration)
        {
            _payPalConfiguration = payPalConfiguration;
        }

        public virtual SessionsResponse Sessions(IOrderGroup orderGroup, ICyberSourcePayPalPayment payment)
        {
            var replyMessage = SoapClient.RunTransaction(RequestMessageMapper.BuildSessionsRequestMessage(orderGroup, payment, _payPalConfiguration));
            return ReplyMessageMapper.BuildSessionsResponse(replyMessage);
        }

        public virtual CheckStatusResponse CheckStatus(IOrderGroup orderGroup, ICyberSourcePayPalPayment payment)
        {
            // orderGroup is not used; the status request is built from the payment alone.
            var replyMessage = SoapClient.RunTransaction(RequestMessageMapper.BuildCheckStatusRequestMessage(payment));
            return ReplyMessageMapper.BuildCheckStatusResponse(replyMessage);
        }

        public virtual OrderServiceResponse OrderService(IOrderGroup orderGroup, ICyberSourcePayPalPayment payment)
        {
            var replyMessage = SoapClient.RunTransaction(RequestMessageMapper.BuildOrderServiceRequestMessage(orderGroup, payment));
            return ReplyMessageMapper.BuildOrderServiceResponse(replyMessage);
        }

        public virtual PayPalSaleResponse Sale(IOrderGroup orderGroup, ICyberSourcePayPalPayment payment)
        {
            // Step one of three. For example, if the status check succeeds and the order step
            // fails, two round trips are made and the result comes from
            // ParseToPayPalSaleResponse(orderServiceResponse, checkStatusResponse), with no
            // ApSaleReply.
            var checkStatusResponse = CheckStatus(orderGroup, payment);
            if (checkStatusResponse.IsSuccess)
            {
                payment.CyberSourcePayPalPayerId = checkStatusResponse.PayerId;
                var orderServiceResponse = OrderService(orderGroup, payment);

                // On success, the order-service RequestId is stored under the CyberSourceRequestId
                // property before the sale request is built. The cast throws an
                // InvalidCastException if the payment does not implement IExtendedProperties.
                if (orderServiceResponse.IsSuccess)
                {
                    ((IExtendedProperties)payment).Properties["CyberSourceRequestId"] = orderServiceResponse.RequestId;
                    // Unlike Authorization, the sale request builder receives no PayPal
                    // configuration.
                    var paypalSaleRequestMessage = RequestMessageMapper.BuildPayPalSaleRequestMessage(orderGroup, payment);
                    var replyMessage = SoapClient.RunTransaction(paypalSaleRequestMessage);
                    // The result combines the sale reply with the two earlier responses, which
                    // supply the status reply, payer id and order id.
                    return ReplyMessageMapper.BuildPayPalSaleResponse(replyMessage,
                        checkStatusResponse, orderServiceResponse); 
                }
                else
                {
                    return ReplyMessageMapper.ParseToPayPalSaleResponse(orderServiceResponse, checkStatusResponse);
                } 
            }
            else
            {
                return ReplyMessageMapper.ParseToPayPalSaleResponse(checkStatusResponse);
            }
        }

        public virtual PayPalAuthorizationResponse Authorization(IOrderGroup orderGroup, ICyberSourcePayPalPayment payment)
        {
            // This is the same three-step chain as Sale, ending in an authorization instead of a
            // sale.
            var checkStatusResponse = CheckStatus(orderGroup, payment);
            if (checkStatusResponse.IsSuccess)
            {
                payment.CyberSourcePayPalPayerId = checkStatusResponse.PayerId;
                var orderServiceResponse = OrderService(orderGroup, payment);

                if (orderServiceResponse.IsSuccess)
                {
                    ((IExtendedProperties)payment).Properties["CyberSourceRequestId"] = orderServiceResponse.RequestId;
                    var paypalAuthorizationRequestMessage =
                        RequestMessageMapper.BuildPayPalAuthorizationRequestMessage(orderGroup, payment, _payPalConfiguration);
                    var replyMessage = SoapClient.RunTransaction(paypalAuthorizationRequestMessage);
                    return ReplyMessageMapper.BuildPayPalAuthorizationResponse(replyMessage,
                        checkStatusResponse, orderServiceResponse);
                }
                else
                {
                    return ReplyMessageMapper.ParseToPayPalAuthorizationResponse(orderServiceResponse,
                        checkStatusResponse);
                }
            }
            else
            {
                return ReplyMessageMapper.ParseToPayPalAuthorizationResponse(checkStatusResponse);
            }
        }

        public virtual PayPalCaptureResponse Capture(IOrderGroup orderGroup, ICyberSourcePayPalPayment payment)
        {
            // Capture is a single round trip, with no status check or order step first.
            var replyMessage = SoapClient.RunTransaction(RequestMessageMapper.BuildPayPalCaptureRequestMessage(orderGroup, payment));
            return ReplyMessageMapper.BuildPayPalCaptureResponse(replyMessage);
        }

        public virtual PayPalRefundResponse Refund(IOrderGroup orderGroup, ICyberSourcePayPalPayment payment)
        {
            // Refund is also a single round trip, built from the order group and payment without
            // the configuration.
            var replyMessage = SoapClient.RunTransaction(RequestMessageMapper.BuildPayPalRefundRequestMessage(orderGroup, payment));
            return ReplyMessageMapper.BuildPayPalRefundResponse(replyMessage);
        }
    }
}
