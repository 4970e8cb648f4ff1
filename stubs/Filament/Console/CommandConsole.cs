// Stands in for Filament.Console's CommandConsole: the developer console; typed lines run commands and answers print to stdout.
using System;
using System.Text;
using UnityEngine;

namespace Filament.Console
{
	public class CommandConsole : MonoBehaviour
	{
		private CommandSet _commands;

		public CommandSet commands
		{
			get
			{
				if (_commands == null)
				{
					_commands = new CommandSet();
					_commands.SetCommand("help", "help: Lists every command.", CommandHelp);
				}
				return _commands;
			}
		}

		#region Console

		// Runs "name arg1 arg2 ...", prints what the command answers and returns it.
		public string Execute(string line)
		{
			string[] words = (line ?? string.Empty).Split(new char[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
			if (words.Length == 0)
				return string.Empty;

			string name = words[0];
			string[] args = new string[words.Length - 1];
			Array.Copy(words, 1, args, 0, args.Length);

			string result;
			Func<string[], string> handler = commands.GetHandler(name);
			if (handler == null)
			{
				result = "Unknown command: " + name + ". Type help for the list of commands.";
			}
			else
			{
				try
				{
					result = handler(args);
				}
				catch (Exception e)
				{
					Debug.LogError(e.ToString());
					result = "Command " + name + " failed: " + e.Message;
				}
			}

			if (!string.IsNullOrEmpty(result))
				AddMessage(result);
			return result;
		}

		public void AddMessage(string message)
		{
			System.Console.WriteLine(message);
		}

		#endregion

		#region Commands

		private string CommandHelp(string[] args)
		{
			StringBuilder builder = new StringBuilder();
			foreach (string name in commands.names)
			{
				if (builder.Length > 0)
					builder.Append('\n');
				builder.Append(name).Append(" - ").Append(commands.GetHelp(name));
			}
			return builder.ToString();
		}

		#endregion
	}
}
