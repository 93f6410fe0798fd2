/*
 * Builds the platform state the tests share. SetUpMethods replaces PaymentManager.PaymentMethods
 * with a fresh dataset, so each test calls it first to reset the configuration before Method or
 * Pay look up a method. Fill gives a cart a fixed shipment, Total adds up the platform's order
 * totals, and Pay uses both to create a payment for the whole amount.
 */
using System;
using System.Linq;
using EPiServer.Commerce.Order;
using EPiServer.Commerce.Order.Internal;
using EPiServer.ServiceLocation;
using Mediachase.Commerce;
using Mediachase.Commerce.Core;
using Mediachase.Commerce.Orders;
using Mediachase.Commerce.Orders.Dto;
using Mediachase.Commerce.Orders.Managers;
using SELDAZO.EpiserverCyberSourceConnector.Core.Payments.ApplePay;
using SELDAZO.EpiserverCyberSourceConnector.Core.Payments.CreditCard;
using SELDAZO.EpiserverCyberSourceConnector.Core.Payments.GooglePay;
using SELDAZO.EpiserverCyberSourceConnector.Core.Payments.PayPal;

namespace ConnectorTests
{
    /// <summary>
    /// The platform's part in the tests: the payment methods, a cart, and a payment made by the
    /// payment method that the service locator gives.
    /// </summary>
    public static class Platform
    {
        /// <summary>
        /// The order matters: PaymentCreationTests takes the first three as the non-PayPal methods.
        /// </summary>
        public static readonly string[] Keywords =
        {
            CyberSourceCreditCardPaymentMethod.Keyword, CyberSourceApplePayPaymentMethod.Keyword,
            CyberSourceGooglePayPaymentMethod.Keyword, CyberSourcePayPalPaymentMethod.Keyword
        };

        /// <summary>
        /// Sets up the four connector methods in the site's language, each with these parameters;
        /// a null value leaves the parameter out.
        /// </summary>
        public static void SetUpMethods(string transactionType = "Authorization", string decisionManager = "0",
            string successUrl = "success", string cancelUrl = "cancel")
        {
            // The rows below are all in "en", so the configuration objects that read the site
            // language find them only while it is "en".
            SiteContext.Current.LanguageName = "en";
            var methods = new PaymentMethodDto();
            foreach (var keyword in Keywords)
            {
                // Each call gives new GUIDs, so method IDs can be compared only within one setup.
                var method = methods.PaymentMethod.AddPaymentMethodRow(Guid.NewGuid(), keyword + " name", keyword + " description", keyword, "en");
                // A null value adds no parameter row, while an empty string adds a row with an
                // empty value.
                void Add(string parameter, string value)
                {
                    if (value != null)
                        methods.PaymentMethodParameter.AddPaymentMethodParameterRow(method, parameter, value);
                }
                Add("CyberSourceTransactionType", transactionType);
                Add("DecisionManagerIsEnabled", decisionManager);
                Add(PayPalConfiguration.SuccessUrlParameter, successUrl);
                Add(PayPalConfiguration.CancelUrlParameter, cancelUrl);
            }
            // Replaces every method at once, so rows from an earlier call are gone.
            PaymentManager.PaymentMethods = methods;
        }

        /// <summary>
        /// Single throws if the service locator gives no method, or more than one, with that
        /// keyword.
        /// </summary>
        public static IPaymentMethod Method(string keyword) =>
            ServiceLocator.Current.GetAllInstances<IPaymentMethod>().Single(m => m.SystemKeyword == keyword);

        /// <summary>
        /// One shipment of 3 x 10.00 less 0.01 and 1 x 20.00, 5.00 shipping and 10% tax.
        /// </summary>
        public static T Fill<T>(T cart) where T : OrderGroup
        {
            cart.Currency = new Currency("USD");
            cart.TaxRate = 0.1m;
            cart.Shipments.Add(new Shipment
            {
                ShippingAddress = Address(),
                ShippingCost = 5m,
                LineItems =
                {
                    new LineItem { LineItemId = 1, Code = "SKU-1", DisplayName = "Shirt", Quantity = 3, PlacedPrice = 10m, DiscountAmount = 0.01m },
                    new LineItem { LineItemId = 2, Code = "SKU-2", DisplayName = "Hat", Quantity = 1, PlacedPrice = 20m }
                }
            });
            return cart;
        }

        /// <summary>
        /// Subtotal minus order discount, plus shipping minus shipping discount, plus tax, each
        /// from the platform's order calculators.
        /// </summary>
        public static decimal Total(IOrderGroup cart) =>
            cart.GetSubTotal().Amount - cart.GetOrderDiscountTotal().Amount + cart.GetShippingSubTotal().Amount
            - cart.GetShippingDiscountTotal().Amount + cart.GetTaxTotal().Amount;

        /// <summary>
        /// The same address serves as both the shipping and the billing address.
        /// </summary>
        public static SerializableOrderAddress Address() => new SerializableOrderAddress
        {
            FirstName = "Ada", LastName = "Lovelace", Line1 = "1 Main St", City = "Springfield",
            RegionCode = "IL", PostalCode = "62701", CountryCode = "US", Email = "ada@example.com"
        };

        /// <summary>
        /// A payment of the cart's total from the method with that keyword, in the cart's form.
        /// </summary>
        public static T Pay<T>(OrderGroup cart, string keyword) where T : IPayment
        {
            // The cast throws if the method's payment is not a T; because the payment is added to
            // the cart, every call adds one more payment to it.
            var payment = (T)Method(keyword).CreatePayment(Total(cart), cart);
            payment.BillingAddress = Address();
            cart.AddPayment(payment);
            return payment;
        }
    }
}
