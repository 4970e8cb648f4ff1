// Stands in for Unity's coroutine scheduler: null/numbers a frame, WaitForSeconds game time, WaitForEndOfFrame, Coroutine, isDone.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	internal static class Coroutines
	{
		private static readonly List<Coroutine> _running = new List<Coroutine>();
		private static bool _atEndOfFrame;
		private static long _yields;

		#region Start and stop

		internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine, string methodName)
		{
			if (routine == null) return null;
			if (!owner.gameObject.isLive)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
				return null;
			}
			Coroutine coroutine = new Coroutine(owner, routine, methodName);
			_running.Add(coroutine);
			Advance(coroutine);
			return coroutine;
		}

		internal static void Stop(Coroutine coroutine)
		{
			coroutine._done = true;
		}

		internal static void Stop(MonoBehaviour owner, IEnumerator routine)
		{
			foreach (Coroutine coroutine in _running)
			{
				if (ReferenceEquals(coroutine._owner, owner) && ReferenceEquals(coroutine._routine, routine)) coroutine._done = true;
			}
		}

		internal static void Stop(MonoBehaviour owner, string methodName)
		{
			foreach (Coroutine coroutine in _running)
			{
				if (ReferenceEquals(coroutine._owner, owner) && coroutine._methodName == methodName) coroutine._done = true;
			}
		}

		internal static void StopAll(MonoBehaviour owner)
		{
			foreach (Coroutine coroutine in _running)
			{
				if (ReferenceEquals(coroutine._owner, owner)) coroutine._done = true;
			}
		}

		internal static void Clear()
		{
			foreach (Coroutine coroutine in _running)
			{
				coroutine._done = true;
			}
			_running.Clear();
		}

		#endregion

		#region Running

		// Resumes each waiting coroutine whose wait is over, in the order they yielded (as Unity): after Update, or at the end of the frame.
		internal static void Run(bool endOfFrame)
		{
			_atEndOfFrame = endOfFrame;
			foreach (Coroutine coroutine in _running.OrderBy(coroutine => coroutine._yieldOrder).ToArray())
			{
				if (coroutine._done) continue;
				if (!Object.IsAlive(coroutine._owner)) coroutine._done = true;
				else if (IsReady(coroutine, endOfFrame)) Advance(coroutine);
			}
			_running.RemoveAll(coroutine => coroutine._done);
			_atEndOfFrame = false;
		}

		private static bool IsReady(Coroutine coroutine, bool endOfFrame)
		{
			object wait = coroutine._wait;
			if (wait is WaitForEndOfFrame) return endOfFrame && !(coroutine._yieldedAtEndOfFrame && coroutine._yieldFrame == Time._frameCount);
			if (endOfFrame || coroutine._yieldFrame >= Time._frameCount) return false;
			WaitForSeconds seconds = wait as WaitForSeconds;
			if (seconds != null) return Time._time >= coroutine._waitUntil - 1e-6;
			Coroutine other = wait as Coroutine;
			if (other != null) return other._done;
			if (wait == null) return true;
			// Any object with a public bool isDone is waited on here; Unity waits that way only
			// for its AsyncOperation and resumes after one frame for other objects.
			PropertyInfo isDone = wait.GetType().GetProperty("isDone", BindingFlags.Instance | BindingFlags.Public);
			if (isDone != null && isDone.PropertyType == typeof(bool)) return (bool)isDone.GetValue(wait);
			return true;
		}

		// Runs the coroutine to its next yield; a yielded IEnumerator runs nested, the parent waiting for it.
		private static void Advance(Coroutine coroutine)
		{
			while (!coroutine._done)
			{
				IEnumerator top = coroutine._stack.Peek();
				bool moved;
				try
				{
					moved = top.MoveNext();
				}
				catch (Exception e)
				{
					Reflect.Report(e);
					coroutine._done = true;
					return;
				}
				if (!moved)
				{
					coroutine._stack.Pop();
					if (coroutine._stack.Count == 0) coroutine._done = true;
					continue;
				}
				object current = top.Current;
				IEnumerator nested = current as IEnumerator;
				if (nested != null)
				{
					coroutine._stack.Push(nested);
					continue;
				}
				coroutine._wait = current;
				coroutine._yieldFrame = Time._frameCount;
				coroutine._yieldedAtEndOfFrame = _atEndOfFrame;
				coroutine._yieldOrder = ++_yields;
				WaitForSeconds seconds = current as WaitForSeconds;
				if (seconds != null) coroutine._waitUntil = Time._time + seconds._seconds;
				return;
			}
		}

		#endregion
	}
}
