/*
 * Stand-in for Mediachase Commerce's payment method store and payment plug-in contracts (the
 * platform cannot be had here): the typed PaymentMethodDto, PaymentManager, which answers from the
 * payment methods that the host has set up, and the gateway base class and plug-in interface.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using EPiServer.Commerce.Order;
using Mediachase.Commerce.Orders.Dto;

namespace Mediachase.Commerce.Orders.Dto
{
    /// <summary>
    /// A typed DataSet of payment methods and their parameters.
    /// </summary>
    public class PaymentMethodDto : DataSet
    {
        public PaymentMethodDto()
        {
            Tables.Add(PaymentMethod);
            Tables.Add(PaymentMethodParameter);
            Relations.Add("PaymentMethodParameters", PaymentMethod.Columns["PaymentMethodId"], PaymentMethodParameter.Columns["PaymentMethodId"]);
        }

        public PaymentMethodDataTable PaymentMethod { get; } = new PaymentMethodDataTable();
        public PaymentMethodParameterDataTable PaymentMethodParameter { get; } = new PaymentMethodParameterDataTable();

        public class PaymentMethodDataTable : DataTable, IEnumerable<PaymentMethodRow>
        {
            public PaymentMethodDataTable() : base("PaymentMethod")
            {
                // Only these five columns exist here; Mediachase's PaymentMethod table carries
                // more, such as ClassName and IsActive.
                Columns.Add("PaymentMethodId", typeof(Guid));
                Columns.Add("Name", typeof(string));
                Columns.Add("Description", typeof(string));
                Columns.Add("SystemKeyword", typeof(string));
                Columns.Add("LanguageId", typeof(string));
            }

            public PaymentMethodRow AddPaymentMethodRow(Guid paymentMethodId, string name, string description, string systemKeyword, string languageId)
            {
                var row = (PaymentMethodRow)NewRow();
                row.PaymentMethodId = paymentMethodId;
                row.Name = name;
                row.Description = description;
                row.SystemKeyword = systemKeyword;
                row.LanguageId = languageId;
                Rows.Add(row);
                return row;
            }

            protected override Type GetRowType() => typeof(PaymentMethodRow);

            protected override DataRow NewRowFromBuilder(DataRowBuilder builder) => new PaymentMethodRow(builder);

            public IEnumerator<PaymentMethodRow> GetEnumerator() => Rows.Cast<PaymentMethodRow>().GetEnumerator();

            IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
        }

        public class PaymentMethodRow : DataRow
        {
            internal PaymentMethodRow(DataRowBuilder builder) : base(builder)
            {
            }

            public Guid PaymentMethodId { get => (Guid)this["PaymentMethodId"]; set => this["PaymentMethodId"] = value; }
            public string Name { get => this["Name"] as string; set => this["Name"] = value; }
            public string Description { get => this["Description"] as string; set => this["Description"] = value; }
            public string SystemKeyword { get => this["SystemKeyword"] as string; set => this["SystemKeyword"] = value; }
            public string LanguageId { get => this["LanguageId"] as string; set => this["LanguageId"] = value; }

            public PaymentMethodParameterRow[] GetPaymentMethodParameterRows() =>
                GetChildRows("PaymentMethodParameters").Cast<PaymentMethodParameterRow>().ToArray();
        }

        public class PaymentMethodParameterDataTable : DataTable
        {
            public PaymentMethodParameterDataTable() : base("PaymentMethodParameter")
            {
                Columns.Add("PaymentMethodId", typeof(Guid));
                Columns.Add("Parameter", typeof(string));
                Columns.Add("Value", typeof(string));
            }

            public PaymentMethodParameterRow AddPaymentMethodParameterRow(PaymentMethodRow paymentMethod, string parameter, string value)
            {
                var row = (PaymentMethodParameterRow)NewRow();
                row.PaymentMethodId = paymentMethod.PaymentMethodId;
                row.Parameter = parameter;
                row.Value = value;
                Rows.Add(row);
                return row;
            }

            protected override Type GetRowType() => typeof(PaymentMethodParameterRow);

            protected override DataRow NewRowFromBuilder(DataRowBuilder builder) => new PaymentMethodParameterRow(builder);
        }

        public class PaymentMethodParameterRow : DataRow
        {
            internal PaymentMethodParameterRow(DataRowBuilder builder) : base(builder)
            {
            }

            public Guid PaymentMethodId { get => (Guid)this["PaymentMethodId"]; set => this["PaymentMethodId"] = value; }
            public string Parameter { get => this["Parameter"] as string; set => this["Parameter"] = value; }
            public string Value { get => this["Value"] as string; set => this["Value"] = value; }
        }
    }
}

namespace Mediachase.Commerce.Orders.Managers
{
    public static class PaymentManager
    {
        /// <summary>
        /// The payment methods that the host has set up.
        /// </summary>
        public static PaymentMethodDto PaymentMethods { get; set; } = new PaymentMethodDto();

        /// <summary>
        /// The method with that system keyword in that language, its parameters with it; an empty
        /// set when there is none.
        /// </summary>
        public static PaymentMethodDto GetPaymentMethodBySystemName(string name, string languageId)
        {
            var result = new PaymentMethodDto();
            // Filters the in-memory PaymentMethods by keyword and language as exact string
            // matches; Mediachase reads the payment methods from its database instead.
            foreach (var method in PaymentMethods.PaymentMethod.Where(m => m.SystemKeyword == name && m.LanguageId == languageId))
            {
                var copy = result.PaymentMethod.AddPaymentMethodRow(method.PaymentMethodId, method.Name, method.Description, method.SystemKeyword, method.LanguageId);
                foreach (var parameter in method.GetPaymentMethodParameterRows())
                    result.PaymentMethodParameter.AddPaymentMethodParameterRow(copy, parameter.Parameter, parameter.Value);
            }
            return result;
        }
    }
}

namespace Mediachase.Commerce.Plugins.Payment
{
    public abstract class AbstractPaymentGateway
    {
        /// <summary>
        /// This base declares only ProcessPayment; Mediachase's AbstractPaymentGateway also carries
        /// a Settings dictionary.
        /// </summary>
        public abstract bool ProcessPayment(Orders.Payment payment, ref string message);
    }

    public interface IPaymentPlugin
    {
        PaymentProcessingResult ProcessPayment(IOrderGroup orderGroup, IPayment payment);
    }
}
