/*
 * Runs the credit card service that ServiceLocator.Current resolves through authorization,
 * capture, reversal, void and declines against the gateway, and checks the request messages that
 * RequestMessageMapper builds from a filled cart and its card payment. Most tests first call
 * Platform.SetUpMethods, then fill a new Cart and pay into it through CardPayment, in that order.
 * Authorized chains these steps and keeps the authorization's RequestId on the payment, which
 * later capture, reversal and void calls send to name the authorization to act on. The Parent
 * extension at the end walks from such a payment back to its cart.
 */
using System.Linq;
using EPiServer.ServiceLocation;
using Mediachase.Commerce.Orders;
using Newtonsoft.Json;
using SELDAZO.EpiserverCyberSourceConnector.Core.Extensions;
using SELDAZO.EpiserverCyberSourceConnector.Core.Mappers;
using SELDAZO.EpiserverCyberSourceConnector.Core.Models;
using SELDAZO.EpiserverCyberSourceConnector.Core.Payments.CreditCard;
using SELDAZO.EpiserverCyberSourceConnector.Core.Services;
using Xunit;

namespace ConnectorTests
{
    /// <summary>
    /// The card service as the service locator builds it, against the gateway stand-in.
    /// </summary>
    public class GatewayStandInTests
    {
        /// <summary>
        /// Resolved anew on each access, so whether two calls share one service object depends on
        /// the scope the locator registered it with.
        /// </summary>
        private static ICreditCardService Service => ServiceLocator.Current.GetInstance<ICreditCardService>();

        /// <summary>
        /// The token defaults to token-1; passing null leaves CyberSourceToken null, which the
        /// declines test uses to get a missing-field rejection.
        /// </summary>
        private static ICyberSourceCreditCardPayment CardPayment(Cart cart, string token = "token-1")
        {
            // The payment is created in the cart under the card method's keyword, so its Parent
            // chain reaches the cart, which the Parent extension below relies on.
            var payment = Platform.Pay<ICyberSourceCreditCardPayment>(cart, CyberSourceCreditCardPaymentMethod.Keyword);
            payment.CyberSourceToken = token;
            return payment;
        }

        /// <summary>
        /// Sets up the methods, fills a new cart and authorizes a card payment, then stores the
        /// response's RequestId on the payment so that capture, reversal or void can refer to that
        /// authorization.
        /// </summary>
        private static ICyberSourceCreditCardPayment Authorized()
        {
            Platform.SetUpMethods();
            var cart = Platform.Fill(new Cart());
            var payment = CardPayment(cart);
            payment.CyberSourceRequestId = Service.Authorization(cart, payment).RequestId;
            return payment;
        }

        [Fact]
        public void CardAuthorizationSendsTokenTotalsAndItemsAndIsAccepted()
        {
            Platform.SetUpMethods();
            var cart = Platform.Fill(new Cart());
            var payment = CardPayment(cart);

            // The mapper is called directly with the resolved configuration, so the message's
            // fields can be checked before anything is sent.
            var request = RequestMessageMapper.BuildAuthorizationRequestMessage(cart, payment, ServiceLocator.Current.GetInstance<ICreditCardConfiguration>());
            Assert.Equal("test-merchant", request.merchantID);
            Assert.Equal("token-1", request.recurringSubscriptionInfo.subscriptionID);
            Assert.Equal("USD", request.purchaseTotals.currency);
            Assert.Equal("60.49", request.purchaseTotals.grandTotalAmount);
            Assert.Equal("49.99", request.purchaseTotals.subtotalAmount);
            Assert.Equal("5.50", request.purchaseTotals.taxAmount);
            Assert.Equal(new[] { "SKU-1", "SKU-2", "Remaining-Amount" }, request.item.Select(i => i.productSKU));
            Assert.Equal(new[] { "9.99", "20.00", "0.02" }, request.item.Select(i => i.unitPrice));
            Assert.Equal("Lovelace", request.billTo.lastName);
            Assert.Equal("62701", request.shipTo.postalCode);

            var response = Service.Authorization(cart, payment);
            Assert.True(response.IsSuccess);
            Assert.Equal("ACCEPT", response.Decision);
            Assert.NotNull(response.AuthorizationReply);
            // Two authorizations of the same cart and payment must get different request ids from
            // the gateway.
            Assert.NotEqual(response.RequestId, Service.Authorization(cart, payment).RequestId);
        }

        [Fact]
        public void CaptureAndReversalSendTheStoredAuthorizationId()
        {
            var captured = Authorized();
            var capture = Service.Capture(captured.Parent(), captured);
            // The whole response is serialized into the assertion message, so a failed capture
            // shows its reason code and fields.
            Assert.True(capture.IsSuccess, JsonConvert.SerializeObject(capture));

            // A separate authorization for the reversal, not the one just captured.
            var reversed = Authorized();
            Assert.True(Service.AuthorizationReversal(reversed.Parent(), reversed).IsSuccess);
        }

        [Fact]
        public void VoidThroughTheServiceVoidsACapture()
        {
            var payment = Authorized();
            // The capture's RequestId replaces the authorization's, so the void that follows
            // refers to the capture.
            payment.CyberSourceRequestId = Service.Capture(payment.Parent(), payment).RequestId;

            var response = Service.Void(payment.Parent(), payment);
            Assert.True(response.IsSuccess);
            Assert.NotNull(response.VoidReply);
        }

        [Fact]
        public void FraudScreeningSendsDecisionManagerDataAndTheFingerprintWhileOrgIdIsSet()
        {
            // The value "1" turns fraud screening on, as the enabled flag and the profile asserted
            // below show.
            Platform.SetUpMethods(decisionManager: "1");
            var cart = Platform.Fill(new Cart());
            var payment = CardPayment(cart);
            payment.CyberSourceDeviceFingerprintId = "fingerprint-1";
            // Decision Manager data travels on the payment as a JSON string; the false cookie flag
            // must come out in the request as the string "false".
            payment.DecisionManagerInformation = JsonConvert.SerializeObject(new DecisionManagerInformation
            {
                CustomerIpAddress = "10.0.0.1", CustomerId = "customer-1", ScoreThreshold = "50", DecisionManagerProfile = "profile-1",
                IsHttpBrowserCookiesAccepted = false
            });

            var request = RequestMessageMapper.BuildAuthorizationRequestMessage(cart, payment, ServiceLocator.Current.GetInstance<ICreditCardConfiguration>());
            Assert.Equal("Lovelace", request.billTo.lastName);
            Assert.Equal("10.0.0.1", request.billTo.ipAddress);
            Assert.Equal("customer-1", request.billTo.customerID);
            Assert.Equal("false", request.billTo.httpBrowserCookiesAccepted);
            Assert.Equal("50", request.businessRules.scoreThreshold);
            Assert.Equal("true", request.decisionManager.enabled);
            Assert.Equal("profile-1", request.decisionManager.profile);
            Assert.Equal("fingerprint-1", request.deviceFingerprintID);
            Assert.True(Service.Authorization(cart, payment).IsSuccess);

            // Setting the methods up again with "0" turns screening off: the same payment, still
            // carrying its fingerprint and Decision Manager data, must map with neither.
            Platform.SetUpMethods(decisionManager: "0");
            var plain = RequestMessageMapper.BuildAuthorizationRequestMessage(cart, payment, ServiceLocator.Current.GetInstance<ICreditCardConfiguration>());
            Assert.Null(plain.decisionManager);
            Assert.Null(plain.deviceFingerprintID);
        }

        [Fact]
        public void RemainingAmountLineOnlyWhereTheItemsSumShort()
        {
            var cart = Platform.Fill(new Cart());
            // The 5.00 order discount takes a filled cart's 49.99 subtotal, asserted in the
            // authorization test, down to 44.99.
            cart.OrderDiscountAmount = 5m;
            // A plain payment of 1.00 that is not added to the cart; its amount is below what the
            // items sum to, so no Remaining-Amount line may appear.
            var payment = new SerializableCyberSourceCreditCardPayment { Amount = 1m };

            var request = RequestMessageMapper.BuildSaleRequestMessage(cart, payment, ServiceLocator.Current.GetInstance<ICreditCardConfiguration>());
            Assert.DoesNotContain(request.item, i => i.productSKU == "Remaining-Amount");
            Assert.Equal("44.99", request.purchaseTotals.subtotalAmount);
        }

        /// <summary>
        /// RoundedTruncate drops the digits past the second place instead of rounding: 9.996 gives
        /// 9.99, not 10.00, and -9.996 gives -9.99, not -10.00.
        /// </summary>
        [Theory]
        [InlineData(9.996, 9.99)]
        [InlineData(9.991, 9.99)]
        [InlineData(-9.996, -9.99)]
        public void RoundedTruncateCutsTowardZero(decimal number, decimal expected)
        {
            Assert.Equal(expected, number.RoundedTruncate(2));
        }

        [Fact]
        public void DeclinesGiveTheMissingOrInvalidField()
        {
            Platform.SetUpMethods();
            var cart = Platform.Fill(new Cart());
            // A null token is rejected with reason 101, a missing field, and the subscription id
            // field is named among the missing fields.
            var noToken = Service.Authorization(cart, CardPayment(cart, token: null));
            Assert.False(noToken.IsSuccess);
            Assert.Equal("101", noToken.ReasonCode);
            Assert.Equal("REJECT", noToken.Decision);
            Assert.Contains("recurringSubscriptionInfo_subscriptionID", noToken.MissingFields);

            var unknown = CardPayment(cart);
            // A request id that the gateway never issued makes the capture fail with reason 102,
            // an invalid field, naming the authorization request id.
            unknown.CyberSourceRequestId = "never-issued";
            var capture = Service.Capture(cart, unknown);
            Assert.Equal("102", capture.ReasonCode);
            Assert.Contains("ccCaptureService_authRequestID", capture.InvalidFields);

            var above = Authorized();
            // Raising the amount by 1.00 after authorizing makes the capture exceed the authorized
            // amount, which comes back as an invalid grand total.
            above.Amount += 1m;
            var tooMuch = Service.Capture(above.Parent(), above);
            Assert.Equal("102", tooMuch.ReasonCode);
            Assert.Contains("purchaseTotals_grandTotalAmount", tooMuch.InvalidFields);
        }
    }

    internal static class PaymentExtensions
    {
        /// <summary>
        /// Payment.Parent is the order form and the form's Parent is the cart. Only a meta-data
        /// Payment casts, and its form is set only when it went in through Cart.AddPayment;
        /// otherwise the cast or the null form throws.
        /// </summary>
        public static OrderGroup Parent(this ICyberSourceCreditCardPayment payment) => ((Payment)payment).Parent.Parent;
    }
}
