/*
 * A serialisable record of one call between two agents: an ID and time, the cluster, and for each
 * side the agent name, state ID, transition ID and group name.
 */
using System;
using System.Data.Linq;


namespace PMisuseAn.behaviour.model
{
    [Serializable()]
    public class AgentCall
    {
        public int callID;
        public DateTime callTime;
        public string clusterName;
        public string agentFromName;
        public string agentToName;
        public int callFromStateID;
        public int callToStateID;
        public int callFromTransitionID;
        public int callToTransitionID;
        public string callFromGroupName;
        public string callToGroupName;

        public AgentCall()
        {

        }

    }
}
