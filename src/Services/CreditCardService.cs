/*
 * Runs credit card transactions against CyberSource. Each method builds a SOAP request with
 * RequestMessageMapper, sends it synchronously through the static SoapClient.RunTransaction, and
 * converts the reply with ReplyMessageMapper. The injected credit card configuration reaches only
 * the authorization and sale request builders. Capture, reversal, credit and void accept any
 * IPayment and use no configuration. The class is registered with Episerver's service locator as
 * ICreditCardService, and its virtual methods let a subclass change one transaction without
 * touching the rest.
 */
using System;
using EPiServer.Commerce.Order;
using EPiServer.ServiceLocation;
using SELDAZO.EpiserverCyberSourceConnector.Core.Mappers;
using SELDAZO.EpiserverCyberSourceConnector.Core.Models;
using SELDAZO.EpiserverCyberSourceConnector.Core.Payments.CreditCard;
using CyberSource.Clients;

namespace SELDAZO.EpiserverCyberSourceConnector.Core.Services
{
    [ServiceConfiguration(ServiceType = typeof(ICreditCardService))]
    public class CreditCardService : ICreditCardService
    {
        private readonly ICreditCardConfiguration _creditCardConfiguration;


        /// <summary>
        /// The container supplies the configuration; it is kept for building authorization and sale
        /// requests.
        /// </summary>
        public CreditCardService(ICreditCardConfiguration creditCardConfiguration)
        {
            _creditCardConfiguration = creditCardConfiguration;
        }

        /// <summary>
        /// Performs a Authorization for creditCard
        /// </summary>
        /// <param name="orderGroup"><see cref="IOrderGroup"/></param>
        /// <param name="payment"><see cref="ICyberSourceCreditCardPayment"/></param>
        /// <returns><see cref="AuthorizationResponse"/></returns>
        public virtual AuthorizationResponse Authorization(IOrderGroup orderGroup, ICyberSourceCreditCardPayment payment)
        {
            // There is no exception handling here, so failures in building the request or in the
            // SOAP call surface to the caller as they are.
            var replyMessage = SoapClient.RunTransaction(RequestMessageMapper.BuildAuthorizationRequestMessage(orderGroup, payment, _creditCardConfiguration));
            return ReplyMessageMapper.BuildAuthorizationResponse(replyMessage);
        }

        /// <summary>
        /// Performs a Sale for creditCard
        /// </summary>
        /// <param name="orderGroup"><see cref="IOrderGroup"/></param>
        /// <param name="payment"><see cref="ICyberSourceCreditCardPayment"/></param>
        /// <returns><see cref="SaleResponse"/></returns>
        public virtual SaleResponse Sale(IOrderGroup orderGroup, ICyberSourceCreditCardPayment payment)
        {
            // This is the same path as Authorization, but the mapped response includes both the
            // authorization and the capture reply sections.
            var replyMessage = SoapClient.RunTransaction(RequestMessageMapper.BuildSaleRequestMessage(orderGroup, payment, _creditCardConfiguration));
            return ReplyMessageMapper.BuildSaleResponse(replyMessage);
        }

        /// <summary>
        /// Performs a Capture for creditCard
        /// </summary>
        /// <param name="orderGroup"><see cref="IOrderGroup"/></param>
        /// <param name="payment"><see cref="IPayment"/></param>
        /// <returns><see cref="CaptureResponse"/></returns>
        public virtual CaptureResponse Capture(IOrderGroup orderGroup, IPayment payment)
        {
            // Capture takes a plain IPayment; the capture request gets the order group and payment
            // but no configuration.
            var replyMessage = SoapClient.RunTransaction(RequestMessageMapper.BuildCaptureRequestMessage(orderGroup, payment));
            return ReplyMessageMapper.BuildCaptureResponse(replyMessage);
        }

        public virtual AuthorizationReversalResponse AuthorizationReversal(IOrderGroup orderGroup, IPayment payment)
        {
            // The reversal request is built without the configuration, the same as capture.
            var replyMessage = SoapClient.RunTransaction(RequestMessageMapper.BuildAuthorizationReversalRequestMessage(orderGroup, payment));
            return ReplyMessageMapper.BuildAuthorizationReversalResponse(replyMessage);
        }

        public virtual CreditResponse Credit(IOrderGroup orderGroup, IPayment payment)
        {
            // The credit request refunds against the stored capture or sale ID, without the
            // configuration.
            var replyMessage = SoapClient.RunTransaction(RequestMessageMapper.BuildCreditRequestMessage(orderGroup, payment));
            return ReplyMessageMapper.BuildCreditResponse(replyMessage);
        }

        public virtual VoidResponse Void(IOrderGroup orderGroup, IPayment payment)
        {
            // orderGroup goes unused; only the payment is handed to the void request builder.
            var replyMessage = SoapClient.RunTransaction(RequestMessageMapper.BuildVoidRequestMessage(payment));
            return ReplyMessageMapper.BuildVoidResponse(replyMessage);
        }

    }
}
