/*
 * Stand-in for the CyberSource gateway, in the process (neither the client library nor the
 * gateway can be had here). RunTransaction checks, for each service whose run is "true", what that
 * service needs. A missing field gives REJECT with reason 101 and missingField; an invalid one (an
 * id that it never issued or of the wrong kind, an amount that is not a number, a capture above
 * what was authorized, a payer other than the session's) gives REJECT with reason 102 and
 * invalidField. Otherwise it answers ACCEPT, reason 100, with a new request id and the reply
 * sections of the services that ran. It remembers what it issued for the life of the process.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading;
using CyberSource.Clients.SoapServiceReference;

namespace CyberSource.Clients
{
    public static class SoapClient
    {
        private enum Kind
        {
            Authorization,
            Sale,
            Capture,
            Reversal,
            Credit,
            Void,
            Session,
            CheckStatus,
            Order,
            PayPalAuthorization,
            PayPalSale,
            PayPalCapture,
            PayPalRefund
        }

        private class Issued
        {
            public Kind Kind;
            public decimal Amount;
            public string PayerId;
            public string OrderId;
            public string Session;
        }

        /// <summary>
        /// Ids are looked up only in this table, which lasts as long as the process. An id from
        /// another process or an earlier run is unknown here and gives reason 102, whereas the
        /// CyberSource gateway knows every id it has issued.
        /// </summary>
        private static readonly ConcurrentDictionary<string, Issued> IssuedIds = new ConcurrentDictionary<string, Issued>();
        private static readonly string Prefix = DateTime.UtcNow.Ticks.ToString(CultureInfo.InvariantCulture);
        private static long _sequence;

        private static string NewId() => Prefix + Interlocked.Increment(ref _sequence).ToString("D6", CultureInfo.InvariantCulture);

        private static bool Runs(object service, string run) => service != null && run == "true";

        /// <summary>
        /// Decides everything in the process from the request and this class's own records. The
        /// CyberSource client sends the request to the gateway over SOAP, signed with the
        /// merchant's key; this stub checks no key or credentials.
        /// </summary>
        public static ReplyMessage RunTransaction(RequestMessage request)
        {
            var check = new Check();
            check.Required(request.merchantID, "merchantID");

            var movesMoney = Runs(request.ccAuthService, request.ccAuthService?.run)
                || Runs(request.ccCaptureService, request.ccCaptureService?.run)
                || Runs(request.ccAuthReversalService, request.ccAuthReversalService?.run)
                || Runs(request.ccCreditService, request.ccCreditService?.run)
                || Runs(request.apSessionsService, request.apSessionsService?.run)
                || Runs(request.apOrderService, request.apOrderService?.run)
                || Runs(request.apAuthService, request.apAuthService?.run)
                || Runs(request.apSaleService, request.apSaleService?.run)
                || Runs(request.apCaptureService, request.apCaptureService?.run)
                || Runs(request.apRefundService, request.apRefundService?.run);
            var amount = 0m;
            if (movesMoney)
            {
                check.Required(request.purchaseTotals?.currency, "purchaseTotals_currency");
                var total = request.purchaseTotals?.grandTotalAmount;
                if (check.Required(total, "purchaseTotals_grandTotalAmount")
                    && !decimal.TryParse(total, NumberStyles.Number, CultureInfo.InvariantCulture, out amount))
                    check.Invalid("purchaseTotals_grandTotalAmount");
            }

            var reply = new ReplyMessage();
            var record = new Issued { Amount = amount };
            var authorizes = Runs(request.ccAuthService, request.ccAuthService?.run);

            if (authorizes)
            {
                if (string.IsNullOrEmpty(request.recurringSubscriptionInfo?.subscriptionID) && string.IsNullOrEmpty(request.encryptedPayment?.data))
                    check.Missing("recurringSubscriptionInfo_subscriptionID");
                record.Kind = Kind.Authorization;
                reply.ccAuthReply = new CCAuthReply();
            }

            if (Runs(request.ccCaptureService, request.ccCaptureService?.run))
            {
                if (authorizes)
                    record.Kind = Kind.Sale;
                else
                {
                    var authorization = check.Earlier(request.ccCaptureService.authRequestID, "ccCaptureService_authRequestID", Kind.Authorization);
                    if (authorization != null && amount > authorization.Amount)
                        check.Invalid("purchaseTotals_grandTotalAmount");
                    record.Kind = Kind.Capture;
                }
                reply.ccCaptureReply = new CCCaptureReply();
            }

            if (Runs(request.ccAuthReversalService, request.ccAuthReversalService?.run))
            {
                check.Earlier(request.ccAuthReversalService.authRequestID, "ccAuthReversalService_authRequestID", Kind.Authorization);
                record.Kind = Kind.Reversal;
                reply.ccAuthReversalReply = new CCAuthReversalReply();
            }

            if (Runs(request.ccCreditService, request.ccCreditService?.run))
            {
                check.Earlier(request.ccCreditService.captureRequestID, "ccCreditService_captureRequestID", Kind.Capture, Kind.Sale);
                record.Kind = Kind.Credit;
                reply.ccCreditReply = new CCCreditReply();
            }

            if (Runs(request.voidService, request.voidService?.run))
            {
                check.Earlier(request.voidService.voidRequestID, "voidService_voidRequestID", Kind.Capture, Kind.Sale);
                record.Kind = Kind.Void;
                reply.voidReply = new VoidReply();
            }

            if (Runs(request.apSessionsService, request.apSessionsService?.run))
            {
                check.Required(request.apSessionsService.successURL, "apSessionsService_successURL");
                check.Required(request.apSessionsService.cancelURL, "apSessionsService_cancelURL");
                record.Kind = Kind.Session;
                reply.apSessionsReply = new APSessionsReply();
            }

            if (Runs(request.apCheckStatusService, request.apCheckStatusService?.run))
            {
                var session = check.Earlier(request.apCheckStatusService.sessionsRequestID, "apCheckStatusService_sessionsRequestID", Kind.Session);
                record.Kind = Kind.CheckStatus;
                record.Session = request.apCheckStatusService.sessionsRequestID;
                reply.apCheckStatusReply = new APCheckStatusReply();
                reply.apReply = new APReply { payerID = session?.PayerId };
            }

            if (Runs(request.apOrderService, request.apOrderService?.run))
            {
                var sessionId = request.apOrderService.sessionsRequestID;
                var session = check.Earlier(sessionId, "apOrderService_sessionsRequestID", Kind.Session);
                var statusChecked = IssuedIds.Values.Any(i => i.Kind == Kind.CheckStatus && i.Session == sessionId);
                if (check.Required(request.ap?.payerID, "ap_payerID") && session != null && (!statusChecked || request.ap.payerID != session.PayerId))
                    check.Invalid("ap_payerID");
                record.Kind = Kind.Order;
                record.PayerId = session?.PayerId;
                record.OrderId = "O-" + NewId();
                reply.apOrderReply = new APOrderReply();
                reply.apReply = new APReply { payerID = record.PayerId, orderID = record.OrderId };
            }

            if (Runs(request.apAuthService, request.apAuthService?.run))
            {
                check.Earlier(request.apAuthService.orderRequestID, "apAuthService_orderRequestID", Kind.Order);
                record.Kind = Kind.PayPalAuthorization;
                reply.apAuthReply = new APAuthReply();
            }

            if (Runs(request.apSaleService, request.apSaleService?.run))
            {
                check.Earlier(request.apSaleService.orderRequestID, "apSaleService_orderRequestID", Kind.Order);
                record.Kind = Kind.PayPalSale;
                reply.apSaleReply = new APSaleReply();
            }

            if (Runs(request.apCaptureService, request.apCaptureService?.run))
            {
                var authorization = check.Earlier(request.apCaptureService.authRequestID, "apCaptureService_authRequestID", Kind.PayPalAuthorization);
                if (authorization != null && amount > authorization.Amount)
                    check.Invalid("purchaseTotals_grandTotalAmount");
                record.Kind = Kind.PayPalCapture;
                reply.apCaptureReply = new APCaptureReply();
            }

            if (Runs(request.apRefundService, request.apRefundService?.run))
            {
                check.Earlier(request.apRefundService.refundRequestID, "apRefundService_refundRequestID", Kind.PayPalCapture, Kind.PayPalSale);
                record.Kind = Kind.PayPalRefund;
                reply.apRefundReply = new APRefundReply();
            }

            reply.requestID = NewId();
            if (check.MissingFields.Count > 0 || check.InvalidFields.Count > 0)
            {
                var code = check.MissingFields.Count > 0 ? "101" : "102";
                return new ReplyMessage
                {
                    decision = "REJECT",
                    reasonCode = code,
                    requestID = reply.requestID,
                    missingField = check.MissingFields.Count > 0 ? check.MissingFields.ToArray() : null,
                    invalidField = check.MissingFields.Count == 0 ? check.InvalidFields.ToArray() : null
                };
            }

            if (record.Kind == Kind.Session)
            {
                record.PayerId = "PAYER-" + NewId();
                // The merchant URL is built from the request id on a reserved example domain, so
                // no PayPal page stands behind it.
                reply.apSessionsReply.merchantURL = "https://paypal.example/checkout?session=" + reply.requestID;
            }
            IssuedIds[reply.requestID] = record;

            reply.decision = "ACCEPT";
            reply.reasonCode = "100";
            // Each section that ran carries only reason code 100. The gateway's replies also
            // return values such as amounts and authorization codes.
            foreach (var section in new ServiceReply[] { reply.ccAuthReply, reply.ccCaptureReply, reply.ccAuthReversalReply, reply.ccCreditReply, reply.voidReply,
                reply.apSessionsReply, reply.apCheckStatusReply, reply.apOrderReply, reply.apAuthReply, reply.apSaleReply, reply.apCaptureReply, reply.apRefundReply }.Where(s => s != null))
                section.reasonCode = "100";
            return reply;
        }

        private class Check
        {
            public readonly List<string> MissingFields = new List<string>();
            public readonly List<string> InvalidFields = new List<string>();

            public void Missing(string field) => MissingFields.Add(field);

            public void Invalid(string field) => InvalidFields.Add(field);

            public bool Required(string value, string field)
            {
                if (!string.IsNullOrEmpty(value))
                    return true;
                Missing(field);
                return false;
            }

            /// <summary>
            /// The record of an id that this gateway issued earlier, of one of the given kinds.
            /// </summary>
            public Issued Earlier(string id, string field, params Kind[] kinds)
            {
                if (!Required(id, field))
                    return null;
                if (IssuedIds.TryGetValue(id, out var issued) && kinds.Contains(issued.Kind))
                    return issued;
                Invalid(field);
                return null;
            }
        }
    }
}
