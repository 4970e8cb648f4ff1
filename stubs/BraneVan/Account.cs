// Stands in for the braneVan server: one account from accounts.json and what the server keeps for it in memory.
using System.Collections.Generic;

namespace BraneVan
{
	/// <summary>
	/// An account (user, password, display name, verified) and, in memory, its stats, its one save and its games.
	/// </summary>
	public class Account
	{
		#region Public properties

		public string user { get; set; }

		public string password { get; set; }

		public string displayName { get; set; }

		public bool verified { get; set; }

		// Stat name to value, as the game last committed them.
		public Dictionary<string, string> stats { get; } = new Dictionary<string, string>();

		// The one save (the game's session JSON); null when there is none.
		public string save { get; set; }

		// How many new games the game started.
		public int gamesStarted { get; set; }

		// The points of each completed game, in order.
		public List<int> completedGames { get; } = new List<int>();

		// How many heartbeats arrived.
		public int heartbeats { get; set; }

		#endregion
	}
}
