/*
 * Stand-in for the data classes of the CyberSource SOAP client (the client library cannot be had
 * here): the request and reply messages and their parts, with the members that the connector's
 * mappers and the gateway stand-in use.
 */
namespace CyberSource.Clients.SoapServiceReference
{
    public class RequestMessage
    {
        public string merchantID;
        public string merchantReferenceCode;
        public string partnerSolutionID;
        public string paymentSolution;
        public string apPaymentType;
        public string deviceFingerprintID;
        public PurchaseTotals purchaseTotals;
        public Item[] item;
        public BillTo billTo;
        public ShipTo shipTo;
        public Card card;
        public EncryptedPayment encryptedPayment;
        public RecurringSubscriptionInfo recurringSubscriptionInfo;
        public BusinessRules businessRules;
        public DecisionManager decisionManager;
        public AP ap;
        public CCAuthService ccAuthService;
        public CCCaptureService ccCaptureService;
        public CCAuthReversalService ccAuthReversalService;
        public CCCreditService ccCreditService;
        public VoidService voidService;
        public APSessionsService apSessionsService;
        public APCheckStatusService apCheckStatusService;
        public APOrderService apOrderService;
        public APAuthService apAuthService;
        public APSaleService apSaleService;
        public APCaptureService apCaptureService;
        public APRefundService apRefundService;
    }

    public class PurchaseTotals
    {
        public string currency;
        public string grandTotalAmount;
        public string subtotalAmount;
        public string shippingAmount;
        public string taxAmount;
        public string shippingDiscountAmount;
    }

    public class Item
    {
        public string id;
        public string quantity;
        public string unitPrice;
        public string productSKU;
        public string productCode;
        public string productName;
    }

    public class BillTo
    {
        public string firstName;
        public string lastName;
        public string street1;
        public string street2;
        public string city;
        public string state;
        public string postalCode;
        public string country;
        public string email;
        public string ipAddress;
        public string httpBrowserCookiesAccepted;
        public string httpBrowserType;
        public string dateOfBirth;
        public string customerID;
        public string ipNetworkAddress;
        public string hostname;
    }

    public class ShipTo
    {
        public string firstName;
        public string lastName;
        public string street1;
        public string street2;
        public string city;
        public string state;
        public string postalCode;
        public string country;
        public string immutable;
    }

    /// <summary>
    /// Only the card type is here. The CyberSource card also carries the account number, expiry
    /// date and security code.
    /// </summary>
    public class Card
    {
        public string cardType;
    }

    public class EncryptedPayment
    {
        public string data;
        public string descriptor;
        public string encoding;
    }

    public class RecurringSubscriptionInfo
    {
        public string subscriptionID;
    }

    public class BusinessRules
    {
        public string scoreThreshold;
    }

    public class DecisionManager
    {
        public string enabled;
        public string profile;
    }

    public class AP
    {
        public string payerID;
    }

    public class CCAuthService
    {
        public string run;
    }

    public class CCCaptureService
    {
        public string run;
        public string authRequestID;
    }

    public class CCAuthReversalService
    {
        public string run;
        public string authRequestID;
    }

    public class CCCreditService
    {
        public string run;
        public string captureRequestID;
    }

    public class VoidService
    {
        public string run;
        public string voidRequestID;
    }

    public class APSessionsService
    {
        public string run;
        public string successURL;
        public string cancelURL;
    }

    public class APCheckStatusService
    {
        public string run;
        public string sessionsRequestID;
    }

    public class APOrderService
    {
        public string run;
        public string sessionsRequestID;
    }

    public class APAuthService
    {
        public string run;
        public string orderRequestID;
    }

    public class APSaleService
    {
        public string run;
        public string orderRequestID;
    }

    public class APCaptureService
    {
        public string run;
        public string authRequestID;
    }

    public class APRefundService
    {
        public string run;
        public string refundRequestID;
    }

    public class ReplyMessage
    {
        public string decision;
        public string reasonCode;
        public string requestID;
        public string additionalData;
        public string additionalProcessorResponse;
        public string[] missingField;
        public string[] invalidField;
        public CCAuthReply ccAuthReply;
        public CCCaptureReply ccCaptureReply;
        public CCAuthReversalReply ccAuthReversalReply;
        public CCCreditReply ccCreditReply;
        public VoidReply voidReply;
        public AFSReply afsReply;
        public APReply apReply;
        public APSessionsReply apSessionsReply;
        public APCheckStatusReply apCheckStatusReply;
        public APOrderReply apOrderReply;
        public APAuthReply apAuthReply;
        public APSaleReply apSaleReply;
        public APCaptureReply apCaptureReply;
        public APRefundReply apRefundReply;
    }

    /// <summary>
    /// What every reply section carries: the reason code of its service.
    /// </summary>
    public abstract class ServiceReply
    {
        public string reasonCode;
    }

    /// <summary>
    /// These reply sections hold only a reason code. The CyberSource ones also return fields such
    /// as the amount and, for an authorization, the authorization code.
    /// </summary>
    public class CCAuthReply : ServiceReply { }
    public class CCCaptureReply : ServiceReply { }
    public class CCAuthReversalReply : ServiceReply { }
    public class CCCreditReply : ServiceReply { }
    public class VoidReply : ServiceReply { }
    public class AFSReply : ServiceReply { }
    public class APCheckStatusReply : ServiceReply { }
    public class APOrderReply : ServiceReply { }
    public class APAuthReply : ServiceReply { }
    public class APSaleReply : ServiceReply { }
    public class APCaptureReply : ServiceReply { }
    public class APRefundReply : ServiceReply { }

    public class APSessionsReply : ServiceReply
    {
        public string merchantURL;
    }

    public class APReply
    {
        public string payerID;
        public string orderID;
    }
}
