/*
 * Builds gateway SOAP request messages from commerce orders and payments through static methods
 * only, keeping no state beyond the merchant ID read once from app settings. Each public builder
 * starts from GetInstance and adds purchase totals, then line items and bill-to/ship-to addresses
 * where needed. Some builders then add fraud-screening data, and all finish with the
 * payment-specific service blocks, each switched on with run = "true". Addresses must be added
 * before the decision manager data, because that step writes into the billTo object that AddBillTo
 * creates. The PayPal builders form a chain in which each step sends the request ID stored on the
 * payment by the step before.
 */
using System.Collections.Generic;
using System.Configuration;
using System.Globalization;
using System.Linq;
using CyberSource.Clients.SoapServiceReference;
using EPiServer.Commerce.Order;
using SELDAZO.EpiserverCyberSourceConnector.Core.Extensions;
using SELDAZO.EpiserverCyberSourceConnector.Core.Models;
using SELDAZO.EpiserverCyberSourceConnector.Core.Payments;
using SELDAZO.EpiserverCyberSourceConnector.Core.Payments.ApplePay;
using SELDAZO.EpiserverCyberSourceConnector.Core.Payments.CreditCard;
using SELDAZO.EpiserverCyberSourceConnector.Core.Payments.GooglePay;
using SELDAZO.EpiserverCyberSourceConnector.Core.Payments.PayPal;
using Mediachase.Commerce;
using Newtonsoft.Json;
using CollectionExtensions = Castle.Core.Internal.CollectionExtensions;

namespace SELDAZO.EpiserverCyberSourceConnector.Core.Mappers
{
    public class RequestMessageMapper
    {
        /// <summary>
        /// Read once when the class is first used; it fills both merchantID and
        /// merchantReferenceCode on every message.
        /// </summary>
        private static readonly string CyberSourceMerchantId = ConfigurationManager.AppSettings["cybs.merchantId"];
        private const string PayPalPaymentIndicator = "PPL";
        /// <summary>
        /// Sent unchanged as the descriptor of each Apple Pay encrypted payment, together with
        /// ApplePayEncoding.
        /// </summary>
        private const string ApplePayDescriptor = "RklEPUNPTU1PTi5BUFBMRS5JTkFQUC5QQVlNRU5U";
        private const string ApplePayEncoding = "Base64";
        /// <summary>
        /// The two payment solution codes are the only thing besides the encrypted block that marks
        /// a wallet message as Apple Pay or Google Pay.
        /// </summary>
        private const string ApplePayPaymentSolution = "001";
        private const string GooglePayPaymentSolution = "012";

        /// <summary>
        /// Builds an Apple Pay authorization-only request; it differs from the Apple Pay sale below
        /// only by having no capture service.
        /// </summary>
        public static RequestMessage BuildAuthorizationRequestMessage(IOrderGroup orderGroup, ICyberSourceApplePayPayment payment, IApplePayConfiguration applePayConfiguration)
        {
            var requestMessage = GetInstance();

            requestMessage.purchaseTotals = SetPurchaseTotals(orderGroup, payment.Amount);

            AddItems(requestMessage, orderGroup);
            // AddAddresses must run before SetDecisionManager: AddBillTo replaces billTo with a
            // new object, which would drop the fraud fields if it ran afterwards.
            AddAddresses(requestMessage, orderGroup, payment);
            SetDecisionManager(requestMessage, applePayConfiguration, payment);

            // The wallet's encrypted payload is passed through as-is; only the card type is sent
            // alongside it, with no card number.
            requestMessage.encryptedPayment = new EncryptedPayment
            {
                data = payment.CyberSourceApplePayData,
                descriptor = ApplePayDescriptor,
                encoding = ApplePayEncoding
            };

            requestMessage.card = new Card
            {
                cardType = payment.CyberSourceApplePayCardType
            };

            requestMessage.ccAuthService = SetAuthorizationService();

            requestMessage.paymentSolution = ApplePayPaymentSolution;

            return requestMessage;
        }

        /// <summary>
        /// A sale sets both the authorization and capture services in one message, so the capture
        /// carries no authRequestID.
        /// </summary>
        public static RequestMessage BuildSaleRequestMessage(IOrderGroup orderGroup, ICyberSourceApplePayPayment payment, IApplePayConfiguration applePayConfiguration)
        {
            var requestMessage = GetInstance();

            requestMessage.purchaseTotals = SetPurchaseTotals(orderGroup, payment.Amount);

            AddItems(requestMessage, orderGroup);
            AddAddresses(requestMessage, orderGroup, payment);

            SetDecisionManager(requestMessage, applePayConfiguration, payment);

            requestMessage.encryptedPayment = new EncryptedPayment
            {
                data = payment.CyberSourceApplePayData,
                descriptor = ApplePayDescriptor,
                encoding = ApplePayEncoding
            };

            requestMessage.card = new Card
            {
                cardType = payment.CyberSourceApplePayCardType
            };

            requestMessage.ccAuthService = SetAuthorizationService();
            requestMessage.ccCaptureService = SetCaptureService();

            requestMessage.paymentSolution = ApplePayPaymentSolution;

            return requestMessage;
        }

        /// <summary>
        /// The Google Pay sale matches the Apple Pay sale, except that the encrypted payment has
        /// only data, with no descriptor, encoding or card block.
        /// </summary>
        public static RequestMessage BuildSaleRequestMessage(IOrderGroup orderGroup, ICyberSourceGooglePayPayment payment, IGooglePayConfiguration googlePayConfiguration)
        {
            var requestMessage = GetInstance();

            requestMessage.purchaseTotals = SetPurchaseTotals(orderGroup, payment.Amount);

            AddItems(requestMessage, orderGroup);
            AddAddresses(requestMessage, orderGroup, payment);

            SetDecisionManager(requestMessage, googlePayConfiguration, payment);

            requestMessage.encryptedPayment = new EncryptedPayment
            {
                data = payment.CyberSourceGooglePayData
            };

            requestMessage.ccAuthService = SetAuthorizationService();
            requestMessage.ccCaptureService = SetCaptureService();

            requestMessage.paymentSolution = GooglePayPaymentSolution;

            return requestMessage;
        }

        public static RequestMessage BuildAuthorizationRequestMessage(IOrderGroup orderGroup, ICyberSourceGooglePayPayment payment, IGooglePayConfiguration googlePayConfiguration)
        {
            var requestMessage = GetInstance();

            requestMessage.purchaseTotals = SetPurchaseTotals(orderGroup, payment.Amount);

            AddItems(requestMessage, orderGroup);
            AddAddresses(requestMessage, orderGroup, payment);

            SetDecisionManager(requestMessage, googlePayConfiguration, payment);

            requestMessage.encryptedPayment = new EncryptedPayment
            {
                data = payment.CyberSourceGooglePayData
            };

            requestMessage.ccAuthService = SetAuthorizationService();

            requestMessage.paymentSolution = GooglePayPaymentSolution;

            return requestMessage;
        }

        /// <summary>
        /// The stored card is sent only as a token in recurringSubscriptionInfo; no card fields are
        /// set.
        /// </summary>
        public static RequestMessage BuildAuthorizationRequestMessage(IOrderGroup orderGroup, ICyberSourceCreditCardPayment payment, ICreditCardConfiguration creditCardConfiguration)
        {
            var requestMessage = GetInstance();

            requestMessage.purchaseTotals = SetPurchaseTotals(orderGroup, payment.Amount);

            AddItems(requestMessage, orderGroup);
            AddAddresses(requestMessage, orderGroup, payment);

            SetDecisionManager(requestMessage, creditCardConfiguration, payment);

            // The token becomes the subscriptionID, so the gateway charges the stored card it
            // identifies.
            requestMessage.recurringSubscriptionInfo = SetRecurringSubscriptionInfo(payment.CyberSourceToken);
            requestMessage.ccAuthService = SetAuthorizationService();

            return requestMessage;
        }

        public static RequestMessage BuildSaleRequestMessage(IOrderGroup orderGroup, ICyberSourceCreditCardPayment payment, ICreditCardConfiguration creditCardConfiguration)
        {
            var requestMessage = GetInstance();

            requestMessage.purchaseTotals = SetPurchaseTotals(orderGroup, payment.Amount);

            AddItems(requestMessage, orderGroup);
            AddAddresses(requestMessage, orderGroup, payment);

            SetDecisionManager(requestMessage, creditCardConfiguration, payment);

            requestMessage.recurringSubscriptionInfo = SetRecurringSubscriptionInfo(payment.CyberSourceToken);
            requestMessage.ccAuthService = SetAuthorizationService();
            requestMessage.ccCaptureService = SetCaptureService();

            return requestMessage;
        }

        /// <summary>
        /// Builds a follow-up capture of an earlier authorization, with totals and addresses but no
        /// line items or fraud data.
        /// </summary>
        public static RequestMessage BuildCaptureRequestMessage(IOrderGroup orderGroup, IPayment payment)
        {
            var requestMessage = GetInstance();
            
            requestMessage.purchaseTotals = SetPurchaseTotals(orderGroup, payment.Amount);

            AddAddresses(requestMessage, orderGroup, payment);

            // "as string" yields null when the property is missing or is not a string, and
            // SetCaptureService then leaves authRequestID unset.
            var authRequestId = payment.Properties["CyberSourceRequestId"] as string;
            requestMessage.ccCaptureService = SetCaptureService(authRequestId);

            return requestMessage;
        }

        /// <summary>
        /// The reversal references the earlier authorization by the same stored request ID that
        /// capture uses, and it sends totals but no items or addresses.
        /// </summary>
        public static RequestMessage BuildAuthorizationReversalRequestMessage(IOrderGroup orderGroup, IPayment payment)
        {
            var requestMessage = GetInstance();

            requestMessage.purchaseTotals = SetPurchaseTotals(orderGroup, payment.Amount);

            requestMessage.ccAuthReversalService = new CCAuthReversalService
            {
                run = "true",
                authRequestID = payment.Properties["CyberSourceRequestId"] as string
            };

            return requestMessage;
        }

        /// <summary>
        /// The credit message refunds the payment's amount against the ID of the earlier capture or
        /// sale.
        /// </summary>
        public static RequestMessage BuildCreditRequestMessage(IOrderGroup orderGroup, IPayment payment)
        {
            var requestMessage = GetInstance();

            requestMessage.purchaseTotals = SetPurchaseTotals(orderGroup, payment.Amount);

            requestMessage.ccCreditService = new CCCreditService
            {
                run = "true",
                captureRequestID = payment.Properties["CyberSourceRequestId"] as string
            };

            return requestMessage;
        }

        /// <summary>
        /// The void message carries only the merchant fields and the ID of the request to void,
        /// with no totals.
        /// </summary>
        public static RequestMessage BuildVoidRequestMessage(IPayment payment)
        {
            var requestMessage = GetInstance();

            requestMessage.voidService = new VoidService
            {
                run = "true",
                voidRequestID = payment.Properties["CyberSourceRequestId"] as string
            };

            return requestMessage;
        }

        /// <summary>
        /// First PayPal step: opens a session with the success and cancel URLs the buyer is sent
        /// back to, plus totals, items, addresses and optional fraud data.
        /// </summary>
        public static RequestMessage BuildSessionsRequestMessage(IOrderGroup orderGroup, ICyberSourcePayPalPayment payment, IPayPalConfiguration payPalConfiguration)
        {
            var requestMessage = GetInstance();

            requestMessage.purchaseTotals = SetPurchaseTotals(orderGroup, payment.Amount);

            AddItems(requestMessage, orderGroup);
            AddAddresses(requestMessage, orderGroup, payment);

            SetDecisionManager(requestMessage, payPalConfiguration, payment);

            requestMessage.apPaymentType = PayPalPaymentIndicator;
            requestMessage.apSessionsService = new APSessionsService
            {
                run = "true",
                cancelURL = payment.CyberSourcePayPalCancelUrl,
                successURL = payment.CyberSourcePayPalSuccessUrl
            };

            return requestMessage;
        }

        /// <summary>
        /// Only the sessions request ID is sent, read from payment.CyberSourceRequestId, so that
        /// property must hold the ID returned by the sessions call.
        /// </summary>
        public static RequestMessage BuildCheckStatusRequestMessage(ICyberSourcePayPalPayment payment)
        {
            var requestMessage = GetInstance();

            requestMessage.apPaymentType = PayPalPaymentIndicator;
            requestMessage.apCheckStatusService = new APCheckStatusService
            {
                run = "true",
                sessionsRequestID = payment.CyberSourceRequestId
            };

            return requestMessage;

        }

        /// <summary>
        /// Sends the payer ID together with the sessions request ID. Items are added before the
        /// totals here, which changes nothing because the two steps write separate fields.
        /// </summary>
        public static RequestMessage BuildOrderServiceRequestMessage(IOrderGroup orderGroup, ICyberSourcePayPalPayment payment)
        {
            var requestMessage = GetInstance();

            AddItems(requestMessage, orderGroup);

            requestMessage.purchaseTotals = SetPurchaseTotals(orderGroup, payment.Amount);

            requestMessage.apPaymentType = PayPalPaymentIndicator;
            requestMessage.ap = new AP
            {
                payerID = payment.CyberSourcePayPalPayerId
            };
            requestMessage.apOrderService = new APOrderService
            {
                run = "true",
                sessionsRequestID = payment.CyberSourceRequestId
            };

            return requestMessage;
        }

        /// <summary>
        /// Here the same CyberSourceRequestId property is sent as orderRequestID, so it must hold
        /// the ID returned by the order request by this point.
        /// </summary>
        public static RequestMessage BuildPayPalAuthorizationRequestMessage(IOrderGroup orderGroup, ICyberSourcePayPalPayment payment, IPayPalConfiguration payPalConfiguration)
        {
            var requestMessage = GetInstance();

            requestMessage.purchaseTotals = SetPurchaseTotals(orderGroup, payment.Amount);

            AddItems(requestMessage, orderGroup);
            AddAddresses(requestMessage, orderGroup, payment);

            SetDecisionManager(requestMessage, payPalConfiguration, payment);

            requestMessage.apPaymentType = PayPalPaymentIndicator;
            requestMessage.apAuthService = new APAuthService
            {
                run = "true",
                orderRequestID = payment.CyberSourceRequestId
            };

            return requestMessage;
        }

        /// <summary>
        /// The PayPal sale adds no decision manager data, unlike the PayPal authorization.
        /// </summary>
        public static RequestMessage BuildPayPalSaleRequestMessage(IOrderGroup orderGroup, ICyberSourcePayPalPayment payment)
        {
            var requestMessage = GetInstance();

            requestMessage.purchaseTotals = SetPurchaseTotals(orderGroup, payment.Amount);

            AddItems(requestMessage, orderGroup);
            AddAddresses(requestMessage, orderGroup, payment);

            requestMessage.apPaymentType = PayPalPaymentIndicator;
            requestMessage.apSaleService = new APSaleService
            {
                run = "true",
                orderRequestID = payment.CyberSourceRequestId
            };

            return requestMessage;
        }

        /// <summary>
        /// The PayPal capture sends items but no addresses, and passes CyberSourceRequestId as the
        /// authorization request ID.
        /// </summary>
        public static RequestMessage BuildPayPalCaptureRequestMessage(IOrderGroup orderGroup, ICyberSourcePayPalPayment payment)
        {
            var requestMessage = GetInstance();

            requestMessage.purchaseTotals = SetPurchaseTotals(orderGroup, payment.Amount);

            AddItems(requestMessage, orderGroup);

            requestMessage.apPaymentType = PayPalPaymentIndicator;
            requestMessage.apCaptureService = new APCaptureService
            {
                run = "true",
                authRequestID = payment.CyberSourceRequestId
            };

            return requestMessage;
        }

        /// <summary>
        /// The refund sends totals and the stored request ID as refundRequestID, with no items.
        /// </summary>
        public static RequestMessage BuildPayPalRefundRequestMessage(IOrderGroup orderGroup, ICyberSourcePayPalPayment payment)
        {
            var requestMessage = GetInstance();

            requestMessage.purchaseTotals = SetPurchaseTotals(orderGroup, payment.Amount);

            requestMessage.apPaymentType = PayPalPaymentIndicator;
            requestMessage.apRefundService = new APRefundService
            {
                run = "true",
                refundRequestID = payment.CyberSourceRequestId
            };

            return requestMessage;
        }

        /// <summary>
        /// Every builder here calls this without an argument, so merchantReferenceCode is always
        /// the configured merchant ID.
        /// </summary>
        private static RequestMessage GetInstance(string merchantReferenceCode = null)
        {
            return new RequestMessage
            {
                partnerSolutionID = "YOUR_PARTNER_SOLUTION_ID",
                merchantID = CyberSourceMerchantId,
                merchantReferenceCode = merchantReferenceCode ?? CyberSourceMerchantId
            };
        }

        private static CCAuthService SetAuthorizationService()
        {
            return new CCAuthService { run = "true" };
        }

        /// <summary>
        /// The authorization request ID is optional: sale messages omit it because authorization
        /// and capture run in the same request.
        /// </summary>
        private static CCCaptureService SetCaptureService(string authorizationRequestId = null)
        {
            var captureService = new CCCaptureService { run = "true" };

            if (authorizationRequestId != null)
            {
                captureService.authRequestID = authorizationRequestId;
            }

            return captureService;
        }

        /// <summary>
        /// Every amount is formatted with "F" under the invariant culture, which gives two decimal
        /// places and a dot, e.g. 12.5 becomes "12.50". The grand total comes from the payment
        /// amount, not the order. The subtotal is the order subtotal minus order-level discounts,
        /// passed through RoundedTruncate(2).
        /// </summary>
        private static PurchaseTotals SetPurchaseTotals(IOrderGroup orderGroup, decimal totalAmount)
        {
            return new PurchaseTotals
            {
                currency = orderGroup.Currency,
                grandTotalAmount = totalAmount.ToString("F", CultureInfo.InvariantCulture),
                subtotalAmount = GetDiscountedSubTotal(orderGroup).RoundedTruncate(2).ToString("F", CultureInfo.InvariantCulture),
                shippingAmount = orderGroup.GetShippingSubTotal().Amount.ToString("F", CultureInfo.InvariantCulture),
                taxAmount = orderGroup.GetTaxTotal().Amount.ToString("F", CultureInfo.InvariantCulture),
                shippingDiscountAmount = orderGroup.GetShippingDiscountTotal().Amount.ToString("F", CultureInfo.InvariantCulture),
            };
        }

        /// <summary>
        /// Wraps the stored card token so the gateway can charge that saved payment method.
        /// </summary>
        private static RecurringSubscriptionInfo SetRecurringSubscriptionInfo(string token)
        {
            return new RecurringSubscriptionInfo
            {
                subscriptionID = token
            };
        }

        /// <summary>
        /// The configuration flag decides whether any fraud data or device fingerprint is attached
        /// at all.
        /// </summary>
        private static void SetDecisionManager(RequestMessage requestMessage, IConfiguration configuration, IBaseCyberSourcePayment payment)
        {
            if (configuration.DecisionManagerIsEnabled)
            {
                AddDecisionManagerInformation(requestMessage, payment);
                AddDeviceFingerprintId(requestMessage, payment);
            }
        }

        private static void AddDeviceFingerprintId(RequestMessage requestMessage, IBaseCyberSourcePayment payment)
        {
            // The fingerprint ID is added only when cybs.orgId is set, is not empty and is not the
            // literal "CHANGE-THIS".
            var orgId = ConfigurationManager.AppSettings["cybs.orgId"];

            if (!CollectionExtensions.IsNullOrEmpty(orgId) && orgId != "CHANGE-THIS")
            {
                requestMessage.deviceFingerprintID = payment.CyberSourceDeviceFingerprintId;
            }
        }

        /// <summary>
        /// Fills the fraud-screening fields from JSON stored on the payment. The enabled value sent
        /// comes from that JSON, separately from the configuration flag checked in
        /// SetDecisionManager.
        /// </summary>
        private static void AddDecisionManagerInformation(RequestMessage requestMessage, IBaseCyberSourcePayment payment)
        {
            var decisionManagerBaseInformation = GetDecisionManagerInformation(payment);

            // When the JSON deserializes to null, no fraud fields, business rules or
            // decisionManager block are added.
            if (decisionManagerBaseInformation == null)
            {
                return;
            }

            // The existing bill-to from AddBillTo is extended so the address fields stay. Only
            // when no billing address exists is a new BillTo created, holding the fraud fields
            // alone.
            if (requestMessage.billTo != null)
            {
                requestMessage.billTo.ipAddress = decisionManagerBaseInformation.CustomerIpAddress;
                requestMessage.billTo.httpBrowserCookiesAccepted = decisionManagerBaseInformation.IsHttpBrowserCookiesAccepted ? "true" : "false";
                requestMessage.billTo.httpBrowserType = decisionManagerBaseInformation.HttpBrowserType;
                requestMessage.billTo.dateOfBirth = decisionManagerBaseInformation.CustomerDateOfBirth;
                requestMessage.billTo.customerID = decisionManagerBaseInformation.CustomerId;
                requestMessage.billTo.ipNetworkAddress = decisionManagerBaseInformation.IpNetworkAddress;
                requestMessage.billTo.hostname = decisionManagerBaseInformation.HostName;
            }
            else
            {
                requestMessage.billTo = new BillTo
                {
                    ipAddress = decisionManagerBaseInformation.CustomerIpAddress,
                    httpBrowserCookiesAccepted = decisionManagerBaseInformation.IsHttpBrowserCookiesAccepted ? "true" : "false",
                    httpBrowserType = decisionManagerBaseInformation.HttpBrowserType,
                    dateOfBirth = decisionManagerBaseInformation.CustomerDateOfBirth,
                    customerID = decisionManagerBaseInformation.CustomerId,
                    ipNetworkAddress = decisionManagerBaseInformation.IpNetworkAddress,
                    hostname = decisionManagerBaseInformation.HostName
                };
            }

            // A score threshold is sent only when the JSON supplies a non-empty one.
            if (!CollectionExtensions.IsNullOrEmpty(decisionManagerBaseInformation.ScoreThreshold))
            {
                requestMessage.businessRules = new BusinessRules
                {
                    scoreThreshold = decisionManagerBaseInformation.ScoreThreshold,
                };
            }

            // The flag is sent as a lowercase "true"/"false" string, matching the other boolean
            // fields in the message.
            requestMessage.decisionManager = new DecisionManager
            {
                enabled = decisionManagerBaseInformation.IsDecisionManagerEnabled ? "true" : "false"
            };

            if (!CollectionExtensions.IsNullOrEmpty(decisionManagerBaseInformation.DecisionManagerProfile))
            {
                requestMessage.decisionManager.profile = decisionManagerBaseInformation.DecisionManagerProfile;
            }
        }

        /// <summary>
        /// Uses Newtonsoft.Json to turn the payment's stored JSON string into the information
        /// object.
        /// </summary>
        private static DecisionManagerInformation GetDecisionManagerInformation(IBaseCyberSourcePayment payment)
        {
            return JsonConvert.DeserializeObject<DecisionManagerInformation>(payment.DecisionManagerInformation);
        }

        /// <summary>
        /// Billing comes from the payment and shipping from the order, so each can be absent
        /// without affecting the other.
        /// </summary>
        private static void AddAddresses(RequestMessage requestMessage, IOrderGroup orderGroup, IPayment payment)
        {
            AddBillTo(requestMessage, payment);
            AddShipTo(requestMessage, orderGroup);
        }

        /// <summary>
        /// A payment without a billing address leaves billTo untouched; otherwise any billTo
        /// already present is replaced.
        /// </summary>
        private static void AddBillTo(RequestMessage requestMessage, IPayment payment)
        {
            var billTo = payment.BillingAddress;

            if (billTo != null)
            {
                requestMessage.billTo = new BillTo
                {
                    firstName = billTo.FirstName,
                    lastName = billTo.LastName,
                    street1 = billTo.Line1,
                    street2 = billTo.Line2,
                    city = billTo.City,
                    state = billTo.RegionCode,
                    postalCode = billTo.PostalCode,
                    country = billTo.CountryCode,
                    email = billTo.Email
                };
            }
        }

        /// <summary>
        /// Only the first shipment's address is sent. The null-conditional operator leaves shipTo
        /// unset when the order has no shipment or that shipment has no address.
        /// </summary>
        private static void AddShipTo(RequestMessage requestMessage, IOrderGroup orderGroup)
        {
            var shipTo = orderGroup.GetFirstShipment()?.ShippingAddress;

            if (shipTo != null)
            {
                requestMessage.shipTo = new ShipTo
                {
                    firstName = shipTo.FirstName,
                    lastName = shipTo.LastName,
                    street1 = shipTo.Line1,
                    street2 = shipTo.Line2,
                    city = shipTo.City,
                    state = shipTo.RegionCode,
                    postalCode = shipTo.PostalCode,
                    country = shipTo.CountryCode,
                    immutable = "true"
                };
            }
        }

        /// <summary>
        /// An order with no line items gets no item array at all, not even a remaining-amount line.
        /// </summary>
        private static void AddItems(RequestMessage requestMessage, IOrderGroup orderGroup)
        {
            var lineItems = orderGroup.GetAllLineItems().ToList();

            if (lineItems.Count > 0)
            {
                var items = new List<Item>();

                foreach (var lineItem in lineItems)
                {
                    var item = BuildItem(lineItem, orderGroup.Currency);
                    items.Add(item);
                }

                // The item prices are parsed back from their formatted strings, so the check sums
                // exactly what will be sent.
                var itemCumulativeSum = items.Sum(x => decimal.Parse(x.unitPrice, CultureInfo.InvariantCulture) * int.Parse(x.quantity, CultureInfo.InvariantCulture));
                var remainingAmount = GetDiscountedSubTotal(orderGroup) - itemCumulativeSum;

                // Any positive gap between the discounted subtotal and the summed items becomes an
                // extra line. For example, a line of 10.00 for quantity 3 whose unit price comes
                // out as "3.33" sums to 9.99, which adds a 0.01 remaining-amount item. A negative
                // or zero gap adds nothing.
                if (remainingAmount > decimal.Zero)
                {
                    items.Add(BuildRemainingAmountItem(remainingAmount));
                }

                requestMessage.item = items.ToArray();
            }
        }

        /// <summary>
        /// Turns one line item into a gateway item whose unit price is its rounded extended price
        /// spread evenly over the quantity.
        /// </summary>
        private static Item BuildItem(ILineItem lineItem, Currency currency)
        {
            var lineItemExtendedPrice = lineItem.GetExtendedPrice(currency);
            // Money.Round is applied to the extended price before it is divided.
            lineItemExtendedPrice = lineItemExtendedPrice.Round();

            // The division uses the full decimal quantity, while the quantity string below is
            // truncated by the int cast. A zero quantity makes this division throw
            // DivideByZeroException.
            var roundedUnitPrice = lineItemExtendedPrice.Amount / lineItem.Quantity;

            var item = new Item
            {
                id = lineItem.LineItemId.ToString(),
                quantity = ((int)lineItem.Quantity).ToString(CultureInfo.InvariantCulture),
                unitPrice = roundedUnitPrice.RoundedTruncate(2).ToString("F", CultureInfo.InvariantCulture),
                productSKU = lineItem.Code,
                productCode = lineItem.Code,
                productName = lineItem.DisplayName
            };
            return item;
        }

        /// <summary>
        /// Builds the single balancing line with fixed id "99999", quantity "1" and the gap as its
        /// unit price.
        /// </summary>
        private static Item BuildRemainingAmountItem(decimal amount)
        {
            return new Item
            {
                id = "99999",
                quantity = "1",
                unitPrice = amount.ToString("F", CultureInfo.InvariantCulture),
                productSKU = "Remaining-Amount",
                productCode = "Remaining-Amount",
                productName = "Remaining Amount"
            };
        }

        /// <summary>
        /// Order subtotal minus order-level discounts; shared by the purchase totals and the item
        /// balancing so both use the same figure.
        /// </summary>
        private static decimal GetDiscountedSubTotal(IOrderGroup orderGroup) => orderGroup.GetSubTotal().Amount - orderGroup.GetOrderDiscountTotal().Amount;
    }
}
