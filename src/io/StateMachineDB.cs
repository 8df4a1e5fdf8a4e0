/*
 * Pairs a StateMachine with a cluster name for serialization through ISerializable, storing and
 * restoring both under fixed keys.
 */
using System;
using PMisuseAn.behaviour.model;

namespace PMisuseAn.io {
    [Serializable()]
    public class StateMachineDB : System.Runtime.Serialization.ISerializable {
        public StateMachine stateMachine;
        public String clusterName;

        public StateMachineDB(PMisuseAn.behaviour.model.StateMachine stateMachine_) {
            this.stateMachine = stateMachine_;
            // Captures the static value at construction; later changes to MainWindow.clusterName
            // leave this instance unchanged.
            clusterName = PMisuseAn.MainWindow.clusterName;
        }

        public StateMachineDB(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext ctxt) {

            // These key names must match those written in GetObjectData; renaming either breaks
            // reading previously saved data.
            this.clusterName = (String)info.GetValue("projectClusterName", typeof(string));
            this.stateMachine = (PMisuseAn.behaviour.model.StateMachine)info.GetValue("stateMachine", typeof(PMisuseAn.behaviour.model.StateMachine));

        }

        public void GetObjectData(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext ctxt) {
            info.AddValue("projectClusterName", clusterName);
            info.AddValue("stateMachine", stateMachine);
        }
    }
}
