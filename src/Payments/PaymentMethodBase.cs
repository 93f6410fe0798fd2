/*
 * Shared base for checkout payment methods. It holds the id, name and description, the order group
 * factory used to create payments, and the method data and row that subclasses load in their
 * constructors. Subclasses supply the keyword, payment creation and validation.
 */
using EPiServer.Commerce.Order;
using Mediachase.Commerce.Orders.Dto;
using System;

namespace SELDAZO.EpiserverCyberSourceConnector.Core.Payments
{
    public abstract class PaymentMethodBase : IPaymentMethod
    {
        public Guid PaymentMethodId { get; protected set; }
        public string Name { get; protected set; }
        public string Description { get; protected set; }

        protected readonly IOrderGroupFactory OrderGroupFactory;

        protected PaymentMethodDto PaymentMethodDto;
        protected PaymentMethodDto.PaymentMethodRow PaymentMethod;

        public abstract string SystemKeyword { get; }

        protected PaymentMethodBase(IOrderGroupFactory orderGroupFactory)
        {
            OrderGroupFactory = orderGroupFactory;
        }

        public abstract IPayment CreatePayment(decimal amount, IOrderGroup orderGroup);
        public abstract bool ValidateData();
    }
}
