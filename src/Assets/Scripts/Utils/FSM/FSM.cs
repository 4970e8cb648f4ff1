using System;

namespace Utils
{
	/// <summary>
	/// A Finite State Machine.
	/// </summary>
	public class FSM
	{
		// The base class containing the methods that are used by the FSM.
		public abstract class State
		{
			/// <summary>
			/// Returning null from Update means staying in the current state.
			/// </summary>
			public virtual void Enter() {}
			public virtual State Update() { return null; }
			public virtual void Exit() {}
		}

		// Internals.
		private State _state;

		// Delegates
		public Action<State> OnStateEnter;
		public Action<State> OnStateExit;

		// Constructors.
		public FSM(State startState=null)
		{
			// The start state's Enter runs here. OnStateEnter is still null during construction,
			// so that callback never fires for the start state.
			this.state = startState;
		}

		// Returns/sets the current state of the state machine. When a state is set, the current state's Exit function
		// is called, if there is a current state. After that, the new state is set and the new state's Enter function is called.
		public State state
		{
			get { return _state; }
			// Assigning the current state runs its Exit and then Enter again. Assigning null exits
			// without entering anything.
			set
			{
				// Exit out of the current state, if there is one.
				if(_state != null)
				{
					_state.Exit();
					if(OnStateExit != null) OnStateExit(_state);
				}

				// Save a reference to the new state and trigger it's Enter function.
				_state = value;
				if(_state != null)
				{
					_state.Enter();
					if(OnStateEnter != null) OnStateEnter(_state);
				}
			}
		}

		public void Update()
		{
			// If the state is null, then don't attempt to update, otherwise the entire game may crash.
			if(_state != null)
			{
				// Updating the state can return a new StateMachineState, if the current state has completed. If this value is null then just ignore it, otherwise
				// set the new state.
				State nextState = _state.Update();
				// A transition runs Exit, the exit callback, the swap, Enter, then the enter
				// callback, in the same order as the setter. Returning the current state restarts
				// it.
				if(nextState != null)
				{
					_state.Exit();
					if(OnStateExit != null) OnStateExit(_state);

					_state = nextState;

					_state.Enter();
					if(OnStateEnter != null) OnStateEnter(_state);
				}
			}
		}
	}
}
