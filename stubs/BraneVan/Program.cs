// Stands in for the braneVan server: runs it on the port of the game's WebConfig (or the first argument) until Ctrl+C.
using System;
using System.IO;
using System.Text.Json;
using System.Threading;

namespace BraneVan
{
	/// <summary>
	/// `dotnet run --project stubs/BraneVan [PORT]`: serves until Ctrl+C.
	/// </summary>
	public static class Program
	{
		#region Constants

		public const string WEB_CONFIG_FILE = "WebConfig.json";

		#endregion

		#region Entry

		public static int Main(string[] args)
		{
			int port;
			if (args.Length > 0)
			{
				if (!int.TryParse(args[0], out port))
				{
					Console.Error.WriteLine("usage: BraneVan [PORT]");
					return 2;
				}
			}
			else
			{
				port = ReadConfigPort();
			}

			Server.Start(port);

			ManualResetEventSlim stopped = new ManualResetEventSlim(false);
			Console.CancelKeyPress += (sender, e) =>
			{
				e.Cancel = true;
				stopped.Set();
			};

			Console.WriteLine("[braneVan] Ctrl+C stops it.");
			stopped.Wait();

			Server.Stop();
			return 0;
		}

		#endregion

		#region Private methods

		/// <summary>
		/// The port of "url" in WebConfig.json: beside the program, else src/Assets/Resources/ from here.
		/// </summary>
		private static int ReadConfigPort()
		{
			string path = Path.Combine(AppContext.BaseDirectory, WEB_CONFIG_FILE);
			if (!File.Exists(path))
			{
				path = Path.Combine("src", "Assets", "Resources", WEB_CONFIG_FILE);
			}

			using (JsonDocument document = JsonDocument.Parse(File.ReadAllText(path)))
			{
				return new Uri(document.RootElement.GetProperty("url").GetString()).Port;
			}
		}

		#endregion
	}
}
