/*
 * A card payment adds a token string to the shared payment fields.
 */
namespace SELDAZO.EpiserverCyberSourceConnector.Core.Payments.CreditCard
{
    public interface ICyberSourceCreditCardPayment: IBaseCyberSourcePayment
    {
        string CyberSourceToken { get; set; }
    }
}
