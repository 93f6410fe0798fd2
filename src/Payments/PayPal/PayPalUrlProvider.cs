/*
 * Builds absolute URLs for PayPal redirects by prefixing a relative path with the site's base URL
 * and, optionally, the UI language code. The default constructor takes the base from the site's
 * primary host. If there is none, it falls back to the current request URL with its path replaced
 * by "/". The second constructor takes both values directly.
 */
using EPiServer.Globalization;
using EPiServer.ServiceLocation;
using EPiServer.Web;
using SELDAZO.EpiserverCyberSourceConnector.Core.Extensions;
using System;
using System.Web;

namespace SELDAZO.EpiserverCyberSourceConnector.Core.Payments.PayPal
{
    [ServiceConfiguration(typeof(IPayPalUrlProvider))]
    public class PayPalUrlProvider : IPayPalUrlProvider
    {
        private readonly string _primaryUrl;
        private readonly string _currentLanguage;

        public PayPalUrlProvider()
        {
            _primaryUrl = SiteDefinition.Current.Hosts.GetPrimaryHostDefinition()?.Url?.AbsoluteUri
                          ?? HttpContext.Current.Request.Url.AbsoluteUri.Replace(HttpContext.Current.Request.Url.AbsolutePath, "/");
            _currentLanguage = GlobalizationSettings.UICultureLanguageCode;
        }

        public PayPalUrlProvider(string primaryUrl, string currentLanguage)
        {
            _primaryUrl = primaryUrl;
            _currentLanguage = currentLanguage;
        }

        public string GetAbsoluteUrl(string relativeUrl, bool addLanguageSegment)
        {
            if (relativeUrl == null)
            {
                throw new ArgumentNullException("relativeUrl");
            }

            // A non-empty path without a leading slash gets one, so cancel becomes /cancel; an
            // empty path stays empty.
            if (relativeUrl.Length > 0 && !relativeUrl.StartsWith("/"))
            {
                relativeUrl = "/" + relativeUrl;
            }

            if (addLanguageSegment)
                return _primaryUrl + _currentLanguage + relativeUrl;

            // The base URL ends in "/", so the relative URL's leading slash is dropped here.
            return _primaryUrl + relativeUrl.TrimStart('/');
        }
    }
}
