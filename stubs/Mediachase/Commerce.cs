/*
 * Stand-in for Mediachase Commerce, the order and meta-data core of EPiServer Commerce (the
 * platform cannot be had here): currency and money, the site context, the meta-data order model
 * (cart, order form, payment) with its enums, the JSON converter for payments, and the meta class
 * that meta-data payments are created with.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using EPiServer.Commerce.Order;
using EPiServer.Commerce.Order.Internal;
using EPiServer.Commerce.Storage;
using Mediachase.MetaDataPlus;
using Mediachase.MetaDataPlus.Configurator;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Mediachase.Commerce
{
    [Serializable]
    public class Currency
    {
        public Currency(string code)
        {
            Code = code;
        }

        public string Code { get; }

        public static implicit operator string(Currency currency) => currency?.Code;

        public override string ToString() => Code;
    }

    /// <summary>
    /// Round always uses two places here, whatever the currency; Mediachase's Money rounds to the
    /// number of decimal digits that its currency has.
    /// </summary>
    public struct Money
    {
        public Money(decimal amount, Currency currency)
        {
            Amount = amount;
            Currency = currency;
        }

        public decimal Amount { get; }
        public Currency Currency { get; }

        /// <summary>
        /// Rounds to the currency's two decimal places, midpoints away from zero.
        /// </summary>
        public Money Round() => new Money(Math.Round(Amount, 2, MidpointRounding.AwayFromZero), Currency);
    }
}

namespace Mediachase.Commerce.Core
{
    public class SiteContext
    {
        public static SiteContext Current { get; set; } = new SiteContext();

        public string LanguageName { get; set; } = "en";
    }
}

namespace Mediachase.MetaDataPlus
{
    public class MetaDataContext
    {
    }
}

namespace Mediachase.MetaDataPlus.Configurator
{
    [Serializable]
    public class MetaClass
    {
        public string Name { get; private set; }

        /// <summary>
        /// Builds a meta class for any name, with no lookup, so it never fails or returns null;
        /// Mediachase loads the class definition from its meta-data store.
        /// </summary>
        public static MetaClass Load(MetaDataContext context, string name) => new MetaClass { Name = name };
    }
}

namespace Mediachase.Commerce.Orders
{
    public enum PaymentType
    {
        Other
    }

    public enum PaymentStatus
    {
        Pending
    }

    public enum TransactionType
    {
        Authorization,
        Sale,
        Capture,
        Credit,
        Void,
        Other
    }

    public static class OrderContext
    {
        public static MetaDataContext MetaDataContext { get; } = new MetaDataContext();
    }

    public class Shipment : IShipment
    {
        public IOrderAddress ShippingAddress { get; set; }
        public IList<ILineItem> LineItems { get; set; } = new List<ILineItem>();
        public decimal ShippingCost { get; set; }
        public decimal ShippingDiscountAmount { get; set; }
    }

    public class LineItem : ILineItem
    {
        public int LineItemId { get; set; }
        public string Code { get; set; }
        public string DisplayName { get; set; }
        public decimal Quantity { get; set; }
        public decimal PlacedPrice { get; set; }
        public decimal DiscountAmount { get; set; }
    }

    /// <summary>
    /// An order group; its totals are computed from its shipments, discounts and tax rate.
    /// </summary>
    public abstract class OrderGroup : IOrderGroup
    {
        public Currency Currency { get; set; }
        [JsonProperty(ItemConverterType = typeof(ShipmentConverter))]
        public IList<IShipment> Shipments { get; set; } = new List<IShipment>();
        public decimal OrderDiscountAmount { get; set; }
        public decimal TaxRate { get; set; }
        [JsonIgnore]
        public abstract IEnumerable<IPayment> Payments { get; }

        public abstract void AddPayment(IPayment payment);
    }

    /// <summary>
    /// A meta-data cart: its payments sit in its order form.
    /// </summary>
    public class Cart : OrderGroup
    {
        /// <summary>
        /// Each cart gets exactly one order form here, made with it; Mediachase's Cart holds a
        /// collection of order forms in OrderForms.
        /// </summary>
        public Cart()
        {
            OrderForm = new OrderForm { Parent = this };
        }

        public OrderForm OrderForm { get; }

        public override IEnumerable<IPayment> Payments => OrderForm.Payments;

        public override void AddPayment(IPayment payment)
        {
            if (payment is Payment metaPayment)
                metaPayment.Parent = OrderForm;
            OrderForm.Payments.Add(payment);
        }
    }

    public class OrderForm
    {
        public OrderGroup Parent { get; set; }
        public List<IPayment> Payments { get; } = new List<IPayment>();
    }

    /// <summary>
    /// The base of the meta-data payments. Its indexer and Properties share one store.
    /// </summary>
    [Serializable]
    public class Payment : IPayment, IExtendedProperties, ISerializable
    {
        private readonly Hashtable _fields = new Hashtable();

        public Payment(MetaClass metaClass)
        {
            MetaClass = metaClass;
        }

        protected Payment(SerializationInfo info, StreamingContext context)
        {
            MetaClass = (MetaClass)info.GetValue(nameof(MetaClass), typeof(MetaClass));
            _fields = (Hashtable)info.GetValue(nameof(Properties), typeof(Hashtable));
            Amount = info.GetDecimal(nameof(Amount));
            PaymentMethodId = (Guid)info.GetValue(nameof(PaymentMethodId), typeof(Guid));
            PaymentMethodName = info.GetString(nameof(PaymentMethodName));
            Status = info.GetString(nameof(Status));
            TransactionType = info.GetString(nameof(TransactionType));
            PaymentType = (PaymentType)info.GetValue(nameof(PaymentType), typeof(PaymentType));
            ImplementationClass = info.GetString(nameof(ImplementationClass));
        }

        public MetaClass MetaClass { get; }
        public OrderForm Parent { get; set; }
        public decimal Amount { get; set; }
        public Guid PaymentMethodId { get; set; }
        public string PaymentMethodName { get; set; }
        public string Status { get; set; }
        public string TransactionType { get; set; }
        public PaymentType PaymentType { get; set; }
        public string ImplementationClass { get; set; }
        public IOrderAddress BillingAddress { get; set; }
        public Hashtable Properties => _fields;

        public object this[string name]
        {
            get => _fields[name];
            set => _fields[name] = value;
        }

        public string GetString(string name) => _fields[name]?.ToString();

        public virtual void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue(nameof(MetaClass), MetaClass);
            info.AddValue(nameof(Properties), _fields);
            info.AddValue(nameof(Amount), Amount);
            info.AddValue(nameof(PaymentMethodId), PaymentMethodId);
            info.AddValue(nameof(PaymentMethodName), PaymentMethodName);
            info.AddValue(nameof(Status), Status);
            info.AddValue(nameof(TransactionType), TransactionType);
            info.AddValue(nameof(PaymentType), PaymentType);
            info.AddValue(nameof(ImplementationClass), ImplementationClass);
        }
    }

    /// <summary>
    /// Writes a payment's public properties, Properties included, and reads them back into the
    /// class that its ImplementationClass names.
    /// </summary>
    public class PaymentConverter : JsonConverter
    {
        public override bool CanConvert(Type objectType) => typeof(IPayment).IsAssignableFrom(objectType);

        private static IEnumerable<PropertyInfo> Fields(Type type) =>
            type.GetProperties().Where(p => p.GetIndexParameters().Length == 0 && p.GetCustomAttribute<JsonIgnoreAttribute>() == null);

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            var json = new JObject();
            foreach (var property in Fields(value.GetType()).Where(p => p.CanRead))
            {
                var field = property.GetValue(value);
                json[property.Name] = field == null ? JValue.CreateNull() : JToken.FromObject(field, serializer);
            }
            json.WriteTo(writer);
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            var json = JObject.Load(reader);
            var implementation = Type.GetType((string)json[nameof(SerializablePayment.ImplementationClass)] ?? "")
                ?? (objectType.IsAbstract ? typeof(SerializablePayment) : objectType);
            var payment = (IPayment)Activator.CreateInstance(implementation);
            foreach (var property in Fields(implementation))
            {
                var field = json[property.Name];
                if (field == null || field.Type == JTokenType.Null)
                    continue;
                if (property.Name == nameof(IPayment.Properties))
                {
                    foreach (var entry in field.ToObject<Dictionary<string, object>>(serializer))
                        payment.Properties[entry.Key] = entry.Value;
                }
                else if (property.Name == nameof(IPayment.BillingAddress))
                    payment.BillingAddress = field.ToObject<SerializableOrderAddress>(serializer);
                else if (property.CanWrite)
                    property.SetValue(payment, field.ToObject(property.PropertyType, serializer));
            }
            return payment;
        }
    }

    /// <summary>
    /// Reads a cart's shipments back as Shipment, their addresses and line items in their plain classes.
    /// </summary>
    public class ShipmentConverter : JsonConverter
    {
        public override bool CanConvert(Type objectType) => typeof(IShipment).IsAssignableFrom(objectType);

        public override bool CanWrite => false;

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer) => throw new NotSupportedException();

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            var json = JObject.Load(reader);
            return new Shipment
            {
                ShippingAddress = json[nameof(Shipment.ShippingAddress)]?.ToObject<SerializableOrderAddress>(serializer),
                LineItems = json[nameof(Shipment.LineItems)]?.ToObject<List<LineItem>>(serializer).Cast<ILineItem>().ToList() ?? new List<ILineItem>(),
                ShippingCost = (decimal?)json[nameof(Shipment.ShippingCost)] ?? 0,
                ShippingDiscountAmount = (decimal?)json[nameof(Shipment.ShippingDiscountAmount)] ?? 0
            };
        }
    }
}
