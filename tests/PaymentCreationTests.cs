/*
 * Checks how connector payments are created and configured. The order group factory must give the
 * metadata class for a Cart and the serializable class for a SerializableCart, whether it is asked
 * by interface or by class. A serializable card payment must keep its fields through a JSON round
 * trip. Configuration objects read the method rows that Platform.SetUpMethods puts into
 * PaymentManager for the site's language, and the payment methods fill in defaults when they
 * create a payment.
 */
using System;
using System.Linq;
using EPiServer.Commerce.Order;
using EPiServer.Commerce.Order.Internal;
using EPiServer.ServiceLocation;
using Mediachase.Commerce.Core;
using Mediachase.Commerce.Orders;
using Newtonsoft.Json;
using SELDAZO.EpiserverCyberSourceConnector.Core.Payments.ApplePay;
using SELDAZO.EpiserverCyberSourceConnector.Core.Payments.CreditCard;
using SELDAZO.EpiserverCyberSourceConnector.Core.Payments.GooglePay;
using SELDAZO.EpiserverCyberSourceConnector.Core.Payments.PayPal;
using Xunit;

namespace ConnectorTests
{
    public class PaymentCreationTests
    {
        /// <summary>
        /// Each row pairs a connector interface with the metadata class a Cart should get and the
        /// serializable class a SerializableCart should get; tests deconstruct the rows and discard
        /// the column they don't use.
        /// </summary>
        private static readonly (Type Interface, Type MetaData, Type Serializable)[] PaymentTypes =
        {
            (typeof(ICyberSourceCreditCardPayment), typeof(CyberSourceCreditCardPayment), typeof(SerializableCyberSourceCreditCardPayment)),
            (typeof(ICyberSourceApplePayPayment), typeof(CyberSourceApplePayPayment), typeof(SerializableCyberSourceApplePayPayment)),
            (typeof(ICyberSourceGooglePayPayment), typeof(CyberSourceGooglePayPayment), typeof(SerializableCyberSourceGooglePayPayment)),
            (typeof(ICyberSourcePayPalPayment), typeof(CyberSourcePayPalPayment), typeof(SerializableCyberSourcePayPalPayment))
        };

        private static IOrderGroupFactory Factory => ServiceLocator.Current.GetInstance<IOrderGroupFactory>();

        [Fact]
        public void MetaDataCartGetsTheClassRegisteredForEachConnectorInterface()
        {
            var cart = Platform.Fill(new Cart());
            foreach (var (contract, metaData, _) in PaymentTypes)
            {
                // Asking by interface or by concrete class gives the same metadata type, but each
                // call makes a new instance.
                var byInterface = Factory.CreatePayment(cart, contract);
                var byClass = Factory.CreatePayment(cart, metaData);

                Assert.IsType(metaData, byInterface);
                Assert.IsType(metaData, byClass);
                Assert.NotSame(byInterface, byClass);
            }
        }

        [Fact]
        public void SerializableCartGetsSerializablePaymentsWhoseFieldsSurviveJson()
        {
            var cart = Platform.Fill(new SerializableCart());
            foreach (var (contract, metaData, serializable) in PaymentTypes)
            {
                Assert.IsType(serializable, Factory.CreatePayment(cart, contract));
                Assert.IsType(serializable, Factory.CreatePayment(cart, metaData));
            }
            // A plain IPayment on a serializable cart gives the base SerializablePayment.
            Assert.IsType<SerializablePayment>(Factory.CreatePayment(cart, typeof(IPayment)));

            var payment = (ICyberSourceCreditCardPayment)Factory.CreatePayment(cart, typeof(ICyberSourceCreditCardPayment));
            payment.CyberSourceToken = "token-1";
            payment.CyberSourceRequestId = "request-1";
            payment.Amount = 12.5m;
            // The payment is added before serializing, so the copy holds exactly one payment, as
            // Single requires.
            cart.AddPayment(payment);

            var copy = JsonConvert.DeserializeObject<SerializableCart>(JsonConvert.SerializeObject(cart));

            var read = Assert.IsType<SerializableCyberSourceCreditCardPayment>(copy.Payments.Single());
            Assert.Equal("token-1", read.CyberSourceToken);
            Assert.Equal("request-1", read.CyberSourceRequestId);
            Assert.Equal(12.5m, read.Amount);
            // Totals computed on the original and on the copy must match, so line items, shipping
            // and tax also survive the round trip.
            Assert.Equal(Platform.Total(cart), Platform.Total(copy));
        }

        [Fact]
        public void ConfigurationReadsTheMethodOfTheSiteLanguageThroughPaymentManager()
        {
            Platform.SetUpMethods(transactionType: "Sale", decisionManager: "1");
            var configuration = ServiceLocator.Current.GetInstance<ICreditCardConfiguration>();
            Assert.Equal("Sale", configuration.CyberSourceTransactionType);
            Assert.True(configuration.DecisionManagerIsEnabled);
            Assert.Equal(Platform.Method(CyberSourceCreditCardPaymentMethod.Keyword).PaymentMethodId,
                configuration.GetPaymentMethod().PaymentMethod.Single().PaymentMethodId);

            // SetUpMethods adds only "en" rows, so with the language at "sv" no method matches:
            // the transaction type reads null, the decision manager reads false and Method yields
            // an empty GUID.
            SiteContext.Current.LanguageName = "sv";
            var elsewhere = ServiceLocator.Current.GetInstance<ICreditCardConfiguration>();
            Assert.Null(elsewhere.CyberSourceTransactionType);
            Assert.False(elsewhere.DecisionManagerIsEnabled);
            Assert.Equal(Guid.Empty, Platform.Method(CyberSourceCreditCardPaymentMethod.Keyword).PaymentMethodId);
            SiteContext.Current.LanguageName = "en";
        }

        /// <summary>
        /// Only the string "1" enables the decision manager; "true" and a missing parameter both
        /// read as disabled.
        /// </summary>
        [Theory]
        [InlineData("1", true)]
        [InlineData("true", false)]
        [InlineData(null, false)]
        public void DecisionManagerIsEnabledForOneAlone(string value, bool enabled)
        {
            Platform.SetUpMethods(decisionManager: value);
            Assert.Equal(enabled, ServiceLocator.Current.GetInstance<IApplePayConfiguration>().DecisionManagerIsEnabled);
        }

        [Fact]
        public void PayPalUrlsReadEmptyWhenTheirParametersAreEmptyOrMissing()
        {
            // An empty value and a missing parameter (null leaves the row out) both read as an
            // empty string.
            Platform.SetUpMethods(successUrl: "", cancelUrl: null);
            var configuration = ServiceLocator.Current.GetInstance<IPayPalConfiguration>();
            Assert.Equal("", configuration.SuccessUrl);
            Assert.Equal("", configuration.CancelUrl);
        }

        [Fact]
        public void CreatePaymentFallsBackToAuthorizationWithoutATransactionType()
        {
            Platform.SetUpMethods(transactionType: null);
            // The first three keywords are the card, Apple Pay and Google Pay methods, which fall
            // back to "Authorization" when no type is configured; each payment also gets the given
            // amount and "Pending" status.
            foreach (var keyword in Platform.Keywords.Take(3))
            {
                var payment = Platform.Method(keyword).CreatePayment(10m, Platform.Fill(new Cart()));
                Assert.Equal("Authorization", payment.TransactionType);
                Assert.Equal(10m, payment.Amount);
                Assert.Equal("Pending", payment.Status);
            }
            // The PayPal method gives "Other" instead, here even on an empty cart.
            Assert.Equal("Other", Platform.Method(CyberSourcePayPalPaymentMethod.Keyword).CreatePayment(10m, new Cart()).TransactionType);
        }
    }
}
