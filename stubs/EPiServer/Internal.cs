/*
 * Stand-in for EPiServer Commerce's own builders and serializable cart model (the platform cannot
 * be had here). OrderGroupBuilder serves meta-data carts and creates the class that the service
 * locator has registered for the requested payment type; SerializableCartBuilder serves
 * serializable carts and gives a plain SerializablePayment.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using EPiServer.Commerce.Storage;
using EPiServer.ServiceLocation;
using Mediachase.Commerce.Orders;
using Newtonsoft.Json;

namespace EPiServer.Commerce.Order.Internal
{
    [ServiceConfiguration(typeof(IOrderGroupBuilder), Lifecycle = ServiceInstanceScope.Singleton)]
    public class OrderGroupBuilder : IOrderGroupBuilder
    {
        public Type ForType => typeof(Cart);
        public int SortOrder => 0;

        public IPayment CreatePayment(Type paymentType) => (IPayment)ServiceLocator.Current.GetInstance(paymentType);
    }

    [ServiceConfiguration(typeof(IOrderGroupBuilder), Lifecycle = ServiceInstanceScope.Singleton)]
    public class SerializableCartBuilder : IOrderGroupBuilder
    {
        public Type ForType => typeof(SerializableCart);
        public int SortOrder => 0;

        public IPayment CreatePayment(Type paymentType) => new SerializablePayment();
    }

    [JsonConverter(typeof(PaymentConverter))]
    public class SerializablePayment : IPayment, IExtendedProperties
    {
        public decimal Amount { get; set; }
        public Guid PaymentMethodId { get; set; }
        public string PaymentMethodName { get; set; }
        public string Status { get; set; }
        public string TransactionType { get; set; }
        public PaymentType PaymentType { get; set; }
        public string ImplementationClass { get; set; }
        public Hashtable Properties { get; set; } = new Hashtable();
        public IOrderAddress BillingAddress { get; set; }
    }

    public class SerializableOrderAddress : IOrderAddress
    {
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string Line1 { get; set; }
        public string Line2 { get; set; }
        public string City { get; set; }
        public string RegionCode { get; set; }
        public string PostalCode { get; set; }
        public string CountryCode { get; set; }
        public string Email { get; set; }
    }

    /// <summary>
    /// A cart kept in serialized form; its payments are written with their class.
    /// </summary>
    public class SerializableCart : OrderGroup
    {
        [JsonProperty(ItemConverterType = typeof(PaymentConverter))]
        public List<IPayment> SerializedPayments { get; set; } = new List<IPayment>();

        public override IEnumerable<IPayment> Payments => SerializedPayments;

        public override void AddPayment(IPayment payment) => SerializedPayments.Add(payment);
    }
}

namespace EPiServer.Web
{
    public enum HostDefinitionType
    {
        Undefined,
        Primary
    }

    public class HostDefinition
    {
        public string Name { get; set; }
        public Uri Url { get; set; }
        public HostDefinitionType Type { get; set; }

        public bool IsWildcardHost() => Name == "*";
    }

    public class SiteDefinition
    {
        /// <summary>
        /// One settable instance serves the whole process and starts with no hosts. EPiServer works
        /// out the current site from the request.
        /// </summary>
        public static SiteDefinition Current { get; set; } = new SiteDefinition();

        public IList<HostDefinition> Hosts { get; set; } = new List<HostDefinition>();
    }
}

namespace EPiServer.Globalization
{
    public static class GlobalizationSettings
    {
        public static string UICultureLanguageCode { get; set; } = "en";
    }
}
