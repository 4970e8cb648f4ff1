// Stands in for Unity's UnityEngine.Debug: the log goes to stdout, warnings and errors marked.
using System;

namespace UnityEngine
{
	public static class Debug
	{
		public static void Log(object message)
		{
			Console.WriteLine(Format(message));
		}

		public static void LogWarning(object message)
		{
			Console.WriteLine("Warning: " + Format(message));
		}

		public static void LogError(object message)
		{
			Console.WriteLine("Error: " + Format(message));
		}

		public static void LogError(object message, Object context)
		{
			LogError(message);
		}

		private static string Format(object message)
		{
			return message == null ? "Null" : message.ToString();
		}
	}
}
