/*
 * Holds a numbered, named group of agents within a cluster, marked as planned or emergent, with
 * methods to add members and to remove one by agent name.
 */
using System;
using System.Collections.Generic;

namespace PMisuseAn.behaviour.model
{
    [Serializable]
    public class Group
    {
        public enum GroupType { Planned, Emergent };

        private int groupID_;
        private String clusterName_;
        private String groupName_;
        public List<Agent> members;
        public GroupType groupType;
        public Group()
        {
            members = new List<Agent>();
        }
        public int groupID
        {
            get { return groupID_; }
            set { groupID_ = value; }
        }
        public String clusterName
        {
            get { return clusterName_; }
            set { clusterName_ = value; }
        }
        public String groupName
        {
            get { return groupName_; }
            set { groupName_ = value; }
        }
        /// <summary>
        /// Adding checks nothing, so the same agent can be listed twice, and each removal takes out
        /// only one entry.
        /// </summary>
        public void addMember(Agent agent)
        {
            members.Add(agent);
        }
        public void removeAgent(Agent agent)
        {
            foreach (Agent temp in members)
            {
                // Agents match by agentName, not by reference. The break right after Remove ends
                // the loop before it would step over the changed list, so only the first match is
                // removed.
                if (temp.agentName.Equals(agent.agentName))
                {
                    members.Remove(temp);
                    break;
                }
            }
        }
        /// <summary>
        /// Works like the overload above, but takes the name directly.
        /// </summary>
        public void removeAgent(String agentName)
        {
            foreach (Agent temp in members)
            {
                if (temp.agentName.Equals(agentName))
                {
                    members.Remove(temp);
                    break;
                }
            }
        }
    }
}
