/*
 * Plays the commerce platform's part and no more: it sets up an ASP.NET application in the
 * process, reads one JSON input into the platform stand-in's state (payment methods, primary host,
 * cart, the payment's own fields and the steps), creates the payment through the payment method
 * that the service locator gives, and hands it to the gateway inside a request, step by step.
 * Usage: mono example/site/bin/Example.exe example/samples/card-authorization.json
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Web;
using System.Web.Hosting;
using EPiServer.Commerce.Order;
using EPiServer.Commerce.Order.Internal;
using EPiServer.ServiceLocation;
using EPiServer.Web;
using Mediachase.Commerce;
using Mediachase.Commerce.Orders;
using Mediachase.Commerce.Orders.Dto;
using Mediachase.Commerce.Orders.Managers;
using Mediachase.Commerce.Plugins.Payment;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using SELDAZO.EpiserverCyberSourceConnector.Core.Payments.ApplePay;
using SELDAZO.EpiserverCyberSourceConnector.Core.Payments.CreditCard;
using SELDAZO.EpiserverCyberSourceConnector.Core.Payments.GooglePay;
using SELDAZO.EpiserverCyberSourceConnector.Core.Payments.PayPal;
using SELDAZO.EpiserverCyberSourceConnector.Core.Services;

namespace Example
{
    public static class Program
    {
        /// <summary>
        /// Checks for exactly one argument, runs the checkout inside a hosted ASP.NET application
        /// and writes its report to standard output. It returns 2 on a wrong argument count and 0
        /// otherwise. An exception thrown inside Run reaches the caller instead of giving a return
        /// code.
        /// </summary>
        public static int Main(string[] args)
        {
            if (args.Length != 1)
            {
                Console.Error.WriteLine("Usage: mono Example.exe <input.json>");
                return 2;
            }

            // The site root is the parent of the folder the program runs from. For example, a base
            // directory of ".../example/site/bin/" is trimmed to ".../example/site/bin", and
            // GetDirectoryName then gives ".../example/site". The executable must therefore sit in
            // a bin folder directly under the site.
            var site = Path.GetDirectoryName(AppDomain.CurrentDomain.BaseDirectory.TrimEnd(Path.DirectorySeparatorChar));
            // CreateApplicationHost makes a new application domain rooted at the site and returns
            // a proxy to a Checkout created there. This is why Checkout derives from
            // MarshalByRefObject and passes only strings in and out. The type's assembly must be
            // loadable from the site's bin folder.
            var checkout = (Checkout)ApplicationHost.CreateApplicationHost(typeof(Checkout), "/", site);
            Console.Write(checkout.Run(File.ReadAllText(args[0])));
            return 0;
        }
    }

    public class Checkout : MarshalByRefObject
    {
        /// <summary>
        /// Maps each payment method keyword to the gateway class that handles it. The input's
        /// "method" must be one of these four keywords, or the lookup before the steps throws
        /// KeyNotFoundException.
        /// </summary>
        private static readonly Dictionary<string, Type> Gateways = new Dictionary<string, Type>
        {
            [CyberSourceCreditCardPaymentMethod.Keyword] = typeof(CyberSourceCreditCardGateway),
            [CyberSourceApplePayPaymentMethod.Keyword] = typeof(CyberSourceApplePayGateway),
            [CyberSourceGooglePayPaymentMethod.Keyword] = typeof(CyberSourceGooglePayGateway),
            [CyberSourcePayPalPaymentMethod.Keyword] = typeof(CyberSourcePayPalGateway)
        };

        public string Run(string json)
        {
            var input = JObject.Parse(json);
            var output = new StringWriter();
            // Gives the gateway code a current request for the page "checkout" with an empty query
            // string. The response body goes to a writer that is never read.
            HttpContext.Current = new HttpContext(new SimpleWorkerRequest("checkout", "", new StringWriter()));

            var methods = new PaymentMethodDto();
            // Each input method becomes one row with a fresh Guid and its keyword as every name.
            // Its parameters are stored as strings, so "parameters" must be a JSON object or the
            // cast throws. A repeated keyword gives a second row.
            foreach (var method in input["methods"])
            {
                var keyword = (string)method["keyword"];
                var row = methods.PaymentMethod.AddPaymentMethodRow(Guid.NewGuid(), keyword, keyword, keyword, "en");
                foreach (var parameter in ((JObject)method["parameters"]).Properties())
                    methods.PaymentMethodParameter.AddPaymentMethodParameterRow(row, parameter.Name, (string)parameter.Value);
            }
            PaymentManager.PaymentMethods = methods;

            // The primary host is optional. Each Run adds one more host to the same site
            // definition.
            if (input["primaryHost"] != null)
                SiteDefinition.Current.Hosts.Add(new HostDefinition { Url = new Uri((string)input["primaryHost"]), Type = HostDefinitionType.Primary });

            var cartJson = (JObject)input["cart"];
            var currency = new Currency((string)cartJson["currency"]);
            // The currency string is taken out before deserialization and set on the cart
            // afterwards, so ToObject never reads it.
            cartJson.Remove("currency");
            // A "kind" of exactly "SerializableCart" gives a SerializableCart, and any other value
            // or none gives a Cart. OrderGroupFactory picks its builder by this class.
            var cart = (OrderGroup)cartJson.ToObject((string)cartJson["kind"] == "SerializableCart" ? typeof(SerializableCart) : typeof(Cart));
            cart.Currency = currency;

            var paymentKeyword = (string)input["method"];
            // Single throws if no registered payment method, or more than one, has the keyword.
            var paymentMethod = ServiceLocator.Current.GetAllInstances<IPaymentMethod>().Single(m => m.SystemKeyword == paymentKeyword);
            // The amount is the goods less the order discount, plus the shipping less its
            // discount, plus tax. For example, with a subtotal of 100, an order discount of 10,
            // shipping of 8 and a shipping discount of 3 at a tax rate of 0.1, tax is 0.1 × 95 =
            // 9.5, so the amount is 104.5.
            var amount = cart.GetSubTotal().Amount - cart.GetOrderDiscountTotal().Amount + cart.GetShippingSubTotal().Amount
                - cart.GetShippingDiscountTotal().Amount + cart.GetTaxTotal().Amount;
            var payment = paymentMethod.CreatePayment(amount, cart);
            // With no "billingAddress" in the input, the billing address is set to null.
            payment.BillingAddress = input["billingAddress"]?.ToObject<SerializableOrderAddress>();
            // Each field is set by reflection on a property of the same name, with its value
            // turned into a string. A name with no such public property fails on the null
            // PropertyInfo. A property that is not a string makes SetValue throw.
            foreach (var field in ((JObject)input["payment"]).Properties())
                payment.GetType().GetProperty(field.Name).SetValue(payment, (string)field.Value);
            cart.AddPayment(payment);
            output.WriteLine($"{paymentKeyword} payment of {amount} {currency} ({payment.GetType().Name}), transaction type {payment.TransactionType}");

            // One gateway instance serves every step of this run.
            var gateway = (AbstractPaymentGateway)Activator.CreateInstance(Gateways[paymentKeyword]);
            foreach (var step in input["steps"].Select(s => (string)s))
            {
                // This step uses whatever TransactionType the payment already has. The steps that
                // are not named ProcessPayment or ServiceVoid overwrite it.
                if (step == "ProcessPayment")
                {
                    string message = null;
                    var successful = gateway.ProcessPayment((Payment)payment, ref message);
                    output.WriteLine($"{step} ({payment.TransactionType}): IsSuccessful={successful}\n  Message: {message}");
                }
                else if (step == "ServiceVoid")
                {
                    // Voids go to the connector service that matches the payment's interface, not
                    // through the gateway. The whole response object is printed as JSON.
                    var response = Void(cart, payment);
                    output.WriteLine($"{step}: IsSuccess={response.IsSuccess}\n  Message: {JsonConvert.SerializeObject(response)}");
                }
                else
                {
                    // Any other step name becomes the transaction type and stays set for later
                    // steps. For example, "Authorization" followed by "Capture" sends an
                    // authorization first and then a capture.
                    payment.TransactionType = step;
                    var result = ((IPaymentPlugin)gateway).ProcessPayment(cart, payment);
                    output.WriteLine($"{step}: IsSuccessful={result.IsSuccessful}\n  Message: {result.Message}\n  RedirectUrl: {result.RedirectUrl}");
                }
            }
            return output.ToString();
        }

        /// <summary>
        /// The first interface the payment implements picks the service. A PayPal payment, or any
        /// payment matching none of the three interfaces, throws NotSupportedException.
        /// </summary>
        private static SELDAZO.EpiserverCyberSourceConnector.Core.Models.BaseResponse Void(IOrderGroup cart, IPayment payment)
        {
            switch (payment)
            {
                case ICyberSourceCreditCardPayment _:
                    return ServiceLocator.Current.GetInstance<ICreditCardService>().Void(cart, payment);
                case ICyberSourceApplePayPayment _:
                    return ServiceLocator.Current.GetInstance<IApplePayService>().Void(cart, payment);
                case ICyberSourceGooglePayPayment _:
                    return ServiceLocator.Current.GetInstance<IGooglePayService>().Void(cart, payment);
                default:
                    throw new NotSupportedException("PayPal has no void service");
            }
        }
    }
}
