/*
 * Holds one state of a named machine: its name, numeric ID, description, cluster, flags for
 * mitigation point, misuse point and callable, a mitigation sequence index, a list of actions and
 * one active action. Marked [Serializable], so binary serialisation of any object graph holding a
 * State, such as VulnerableAggTransmission, writes these fields with it.
 */
using System;
using System.Collections.Generic;


namespace PMisuseAn.behaviour.model
{
    [Serializable]
    public class State { 
        private string name_;
        private int stateID_;
        private string machineName_;
        private string description_;
        private string clusterName_;

        private bool isMitigationPoint_;
        private bool isMisusePoint_;
        private bool isCallable_;
        // explicitly defined mitigation sequence reference index (in the mitigation database)
        private int mitigationSeqRefIndex_;

        public List<Action> actions;
        private Action activeAction_;

        public MitigationReferences mitigationReferences;

        /// <summary>
        /// Starts with an empty action list so addAction and removeAction can loop without a null
        /// check; mitigationReferences and activeAction stay null until assigned.
        /// </summary>
        public State() { actions = new List<Action>(); }

        public int stateID { get { return stateID_; } set { stateID_ = value; } }
        public int mitigationSeqRefIndex { get { return mitigationSeqRefIndex_; } set { mitigationSeqRefIndex_ = value; } }

        // This does not take into consideration read-type actions - i.e unlock vs unlock(X) will be added seperately
        public void addAction(Action action){
            // Matching is by name only: adding an action named unlock when one named unlock is
            // already listed leaves the list unchanged even if other fields differ, and the loop
            // scans the whole list instead of stopping at the first match.
            bool containsAction = false;

            foreach (Action doActionMember in actions)
            {
                if (doActionMember.name.Equals(action.name))
                {
                    containsAction = true;
                }
            }

            if (!containsAction) { actions.Add(action); }
        }

        public void removeAction(string actionName){

            foreach (Action doActionMember in actions)
            {
                if (doActionMember.name.Equals(actionName))
                {
                    // Only the first action with this name is removed, and a name not found leaves
                    // the list as it is.
                    actions.Remove(doActionMember);
                    // The break must come right after Remove, because continuing a foreach over a
                    // list that has just changed throws InvalidOperationException on the next
                    // step.
                    break;
                }
            }

        }

        public string clusterName { get { return clusterName_; } set { clusterName_ = value; } }

        public bool isMitigationPoint { get { return isMitigationPoint_; } set { isMitigationPoint_ = value; } }
        public bool isMisusePoint { get { return isMisusePoint_; } set { isMisusePoint_ = value; } }
        public string name { get { return name_; } set { name_ = value; } }
        public string machineName { get { return machineName_; } set { machineName_ = value;} }
        public string description { get { return description_; } set { description_ = value; } } 
        public Action activeAction { get { return activeAction_; } set { activeAction_ = value; } }
        public bool isCallable { get { return isCallable_; } set { isCallable_ = value; } }

    }
}
