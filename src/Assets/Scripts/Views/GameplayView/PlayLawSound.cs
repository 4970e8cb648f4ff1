using UnityEngine;

/// <summary>
/// Plays a sound when the animator enters the state this behaviour is on (a policy's vote feedback).
/// </summary>
public class PlayLawSound : StateMachineBehaviour
{
	#region Editor

	// The sound effect to play; LawProposalControl sets it by the kind of feedback.
	public string soundName;

	#endregion

	#region Hooks

	public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
	{
		Game.instance.PlaySFX(soundName);
	}

	#endregion
}
