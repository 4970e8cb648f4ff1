// Stands in for Unity's UnityEngine.Coroutine: a running coroutine, a stack of enumerators.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class Coroutine : YieldInstruction
	{
		internal readonly MonoBehaviour _owner;
		internal readonly IEnumerator _routine;
		internal readonly string _methodName;
		internal readonly Stack<IEnumerator> _stack = new Stack<IEnumerator>();
		internal object _wait;
		internal double _waitUntil;
		internal int _yieldFrame;
		internal bool _yieldedAtEndOfFrame;
		internal long _yieldOrder;
		internal bool _done;

		internal Coroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
		{
			_owner = owner;
			_routine = routine;
			_methodName = methodName;
			_stack.Push(routine);
		}
	}
}
