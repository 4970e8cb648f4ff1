/*
 * A state that is read and replaced as a single SimpleJSON node.
 */
using SimpleJSON;

public interface IState
{
	JSONNode json { get; set; }
}
