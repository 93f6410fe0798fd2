/*
 * Drives each CyberSource gateway (credit card, Apple Pay, Google Pay, PayPal) through its
 * transaction steps inside AspNetSite.Run and checks the results that come back. Each test first
 * calls Platform.SetUpMethods and fills a cart. It then creates payments through the helpers
 * below, which add each payment to the cart and set its token or wallet data. Later steps reuse
 * the same payment and only change its TransactionType through Step, so an authorization runs
 * before Capture, Credit or Void on that payment. Results carry a JSON message whose ReasonCode
 * "100" counts as accepted, and the repository's Saved list shows which carts the gateways stored.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using EPiServer.Commerce.Order;
using EPiServer.Commerce.Order.Internal;
using EPiServer.ServiceLocation;
using EPiServer.Web;
using Mediachase.Commerce.Orders;
using Mediachase.Commerce.Plugins.Payment;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using SELDAZO.EpiserverCyberSourceConnector.Core.Mappers;
using SELDAZO.EpiserverCyberSourceConnector.Core.Models;
using SELDAZO.EpiserverCyberSourceConnector.Core.Models.PayPal;
using SELDAZO.EpiserverCyberSourceConnector.Core.Payments;
using SELDAZO.EpiserverCyberSourceConnector.Core.Payments.ApplePay;
using SELDAZO.EpiserverCyberSourceConnector.Core.Payments.CreditCard;
using SELDAZO.EpiserverCyberSourceConnector.Core.Payments.GooglePay;
using SELDAZO.EpiserverCyberSourceConnector.Core.Payments.PayPal;
using SELDAZO.EpiserverCyberSourceConnector.Core.Services;
using Xunit;

namespace ConnectorTests
{
    /// <summary>
    /// The gateways inside a request of the test site, with payments from the payment methods that
    /// the service locator gives.
    /// </summary>
    public class GatewayTests
    {
        /// <summary>
        /// The cast assumes the service locator gives an OrderRepository for IOrderRepository and
        /// throws otherwise; tests read its Saved list, comparing its last entry with the cart or
        /// its count before and after a call.
        /// </summary>
        private static OrderRepository Repository => (OrderRepository)ServiceLocator.Current.GetInstance<IOrderRepository>();

        /// <summary>
        /// Creates a card payment through the credit card method, which also adds it to the cart,
        /// and sets the token the gateway sends; tests that set the token back to null get a
        /// decline with reason code 101.
        /// </summary>
        private static ICyberSourceCreditCardPayment Card(Cart cart)
        {
            var payment = Platform.Pay<ICyberSourceCreditCardPayment>(cart, CyberSourceCreditCardPaymentMethod.Keyword);
            payment.CyberSourceToken = "token-1";
            return payment;
        }

        /// <summary>
        /// Each call yields a new Apple Pay payment on the same cart, with the wallet data and card
        /// type "001" that the request test expects to find in the built message.
        /// </summary>
        private static ICyberSourceApplePayPayment ApplePay(Cart cart)
        {
            var payment = Platform.Pay<ICyberSourceApplePayPayment>(cart, CyberSourceApplePayPaymentMethod.Keyword);
            payment.CyberSourceApplePayData = "apple-pay-data";
            payment.CyberSourceApplePayCardType = "001";
            return payment;
        }

        /// <summary>
        /// Only the wallet data is set here, as the Google Pay request test checks no card type.
        /// </summary>
        private static ICyberSourceGooglePayPayment GooglePay(Cart cart)
        {
            var payment = Platform.Pay<ICyberSourceGooglePayPayment>(cart, CyberSourceGooglePayPaymentMethod.Keyword);
            payment.CyberSourceGooglePayData = "google-pay-data";
            return payment;
        }

        /// <summary>
        /// Mutates the payment's TransactionType before processing, so the payment keeps the last
        /// type given; a Capture followed by a Credit on one payment relies on this.
        /// </summary>
        private static PaymentProcessingResult Step(IPaymentPlugin gateway, IOrderGroup cart, IPayment payment, string transactionType)
        {
            payment.TransactionType = transactionType;
            return gateway.ProcessPayment(cart, payment);
        }

        /// <summary>
        /// Needs both the success flag and ReasonCode "100" in the JSON message; the message is
        /// passed to the first check so a failure shows the gateway's reply.
        /// </summary>
        private static void AssertAccepted(PaymentProcessingResult result)
        {
            Assert.True(result.IsSuccessful, result.Message);
            Assert.Equal("100", (string)JObject.Parse(result.Message)["ReasonCode"]);
        }

        [Fact]
        public void CardAuthorizationKeepsTheRequestIdAndSavesTheOrder() => AspNetSite.Run(() =>
        {
            Platform.SetUpMethods();
            var cart = Platform.Fill(new Cart());
            var payment = Card(cart);
            // SetUpMethods defaults to "Authorization", and the method copies that configured type
            // into the payment it creates.
            Assert.Equal("Authorization", payment.TransactionType);

            var result = new CyberSourceCreditCardGateway().ProcessPayment(cart, payment);

            Assert.True(result.IsSuccessful);
            var response = JsonConvert.DeserializeObject<AuthorizationResponse>(result.Message);
            // The gateway stores the reply's request ID on the payment; later Capture, Credit or
            // Void steps and the PayPal redirect URL depend on it.
            Assert.Equal(response.RequestId, payment.CyberSourceRequestId);
            Assert.NotNull(response.AuthorizationReply);
            // Assert.Same requires the saved object to be this very cart instance, not a copy.
            Assert.Same(cart, Repository.Saved.Last());
        });

        [Fact]
        public void CardSaleRunsWhenTheMethodIsConfiguredToSale() => AspNetSite.Run(() =>
        {
            // With the method set to "Sale", the same ProcessPayment call returns a reply holding
            // both a capture and an authorization section.
            Platform.SetUpMethods(transactionType: "Sale");
            var cart = Platform.Fill(new Cart());
            var payment = Card(cart);

            var result = new CyberSourceCreditCardGateway().ProcessPayment(cart, payment);

            AssertAccepted(result);
            var response = JsonConvert.DeserializeObject<SaleResponse>(result.Message);
            Assert.NotNull(response.CaptureReply);
            Assert.NotNull(response.AuthorizationReply);
        });

        [Fact]
        public void CardCaptureAndCreditFollowTheAuthorization() => AspNetSite.Run(() =>
        {
            Platform.SetUpMethods();
            var gateway = new CyberSourceCreditCardGateway();
            var cart = Platform.Fill(new Cart());
            var captured = Card(cart);
            AssertAccepted(gateway.ProcessPayment(cart, captured));

            // Capture comes before Credit on the authorized payment; each Step only swaps the
            // transaction type, so the order of the calls matters.
            AssertAccepted(Step(gateway, cart, captured, "Capture"));
            var credit = Step(gateway, cart, captured, "Credit");
            AssertAccepted(credit);
            Assert.NotNull(JsonConvert.DeserializeObject<CreditResponse>(credit.Message).CreditReply);
        });

        [Fact]
        public void ApplePayAuthorizationAndSaleSendTheWalletData() => AspNetSite.Run(() =>
        {
            Platform.SetUpMethods();
            var gateway = new CyberSourceApplePayGateway();
            var cart = Platform.Fill(new Cart());
            var payment = ApplePay(cart);
            // Builds the request without sending it, to check the mapped fields: paymentSolution
            // "001", the encrypted wallet data and the card type copied from the payment.
            var request = RequestMessageMapper.BuildAuthorizationRequestMessage(cart, payment, ServiceLocator.Current.GetInstance<IApplePayConfiguration>());
            Assert.Equal("001", request.paymentSolution);
            Assert.Equal("apple-pay-data", request.encryptedPayment.data);
            Assert.Equal("001", request.card.cardType);

            AssertAccepted(gateway.ProcessPayment(cart, payment));
            // The sale runs on a fresh payment, since the first one already holds an
            // authorization.
            AssertAccepted(Step(gateway, cart, ApplePay(cart), "Sale"));
        });

        [Fact]
        public void ApplePayCaptureAndVoidAsAReversal() => AspNetSite.Run(() =>
        {
            Platform.SetUpMethods();
            var gateway = new CyberSourceApplePayGateway();
            var cart = Platform.Fill(new Cart());
            var captured = ApplePay(cart);
            // Two authorized payments: one is captured and the other voided, so each follow-up
            // step acts on its own authorization.
            var voided = ApplePay(cart);
            AssertAccepted(gateway.ProcessPayment(cart, captured));
            AssertAccepted(gateway.ProcessPayment(cart, voided));

            AssertAccepted(Step(gateway, cart, captured, "Capture"));
            AssertAccepted(Step(gateway, cart, voided, "Void"));
        });

        [Fact]
        public void GooglePayAuthorizationAndSaleSendTheWalletData() => AspNetSite.Run(() =>
        {
            Platform.SetUpMethods();
            var gateway = new CyberSourceGooglePayGateway();
            var cart = Platform.Fill(new Cart());
            var payment = GooglePay(cart);
            // Uses the sale mapper here and expects paymentSolution "012", with no card type
            // check.
            var request = RequestMessageMapper.BuildSaleRequestMessage(cart, payment, ServiceLocator.Current.GetInstance<IGooglePayConfiguration>());
            Assert.Equal("012", request.paymentSolution);
            Assert.Equal("google-pay-data", request.encryptedPayment.data);

            AssertAccepted(gateway.ProcessPayment(cart, payment));
            AssertAccepted(Step(gateway, cart, GooglePay(cart), "Sale"));
        });

        [Fact]
        public void GooglePayCaptureAndVoidAsAReversal() => AspNetSite.Run(() =>
        {
            Platform.SetUpMethods();
            var gateway = new CyberSourceGooglePayGateway();
            var cart = Platform.Fill(new Cart());
            var captured = GooglePay(cart);
            var voided = GooglePay(cart);
            AssertAccepted(gateway.ProcessPayment(cart, captured));
            AssertAccepted(gateway.ProcessPayment(cart, voided));

            AssertAccepted(Step(gateway, cart, captured, "Capture"));
            AssertAccepted(Step(gateway, cart, voided, "Void"));
        });

        /// <summary>
        /// The first ProcessPayment on a new PayPal payment starts a session and returns the
        /// redirect; tests that need the completion call ProcessPayment again on the same payment.
        /// </summary>
        private static (Cart Cart, ICyberSourcePayPalPayment Payment, PaymentProcessingResult Result) StartPayPal()
        {
            var cart = Platform.Fill(new Cart());
            var payment = Platform.Pay<ICyberSourcePayPalPayment>(cart, CyberSourcePayPalPaymentMethod.Keyword);
            return (cart, payment, new CyberSourcePayPalGateway().ProcessPayment(cart, payment));
        }

        [Fact]
        public void PayPalStartRedirectsToTheSessionWithAbsoluteUrls() => AspNetSite.Run(() =>
        {
            Platform.SetUpMethods(successUrl: "success", cancelUrl: "/cancel");
            SiteDefinition.Current.Hosts = new List<HostDefinition> { new HostDefinition { Name = "localhost:8080", Url = new Uri("http://localhost:8080/"), Type = HostDefinitionType.Primary } };
            var (_, payment, result) = StartPayPal();

            AssertAccepted(result);
            Assert.Equal("http://localhost:8080/success", payment.CyberSourcePayPalSuccessUrl);
            Assert.Equal("http://localhost:8080/en/cancel", payment.CyberSourcePayPalCancelUrl);
            // The redirect is the merchant URL from the session reply and must contain the request
            // ID stored on the payment.
            Assert.Equal(JsonConvert.DeserializeObject<SessionsResponse>(result.Message).ApSessionsReply.merchantURL, result.RedirectUrl);
            Assert.Contains(payment.CyberSourceRequestId, result.RedirectUrl);
            Assert.Equal("Authorization", payment.TransactionType);

            // With no hosts left, the URLs are built from the current request's scheme and
            // authority instead.
            SiteDefinition.Current.Hosts.Clear();
            var (_, fromRequest, _) = StartPayPal();
            var requestRoot = HttpContext.Current.Request.Url.GetLeftPart(UriPartial.Authority) + "/";
            Assert.Equal(requestRoot + "success", fromRequest.CyberSourcePayPalSuccessUrl);
        });

        [Fact]
        public void PayPalCompletionRunsTheChainWithThePayerOfTheStatusCheck() => AspNetSite.Run(() =>
        {
            // SetUpMethods runs on each pass, so each pass gets fresh methods with the other
            // configured transaction type.
            foreach (var type in new[] { "Authorization", "Sale" })
            {
                Platform.SetUpMethods(transactionType: type);
                var (cart, payment, _) = StartPayPal();
                // The payer ID from the status check is what the completing call must carry into
                // its reply and store on the payment.
                var payerId = ServiceLocator.Current.GetInstance<IPayPalService>().CheckStatus(cart, payment).PayerId;

                var result = new CyberSourcePayPalGateway().ProcessPayment(cart, payment);

                AssertAccepted(result);
                var response = JObject.Parse(result.Message);
                Assert.Equal(payerId, (string)response["PayerId"]);
                Assert.StartsWith("O-", (string)response["OrderId"]);
                Assert.Equal(payerId, payment.CyberSourcePayPalPayerId);
            }

            // A request ID the status check never issued makes the completion fail with ReasonCode
            // "102" and no OrderId in the reply.
            var (unknownCart, unknown, _) = StartPayPal();
            unknown.CyberSourceRequestId = "never-issued";
            var stopped = new CyberSourcePayPalGateway().ProcessPayment(unknownCart, unknown);
            Assert.False(stopped.IsSuccessful);
            Assert.Equal("102", (string)JObject.Parse(stopped.Message)["ReasonCode"]);
            Assert.Null(JObject.Parse(stopped.Message)["OrderId"]?.ToObject<string>());
        });

        [Fact]
        public void PayPalCaptureAndRefundFollowTheAuthorization() => AspNetSite.Run(() =>
        {
            Platform.SetUpMethods();
            var gateway = new CyberSourcePayPalGateway();
            var (cart, payment, _) = StartPayPal();
            // This second call completes the PayPal chain; capture and credit follow only after
            // it.
            AssertAccepted(gateway.ProcessPayment(cart, payment));

            AssertAccepted(Step(gateway, cart, payment, "Capture"));
            AssertAccepted(Step(gateway, cart, payment, "Credit"));
        });

        [Fact]
        public void FraudScreeningGoesAlongWithoutTheFingerprintWhileOrgIdIsChangeThis() => AspNetSite.Run(() =>
        {
            // "1" is the parameter value that enables screening, as
            // DecisionManagerIsEnabledForOneAlone shows.
            Platform.SetUpMethods(decisionManager: "1");
            var cart = Platform.Fill(new Cart());
            var payment = Card(cart);
            payment.CyberSourceDeviceFingerprintId = "fingerprint-1";
            // The decision manager data travels as JSON on the payment; its CustomerId is expected
            // to end up as billTo.customerID.
            payment.DecisionManagerInformation = JsonConvert.SerializeObject(new DecisionManagerInformation { CustomerId = "customer-1" });

            var request = RequestMessageMapper.BuildAuthorizationRequestMessage(cart, payment, ServiceLocator.Current.GetInstance<ICreditCardConfiguration>());
            Assert.Equal("customer-1", request.billTo.customerID);
            Assert.Equal("true", request.decisionManager.enabled);
            // The fingerprint set on the payment is expected to be left out of the request, while
            // the payment is still accepted.
            Assert.Null(request.deviceFingerprintID);
            AssertAccepted(new CyberSourceCreditCardGateway().ProcessPayment(cart, payment));
        });

        [Fact]
        public void OlderEntryFindsTheOrderGroupThroughTheOrderForm() => AspNetSite.Run(() =>
        {
            Platform.SetUpMethods();
            var cart = Platform.Fill(new Cart());
            // One payment per connector on the same cart, each run through the older
            // ProcessPayment(Payment, ref message) entry, which receives no cart and is expected
            // to find and save it anyway.
            var payments = new (AbstractPaymentGateway Gateway, IPayment Payment)[]
            {
                (new CyberSourceCreditCardGateway(), Card(cart)),
                (new CyberSourceApplePayGateway(), ApplePay(cart)),
                (new CyberSourceGooglePayGateway(), GooglePay(cart)),
                (new CyberSourcePayPalGateway(), Platform.Pay<ICyberSourcePayPalPayment>(cart, CyberSourcePayPalPaymentMethod.Keyword))
            };
            foreach (var (gateway, payment) in payments)
            {
                string message = null;
                // The cast expects the payment created for a metadata Cart to be a Payment; this
                // entry returns a bool and hands the reply back through the ref message.
                Assert.True(gateway.ProcessPayment((Payment)payment, ref message), message);
                // The message is the reply JSON, whose RequestId must match the one stored on the
                // payment.
                Assert.Equal(((IBaseCyberSourcePayment)payment).CyberSourceRequestId, (string)JObject.Parse(message)["RequestId"]);
                Assert.Same(cart, Repository.Saved.Last());
            }

            var declined = Card(cart);
            declined.CyberSourceToken = null;
            string declineMessage = null;
            // A declined card also gives false through this entry, with reason code 101 in the
            // message.
            Assert.False(new CyberSourceCreditCardGateway().ProcessPayment((Payment)declined, ref declineMessage));
            Assert.Equal("101", (string)JObject.Parse(declineMessage)["ReasonCode"]);
        });

        [Fact]
        public void GatewaysRefuseWhatTheyCannotProcess() => AspNetSite.Run(() =>
        {
            Platform.SetUpMethods();
            var cart = Platform.Fill(new Cart());
            var cases = new (IPaymentPlugin Gateway, IPayment Payment)[]
            {
                (new CyberSourceCreditCardGateway(), Card(cart)),
                (new CyberSourceApplePayGateway(), ApplePay(cart)),
                (new CyberSourceGooglePayGateway(), GooglePay(cart)),
                (new CyberSourcePayPalGateway(), Platform.Pay<ICyberSourcePayPalPayment>(cart, CyberSourcePayPalPaymentMethod.Keyword))
            };
            foreach (var (gateway, payment) in cases)
            {
                // Clears the HTTP context for one call to get the null-context message, then
                // restores it so the remaining calls in the loop run inside the request.
                var request = HttpContext.Current;
                HttpContext.Current = null;
                Assert.Equal("ProcessPaymentNullHttpContext", gateway.ProcessPayment(cart, payment).Message);
                HttpContext.Current = request;

                // A null payment, a plain SerializablePayment and a lowercase "authorization" are
                // each refused with their own message; the last case shows that transaction types
                // are matched case-sensitively.
                Assert.Equal("PaymentNotSpecified", gateway.ProcessPayment(cart, null).Message);
                Assert.Equal("Unsupported Payment Type", gateway.ProcessPayment(cart, new SerializablePayment()).Message);
                var unsupported = Step(gateway, cart, payment, "authorization");
                Assert.False(unsupported.IsSuccessful);
                Assert.Equal("Unsupported Transaction Type", unsupported.Message);
            }

            // The count taken first shows that the declined call saves nothing; the reply lists
            // the subscription ID as missing because the token was cleared, and no request ID is
            // stored on the payment.
            var saved = Repository.Saved.Count;
            var declined = Card(cart);
            declined.CyberSourceToken = null;
            var result = new CyberSourceCreditCardGateway().ProcessPayment(cart, declined);
            Assert.False(result.IsSuccessful);
            var response = JsonConvert.DeserializeObject<AuthorizationResponse>(result.Message);
            Assert.Equal("101", response.ReasonCode);
            Assert.Contains("recurringSubscriptionInfo_subscriptionID", response.MissingFields);
            Assert.Null(declined.CyberSourceRequestId);
            Assert.Equal(saved, Repository.Saved.Count);
        });
    }
}
