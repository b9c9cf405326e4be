/*
 * Base for the states an FSM runs, with no-op hooks that subclasses override. FSM.AddState sets
 * the FSM field. On a switch in LateUpdate, the FSM calls End on the outgoing state and then Begin
 * on the new one with the queued argument. Update runs each frame while the state is current, and
 * FSM.OnDestroy calls Destroy on every added state.
 */
using UnityEngine;

namespace ObvoVan
{
	public class State
	{
		//--------------------------------------------------------------------//
		// PROPERTIES                                                         //
		//--------------------------------------------------------------------//			
		// The name of the state
		public string Name { get; private set; }
		
		// parent finite state manager
		public FSM FSM;
		
		//--------------------------------------------------------------------//
		// CONSTRUCTOR/DESTRUCTOR                                             //
		//--------------------------------------------------------------------//
		// constructor
		public State(string name)
		{
			// The FSM looks states up by this name and refuses to add a second state with the same
			// name.
			Name = name;
		}

		/// <summary>
		/// Destroy this object (remove references to FSM)
		/// </summary>
		public virtual void Destroy()
		{
			FSM = null;
		}
		
		//--------------------------------------------------------------------//
		// VIRTUAL INTERFACE                                                  //
		//--------------------------------------------------------------------//
		public virtual void Begin(System.Object arg=null)
		{
			// no-op
		}
		
		/// <summary>
		/// The FSM calls this before it records this state as the previous one.
		/// </summary>
		public virtual void End()
		{
			// no-op
		}

		//--------------------------------------------------------------------//
		// STATE METHODS                                                      //
		//--------------------------------------------------------------------//
		public virtual void Update()
		{
			// no-op-
		}
		
		public override string ToString()
		{
			return "[State name:" + Name + "]";
		}
	}
}
