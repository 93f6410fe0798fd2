/*
 * PayPal settings add success and cancel URLs to the common configuration.
 */
namespace SELDAZO.EpiserverCyberSourceConnector.Core.Payments.PayPal
{
    public interface IPayPalConfiguration: IConfiguration
    {
        string SuccessUrl { get; set; }
        string CancelUrl { get; set; }
    }
}
