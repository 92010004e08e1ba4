// Stand-in for the Kactus application server (the IKNmPcerdWCF service), which can't be had here.
// Keeps everything in memory; written from the calls that KNmPcerdBD makes.
using System;
using System.ServiceModel;
using System.Threading;
using KNmPcerdBD.ServiceReference;

namespace KactusServer
{
    public static class Program
    {
        public static ServiceHost Open(string port)
        {
            ServiceHost host = new ServiceHost(typeof(KactusService));
            // 127.0.0.1, not localhost: with localhost Mono listens on every interface.
            host.AddServiceEndpoint(typeof(IKNmPcerdWCF), new NetTcpBinding(SecurityMode.None),
                "net.tcp://127.0.0.1:" + port + "/IKNmPcerdWCF");
            host.Open();
            return host;
        }

        public static void Main(string[] args)
        {
            ServiceHost host = Open(args.Length > 0 ? args[0] : "8090");
            Console.WriteLine(host.Description.Endpoints[0].Address);
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
