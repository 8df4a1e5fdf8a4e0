/*
 * Holds the states, actions and transitions that make up a mitigation in a behaviour model, in
 * three public lists that the constructor creates. Each add method skips an item whose name is
 * already present. States and transitions match on name alone, and actions match on name when
 * added but on name and state name when removed. Each remove method deletes only the first match
 * and then stops. isEmpty reports true only when all three lists are empty.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace PMisuseAn.behaviour.model
{
    [Serializable()]
    public class MitigationReferences
    {
        public List<Transition> transitions;
        public List<Action> actions;
        public List<State> states;

        /// <summary>
        /// All three lists start empty, so the other members can enumerate them without a null
        /// check unless a field is reassigned.
        /// </summary>
        public MitigationReferences()
        {
            this.transitions = new List<Transition>();
            this.actions = new List<Action>();
            this.states = new List<State>();
        }

        public bool isEmpty
        {
            get
            {
                if ((this.states.Count() == 0) && (this.transitions.Count() == 0) && (this.actions.Count() == 0))
                {
                    return true;
                }
                return false;
            }
        }

        /// <summary>
        /// Compares names exactly and case-sensitively; the loop does not stop at the first match
        /// but gives the same result.
        /// </summary>
        public bool isMitigationState(string stateName)
        {
            bool funR = false;

            foreach (State m_state in this.states)
            {
                if (m_state.name.Equals(stateName))
                {
                    funR = true;
                }
            }

            return funR;
        }

        /// <summary>
        /// A null state is ignored; a state whose name is already held is dropped, and the existing
        /// state is kept.
        /// </summary>
        public void addState(State state)
        {
            if (state == null)
                return;

            bool stateExist = false;
            foreach (State m_state in this.states)
            {
                if (state.name.Equals(m_state.name))
                {
                    stateExist = true;
                    break;
                }
            }
            if (!stateExist)
            {
                this.states.Add(state);
            }
        }

        /// <summary>
        /// Stops after removing the first state with the same name, since enumerating the list
        /// after changing it would throw.
        /// </summary>
        public void removeState(State state)
        {
            foreach (State m_state in this.states)
            {
                if (state.name.Equals(m_state.name))
                {
                    this.states.Remove(m_state);
                    break;
                }
            }
        }

        /// <summary>
        /// Uniqueness is by action name only: if "log" for state "A" is held, adding "log" for
        /// state "B" adds nothing.
        /// </summary>
        public void addAction(Action action)
        {
            bool actionExist = false;
            foreach (Action m_action in this.actions)
            {
                if (action.name.Equals(m_action.name))
                {
                    actionExist = true;
                    break;
                }
            }
            if (!actionExist)
            {
                this.actions.Add(action);
            }
        }

        /// <summary>
        /// Removes the first action whose name and state match; break ends the loop before the
        /// changed list is enumerated again.
        /// </summary>
        public void removeAction(Action action)
        {
            foreach (Action m_action in this.actions)
            {
                if (m_action.stateName.Equals(action.stateName) 
                    && action.name.Equals(m_action.name))
                {
                    this.actions.Remove(m_action);
                    break;
                }
            }
        }

        /// <summary>
        /// A transition is added only when no held transition has the same transitionName.
        /// </summary>
        public void addTransition(Transition trans)
        {
            bool transExist = false;
            foreach (Transition m_trans in this.transitions)
            {
                if (trans.transitionName.Equals(m_trans.transitionName))
                {
                    transExist = true;
                    break;
                }
            }
            if (!transExist)
            {
                this.transitions.Add(trans);
            }
        }

        /// <summary>
        /// Removes the first transition with the same transitionName and stops, so the changed list
        /// is not enumerated again.
        /// </summary>
        public void removeTransition(Transition trans)
        {
            foreach (Transition m_trans in this.transitions)
            {
                if (trans.transitionName.Equals(m_trans.transitionName))
                {
                    this.transitions.Remove(m_trans);
                    break;
                }
            }
        }
    }
}
