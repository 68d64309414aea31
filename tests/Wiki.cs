using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using ICSharpCode.SharpZipLib.Zip;
using Xunit;

// Each test points the one default proxy at its own stand-in.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace WikiUploader.Tests
{
	/// <summary>The wiki stand-in on a free port, reached as the program reaches it: through a proxy.</summary>
	public sealed class Wiki : IDisposable
	{
		public const string URL = "http://www1.atwiki.jp/test/";
		global::WikiServer.WikiServer server = new global::WikiServer.WikiServer();

		public Wiki()
		{
			TcpListener free = new TcpListener(IPAddress.Loopback, 0);
			free.Start();
			int port = ((IPEndPoint)free.LocalEndpoint).Port;
			free.Stop();
			this.server.Start(port);
			WebRequest.DefaultWebProxy = new WebProxy("http://127.0.0.1:" + port + "/");
		}

		public void Dispose()
		{
			this.server.Stop();
		}

		/// <summary>A backup ZIP: download.log as given, and each page's source as src\N.txt.</summary>
		public static string MakeZip(string downloadLog, params string[] sources)
		{
			string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(Path.Combine(folder, "src"));
			if (downloadLog != null)
			{
				File.WriteAllText(Path.Combine(folder, "download.log"), downloadLog);
			}
			for (int i = 0; i < sources.Length; i++)
			{
				File.WriteAllText(Path.Combine(folder, "src", (i + 1) + ".txt"), sources[i]);
			}
			string zip = folder + ".zip";
			new FastZip().CreateZip(zip, folder, true, "");
			return zip;
		}

		/// <summary>download.log lines for the pages, the Nth page's source being src\N.txt.</summary>
		public static string Log(params string[] names)
		{
			string log = "";
			for (int i = 0; i < names.Length; i++)
			{
				log += "x\t" + (i + 1) + "\t" + names[i] + "\tsrc\\" + (i + 1) + ".txt\t-\n";
			}
			return log;
		}
	}
}
