using System;
using System.IO;
using System.Web;
using System.Web.Hosting;
using Xunit;
using Xunit.Sdk;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ConnectorTests
{
    /// <summary>
    /// A real ASP.NET application in the process, on the site folder above the test assembly's bin
    /// folder. Each body runs in its domain, inside a request.
    /// </summary>
    public class AspNetSite : MarshalByRefObject
    {
        private static AspNetSite _host;

        public static void Run(Action body)
        {
            if (_host == null)
            {
                var site = Path.GetDirectoryName(AppDomain.CurrentDomain.BaseDirectory.TrimEnd(Path.DirectorySeparatorChar));
                _host = (AspNetSite)ApplicationHost.CreateApplicationHost(typeof(AspNetSite), "/", site);
            }

            var failure = _host.InRequest(body);
            if (failure != null)
                throw new XunitException(failure);
        }

        public string InRequest(Action body)
        {
            HttpContext.Current = new HttpContext(new SimpleWorkerRequest("checkout", "", new StringWriter()));
            try
            {
                body();
                return null;
            }
            catch (Exception e)
            {
                return e.ToString();
            }
            finally
            {
                HttpContext.Current = null;
            }
        }

        public override object InitializeLifetimeService() => null;
    }
}
