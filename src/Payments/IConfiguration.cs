/*
 * Common settings for a payment method: its system name, transaction type and Decision Manager
 * switch, with GetPaymentMethod returning the method's PaymentMethodDto.
 */
using Mediachase.Commerce.Orders.Dto;

namespace SELDAZO.EpiserverCyberSourceConnector.Core.Payments
{
    public interface IConfiguration
    {
        string PaymentMethodSystemName { get; }
        string CyberSourceTransactionType { get; set; }
        bool DecisionManagerIsEnabled { get; set; }

        PaymentMethodDto GetPaymentMethod();
    }
}
