// Stands in for Unity's UnityEngine.Animator: parameters, and animations that take no time; view data names the objects
// its animations take off the screen (hidden: neither on the screen nor clickable).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Animator : Behaviour
	{
		// Stand-in only: raised on the animator's next update after a change (StateListener fires its handlers).
		public event Action onAnimated;

		// Stand-in only: while the parameter has the value (a bool as 0 or 1), the animation keeps the object off the screen.
		[Serializable]
		public class Hide
		{
			public string parameter;
			public int value;
			public GameObject target;
		}

		public float speed = 1f;

		[SerializeField] private Hide[] _hides = new Hide[0];

		private readonly Dictionary<string, bool> _bools = new Dictionary<string, bool>();
		private readonly Dictionary<string, int> _integers = new Dictionary<string, int>();
		private readonly HashSet<string> _triggers = new HashSet<string>();
		private readonly Dictionary<Type, StateMachineBehaviour> _behaviours = new Dictionary<Type, StateMachineBehaviour>();
		private bool _changed;

		#region Properties

		// True once active in the scene, from the moment its object is (its own OnEnable may come later in the same activation).
		public bool isInitialized { get { return enabled && gameObject.isLive; } }

		#endregion

		#region Hooks

		// As Unity's (keepAnimatorStateOnDisable false): a disabled animator's parameters go back to their defaults.
		private void OnDisable()
		{
			_bools.Clear();
			_integers.Clear();
			_triggers.Clear();
		}

		private void Update()
		{
			if (!_changed) return;
			_changed = false;
			_triggers.Clear();
			if (onAnimated != null) onAnimated();
			foreach (StateMachineBehaviour behaviour in new List<StateMachineBehaviour>(_behaviours.Values))
			{
				behaviour.OnStateEnter(this, new AnimatorStateInfo(), 0);
			}
		}

		#endregion

		#region Parameters

		public void SetBool(string name, bool value)
		{
			_bools[name] = value;
			MarkChanged();
		}

		public bool GetBool(string name)
		{
			bool value;
			return _bools.TryGetValue(name, out value) ? value : _triggers.Contains(name);
		}

		public void SetInteger(string name, int value)
		{
			_integers[name] = value;
			MarkChanged();
		}

		public int GetInteger(string name)
		{
			int value;
			return _integers.TryGetValue(name, out value) ? value : 0;
		}

		public void SetTrigger(string name)
		{
			_triggers.Add(name);
			MarkChanged();
		}

		// Stand-in only: the states run again on the next update.
		public void MarkChanged()
		{
			_changed = true;
		}

		#endregion

		#region Screen

		// Stand-in only: the objects that the active animators keep off the screen now.
		internal static HashSet<GameObject> HiddenObjects()
		{
			HashSet<GameObject> hidden = new HashSet<GameObject>();
			foreach (Animator animator in FindObjectsOfType<Animator>())
			{
				if (!animator.isActiveAndEnabled) continue;
				foreach (Hide hide in animator._hides)
				{
					int value = animator._integers.ContainsKey(hide.parameter) ? animator.GetInteger(hide.parameter) : animator.GetBool(hide.parameter) ? 1 : 0;
					if (value == hide.value && (object)hide.target != null) hidden.Add(hide.target);
				}
			}
			return hidden;
		}

		#endregion

		#region Behaviours

		public T[] GetBehaviours<T>() where T : StateMachineBehaviour
		{
			StateMachineBehaviour behaviour;
			if (!_behaviours.TryGetValue(typeof(T), out behaviour))
			{
				behaviour = (StateMachineBehaviour)Activator.CreateInstance(typeof(T));
				_behaviours[typeof(T)] = behaviour;
			}
			return new T[] { (T)behaviour };
		}

		#endregion
	}
}
