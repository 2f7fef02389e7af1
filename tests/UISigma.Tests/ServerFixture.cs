using System;
using System.Collections.Specialized;
using System.IO;
using Brironix.UISigma.Behaviour;
using Brironix.UISigma.Stubs;
using Xunit;

// The schema registry is process-wide and not thread-safe, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Brironix.UISigma.Tests
{
	/// <summary>
	/// Starts the stand-in ERP server in-process on a free 127.0.0.1 port for the tests that
	/// talk to it, and registers the order schema from it.
	/// </summary>
	public class ServerFixture : IDisposable
	{
		public const string OrderSchema = "http://scshost/Schemas/Brironix/1.1/Order.xsd";
		public ScaServer Server;
		public string Host;

		public ServerFixture()
		{
			Server = new ScaServer(Path.Combine(AppContext.BaseDirectory, "data"));
			Host = new Uri(Server.Start(0)).Authority;
			DocumentSchemas.RegisterSchemaEx("Order", OrderSchema, Host);
		}

		/// <summary>
		/// A form's parameters pointing at the stand-in.
		/// </summary>
		public NameValueCollection Params()
		{
			NameValueCollection objParams = new NameValueCollection();
			objParams["svr"] = Server.BaseUrl;
			objParams["usrlan"] = "ENG";
			objParams["usr"] = "jdoe";
			objParams["ccode"] = "C1";
			objParams["year"] = "2026";
			return objParams;
		}

		public void Dispose()
		{
			Server.Stop();
		}
	}

	[CollectionDefinition("server")]
	public class ServerCollection : ICollectionFixture<ServerFixture>
	{
	}
}
