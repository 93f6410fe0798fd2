/*
 * Stand-in for EPiServer Commerce's order abstractions (the platform cannot be had here): the
 * order, payment, address, shipment and line item contracts, the totals computed from the order's
 * own data, the order group builders and factory, the order repository, the payment method
 * contract and the payment processing result.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using EPiServer.ServiceLocation;
using Mediachase.Commerce;

namespace EPiServer.Commerce.Order
{
    public interface IOrderGroup
    {
        Currency Currency { get; set; }
        IList<IShipment> Shipments { get; }
        decimal OrderDiscountAmount { get; set; }
        decimal TaxRate { get; set; }
        IEnumerable<IPayment> Payments { get; }
        void AddPayment(IPayment payment);
    }

    public interface IPayment
    {
        decimal Amount { get; set; }
        Guid PaymentMethodId { get; set; }
        string PaymentMethodName { get; set; }
        string Status { get; set; }
        string TransactionType { get; set; }
        Hashtable Properties { get; }
        IOrderAddress BillingAddress { get; set; }
    }

    public interface IOrderAddress
    {
        string FirstName { get; set; }
        string LastName { get; set; }
        string Line1 { get; set; }
        string Line2 { get; set; }
        string City { get; set; }
        string RegionCode { get; set; }
        string PostalCode { get; set; }
        string CountryCode { get; set; }
        string Email { get; set; }
    }

    public interface IShipment
    {
        IOrderAddress ShippingAddress { get; set; }
        IList<ILineItem> LineItems { get; }
        decimal ShippingCost { get; set; }
        decimal ShippingDiscountAmount { get; set; }
    }

    public interface ILineItem
    {
        int LineItemId { get; set; }
        string Code { get; set; }
        string DisplayName { get; set; }
        decimal Quantity { get; set; }
        decimal PlacedPrice { get; set; }
        decimal DiscountAmount { get; set; }
    }

    /// <summary>
    /// These totals are computed straight from the order's own fields. EPiServer Commerce gets them
    /// from its calculator services.
    /// </summary>
    public static class OrderGroupExtensions
    {
        public static IEnumerable<ILineItem> GetAllLineItems(this IOrderGroup orderGroup) =>
            orderGroup.Shipments.SelectMany(s => s.LineItems);

        public static IShipment GetFirstShipment(this IOrderGroup orderGroup) => orderGroup.Shipments.FirstOrDefault();

        public static Money GetExtendedPrice(this ILineItem lineItem, Currency currency) =>
            new Money(lineItem.PlacedPrice * lineItem.Quantity - lineItem.DiscountAmount, currency);

        public static Money GetSubTotal(this IOrderGroup orderGroup) =>
            new Money(orderGroup.GetAllLineItems().Sum(l => l.GetExtendedPrice(orderGroup.Currency).Amount), orderGroup.Currency);

        public static Money GetOrderDiscountTotal(this IOrderGroup orderGroup) =>
            new Money(orderGroup.OrderDiscountAmount, orderGroup.Currency);

        public static Money GetShippingSubTotal(this IOrderGroup orderGroup) =>
            new Money(orderGroup.Shipments.Sum(s => s.ShippingCost), orderGroup.Currency);

        public static Money GetShippingDiscountTotal(this IOrderGroup orderGroup) =>
            new Money(orderGroup.Shipments.Sum(s => s.ShippingDiscountAmount), orderGroup.Currency);

        /// <summary>
        /// Tax on the discounted goods and the discounted shipping, at the order's rate.
        /// </summary>
        public static Money GetTaxTotal(this IOrderGroup orderGroup) =>
            new Money(orderGroup.TaxRate * (orderGroup.GetSubTotal().Amount - orderGroup.OrderDiscountAmount
                + orderGroup.GetShippingSubTotal().Amount - orderGroup.GetShippingDiscountTotal().Amount), orderGroup.Currency).Round();
    }

    public interface IOrderGroupBuilder
    {
        Type ForType { get; }
        int SortOrder { get; }
        IPayment CreatePayment(Type paymentType);
    }

    public interface IOrderGroupFactory
    {
        IPayment CreatePayment(IOrderGroup orderGroup, Type paymentType);
    }

    /// <summary>
    /// Picks, among the builders made for the order group's kind, the one with the highest SortOrder.
    /// </summary>
    [ServiceConfiguration(typeof(IOrderGroupFactory), Lifecycle = ServiceInstanceScope.Singleton)]
    public class OrderGroupFactory : IOrderGroupFactory
    {
        public IPayment CreatePayment(IOrderGroup orderGroup, Type paymentType) =>
            ServiceLocator.Current.GetAllInstances<IOrderGroupBuilder>()
                .Where(b => b.ForType.IsInstanceOfType(orderGroup))
                .OrderByDescending(b => b.SortOrder)
                .First()
                .CreatePayment(paymentType);
    }

    public interface IOrderRepository
    {
        void Save(IOrderGroup orderGroup);
    }

    /// <summary>
    /// Keeps the order groups it saved, in order, for the life of the process.
    /// </summary>
    [ServiceConfiguration(typeof(IOrderRepository), Lifecycle = ServiceInstanceScope.Singleton)]
    public class OrderRepository : IOrderRepository
    {
        public List<IOrderGroup> Saved { get; } = new List<IOrderGroup>();

        /// <summary>
        /// Save only appends, so saving the same group twice lists it twice. EPiServer writes the
        /// order to its database and updates an order that already exists.
        /// </summary>
        public void Save(IOrderGroup orderGroup) => Saved.Add(orderGroup);
    }

    public interface IPaymentMethod
    {
        Guid PaymentMethodId { get; }
        string SystemKeyword { get; }
        string Name { get; }
        string Description { get; }
        IPayment CreatePayment(decimal amount, IOrderGroup orderGroup);
        bool ValidateData();
    }

    public class PaymentProcessingResult
    {
        public bool IsSuccessful { get; private set; }
        public string Message { get; private set; }
        public string RedirectUrl { get; private set; }

        public static PaymentProcessingResult CreateSuccessfulResult(string message, string redirectUrl = null) =>
            new PaymentProcessingResult { IsSuccessful = true, Message = message, RedirectUrl = redirectUrl };

        public static PaymentProcessingResult CreateUnsuccessfulResult(string message) =>
            new PaymentProcessingResult { Message = message };
    }
}

namespace EPiServer.Commerce.Storage
{
    public interface IExtendedProperties
    {
        Hashtable Properties { get; }
    }
}
