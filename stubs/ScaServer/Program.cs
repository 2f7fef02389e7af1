// Starts the stand-in ERP application server (ScaServer) on the port given, or a free one, and
// serves until stopped.
using System;
using System.IO;
using System.Threading;

namespace Brironix.UISigma.Stubs
{
	public class Program
	{
		public static void Main(string[] args)
		{
			int intPort = args.Length > 0 ? int.Parse(args[0]) : 0;
			ScaServer objServer = new ScaServer(Path.Combine(AppContext.BaseDirectory, "data"));
			Console.WriteLine("ScaServer serves " + objServer.Start(intPort));
			Thread.Sleep(Timeout.Infinite);
		}
	}
}
