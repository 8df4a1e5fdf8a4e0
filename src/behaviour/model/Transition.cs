/*
 * Serializable description of one named transition in a state machine. The start state, end state
 * and triggering event are held as name strings, not object references, and StateMachine lookups
 * match on these strings. The transition also carries its machine and cluster names, a list of
 * policy IDs, mitigation, misuse and callable flags, and an index into the mitigation graph's
 * sequence. Apart from policyIDs, which the constructor creates, every field starts at its type's
 * default.
 */
using System;
using System.Collections.Generic;

namespace PMisuseAn.behaviour.model
{
    /// <summary>
    /// Represent a transition instance of between two states in a state-machine.
    /// </summary>
    [Serializable]
    public class Transition
    {
        private int transitionID_;
        private string transitionName_;
        private string startState_;
        private string endState_;
        private string associatedEevent_;
        private string machineName_;
        private string clusterName_;

        //...IDs of security policies forced by the transition
        public List<string> policyIDs ;

        /// <summary>
        /// The bool flags start false and the int fields start at 0 until set.
        /// </summary>
        private bool isMitigationPoint_ ;

        private bool isMisusePoint_ ;
        private bool isCallable_;

        //Index of the sequence of transitions to follow in the mitigation graph.
        //the default index is 0!!
        private int mitigationSeqRefIndex_;
        /// <summary>
        /// This field stays null until assigned.
        /// </summary>
        public Event activeEvent;

        /// <summary>
        /// This field also stays null until assigned.
        /// </summary>
        public MitigationReferences mitigationReferences;

        public Transition()
        {
            // The list is created here so that addPolicyID works on a new transition; binary
            // deserialization restores the field from the stream instead of calling this
            // constructor.
            this.policyIDs = new List<string>();
        }

        public int mitigationSeqRefIndex
        {
            get { return this.mitigationSeqRefIndex_; }
            set { this.mitigationSeqRefIndex_ = value; }
        }

        public int transitionID
        {
            get { return this.transitionID_; }
            set { this.transitionID_ = value; }
        }

        public bool isMitigationPoint
        {
            get { return this.isMitigationPoint_; }
            set { this.isMitigationPoint_ = value; }
        }

        public bool isMisusePoint
        {
            get { return this.isMisusePoint_; }
            set { this.isMisusePoint_ = value; }
        }
        /// <summary>
        /// The ID is appended without a duplicate check, so the same ID can be listed twice.
        /// </summary>
        public void addPolicyID(string policyID)
        {
            this.policyIDs.Add(policyID);
        }


        /// <summary>
        /// Only the first matching ID is removed; a duplicate would stay.
        /// </summary>
        public void removePolicyPD(string policyID)
        {
            foreach (var pd in this.policyIDs)
            {
                if (pd.Equals(policyID))
                {
                    this.policyIDs.Remove(pd);
                    // The break is needed because continuing a foreach after Remove changes the
                    // list throws InvalidOperationException.
                    break;
                }
            }
        }
      
        public string clusterName
        {
            get { return this.clusterName_; }
            set { this.clusterName_ = value; }
        }

        public string transitionName
        {
            get { return this.transitionName_; }
            set { this.transitionName_ = value; }
        }

        public string startState
        {
            get { return this.startState_; }
            set { this.startState_ = value; }
        }

        public string endState
        {
            get { return this.endState_; }
            set { this.endState_ = value; }
        }

        public string associatedEevent
        {
            get { return this.associatedEevent_; }
            set { this.associatedEevent_ = value; }
        }

        public string machineName
        {
            get { return this.machineName_; }
            set { this.machineName_ = value; }
        }

        
        public bool isCallable
        {
            get { return this.isCallable_; }
            set { this.isCallable_ = value; }
        }
    }
}
