// Stands in for Filament.Console's CommandConsole: the developer console; typed lines run commands and answers print to stdout.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Text;
using UnityEngine;

namespace Filament.Console
{
	public class CommandConsole : MonoBehaviour
	{
		private CommandSet _commands;
		private readonly List<string> _messages = new List<string>();

		public CommandSet commands
		{
			get
			{
				if (_commands == null)
				{
					_commands = new CommandSet();
					_commands.SetCommand("help", "help {command}: Lists every command, or shows the help of one.", CommandHelp);
				}
				return _commands;
			}
		}

		// Stand-in only: every answer and message printed, oldest first.
		public ReadOnlyCollection<string> messages
		{
			get { return _messages.AsReadOnly(); }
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
			_messages.Add(message);
			System.Console.WriteLine(message);
		}

		#endregion

		#region Commands

		private string CommandHelp(string[] args)
		{
			if (args.Length > 0)
			{
				string help = commands.GetHelp(args[0]);
				return help ?? "Unknown command: " + args[0] + ".";
			}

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
