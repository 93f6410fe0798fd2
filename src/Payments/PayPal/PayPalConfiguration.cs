/*
 * PayPal settings read from the payment method whose system name is CyberSourcePayPal: the base
 * values plus the success and cancel URLs that the gateway turns into absolute redirect URLs.
 */
using Castle.Core.Internal;
using EPiServer.ServiceLocation;
using Mediachase.Commerce.Orders.Dto;

namespace SELDAZO.EpiserverCyberSourceConnector.Core.Payments.PayPal
{
    [ServiceConfiguration(typeof(IPayPalConfiguration))]
    public class PayPalConfiguration : BaseConfiguration, IPayPalConfiguration
    {
        public override string PaymentMethodSystemName => CyberSourcePayPalPaymentMethod.Keyword;

        public const string SuccessUrlParameter = "CyberSourcePayPalSuccessUrl";
        public const string CancelUrlParameter = "CyberSourcePayPalCancelUrl";

        public string SuccessUrl { get; set; }
        public string CancelUrl { get; set; }

        protected override void GetParametersValues()
        {
            base.GetParametersValues();

            if (Settings != null)
            {
                var successUrl = GetParameterValue(SuccessUrlParameter);
                var cancelUrl = GetParameterValue(CancelUrlParameter);

                // An empty or missing setting keeps the current value, or an empty string when
                // that is null. Because this runs from the base constructor, the current value is
                // null there, so the result is an empty string.
                SuccessUrl = !successUrl.IsNullOrEmpty() ? successUrl : (SuccessUrl ?? string.Empty);
                CancelUrl = !cancelUrl.IsNullOrEmpty() ? cancelUrl : (CancelUrl ?? string.Empty); 
            }
        }
    }
}
