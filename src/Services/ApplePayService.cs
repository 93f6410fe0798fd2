/*
 * Runs Apple Pay transactions against CyberSource with the same request, send and map path as the
 * other card services. Each call builds a request through RequestMessageMapper, sends it through
 * the static SoapClient.RunTransaction and turns the reply into a typed response with
 * ReplyMessageMapper. The injected Apple Pay configuration is passed only to the authorization and
 * sale request builders. Capture, reversal and void work from the order group and payment alone.
 * The class is registered as IApplePayService, and its methods are virtual so they can be
 * overridden one at a time.
 */
using System;
using CyberSource.Clients;
using EPiServer.Commerce.Order;
using EPiServer.ServiceLocation;
using SELDAZO.EpiserverCyberSourceConnector.Core.Mappers;
using SELDAZO.EpiserverCyberSourceConnector.Core.Models;
using SELDAZO.EpiserverCyberSourceConnector.Core.Payments.ApplePay;

namespace SELDAZO.EpiserverCyberSourceConnector.Core.Services
{
    [ServiceConfiguration(ServiceType = typeof(IApplePayService))]
    public class ApplePayService : IApplePayService
    {
        private readonly IApplePayConfiguration _applePayConfiguration;


        /// <summary>
        /// Holds the configuration supplied by the container; authorization and sale are the only
        /// readers.
        /// </summary>
        public ApplePayService(IApplePayConfiguration applePayConfiguration)
        {
            _applePayConfiguration = applePayConfiguration;
        }

        /// <summary>
        /// Performs a Authorization for ApplePay
        /// </summary>
        /// <param name="orderGroup"><see cref="IOrderGroup"/></param>
        /// <param name="payment"><see cref="ICyberSourceApplePayPayment"/></param>
        /// <returns><see cref="AuthorizationResponse"/></returns>
        public virtual AuthorizationResponse Authorization(IOrderGroup orderGroup, ICyberSourceApplePayPayment payment)
        {
            // The request is built and sent in a single step. Errors from either part are not
            // caught here, so they propagate to the caller.
            var replyMessage = SoapClient.RunTransaction(RequestMessageMapper.BuildAuthorizationRequestMessage(orderGroup,payment, _applePayConfiguration));
            return ReplyMessageMapper.BuildAuthorizationResponse(replyMessage);
        }

        /// <summary>
        /// Performs a Sale for ApplePay
        /// </summary>
        /// <param name="orderGroup"><see cref="IOrderGroup"/></param>
        /// <param name="payment"><see cref="ICyberSourceApplePayPayment"/></param>
        /// <returns><see cref="SaleResponse"/></returns>
        public virtual SaleResponse Sale(IOrderGroup orderGroup, ICyberSourceApplePayPayment payment)
        {
            // A sale authorizes and captures in one request, so the response carries both reply
            // sections.
            var replyMessage = SoapClient.RunTransaction(RequestMessageMapper.BuildSaleRequestMessage(orderGroup,payment,_applePayConfiguration));
            return ReplyMessageMapper.BuildSaleResponse(replyMessage);
        }

        /// <summary>
        /// Performs a Capture for ApplePay
        /// </summary>
        /// <param name="orderGroup"><see cref="IOrderGroup"/></param>
        /// <param name="payment"><see cref="IPayment"/></param>
        /// <returns><see cref="CaptureResponse"/></returns>
        public virtual CaptureResponse Capture(IOrderGroup orderGroup, IPayment payment)
        {
            // This takes a plain IPayment and no configuration, unlike the two Apple Pay-typed
            // methods above.
            var replyMessage = SoapClient.RunTransaction(RequestMessageMapper.BuildCaptureRequestMessage(orderGroup, payment));
            return ReplyMessageMapper.BuildCaptureResponse(replyMessage);
        }

        public virtual AuthorizationReversalResponse AuthorizationReversal(IOrderGroup orderGroup, IPayment payment)
        {
            // The reversal request is built from the order group and payment only.
            var replyMessage = SoapClient.RunTransaction(RequestMessageMapper.BuildAuthorizationReversalRequestMessage(orderGroup, payment));
            return ReplyMessageMapper.BuildAuthorizationReversalResponse(replyMessage);
        }

        public virtual VoidResponse Void(IOrderGroup orderGroup, IPayment payment)
        {
            // The orderGroup parameter is not forwarded; the void request is built from the
            // payment alone.
            var replyMessage = SoapClient.RunTransaction(RequestMessageMapper.BuildVoidRequestMessage(payment));
            return ReplyMessageMapper.BuildVoidResponse(replyMessage);
        }
    }
}
