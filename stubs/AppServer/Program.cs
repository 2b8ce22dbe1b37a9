// Stand-in for the application server: opens the KFdProgrWCF service on net.tcp.
using System;
using System.ServiceModel;
using System.ServiceModel.Description;
using KactusDiscovery;
using KFdProgrBD.ServiceReference;

namespace AppServer
{
	public static class Program
	{
		/// <summary>
		/// Abre el servicio en la dirección base dada, ruta KFdProgrWCF, y devuelve el host abierto.
		/// </summary>
		public static ServiceHost Abrir(string direccion)
		{
			ServiceHost host = new ServiceHost(typeof(Servicio), new Uri(direccion));
			ServiceEndpoint endpoint = host.AddServiceEndpoint(typeof(IKFdProgrWCF), new NetTcpBinding(SecurityMode.None), "KFdProgrWCF");
			KnownTypesOperationBehavior.ApplyTo(endpoint);
			host.Open();
			return host;
		}

		static void Main(string[] args)
		{
			ServiceHost host = Abrir(args.Length > 0 ? args[0] : "net.tcp://localhost:8523/");
			Console.WriteLine("Escuchando en " + host.Description.Endpoints[0].Address.Uri);
			// Hasta que se lea una línea o se cierre la entrada estándar.
			Console.ReadLine();
			host.Close();
		}
	}
}
