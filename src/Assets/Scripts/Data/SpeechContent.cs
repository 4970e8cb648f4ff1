/*
 * Holds one speech line tied to an issue, marked as a problem or a solution and as a correct or
 * wrong answer.
 */
using System;

public class SpeechContent
{
	public enum Answer { Wrong, Correct }
	public enum Type { Problem, Solution }
    
    /// <summary>
    /// The loader sets this to the entry's position in the speeches file, as text.
    /// </summary>
    public string id { get; private set; }
    public IssueType issue { get; private set; }
    public SpeechContent.Answer answer { get; private set; }
    public string content { get; private set; }
    public SpeechContent.Type type { get; private set; }

	public SpeechContent(string id, IssueType issue, SpeechContent.Answer answer, string content, SpeechContent.Type type)
	{
        this.id = id;
		this.issue = issue;
		this.answer = answer;
		this.content = content;
		this.type = type;
	}
}
