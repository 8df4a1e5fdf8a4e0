/*
 * Serializable record that pairs an Agent with the value MainWindow.clusterName held when the
 * record was created, and writes and reads both under the keys projectClusterName and agent.
 */
using System;
using PMisuseAn.behaviour.model;
using System.Runtime.Serialization;
using PMisuseAn;


namespace PMisuseAn.io
{
    [Serializable()]
    public class GroupAgentDB : ISerializable
    {
        public Agent agent;
        public string clusterName;

        public GroupAgentDB(Agent agent_)
        {
            this.agent = agent_;
            this.clusterName = MainWindow.clusterName;

        }



        public GroupAgentDB(SerializationInfo info, StreamingContext ctxt)
        {
            //Get the values from info and assign them to the appropriate properties
            this.clusterName = (String)info.GetValue("projectClusterName", typeof(string));
            this.agent = (Agent)info.GetValue("agent", typeof(Agent));

        } //ctor




        //Serialization function.
        public void GetObjectData(SerializationInfo info, StreamingContext ctxt)
        {
            // These keys must match the ones read in the deserialization constructor.
            info.AddValue("projectClusterName", this.clusterName);
            info.AddValue("agent", this.agent);

        }
  
    }
}
