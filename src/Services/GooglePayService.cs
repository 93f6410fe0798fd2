/*
 * Runs Google Pay transactions against CyberSource. Each method builds a SOAP request with
 * RequestMessageMapper, sends it synchronously through the static SoapClient.RunTransaction, and
 * maps the reply with ReplyMessageMapper. Only authorization and sale pass the injected Google Pay
 * configuration into the request builder. Capture, reversal and void build their requests from the
 * order group and payment alone. The class is registered with Episerver's service locator as
 * IGooglePayService, and its methods are virtual so a subclass can replace a single transaction.
 */
using System;
using EPiServer.Commerce.Order;
using EPiServer.ServiceLocation;
using SELDAZO.EpiserverCyberSourceConnector.Core.Mappers;
using SELDAZO.EpiserverCyberSourceConnector.Core.Models;
using SELDAZO.EpiserverCyberSourceConnector.Core.Payments.GooglePay;
using CyberSource.Clients;

namespace SELDAZO.EpiserverCyberSourceConnector.Core.Services
{
    [ServiceConfiguration(typeof(IGooglePayService))]
    public class GooglePayService : IGooglePayService
    {
        private readonly IGooglePayConfiguration _googlePayConfiguration;


        /// <summary>
        /// The configuration is supplied by the container and is read only when authorization and
        /// sale requests are built.
        /// </summary>
        public GooglePayService(IGooglePayConfiguration googlePayConfiguration)
        {
            _googlePayConfiguration = googlePayConfiguration;
        }

        /// <summary>
        /// Performs a Authorization for GooglePay
        /// </summary>
        /// <param name="orderGroup"><see cref="IOrderGroup"/></param>
        /// <param name="payment"><see cref="ICyberSourceGooglePayPayment"/></param>
        /// <returns><see cref="AuthorizationResponse"/></returns>
        public virtual AuthorizationResponse Authorization(IOrderGroup orderGroup, ICyberSourceGooglePayPayment payment)
        {
            // Building, sending and mapping happen in one pass with no try/catch, so any exception
            // from the request builder or the SOAP call reaches the caller unchanged.
            var replyMessage = SoapClient.RunTransaction(RequestMessageMapper.BuildAuthorizationRequestMessage(orderGroup, payment, _googlePayConfiguration));
            return ReplyMessageMapper.BuildAuthorizationResponse(replyMessage);
        }

        /// <summary>
        /// Performs a Sale for GooglePay
        /// </summary>
        /// <param name="orderGroup"><see cref="IOrderGroup"/></param>
        /// <param name="payment"><see cref="ICyberSourceGooglePayPayment"/></param>
        /// <returns><see cref="SaleResponse"/></returns>
        public virtual SaleResponse Sale(IOrderGroup orderGroup, ICyberSourceGooglePayPayment payment)
        {
            // Same path as Authorization, but the sale request and the reply mapping carry both
            // authorization and capture sections.
            var replyMessage = SoapClient.RunTransaction(RequestMessageMapper.BuildSaleRequestMessage(orderGroup, payment, _googlePayConfiguration));
            return ReplyMessageMapper.BuildSaleResponse(replyMessage);
        }

        /// <summary>
        /// Performs a Capture for GooglePay
        /// </summary>
        /// <param name="orderGroup"><see cref="IOrderGroup"/></param>
        /// <param name="payment"><see cref="IPayment"/></param>
        /// <returns><see cref="CaptureResponse"/></returns>
        public virtual CaptureResponse Capture(IOrderGroup orderGroup, IPayment payment)
        {
            // Capture, reversal and void accept any IPayment, not the Google Pay payment type, and
            // do not use the configuration.
            var replyMessage = SoapClient.RunTransaction(RequestMessageMapper.BuildCaptureRequestMessage(orderGroup, payment));
            return ReplyMessageMapper.BuildCaptureResponse(replyMessage);
        }

        public virtual AuthorizationReversalResponse AuthorizationReversal(IOrderGroup orderGroup, IPayment payment)
        {
            var replyMessage = SoapClient.RunTransaction(RequestMessageMapper.BuildAuthorizationReversalRequestMessage(orderGroup, payment));
            return ReplyMessageMapper.BuildAuthorizationReversalResponse(replyMessage);
        }

        public virtual VoidResponse Void(IOrderGroup orderGroup, IPayment payment)
        {
            // orderGroup is not used here; only the payment reaches the void request builder.
            var replyMessage = SoapClient.RunTransaction(RequestMessageMapper.BuildVoidRequestMessage(payment));
            return ReplyMessageMapper.BuildVoidResponse(replyMessage);
        }
    }
}
