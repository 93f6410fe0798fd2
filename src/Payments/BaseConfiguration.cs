/*
 * Loads a payment method's settings from the commerce payment configuration. Each subclass names
 * its method by system name, and construction fetches that method for the current site language.
 * It builds a name-to-value dictionary from the method's parameter rows unless one is passed in,
 * then calls the virtual GetParametersValues. That call runs inside the base constructor, before
 * any derived constructor body. ConfigurationHelper separately finds one parameter row by name.
 */
using Castle.Core.Internal;
using Mediachase.Commerce.Core;
using Mediachase.Commerce.Orders.Dto;
using Mediachase.Commerce.Orders.Managers;
using System.Collections.Generic;
using System.Linq;

namespace SELDAZO.EpiserverCyberSourceConnector.Core.Payments
{
    public static class ConfigurationHelper
    {
        public static PaymentMethodDto.PaymentMethodParameterRow GetParameterByName(PaymentMethodDto paymentMethodDto, string parameterName)
        {
            // Quotes in the name are doubled so it fits inside the DataTable filter expression;
            // for example a'b becomes 'a''b'.
            var rows = (PaymentMethodDto.PaymentMethodParameterRow[]) paymentMethodDto.PaymentMethodParameter.Select($"Parameter = '{parameterName?.Replace("'", "''")}'");
            if (rows.Length == 0)
                return null;

            // When several rows match, the first one is returned.
            return rows[0];
        }
    }

    public abstract class BaseConfiguration
    {
        protected IDictionary<string, string> Settings;
        private PaymentMethodDto _paymentMethodDto;

        public const string TransactionTypeParameter = "CyberSourceTransactionType";
        public const string DecisionManagerIsEnabledParameter = "DecisionManagerIsEnabled";

        public abstract string PaymentMethodSystemName { get; }

        public string CyberSourceTransactionType { get; set; }
        public bool DecisionManagerIsEnabled { get; set; }

        protected BaseConfiguration() : this(null)
        {
        }

        protected BaseConfiguration(IDictionary<string, string> settings)
        {
            Initialize(settings);
        }

        protected void Initialize(IDictionary<string, string> settings)
        {
            // Loaded before the settings because GetSettings reads this method's rows.
            _paymentMethodDto = GetPaymentMethod();

            // A caller-supplied dictionary wins; the stored rows are read only when settings is
            // null.
            Settings = settings ?? GetSettings();

            GetParametersValues();
        }

        private IDictionary<string, string> GetSettings()
        {
            // Only the first method row is used. With no row, Settings stays null and no values
            // are read.
            var paymentMethodRow = _paymentMethodDto.PaymentMethod.FirstOrDefault();
            if (paymentMethodRow == null)
                return null;

            var parameters = paymentMethodRow.GetPaymentMethodParameterRows();
            if (parameters == null)
                return null;

            // ToDictionary throws if two rows share a parameter name.
            return parameters.ToDictionary(row => row.Parameter, row => row.Value);
        }

        protected virtual void GetParametersValues()
        {
            if (Settings != null)
            {
                CyberSourceTransactionType = GetParameterValue(TransactionTypeParameter);
                // Only the exact string "1" enables the flag; a missing parameter yields an empty
                // string and so false.
                DecisionManagerIsEnabled = GetParameterValue(DecisionManagerIsEnabledParameter) == "1";
            }
        }

        protected string GetParameterValue(string parameterName)
        {
            // A missing parameter gives an empty string rather than null.
            if (!Settings.TryGetValue(parameterName, out string parameterValue))
                return string.Empty;

            return parameterValue;
        }

        public PaymentMethodDto GetPaymentMethod()
        {
            return PaymentManager.GetPaymentMethodBySystemName(PaymentMethodSystemName, SiteContext.Current.LanguageName);
        }
    }
}
