/*
 * Serializable model of one agent: name, cluster, actor type, assigned state machine, numeric ID
 * and active group, plus the names of its groups and a timestamp. The properties pass straight
 * through to private fields with no validation.
 */
using System;
using System.Collections.Generic;

namespace PMisuseAn.behaviour.model
{
    [Serializable]
    public class Agent
    {
        private String agentName_;
        private String clusterName_;
        private Actor actorType_;
        private StateMachine assignedMachine_;
        private int agentID_;
        private string activeGroupName_;
        

        /// <summary>
        /// Holds group names, not Group objects; created empty in the constructor so adding and
        /// removing never meet a null list.
        /// </summary>
        public List<String> associatedGroups;
        public DateTime timestamp;

        public Agent()
        {
            associatedGroups = new List<String>();
        }

        public int agentID
        {
            set
            {
                agentID_ = value;
            }
            get
            {
                return agentID_;
            }
        }

        public String clusterName
        {
            set
            {
                clusterName_ = value;
            }
            get
            {
                return clusterName_;
            }
        }

        public String agentName
        {
            set
            {
                agentName_ = value;
            }
            get
            {
                return agentName_;
            }
        }

        public Actor actorType
        {
            set
            {
                actorType_ = value;
            }
            get
            {
                return actorType_;
            }
        }

        public StateMachine assignedMachine
        {
            set
            {
                assignedMachine_ = value;
            }
            get
            {
                return assignedMachine_;
            }
        }

        public void addAssociatedGroup(String groupName)
        {
            associatedGroups.Add(groupName);
        }

        public void removeAssociatedGroup(String groupName)
        {
            // Only the first matching name is removed; the break is required because changing the
            // list inside foreach would make the next iteration throw InvalidOperationException.
            // An absent name leaves the list unchanged.
            foreach (String g in associatedGroups)
            {
                if (groupName.Equals(g))
                {
                    associatedGroups.Remove(g);
                    break;
                }
            }
        }

        public string activeGroupName
        {
            set
            {
                activeGroupName_ = value;
            }
            get
            {
                return activeGroupName_;
            }
        }
    }
}
