/*
 * A serialisable, mutable model of an event: plain properties for its name, description, type,
 * machine, cluster, ID and whether it is a misuse or mitigation point, plus three lists for
 * triggers, operational attribute names and parameterised Attribute instances. The list fields are
 * public, so callers can change them directly as well as through the add and remove methods.
 */
using System;
using System.Collections.Generic;

namespace PMisuseAn.behaviour.model
{
    [Serializable]
    public class Event
    {
        private string name_;
        private string description_;
        private string type_;
        public List<string> triggers;
        public List<string> operationalAttributes_;
        private string machineName_;
        private int eventID_;
        private string clusterName_;
        private bool isMitigationPoint_;
        private bool isMisusePoint_;

        // A list that will contain information about the actual parameters the Event introduces (e.g. a parameterised
        // mitigation event will introduce Attribute instances)
        public List<Attribute> parameterisedOperationalAttributes;


        /// <summary>
        /// All three lists are created here, so the add and remove methods and any reader of the
        /// public lists never meet null on a new instance.
        /// </summary>
        public Event()
        {
            triggers = new List<string>();
            operationalAttributes_ = new List<string>();
            parameterisedOperationalAttributes = new List<Attribute>();
        }

        public int eventID
        {
            get { return eventID_; }
            set { eventID_ = value; }
        }

        public bool isMitigationPoint
        {
            get { return isMitigationPoint_; }
            set { isMitigationPoint_ = value; }
        }

        public bool isMisusePoint
        {
            get { return isMisusePoint_; }
            set { isMisusePoint_ = value; }
        }

        public void addOperationalAttribute(string operationalAtt)
        {
            operationalAttributes_.Add(operationalAtt);
        }
        /// <summary>
        /// Removes only the first entry equal to the argument; a value not in the list leaves it
        /// unchanged. The break right after Remove is required, because continuing a foreach over a
        /// list that was just changed throws InvalidOperationException.
        /// </summary>
        public void removeOperationalAttribute(string operationalAtt)
        {
            foreach (string att in operationalAttributes_)
            {
                if (att.Equals(operationalAtt))
                {
                    operationalAttributes_.Remove(att);
                    break;
                }
            }
        }


        public void addTrigger(string trigger)
        {
            triggers.Add(trigger);
        }


        /// <summary>
        /// Same rule as removeOperationalAttribute: only the first equal trigger is removed, and
        /// any later duplicates stay.
        /// </summary>
        public void removeTrigger(string trigger)
        {
            foreach (string trig in triggers)
            {
                if (trig.Equals(trigger))
                {
                    triggers.Remove(trig);
                    break;
                }
            }
        }


        public string clusterName
        {
            get { return clusterName_; }
            set { clusterName_ = value; }
        }

        public string type
        {
            get { return type_; }
            set { type_ = value; }
        }


        public string name
        {
            get { return name_; }
            set { name_ = value; }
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
