// Stands in for Filament.Console's command table (CommandConsole.commands): each command's name, help text and handler.
using System;
using System.Collections.Generic;

namespace Filament.Console
{
	public class CommandSet
	{
		private readonly OrderedDictionary<string, KeyValuePair<string, Func<string[], string>>> _commands =
			new OrderedDictionary<string, KeyValuePair<string, Func<string[], string>>>(StringComparer.OrdinalIgnoreCase);

		// Adds the command, or replaces the one of that name.
		public void SetCommand(string name, string help, Func<string[], string> handler)
		{
			_commands[name] = new KeyValuePair<string, Func<string[], string>>(help, handler);
		}

		internal Func<string[], string> GetHandler(string name)
		{
			KeyValuePair<string, Func<string[], string>> command;
			return _commands.TryGetValue(name, out command) ? command.Value : null;
		}

		internal string GetHelp(string name)
		{
			KeyValuePair<string, Func<string[], string>> command;
			return _commands.TryGetValue(name, out command) ? command.Key : null;
		}

		// The names in the order they were set.
		internal IEnumerable<string> names
		{
			get { return _commands.Keys; }
		}
	}
}
