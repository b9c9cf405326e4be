using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// A simple finite state manager
/// </summary>
namespace ObvoVan
{
	/// <summary>
	/// ChangeState only records a pending state, and the switch happens in LateUpdate, so the
	/// current state still gets its Update for the frame. Only one pending change is kept: a
	/// different state requested later in the same frame replaces the earlier one and its argument.
	/// </summary>
	public class FSM : MonoBehaviour
	{
		//--------------------------------------------------------------------//		
		// DELEGATES                                                          //
		//--------------------------------------------------------------------//						
		// signal listeners for state change
		public delegate void SignalOnStateChangedHandler(State prevState, State currState);
		public event SignalOnStateChangedHandler SignalOnStateChanged;
		
		//--------------------------------------------------------------------//
		// CORE VARIABLES                                                     //
		//--------------------------------------------------------------------//
		// all the finish states
		private List<State> m_states = new List<State>();
		
		// the next argument to be passed to the next state
		private System.Object m_nextStateArg;
		
		//--------------------------------------------------------------------//
		// PROPERTIES                                                         //
		//--------------------------------------------------------------------//				
		// the previous state
		public State PrevState { get; private set; }

		// the current running state
		public State CurrState { get; private set; }

		// the state we'll switch to at the end of the frame if not null
		public State NextState { get; private set; }

		//--------------------------------------------------------------------//
		// CONSTRUCTOR/DESTRUCTOR                                             //
		//--------------------------------------------------------------------//
		// Default constructor
		public FSM()
		{
			// no-op
		}
		
		// Constructor which allows adding states directly
		public FSM(List<State> statesToAdd)
		{			
			// add each state
			foreach(State state in statesToAdd)
			{
				// Duplicate names are logged and skipped rather than thrown.
				AddState(state);
			}
		}

		/// <summary>
		/// Raises the destroy event.
		/// </summary>
		public void OnDestroy()
		{
			// clear up signalling
			SignalOnStateChanged = null;

			// destroy all our states
			foreach(State state in m_states)
			{
				// This clears each state's FSM back-reference. After OnDestroy m_states is null,
				// so GetState, AddState and ChangeState must not be called again.
				state.Destroy();
			}

			// clear the states
			PrevState = null;
			CurrState = null;
			NextState = null;
			m_states = null;
			m_nextStateArg = null;
		}

		//--------------------------------------------------------------------//
		// PUBLIC INTERFACE                                                   //
		//--------------------------------------------------------------------//
		/// <summary>
		/// Gets the state with the name provided; null if we don't have that state
		/// </summary>
		/// <param name="name">Name.</param>
		public State GetState(string name)
		{
			// search for it
			foreach(State state in m_states)
			{
				// The match is exact and case-sensitive. AddState keeps names unique, so at most
				// one state can match.
				if (state.Name == name) {
					return state;
				}
			}
			return null;
		}

		// Gets the state with the type provided, otherwise null
		public T GetState<T>() where T:State
		{
			// search for it
			foreach(State state in m_states)
			{
				// Only an exact type match counts; a subclass of T is not returned.
				if (state.GetType() == typeof(T)) {
					return (T)state;
				}
			}
			return null;
		}

		/// <summary>
		/// Adds the state to this FiniteStateManager
		/// </summary>
		/// <param name="state">State.</param>
		public void AddState(State state)
		{
			// make sure we don't have a state with the same name				
			if (GetState(state.Name) != null) {
				Debug.LogError("Not adding state " + state + ", as we already have a state with that name");
				return; 
			}
				
			// add the state and give it a reference back to this FSM
			state.FSM = this;											
			// The back-reference is set before the state becomes reachable through this FSM.
			m_states.Add(state);
		}
			
		/// <summary>
		/// Changes to a state with the state name;
		/// Can't change if we're already in that state,
		/// or if we're in the middle of changing to that state
		/// </summary>
		/// <param name="name">Name.</param>
		/// <param name="arg">Argument.</param>
		public void ChangeState(string name, System.Object arg=null)
		{
			// make sure the state exists to change to
			State state = GetState(name);
			if (state == null) {
				Debug.LogError("Can't change to the state '" + name + "' as we don't have that State - was it added?");
				return;
			}
				
			// make sure we're not already in that state or about to change to it
			if (state == CurrState || state == NextState) {
				// The comparison is by reference. Asking again for the already pending state keeps
				// the argument from the first request.
				Debug.Log("Not changing to state '" + name + "' as it's either the current one, or we're "
						+ "currently already changing to it");
				return;
			}
			
			// set the next state to be the find
			NextState = state;
			// The argument is held until LateUpdate passes it to Begin, and is then cleared.
			m_nextStateArg = arg;
		}

		/// <summary>
		/// Changes back to the previous state with the argumetns provided
		/// </summary>
		/// <param name="arg">Argument.</param>
		public void ReturnToPreviousState(System.Object arg=null)
		{
			if (PrevState != null) {
				// Returning is an ordinary change, so PrevState becomes the state being left.
				// Calling this repeatedly toggles between two states.
				ChangeState(PrevState.Name, arg);
			} else {
				Debug.LogError("Can't return to the previous state, as we don't have one");
			}
		}

		/// <summary>
		/// Updates the finite manager and the current state.
		/// </summary>
		public void Update()
		{
			if (CurrState != null)
			{
				CurrState.Update();
			}
		}

		/// <summary>
		/// Change to the next state if there is one set
		/// </summary>
		public void LateUpdate()
		{
			// don't do anything if we've not set the state to change to
			if (NextState == null) {
				return;
			}
				
			// end the previous state
			if (CurrState != null) {
				// End runs before PrevState and CurrState are reassigned, so the ending state is
				// still CurrState while End runs.
				CurrState.End();
			}
				
			// change to the set state
			PrevState = CurrState;
			string prevStateName = PrevState != null ? PrevState.Name : "null";

			System.Object arg = m_nextStateArg;
			
			// The pending fields are cleared before Begin, so a ChangeState made inside Begin
			// queues a new change for the next LateUpdate instead of being lost.
			CurrState = NextState;
			NextState = null;
			m_nextStateArg = null;

			Debug.Log("Starting state '" + CurrState.Name + "', prev state: '" + prevStateName + "'");
			CurrState.Begin(arg);
			
			// dispatch signalling
			if (SignalOnStateChanged != null) {
				// Listeners are notified only after the new state's Begin has run.
				SignalOnStateChanged(PrevState, CurrState);
			}
		}
	}
}
