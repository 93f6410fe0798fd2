/*
 * Picks the host definition to treat as a site's primary address from a list of hosts.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using EPiServer.Web;

namespace SELDAZO.EpiserverCyberSourceConnector.Core.Extensions
{
    public static class HostDefinitionExtensions
    {
        public static HostDefinition GetPrimaryHostDefinition(this IList<HostDefinition> hosts)
        {
            if (hosts == null)
            {
                throw new ArgumentNullException("hosts");
            }
            // Returns the first entry in list order that is marked Primary and is not a wildcard
            // host, or null when none qualifies.
            return hosts.FirstOrDefault(h => h.Type == HostDefinitionType.Primary && !h.IsWildcardHost());
        }
    }
}
