// Stands in for the braneVan server: sign-in, sessions, stats, one save per user and completed games over HTTP+JSON.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Threading;
using System.Web;

namespace BraneVan
{
	/// <summary>
	/// The braneVan server's plain stand-in, listening on http://127.0.0.1:PORT/.
	/// Accounts come from accounts.json; sessions, stats, saves and games live in memory until Stop.
	/// Every answer is JSON with "ok"; a refusal also has "error" and a 4xx status.
	///   GET  status                                   -> {ok}
	///   POST login (user, pass)                       -> {ok, token, displayName, verified}       401 wrong user or password
	///   POST session (token)                          -> {ok, displayName, verified}              401 unknown session
	///   POST logout (token)                           -> {ok}
	///   POST heartbeat (token)                        -> {ok, heartbeats}
	///   POST stats/register (token)                   -> {ok, stats: [{name, value}]} (what the account holds)
	///   POST stats/commit (token, stats: JSON object) -> {ok, count}
	///   POST saves/get (token)                        -> {ok, data} ("" when there is no save)
	///   POST saves/put (token, data)                  -> {ok}
	///   POST saves/clear (token)                      -> {ok}
	///   POST games/start (token)                      -> {ok, gamesStarted} (the save is cleared for the new game)
	///   POST games/complete (token, points)           -> {ok, gamesCompleted}
	/// Stand-in only, for tests: GET users/USER -> {ok, user, displayName, verified, stats: {name: value},
	///   save, gamesStarted, completedGames: [points], heartbeats, sessions}.
	/// </summary>
	public static class Server
	{
		#region Constants

		public const string ACCOUNTS_FILE = "accounts.json";

		#endregion

		#region Private members

		private static readonly object _lock = new object();
		private static HttpListener _listener;
		private static Thread _thread;
		private static int _port;
		private static Dictionary<string, Account> _accounts;
		private static Dictionary<string, Account> _sessions;

		// Quotes and markup written plainly (\" rather than \u0022), as the game's JSON reader expects.
		private static readonly JsonSerializerOptions _jsonOptions = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

		#endregion

		#region Public properties

		// Whether the server is listening.
		public static bool isRunning
		{
			get { return _listener != null; }
		}

		// The port it listens on while running.
		public static int port
		{
			get { return _port; }
		}

		#endregion

		#region Public methods

		/// <summary>
		/// Starts listening on 127.0.0.1:port with fresh memory and the accounts of accountsPath (default: accounts.json
		/// beside the assembly). Already running on that port: nothing changes.
		/// </summary>
		public static void Start(int port, string accountsPath = null)
		{
			lock (_lock)
			{
				if (_listener != null)
				{
					if (_port == port)
					{
						return;
					}

					throw new InvalidOperationException("braneVan stand-in already running on port " + _port);
				}

				LoadAccounts(accountsPath ?? Path.Combine(AppContext.BaseDirectory, ACCOUNTS_FILE));
				_sessions = new Dictionary<string, Account>();

				HttpListener listener = new HttpListener();
				listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
				listener.Start();
				_listener = listener;
				_port = port;

				_thread = new Thread(Listen_Loop);
				_thread.IsBackground = true;
				_thread.Name = "braneVan";
				_thread.Start(listener);
			}

			Log("listening on http://127.0.0.1:" + port + "/ with accounts " + string.Join(", ", _accounts.Keys));
		}

		/// <summary>
		/// Stops listening; everything kept in memory is forgotten.
		/// </summary>
		public static void Stop()
		{
			Thread thread;

			lock (_lock)
			{
				if (_listener == null)
				{
					return;
				}

				_listener.Close();
				_listener = null;
				thread = _thread;
				_thread = null;
			}

			thread.Join();
			Log("stopped");
		}

		#endregion

		#region Listening

		private static void Listen_Loop(object state)
		{
			HttpListener listener = (HttpListener)state;

			while (true)
			{
				HttpListenerContext context;
				try
				{
					context = listener.GetContext();
				}
				catch (Exception e) when (e is HttpListenerException || e is ObjectDisposedException || e is InvalidOperationException)
				{
					return;
				}

				HandleRequest(context);
			}
		}

		private static void HandleRequest(HttpListenerContext context)
		{
			HttpListenerRequest request = context.Request;
			string path = request.Url.AbsolutePath.Trim('/');
			int status;
			Dictionary<string, object> body = new Dictionary<string, object> { { "ok", false } };

			try
			{
				NameValueCollection fields = ReadFields(request);
				status = Route(request.HttpMethod, path, fields, body);
			}
			catch (Exception e)
			{
				status = 500;
				body.Clear();
				body["ok"] = false;
				body["error"] = e.Message;
			}

			body["ok"] = status == 200;

			byte[] bytes = Encoding.UTF8.GetBytes(JsonSerializer.Serialize(body, _jsonOptions));
			try
			{
				context.Response.StatusCode = status;
				context.Response.ContentType = "application/json; charset=utf-8";
				context.Response.ContentLength64 = bytes.Length;
				context.Response.OutputStream.Write(bytes, 0, bytes.Length);
				context.Response.Close();
			}
			catch (Exception e) when (e is HttpListenerException || e is ObjectDisposedException || e is IOException)
			{
				Log(request.HttpMethod + " /" + path + " answer not delivered: " + e.Message);
				return;
			}

			Log(request.HttpMethod + " /" + path + " " + status + (body.ContainsKey("error") ? " " + body["error"] : string.Empty));
		}

		private static int Route(string method, string path, NameValueCollection fields, Dictionary<string, object> body)
		{
			if (path == "status")
			{
				return HandleStatus(body);
			}

			if (path.StartsWith("users/", StringComparison.Ordinal))
			{
				return method == "GET" ? HandleUser(path.Substring("users/".Length), body) : Refuse(body, 405, "use GET");
			}

			if (method != "POST")
			{
				return path == "login" || _routes.ContainsKey(path) ? Refuse(body, 405, "use POST") : Refuse(body, 404, "no such request: " + path);
			}

			if (path == "login")
			{
				return HandleLogin(fields, body);
			}

			if (!_routes.ContainsKey(path))
			{
				return Refuse(body, 404, "no such request: " + path);
			}

			string token = fields["token"];
			Account account;
			if (string.IsNullOrEmpty(token) || !_sessions.TryGetValue(token, out account))
			{
				return Refuse(body, 401, "unknown session");
			}

			return _routes[path](token, account, fields, body);
		}

		private static int Refuse(Dictionary<string, object> body, int status, string error)
		{
			body["error"] = error;
			return status;
		}

		#endregion

		#region Handlers

		private delegate int SessionHandler(string token, Account account, NameValueCollection fields, Dictionary<string, object> body);

		// Requests that need a session, by path.
		private static readonly Dictionary<string, SessionHandler> _routes = new Dictionary<string, SessionHandler>
		{
			{ "session", HandleSession },
			{ "logout", HandleLogout },
			{ "heartbeat", HandleHeartbeat },
			{ "stats/register", HandleStatsRegister },
			{ "stats/commit", HandleStatsCommit },
			{ "saves/get", HandleSavesGet },
			{ "saves/put", HandleSavesPut },
			{ "saves/clear", HandleSavesClear },
			{ "games/start", HandleGamesStart },
			{ "games/complete", HandleGamesComplete },
		};

		private static int HandleStatus(Dictionary<string, object> body)
		{
			body["accounts"] = _accounts.Count;
			body["sessions"] = _sessions.Count;
			return 200;
		}

		private static int HandleLogin(NameValueCollection fields, Dictionary<string, object> body)
		{
			string user = fields["user"];
			string pass = fields["pass"];
			if (string.IsNullOrEmpty(user) || pass == null)
			{
				return Refuse(body, 400, "user and pass are required");
			}

			Account account;
			if (!_accounts.TryGetValue(user, out account) || account.password != pass)
			{
				return Refuse(body, 401, "wrong user or password");
			}

			string token = Guid.NewGuid().ToString("N");
			_sessions[token] = account;

			body["token"] = token;
			body["user"] = account.user;
			body["displayName"] = account.displayName;
			body["verified"] = account.verified;
			return 200;
		}

		private static int HandleSession(string token, Account account, NameValueCollection fields, Dictionary<string, object> body)
		{
			body["user"] = account.user;
			body["displayName"] = account.displayName;
			body["verified"] = account.verified;
			return 200;
		}

		private static int HandleLogout(string token, Account account, NameValueCollection fields, Dictionary<string, object> body)
		{
			_sessions.Remove(token);
			return 200;
		}

		private static int HandleHeartbeat(string token, Account account, NameValueCollection fields, Dictionary<string, object> body)
		{
			account.heartbeats++;
			body["heartbeats"] = account.heartbeats;
			return 200;
		}

		private static int HandleStatsRegister(string token, Account account, NameValueCollection fields, Dictionary<string, object> body)
		{
			body["stats"] = account.stats.Select(x => new Dictionary<string, string> { { "name", x.Key }, { "value", x.Value } }).ToList();
			return 200;
		}

		private static int HandleStatsCommit(string token, Account account, NameValueCollection fields, Dictionary<string, object> body)
		{
			string stats = fields["stats"];
			if (string.IsNullOrEmpty(stats))
			{
				return Refuse(body, 400, "stats is required");
			}

			int count = 0;
			using (JsonDocument document = JsonDocument.Parse(stats))
			{
				if (document.RootElement.ValueKind != JsonValueKind.Object)
				{
					return Refuse(body, 400, "stats must be a JSON object");
				}

				foreach (JsonProperty property in document.RootElement.EnumerateObject())
				{
					account.stats[property.Name] = property.Value.ValueKind == JsonValueKind.String ? property.Value.GetString() : property.Value.GetRawText();
					count++;
				}
			}

			body["count"] = count;
			return 200;
		}

		private static int HandleSavesGet(string token, Account account, NameValueCollection fields, Dictionary<string, object> body)
		{
			body["data"] = account.save ?? string.Empty;
			return 200;
		}

		private static int HandleSavesPut(string token, Account account, NameValueCollection fields, Dictionary<string, object> body)
		{
			string data = fields["data"];
			if (string.IsNullOrEmpty(data))
			{
				return Refuse(body, 400, "data is required");
			}

			account.save = data;
			return 200;
		}

		private static int HandleSavesClear(string token, Account account, NameValueCollection fields, Dictionary<string, object> body)
		{
			account.save = null;
			return 200;
		}

		private static int HandleGamesStart(string token, Account account, NameValueCollection fields, Dictionary<string, object> body)
		{
			account.save = null;
			account.gamesStarted++;
			body["gamesStarted"] = account.gamesStarted;
			return 200;
		}

		private static int HandleGamesComplete(string token, Account account, NameValueCollection fields, Dictionary<string, object> body)
		{
			int points;
			if (!int.TryParse(fields["points"], out points))
			{
				return Refuse(body, 400, "points must be a whole number");
			}

			account.completedGames.Add(points);
			body["gamesCompleted"] = account.completedGames.Count;
			return 200;
		}

		private static int HandleUser(string user, Dictionary<string, object> body)
		{
			Account account;
			if (!_accounts.TryGetValue(Uri.UnescapeDataString(user), out account))
			{
				return Refuse(body, 404, "no such user: " + user);
			}

			body["user"] = account.user;
			body["displayName"] = account.displayName;
			body["verified"] = account.verified;
			body["stats"] = account.stats;
			body["save"] = account.save;
			body["gamesStarted"] = account.gamesStarted;
			body["completedGames"] = account.completedGames;
			body["heartbeats"] = account.heartbeats;
			body["sessions"] = _sessions.Values.Count(x => x == account);
			return 200;
		}

		#endregion

		#region Private methods

		/// <summary>
		/// The query's fields and those of a url-encoded body, as WWW/WWWForm send them.
		/// </summary>
		private static NameValueCollection ReadFields(HttpListenerRequest request)
		{
			NameValueCollection fields = new NameValueCollection(request.QueryString);

			if (request.HasEntityBody)
			{
				using (StreamReader reader = new StreamReader(request.InputStream, Encoding.UTF8))
				{
					fields.Add(HttpUtility.ParseQueryString(reader.ReadToEnd()));
				}
			}

			return fields;
		}

		private static void LoadAccounts(string path)
		{
			_accounts = new Dictionary<string, Account>();

			using (JsonDocument document = JsonDocument.Parse(File.ReadAllText(path)))
			{
				foreach (JsonElement element in document.RootElement.GetProperty("accounts").EnumerateArray())
				{
					Account account = element.Deserialize<Account>();
					_accounts[account.user] = account;
				}
			}
		}

		private static void Log(string message)
		{
			Console.WriteLine("[braneVan] " + message);
		}

		#endregion
	}
}
