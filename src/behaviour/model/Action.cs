using System;
using System.Collections.Generic;

namespace PMisuseAn.behaviour.model
{
    /// <summary>
    /// Serializable so whole actions can be stored with their state machine.
    /// </summary>
    [Serializable]
    public class Action
    {
        private string name_, clusterName_, stateName_, machineName_;
        private int actionID_;
        private string description_;
        /// <summary>
        /// Public so callers can modify the list directly, not only through add and remove.
        /// </summary>
        public List<string> operationalAttributes_;
        private bool isMitigationPoint_, isMisusePoint_;
        private int mitigationSeqRefIndex_;

        //this attribute is used for our usability analysis - intended to represent the read and write operations on a UI
        public List<Attribute> parameterisedOperationalAttributes;

        public MitigationReferences mitigationReferences;

        public Action()
        {
            // Both lists start empty so adding never meets a null list.
            operationalAttributes_ = new List<string>();
            parameterisedOperationalAttributes = new List<Attribute>();
        }

        public int actionID
        {
            get { return actionID_; }
            set { actionID_ = value; }
        }

        //reference index in a sequence that specifies the point of mitigation must occur
        public int mitigationSeqRefIndex
        {
            get { return mitigationSeqRefIndex_; }
            set { mitigationSeqRefIndex_ = value; }
        }

        //specifies whether this action has been marked as a mitigation action
        public bool isMitigationPoint
        {
            get { return isMitigationPoint_; }
            set { isMitigationPoint_ = value; }
        }

        //specifies whether this action has been marked as a misuse point
        public bool isMisusePoint
        {
            get { return isMisusePoint_; }
            set { isMisusePoint_ = value; }
        }

        public void addOperationalAttribute(string operationalAtt)
        {
            this.operationalAttributes_.Add(operationalAtt);
        }

        /// <summary>
        /// Removes only the first equal entry; breaking right after the removal avoids changing the
        /// list while it is still being enumerated.
        /// </summary>
        public void removeOperationalAttribute(string operationalAtt)
        {
            foreach (string tmp in operationalAttributes_)
            {
                if (tmp.Equals(operationalAtt))
                {
                    operationalAttributes_.Remove(tmp);
                    break;
                }
            }
        }

        public string name
        {
            get { return name_; }
            set { name_ = value; }
        }

        public string clusterName
        {
            get { return clusterName_; }
            set { clusterName_ = value; }
        }

        public string stateName
        {
            get { return stateName_; }
            set { stateName_ = value; }
        }

        public string machineName
        {
            get { return machineName_; }
            set { machineName_ = value; }
        }

        public string description
        {
            get { return description_; }
            set { description_ = value; }
        }
    }
}
