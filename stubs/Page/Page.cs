// Stands in for the hosting web page behind Application.ExternalCall: prints each call and answers Raldera and screenshot calls.
// Raldera keeps the player's save, in a file where the host names one.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Text;
using UnityEngine;

public static class Page
{
	private const string RALDERA_PREFIX = "raldera.";
	private const string RALDERA_OBJECT = "RalderaConnector";
	private const string SNAPTHOUGHT_OBJECT = "Snapthought";
	private const string EMPTY_SAVE = "{ \"empty\":\"true\" }";
	private const int MAX_PRINTED_ARG = 120;

	// True for a page that hosts Raldera (a host setting: a reset leaves it as it is).
	public static bool ralderaEnabled;

	// Where the host names one, the file Raldera keeps the player's save in (a host setting too).
	public static string saveFile;

	private static readonly List<string> _calls = new List<string>();
	private static readonly List<KeyValuePair<int, Action>> _answers = new List<KeyValuePair<int, Action>>();
	private static bool _signedIn;
	private static string _save = EMPTY_SAVE;
	private static byte[] _lastImage;

	static Page()
	{
		Engine.onFrame += HandleFrame;
		Engine.onReset += HandleReset;
	}

	#region Stand-in state

	// Stand-in only: every line printed for a call, oldest first.
	public static ReadOnlyCollection<string> calls
	{
		get { return _calls.AsReadOnly(); }
	}

	// Stand-in only: the bytes of the last image sent or printed.
	public static byte[] lastImage
	{
		get { return _lastImage; }
	}

	#endregion

	#region Calls

	public static void Call(string method, params object[] args)
	{
		args = args ?? new object[0];
		if (method == "sendImage" || method == "printImage")
		{
			Print(method + " " + DescribeImage(args.Length > 0 ? args[0] as string : null));
			return;
		}

		Print(method + DescribeArgs(args));
		string arg = args.Length > 0 && args[0] != null ? args[0].ToString() : string.Empty;
		if (method.StartsWith(RALDERA_PREFIX, StringComparison.Ordinal))
			AnswerRaldera(method.Substring(RALDERA_PREFIX.Length), arg);
		else if (method == "captureReady")
			Answer(() => SendTo(SNAPTHOUGHT_OBJECT, "CaptureImage", null));
	}

	// Raldera answers with <Name>_Success or <Name>_Failure on the RalderaConnector.
	private static void AnswerRaldera(string call, string arg)
	{
		string name = call.Length > 0 ? char.ToUpperInvariant(call[0]) + call.Substring(1) : call;
		if (call == "init")
		{
			string enabled = ralderaEnabled.ToString();
			Answer(() => SendTo(RALDERA_OBJECT, "Init_Success", enabled));
			return;
		}
		if (!ralderaEnabled || (call != "login" && !_signedIn))
		{
			Answer(() => SendTo(RALDERA_OBJECT, name + "_Failure", null));
			return;
		}

		switch (call)
		{
			case "login":
				_signedIn = true;
				Answer(() => SendTo(RALDERA_OBJECT, "Login_Success", null));
				break;
			case "getSaves":
				string saved = saveFile != null && File.Exists(saveFile) ? File.ReadAllText(saveFile) : _save;
				Answer(() => SendTo(RALDERA_OBJECT, "GetSaves_Success", saved));
				break;
			case "save":
			case "newGame":
				_save = arg;
				if (saveFile != null)
					File.WriteAllText(saveFile, _save);
				Answer(() => SendTo(RALDERA_OBJECT, name + "_Success", null));
				break;
			default:
				Answer(() => SendTo(RALDERA_OBJECT, name + "_Failure", null));
				break;
		}
	}

	#endregion

	#region Helpers

	private static void Print(string line)
	{
		_calls.Add(line);
		System.Console.WriteLine("[Page] " + line);
	}

	// Answers come on the next frame, as a page answers after the call returns.
	private static void Answer(Action answer)
	{
		_answers.Add(new KeyValuePair<int, Action>(Time.frameCount, answer));
	}

	private static void SendTo(string objectName, string message, string arg)
	{
		GameObject target = GameObject.Find(objectName);
		if (target == null)
		{
			Print("no " + objectName + " to answer " + message);
			return;
		}
		if (arg == null)
			target.SendMessage(message);
		else
			target.SendMessage(message, arg);
	}

	private static string DescribeArgs(object[] args)
	{
		StringBuilder builder = new StringBuilder();
		foreach (object arg in args)
		{
			string text = arg != null ? arg.ToString() : "null";
			builder.Append(' ');
			if (text.Length > MAX_PRINTED_ARG)
				builder.Append('"').Append(text, 0, MAX_PRINTED_ARG).Append("...\" (").Append(text.Length).Append(" chars)");
			else
				builder.Append('"').Append(text).Append('"');
		}
		return builder.ToString();
	}

	// The image arrives as base64: its format by magic bytes and its size.
	private static string DescribeImage(string base64)
	{
		byte[] bytes = Convert.FromBase64String(base64 ?? string.Empty);
		_lastImage = bytes;

		string format = "unknown format";
		if (bytes.Length >= 3 && bytes[0] == 0xFF && bytes[1] == 0xD8 && bytes[2] == 0xFF)
			format = "JPG";
		else if (bytes.Length >= 8 && bytes[0] == 0x89 && bytes[1] == 0x50 && bytes[2] == 0x4E && bytes[3] == 0x47
			&& bytes[4] == 0x0D && bytes[5] == 0x0A && bytes[6] == 0x1A && bytes[7] == 0x0A)
			format = "PNG";
		return format + " " + bytes.Length + " bytes";
	}

	#endregion

	#region Handlers

	private static void HandleFrame()
	{
		List<Action> due = new List<Action>();
		for (int i = 0; i < _answers.Count; ++i)
		{
			if (_answers[i].Key < Time.frameCount)
			{
				due.Add(_answers[i].Value);
				_answers.RemoveAt(i--);
			}
		}
		foreach (Action answer in due)
			answer();
	}

	// A restart of the game reloads the page: Raldera keeps the player's save, as its server would.
	private static void HandleReset()
	{
		_calls.Clear();
		_answers.Clear();
		_signedIn = false;
		_lastImage = null;
	}

	#endregion
}
