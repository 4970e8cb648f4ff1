// Stands in for Filament.Util's StateListener: handlers for an animator state, run when the stand-in Animator animates.
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using UnityEngine;

namespace Filament.Util
{
	public class StateListener
	{
		private static readonly ConditionalWeakTable<Animator, Dictionary<string, StateListener>> _listeners =
			new ConditionalWeakTable<Animator, Dictionary<string, StateListener>>();

		private readonly Animator _animator;
		private Action<StateListener> _onStateEnter;
		private Action<StateListener> _onStateEnd;
		private Action<StateListener> _onStateExit;

		static StateListener()
		{
			Engine.onReset += HandleReset;
		}

		private StateListener(Animator animator)
		{
			_animator = animator;
			_animator.onAnimated += HandleAnimated;
		}

		// The listener of the animator's state of that name (one per animator and state).
		public static StateListener Find(Animator animator, string stateName)
		{
			Dictionary<string, StateListener> states = _listeners.GetOrCreateValue(animator);
			StateListener listener;
			if (!states.TryGetValue(stateName, out listener))
			{
				listener = new StateListener(animator);
				states[stateName] = listener;
			}
			return listener;
		}

		#region Events

		public Action<StateListener> onStateEnter
		{
			get { return _onStateEnter; }
			set { _onStateEnter = Watch(_onStateEnter, value); }
		}

		public Action<StateListener> onStateEnd
		{
			get { return _onStateEnd; }
			set { _onStateEnd = Watch(_onStateEnd, value); }
		}

		public Action<StateListener> onStateExit
		{
			get { return _onStateExit; }
			set { _onStateExit = Watch(_onStateExit, value); }
		}

		// A handler added means the animator has something to play: it animates on its next update.
		private Action<StateListener> Watch(Action<StateListener> before, Action<StateListener> after)
		{
			int countBefore = before != null ? before.GetInvocationList().Length : 0;
			int countAfter = after != null ? after.GetInvocationList().Length : 0;
			if (countAfter > countBefore)
				_animator.MarkChanged();
			return after;
		}

		#endregion

		#region Handlers

		// The animator played: the state was entered, ran to its end and was left.
		private void HandleAnimated()
		{
			Action<StateListener> enter = _onStateEnter;
			if (enter != null)
				enter(this);
			Action<StateListener> end = _onStateEnd;
			if (end != null)
				end(this);
			Action<StateListener> exit = _onStateExit;
			if (exit != null)
				exit(this);
		}

		private static void HandleReset()
		{
			_listeners.Clear();
		}

		#endregion
	}
}
