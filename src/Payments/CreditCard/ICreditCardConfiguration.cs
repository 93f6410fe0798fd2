/*
 * Card settings added to the common configuration: secret and access keys, a profile ID, an
 * unsigned field list, a phone flag and a separate Secure Acceptance transaction type, all held as
 * strings.
 */
namespace SELDAZO.EpiserverCyberSourceConnector.Core.Payments.CreditCard
{
    public interface ICreditCardConfiguration: IConfiguration
    {
        string SecretKey { get; set; }
        string AccessKey { get; set; }
        string ProfileId { get; set; }
        string UnsignedFields { get; set; }
        string IsPhoneNumberAdded { get; set; }
        string SecureAcceptanceTransactionType { get; set; }
    }
}
