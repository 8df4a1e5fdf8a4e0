using System;
using System.Collections.Generic;
using System.Linq;

namespace PMisuseAn.behaviour.model
{
    /// <summary>
    /// Events, states and transitions are looked up by name, but nothing here enforces unique
    /// names; lookups take the first match unless noted.
    /// </summary>
    [Serializable]
    public class StateMachine
    {
        string machineName_;
        string clusterName_;

        /// <summary>
        /// A list of all events mentioned in the machine transitions
        /// </summary>
        public List<Event> events = null;

        /// <summary>
        /// A list of all states in the state machine.
        /// </summary>
        public List<State> states = null;

        /// <summary>
        /// A list of all machine transitions.
        /// </summary>
        public List<Transition> transitions = null;

        /// <summary>
        /// An arbitrary start state for the state machine
        /// </summary>
        public State startState = null;

        /// <summary>
        /// An arbitrary end state for the state machine
        /// </summary>
        public State endState = null;

        State activeState_;
        Transition activeTransition_;

        /// <summary>
        /// The lists are created up front so the add methods never meet null; startState and
        /// endState stay null until set.
        /// </summary>
        public StateMachine()
        {
            this.events = new List<Event>();
            this.states = new List<State>();
            this.transitions = new List<Transition>();
        }  

        /// <summary>
        /// Add an event to state-machine
        /// </summary>
        /// <param name="event_"></param>
        public void addEvent(Event event_)
        {
            this.events.Add(event_);
        }       

        /// <summary>
        /// Remove an eventName from state-machine
        /// </summary>
        /// <param name="eventName"></param>
        public void removeEvent(string eventName)
        {
            // Removes only the first event with this name. The break prevents further enumeration
            // of a list just modified, which would throw. An event with a null name makes Equals
            // throw.
            foreach (var e in this.events)
            {
                if (e.name.Equals(eventName))
                {
                    this.events.Remove(e);
                    break;
                }
            }
        }
        
        /// <summary>
        /// Replace-by-name. The updated event moves to the end of the list. If no event has that
        /// name, this just adds it.
        /// </summary>
        public void updateEvent(Event eve)
        {
            this.removeEvent(eve.name);
            this.addEvent(eve);
        }

        /// <summary>
        /// Add a state to the state machine
        /// </summary>
        /// <param name="state_"></param>
        public void addState(State state_)
        {
            this.states.Add(state_);
        }

        /// <summary>
        /// Same replace-by-name as updateEvent: the state moves to the end, and an unknown name
        /// results in a plain add.
        /// </summary>
        public void updateState(State state_)
        {
            this.removeState(state_.name);
            this.addState(state_);          
        }
        /// <summary>
        /// Remove a state from the state machine.
        /// </summary>
        /// <param name="stateName"></param>
        public void removeState(string stateName)
        {
            // The first match only, and the break is needed for the same reason as in removeEvent.
            foreach (var s in this.states)
            {
                if (s.name.Equals(stateName))
                {
                    this.states.Remove(s);
                    break;
                }
            }
        }

        /// <summary>
        /// Get a state of name, stateName, else null.
        /// </summary>
        /// <param name="stateName"></param>
        /// <returns></returns>
        public State getState(string stateName)
        {
            // Returns the first state with this name, or null when there is none.
            State state = null;
            foreach (var s in this.states)
            {
                if (s.name.Equals(stateName))
                {
                    state = s;
                    break;
                }
            }
            return state;           
        }                

        /// <summary>
        /// Add a transition to the state machine
        /// </summary>
        /// <param name="transition"></param>
        public void addStateTransition(Transition transition)
        {
            this.transitions.Add(transition);
        }
        /// <summary>
        /// Matches on transitionName alone, so it replaces the first transition with that name even
        /// if its start, end or event differ.
        /// </summary>
        public void updateStateTransition(Transition trans)
        {
            removeStateTransition(trans.transitionName);
            addStateTransition(trans); 

        }

        /// <summary>
        /// Remove a state transition from the state machine
        /// </summary>
        /// <param name="stateTransition"></param>
        public void removeStateTransition(string stateTransition)
        {
            // The break stops the foreach right after the list is modified; continuing would
            // throw.
            foreach (var trans in this.transitions)
            {
                if (trans.transitionName.Equals(stateTransition))
                {
                    this.transitions.Remove(trans);
                    break;
                }
            }
        }

        public string machineName
        {
            get { return this.machineName_; }
            set { this.machineName_ = value; }
        }

        public string clusterName
        {
            get { return this.clusterName_; }
            set { this.clusterName_ = value; }
        }

        public State activeState
        {
            get { return this.activeState_; }
            set { this.activeState_ = value; }
        }

        public Transition activeTransition
        {
            get { return this.activeTransition_; }
            set { this.activeTransition_ = value; }
        }

        /// <summary>
        /// The action goes to the first state whose name equals action_.stateName. If no state
        /// matches, nothing is changed.
        /// </summary>
        public void updateStateAction(Action action_)
        {
            foreach (var s in this.states)
            {
                if (s.name.Equals(action_.stateName))
                {
                    s.removeAction(action_.name);
                    s.addAction(action_);
                    break;
                }
            }

        }

        /// <summary>
        /// Add an action to the state named by the action's stateName
        /// </summary>
        /// <param name="action"></param>
        public void addStateAction(Action action)
        {           
            // An action whose stateName matches no state is silently not added.
            foreach (var s in this.states)
            {
                if (s.name.Equals(action.stateName))
                {
                    s.addAction(action);
                    break;
                }
            }
        }

        /// <summary>
        /// Function to remove an action from a state
        /// </summary>
        /// <param name="stateName"></param>
        /// <param name="actionName"></param>
        public void removeStateAction(string stateName, string actionName)
        {
            foreach (var s in this.states)
            {
                if (s.name.Equals(stateName))
                {
                    // This loop only confirms the action exists before removeAction is called.
                    // Both breaks stop enumeration as soon as the removal has happened.
                    foreach (var a in s.actions)
                    {
                        if (a.name.Equals(actionName))
                        {
                            s.removeAction(actionName);
                            break;
                        }
                    }

                    break;
                }
            }
        }

        /// <summary>
        /// Function to retrieve a transition
        /// </summary>
        /// <param name="transitionName"></param>
        /// <param name="startState"></param>
        /// <param name="endState"></param>
        /// <param name="associateEvent"></param>
        /// <returns></returns>
        public Transition getStateTransition(string transitionName, string startState, string endState, string associateEvent)
        {
            // All four fields must match. The loop does not stop at a hit, so the last matching
            // transition in the list is returned, or null if none matches. A transition with any
            // of these fields null makes Equals throw.
            Transition trans = null;
            foreach (var t in this.transitions)
            {
                if (t.transitionName.Equals(transitionName) && t.startState.Equals(startState) && t.endState.Equals(endState) && t.associatedEevent.Equals(associateEvent))
                {
                    trans = t;
                }
            }

            return trans;
        }

        /// <summary>
        /// Function to retrieve an action in this state machine
        /// </summary>
        /// <param name="actionName"></param>
        /// <param name="stateName"></param>
        /// <returns></returns>
        public Action getStateAction(string actionName, string stateName)
        {
            // Returns null both when the state is missing and when the state has no action of that
            // name.
            Action act = null;
            foreach (var s in this.states)
            {
                if (s.name.Equals(stateName))
                {
                    foreach (var a in s.actions)
                    {
                         if (a.name.Equals(actionName))
                         {
                             act = a;
                             break; 
                         }
                    }
                    
                    break;
                }
            }

            return act;
        }

        /// <summary>
        /// get statename object
        /// </summary>
        /// <param name="stateName"></param>
        /// <returns></returns>
        public State getStateX(string stateName)
        {
            // Same lookup as getState: first match or null.
            State st = null;
            foreach (var s in this.states)
            {
                if (s.name.Equals(stateName))
                {
                    st = s;
                    break;
                }
            }
            return st;
        }

    }
}
