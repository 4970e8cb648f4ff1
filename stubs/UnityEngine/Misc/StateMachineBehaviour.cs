// Stands in for Unity's UnityEngine.StateMachineBehaviour (told when its animator enters a state).
namespace UnityEngine
{
	public abstract class StateMachineBehaviour : Object
	{
		public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
		{
		}
	}
}
