// Stand-in for the application server: `mono AppServer.exe <port>` serves IKNmIcsprWCF on
// net.tcp://localhost:<port>/IKNmIcsprWCF until it is killed.
using System;
using System.ServiceModel;
using System.Threading;

namespace AppServer
{
    class Program
    {
        static void Main(string[] args)
        {
            ServiceHost host = Servidor.Abrir(int.Parse(args[0]));
            Console.WriteLine("Escuchando en " + host.Description.Endpoints[0].Address);
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
