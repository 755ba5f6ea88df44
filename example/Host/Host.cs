using System;
using System.IO;
using System.Web;
using System.Web.Hosting;

namespace VS_Web_Framework.Example
{
    // Does IIS's part for the example: runs one request on the ASP.NET application in the folder above bin/ and prints the response.
    // Usage: mono example/bin/Host.exe PAGE [QUERY]
    public class Host : MarshalByRefObject
    {
        public void ProcessRequest(string page, string query)
        {
            HttpRuntime.ProcessRequest(new SimpleWorkerRequest(page, query, Console.Out));
        }

        static void Main(string[] args)
        {
            string exampleFolder = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../"));
            Host host = (Host)ApplicationHost.CreateApplicationHost(typeof(Host), "/", exampleFolder);
            host.ProcessRequest(args[0], args.Length > 1 ? args[1] : "");
        }
    }
}
