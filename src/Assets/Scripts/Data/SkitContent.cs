/*
 * Describes a scripted scene as an id plus an ordered list of dialog lines, each naming a speaker,
 * a background image and its text.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using UnityEngine;

public class SkitContent 
{
	public enum Speaker 
	{
		Ted,
		Jane
	}

	public enum Image 
	{
		Inauguration,
		PressConference,
		GoodWar,
		BadWar
	}

	public class Dialog 
	{
		public Speaker speaker;
		public Image image;
		public string content;

		public Dialog(Speaker speaker, Image image, string content) 
		{
			this.speaker = speaker;
			this.image = image;
			this.content = content;
		}
	}

	public string id { get; private set; }

	private List<Dialog> _dialogs;
	public ReadOnlyCollection<Dialog> dialogs 
	{
		// Wraps the list passed to the constructor without copying, so later changes to that list
		// by its owner appear here.
		get { return _dialogs.AsReadOnly(); }
	}

	public SkitContent(string id, List<Dialog> dialogs) 
	{
		this.id = id;
		_dialogs = dialogs;
	}
}
