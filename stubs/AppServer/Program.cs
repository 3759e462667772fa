// Stand-in for the application server: hosts the contract IKNmPcalsWCF over net.tcp so that the
// library's calls can run. It is not the real server and runs no SQL.
using System;
using System.ServiceModel;
using System.Threading;
using KNmPcalsBD.ServiceReference;

namespace AppServer
{
    public static class Program
    {
        static int Main(string[] args)
        {
            if (args.Length < 2)
            {
                Console.WriteLine("AppServer.exe SERVER SERVICE [PROVIDER ...]");
                return 1;
            }
            string[] providers = new string[args.Length - 2];
            Array.Copy(args, 2, providers, 0, providers.Length);
            ServiceHost host = Open(args[0], args[1], providers);
            Console.WriteLine("Listening on " + host.Description.Endpoints[0].Address);
            Thread.Sleep(Timeout.Infinite);
            return 0;
        }

        /// <summary>
        /// Opens the host at net.tcp://{server}/{service}; AS_GetProviderNames answers with providers.
        /// </summary>
        public static ServiceHost Open(string server, string service, string[] providers)
        {
            KNmPcalsService.Providers = providers;
            ServiceHost host = new ServiceHost(typeof(KNmPcalsService));
            host.AddServiceEndpoint(typeof(IKNmPcalsWCF), new NetTcpBinding(SecurityMode.None),
                "net.tcp://" + server + "/" + service);
            host.Open();
            return host;
        }
    }
}
