/*
 * Wraps an Actor together with the cluster name MainWindow held when the wrapper was built, and
 * writes and restores both through ISerializable under fixed keys.
 */
using System;
using System.Runtime.Serialization;

namespace PMisuseAn.io
{
    [Serializable()]
    public class ActorDB: ISerializable
    {
        public Actor actor;

        public string clusterName;

        public ActorDB(Actor actor_)
        {
            actor = actor_;
            clusterName = MainWindow.clusterName;
        }

        /// <summary>
        /// Used by the formatter when loading; the key names must match those written in
        /// GetObjectData.
        /// </summary>
        public ActorDB(SerializationInfo info, StreamingContext ctxt) 
        {
            this.clusterName = (string)info.GetValue("projectClusterName", typeof(String));
            this.actor = (Actor)info.GetValue("actor", typeof(Actor));
        }

        public void GetObjectData(SerializationInfo info, StreamingContext ctxt)
        {
            info.AddValue("projectClusterName", this.clusterName);
            info.AddValue("actor", this.actor);
        }
    }
}
