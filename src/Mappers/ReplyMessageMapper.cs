/*
 * Turns a CyberSource SOAP ReplyMessage into the connector's typed response models, with one
 * static builder per kind of transaction. Every Build method first calls BuildBaseResponse to copy
 * the decision, reason code, request id and the other shared fields. It then attaches the reply
 * sections that belong to that transaction. The PayPal builders also merge results from the
 * earlier check-status and order-service steps, because PayPalService runs those steps before an
 * authorization or sale. The ParseTo methods make a result without any new reply, for when one of
 * those earlier steps does not succeed and the chain stops there.
 */
using CyberSource.Clients.SoapServiceReference;
using System.Web;
using SELDAZO.EpiserverCyberSourceConnector.Core.Models;
using SELDAZO.EpiserverCyberSourceConnector.Core.Models.PayPal;
using SELDAZO.EpiserverCyberSourceConnector.Core.Extensions;

namespace SELDAZO.EpiserverCyberSourceConnector.Core.Mappers
{
    /// <summary>
    /// Holds no state and all members are static, so callers use it without an instance and
    /// concurrent use shares nothing.
    /// </summary>
    public class ReplyMessageMapper
    {
        #region Sales/Authorization

        /// <summary>
        /// Creates and filling model <see cref="AuthorizationResponse"/> with <see cref="ReplyMessage"/>
        /// </summary>
        /// <param name="replyMessage"></param>
        /// <returns></returns>
        public static AuthorizationResponse BuildAuthorizationResponse(ReplyMessage replyMessage)
        {
            // The shared fields describe this authorization reply. ccAuthReply and afsReply are
            // then taken as they are, so a section absent from the reply stays null on the model;
            // no check is made.
            var authorizationResponse = BuildBaseResponse<AuthorizationResponse>(replyMessage);
            authorizationResponse.AuthorizationReply = replyMessage.ccAuthReply;
            authorizationResponse.AfsReply = replyMessage.afsReply;

            return authorizationResponse;
        }

        /// <summary>
        /// Creates and filling model <see cref="CaptureResponse"/> with <see cref="ReplyMessage"/>
        /// </summary>
        /// <param name="replyMessage"></param>
        /// <returns></returns>
        public static CaptureResponse BuildCaptureResponse(ReplyMessage replyMessage)
        {
            // Only the ccCaptureReply section is added; a capture reply brings no afsReply here.
            var captureResponse = BuildBaseResponse<CaptureResponse>(replyMessage);
            captureResponse.CaptureReply = replyMessage.ccCaptureReply;

            return captureResponse;
        }

        /// <summary>
        /// Creates and filling model <see cref="SaleResponse"/> with <see cref="ReplyMessage"/>
        /// </summary>
        /// <param name="replyMessage"></param>
        /// <returns></returns>
        public static SaleResponse BuildSaleResponse(ReplyMessage replyMessage)
        {
            // A sale is authorization and capture in one request, so the model gets both sections
            // plus afsReply. It is the union of what BuildAuthorizationResponse and
            // BuildCaptureResponse set.
            var saleResponse = BuildBaseResponse<SaleResponse>(replyMessage);
            saleResponse.AuthorizationReply = replyMessage.ccAuthReply;
            saleResponse.CaptureReply = replyMessage.ccCaptureReply;
            saleResponse.AfsReply = replyMessage.afsReply;

            return saleResponse;
        }

        public static AuthorizationReversalResponse BuildAuthorizationReversalResponse(ReplyMessage replyMessage)
        {
            // Adds the ccAuthReversalReply section to the shared fields; nothing else from the
            // reply is read.
            var response = BuildBaseResponse<AuthorizationReversalResponse>(replyMessage);
            response.AuthorizationReversalReply = replyMessage.ccAuthReversalReply;

            return response;
        }

        public static CreditResponse BuildCreditResponse(ReplyMessage replyMessage)
        {
            // Adds the ccCreditReply section to the shared fields.
            var response = BuildBaseResponse<CreditResponse>(replyMessage);
            response.CreditReply = replyMessage.ccCreditReply;

            return response;
        }

        public static VoidResponse BuildVoidResponse(ReplyMessage replyMessage)
        {
            // Adds voidReply to the shared fields; the void reply has no card-specific section.
            var response = BuildBaseResponse<VoidResponse>(replyMessage);
            response.VoidReply = replyMessage.voidReply;

            return response;
        }

        #endregion

        #region PayPal

        /// <summary>
        /// Creates and filling model <see cref="SessionsResponse"/> with <see cref="ReplyMessage"/>
        /// </summary>
        /// <param name="replyMessage"></param>
        /// <returns></returns>
        public static SessionsResponse BuildSessionsResponse(ReplyMessage replyMessage)
        {
            // Besides apSessionsReply, afsReply is also carried for the sessions step.
            var sessionsResponse = BuildBaseResponse<SessionsResponse>(replyMessage);
            sessionsResponse.ApSessionsReply = replyMessage.apSessionsReply;
            sessionsResponse.AfsReply = replyMessage.afsReply;

            return sessionsResponse;
        }

        /// <summary>
        /// Creates and filling model <see cref="CheckStatusResponse"/> with <see cref="ReplyMessage"/>
        /// </summary>
        /// <param name="replyMessage"></param>
        /// <returns></returns>
        public static CheckStatusResponse BuildCheckStatusResponse(ReplyMessage replyMessage)
        {
            // PayerId is read from the generic apReply section and not from apCheckStatusReply,
            // which is stored whole.
            var checkStatusResponse = BuildBaseResponse<CheckStatusResponse>(replyMessage);
            checkStatusResponse.ApCheckStatusReply = replyMessage.apCheckStatusReply;

            // apReply can be missing from a reply; this guard leaves PayerId at its default
            // instead of throwing a NullReferenceException.
            if (replyMessage.apReply != null)
            {
                checkStatusResponse.PayerId = replyMessage.apReply.payerID;
            }

            return checkStatusResponse;
        }

        /// <summary>
        /// Creates and filling model <see cref="OrderServiceResponse"/> with <see cref="ReplyMessage"/>
        /// </summary>
        /// <param name="replyMessage"></param>
        /// <returns></returns>
        public static OrderServiceResponse BuildOrderServiceResponse(ReplyMessage replyMessage)
        {
            // OrderId and PayerId set here are later copied into the PayPal authorization and sale
            // results by the merge builders below.
            var orderServiceResponse = BuildBaseResponse<OrderServiceResponse>(replyMessage);
            orderServiceResponse.ApOrderReply = replyMessage.apOrderReply;

            // Same guard as in BuildCheckStatusResponse: when apReply is null, PayerId and OrderId
            // keep their defaults.
            if (replyMessage.apReply != null)
            {
                orderServiceResponse.PayerId = replyMessage.apReply.payerID;
                orderServiceResponse.OrderId = replyMessage.apReply.orderID;
            }
            return orderServiceResponse;
        }

        /// <summary>
        /// Creates and filling model <see cref="PayPalAuthorizationResponse"/> with <see cref="ReplyMessage"/>,
        /// Also  use <see cref="CheckStatusResponse"/> and <see cref="OrderServiceResponse"/>
        /// </summary>
        /// <param name="replyMessage"></param>
        /// <param name="checkStatusResponse"></param>
        /// <param name="orderServiceResponse"></param>
        /// <returns></returns>
        public static PayPalAuthorizationResponse BuildPayPalAuthorizationResponse(ReplyMessage replyMessage,
            CheckStatusResponse checkStatusResponse, OrderServiceResponse orderServiceResponse)
        {
            // The fields come from three sources. Decision, ReasonCode and RequestId describe this
            // authorization reply. ApCheckStatusReply comes from the status step, and PayerId and
            // OrderId come from the order-service step. Both earlier responses are read without
            // null checks, so they must be supplied.
            var payPalAuthorizationResponse = BuildBaseResponse<PayPalAuthorizationResponse>(replyMessage);
            payPalAuthorizationResponse.ApAuthReply = replyMessage.apAuthReply;
            payPalAuthorizationResponse.ApCheckStatusReply = checkStatusResponse.ApCheckStatusReply;
            payPalAuthorizationResponse.ApOrderReply = orderServiceResponse.ApOrderReply;
            payPalAuthorizationResponse.PayerId = orderServiceResponse.PayerId;
            payPalAuthorizationResponse.AfsReply = replyMessage.afsReply;
            payPalAuthorizationResponse.OrderId = orderServiceResponse.OrderId;

            return payPalAuthorizationResponse;
        }

        /// <summary>
        /// Creates and filling model <see cref="PayPalAuthorizationResponse"/> with <see cref="CheckStatusResponse" /> 
        /// </summary>
        /// <param name="checkStatusResponse"></param>
        /// <returns></returns>
        public static PayPalAuthorizationResponse ParseToPayPalAuthorizationResponse(
            CheckStatusResponse checkStatusResponse)
        {
            // PayPalService uses this when the status check itself did not succeed. The result
            // starts as a clone of that response, then the status reply and payer id are set
            // explicitly. ApAuthReply, ApOrderReply and OrderId stay unset because no later step
            // ran.
            var paypalAuthorizationResponse = checkStatusResponse.Clone<PayPalAuthorizationResponse>();

            paypalAuthorizationResponse.ApCheckStatusReply = checkStatusResponse.ApCheckStatusReply;
            paypalAuthorizationResponse.PayerId = checkStatusResponse.PayerId;

            return paypalAuthorizationResponse;
        }

        /// <summary>
        /// Creates and filling model <see cref="PayPalAuthorizationResponse"/> with <see cref="CheckStatusResponse" />
        /// and <see cref="OrderServiceResponse"/>
        /// </summary>
        /// <param name="orderServiceResponse"></param>
        /// <param name="checkStatusResponse"></param>
        /// <returns></returns>
        public static PayPalAuthorizationResponse ParseToPayPalAuthorizationResponse(
            OrderServiceResponse orderServiceResponse,
            CheckStatusResponse checkStatusResponse)
        {
            // PayPalService uses this when the status check succeeded but the order-service step
            // did not. The result starts from a clone of the order-service response and takes the
            // status reply from the first step, so the caller can see both steps' sections.
            // ApAuthReply stays unset.
            var paypalAuthorizationResponse = orderServiceResponse.Clone<PayPalAuthorizationResponse>();

            paypalAuthorizationResponse.ApCheckStatusReply = checkStatusResponse.ApCheckStatusReply;
            paypalAuthorizationResponse.ApOrderReply = orderServiceResponse.ApOrderReply;
            paypalAuthorizationResponse.PayerId = orderServiceResponse.PayerId;
            paypalAuthorizationResponse.OrderId = orderServiceResponse.OrderId;

            return paypalAuthorizationResponse;
        }

        /// <summary>
        /// Creates and filling model <see cref="PayPalSaleResponse"/> with <see cref="ReplyMessage"/>,
        /// Also  use <see cref="CheckStatusResponse"/> and <see cref="OrderServiceResponse"/>
        /// </summary>
        /// <param name="replyMessage"></param>
        /// <param name="checkStatusResponse"></param>
        /// <param name="orderServiceResponse"></param>
        /// <returns></returns>
        public static PayPalSaleResponse BuildPayPalSaleResponse(ReplyMessage replyMessage,
            CheckStatusResponse checkStatusResponse, OrderServiceResponse orderServiceResponse)
        {
            // This merges the same way as BuildPayPalAuthorizationResponse: the shared fields come
            // from the sale reply and the payer and order ids from the order-service step. Unlike
            // the authorization builder, no afsReply is copied.
            var payPalSaleResponse = BuildBaseResponse<PayPalSaleResponse>(replyMessage);

            payPalSaleResponse.ApSaleReply = replyMessage.apSaleReply;
            payPalSaleResponse.ApCheckStatusReply = checkStatusResponse.ApCheckStatusReply;
            payPalSaleResponse.ApOrderReply = orderServiceResponse.ApOrderReply;
            payPalSaleResponse.PayerId = orderServiceResponse.PayerId;
            payPalSaleResponse.OrderId = orderServiceResponse.OrderId;

            return payPalSaleResponse;
        }

        /// <summary>
        /// Creates and filling model <see cref="PayPalSaleResponse"/> with <see cref="CheckStatusResponse" /> 
        /// </summary>
        /// <param name="checkStatusResponse"></param>
        /// <returns></returns>
        public static PayPalSaleResponse ParseToPayPalSaleResponse(CheckStatusResponse checkStatusResponse)
        {
            // This is the sale counterpart of the single-argument
            // ParseToPayPalAuthorizationResponse. It starts from the failed status check, so
            // ApSaleReply, ApOrderReply and OrderId stay unset.
            var payPalSaleResponse = checkStatusResponse.Clone<PayPalSaleResponse>();

            payPalSaleResponse.ApCheckStatusReply = checkStatusResponse.ApCheckStatusReply;
            payPalSaleResponse.PayerId = checkStatusResponse.PayerId;

            return payPalSaleResponse;
        }

        /// <summary>
        /// Creates and filling model <see cref="PayPalSaleResponse"/> with <see cref="CheckStatusResponse" />
        /// and <see cref="OrderServiceResponse"/>
        /// </summary>
        /// <param name="orderServiceResponse"></param>
        /// <param name="checkStatusResponse"></param>
        /// <returns></returns>
        public static PayPalSaleResponse ParseToPayPalSaleResponse(OrderServiceResponse orderServiceResponse,
            CheckStatusResponse checkStatusResponse)
        {
            // This is the sale counterpart for a failed order-service step after a successful
            // status check. It clones the order-service response and adds the status reply.
            var payPalSaleResponse = orderServiceResponse.Clone<PayPalSaleResponse>();
            payPalSaleResponse.ApCheckStatusReply = checkStatusResponse.ApCheckStatusReply;
            payPalSaleResponse.ApOrderReply = orderServiceResponse.ApOrderReply;
            payPalSaleResponse.PayerId = orderServiceResponse.PayerId;
            payPalSaleResponse.OrderId = orderServiceResponse.OrderId;
            return payPalSaleResponse;
        }

        /// <summary>
        /// Creates and filling model <see cref="PayPalCaptureResponse"/> with <see cref="ReplyMessage"/>
        /// </summary>
        /// <param name="replyMessage"></param>
        /// <returns></returns>
        public static PayPalCaptureResponse BuildPayPalCaptureResponse(ReplyMessage replyMessage)
        {
            // Capture is a single round trip, so there is no check-status or order data to merge
            // in.
            var payPalCaptureResponse = BuildBaseResponse<PayPalCaptureResponse>(replyMessage);
            payPalCaptureResponse.ApCaptureReply = replyMessage.apCaptureReply;
            return payPalCaptureResponse;
        }

        /// <summary>
        /// Creates and filling model <see cref="PayPalRefundResponse"/> with <see cref="ReplyMessage"/>
        /// </summary>
        /// <param name="replyMessage"></param>
        /// <returns></returns>
        public static PayPalRefundResponse BuildPayPalRefundResponse(ReplyMessage replyMessage)
        {
            // Like capture, refund maps only its own reply section on top of the shared fields.
            var payPalRefundResponse = BuildBaseResponse<PayPalRefundResponse>(replyMessage);
            payPalRefundResponse.ApRefundReply = replyMessage.apRefundReply;

            return payPalRefundResponse;
        }

        #endregion
        
        #region Helpers

        /// <summary>
        /// Every Build method starts here. The new() constraint lets it create any BaseResponse
        /// subtype. The seven fields copied here are the only top-level reply values the mapper
        /// reads. A null replyMessage throws a NullReferenceException on the first assignment.
        /// </summary>
        private static T BuildBaseResponse<T>(ReplyMessage replyMessage) where T : BaseResponse, new()
        {
            var responseBase = new T();

            responseBase.Decision = replyMessage.decision;
            responseBase.ReasonCode = replyMessage.reasonCode;
            responseBase.RequestId = replyMessage.requestID;
            responseBase.AdditionalInformation = replyMessage.additionalData;
            responseBase.AdditionalProcessorResponse = replyMessage.additionalProcessorResponse;
            responseBase.InvalidFields = replyMessage.invalidField;
            responseBase.MissingFields = replyMessage.missingField;

            return responseBase;
        }

        #endregion
    }
}
