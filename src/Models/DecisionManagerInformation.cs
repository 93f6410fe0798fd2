/*
 * Holds customer and browser details plus Decision Manager settings for a payment; [Serializable]
 * lets the standard .NET formatters persist it.
 */
using System;

namespace SELDAZO.EpiserverCyberSourceConnector.Core.Models
{
    [Serializable]
    public class DecisionManagerInformation
    {   
        /// <summary>
        /// Both flags start as true, so a new instance counts as cookies accepted and Decision
        /// Manager enabled.
        /// </summary>
        public bool IsHttpBrowserCookiesAccepted { get; set; } = true;
        public bool IsDecisionManagerEnabled { get; set; } = true;
        public string CustomerIpAddress { get; set; }
        public string CustomerDateOfBirth { get; set; }
        public string CustomerId { get; set; }
        public string HttpBrowserType { get; set; }
        public string IpNetworkAddress { get; set; }
        public string HostName { get; set; }
        /// <summary>
        /// The threshold is kept as a string, not a number.
        /// </summary>
        public string ScoreThreshold { get; set; }
        public string DecisionManagerProfile { get; set; }
    }
}
