// Start of the stand-in road-information service (see Veginfotjeneste.cs):
//   mono RoadInfoStub.exe [address] [data file]
// Defaults: the address in the program's app.config (http://127.0.0.1:8735/RoadInfoService) and
// roads.txt beside the exe. Runs until Ctrl+C.
using System;
using System.IO;
using System.ServiceModel;
using System.Threading;

namespace RoadInfoStub
{
	public static class Program
	{
		public static int Main(string[] args)
		{
			string adresse = (args.Length > 0) ? args[0] : "http://127.0.0.1:8735/RoadInfoService";
			string datafil = (args.Length > 1) ? args[1] : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "roads.txt");
			ManualResetEvent ferdig = new ManualResetEvent(false);
			ServiceHost host;

			try
			{
				host = Veginfotjeneste.Start(new Uri(adresse), datafil);
			}
			catch (Exception e)
			{
				Console.Error.WriteLine("Veginformasjonstjenesten kunne ikke starte: " + e.Message);
				return 1;
			}
			Console.WriteLine("Veginformasjonstjenesten (stand-in) svarer på " + adresse + " med data fra " + datafil + ". Ctrl+C avslutter.");
			Console.CancelKeyPress += (s, e) => { e.Cancel = true; ferdig.Set(); };
			ferdig.WaitOne();
			host.Close();
			return 0;
		}
	}
}
