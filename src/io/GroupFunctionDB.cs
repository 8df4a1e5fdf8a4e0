/*
 * Serializable record pairing a function name with its cluster, written and read through
 * ISerializable under fixed keys.
 */
using System;
using PMisuseAn.behaviour.model;
using System.Runtime.Serialization;

namespace PMisuseAn.io
{
    [Serializable]
    public class GroupFunctionDB : ISerializable
    {
        public String functionName;
        public String clusterName;

        public GroupFunctionDB(String functionName_)
        {
            functionName = functionName_;
            // The cluster is taken from MainWindow at construction; a later change there does not
            // affect this object.
            clusterName = MainWindow.clusterName;
        }

        //Deserialization constructor
        public GroupFunctionDB(SerializationInfo info, StreamingContext ctxt)
        {
            // Keys must match GetObjectData; the cluster is stored as projectClusterName.
            clusterName = (String)info.GetValue("projectClusterName", typeof(String));
            functionName = (String)info.GetValue("functionName", typeof(String));
        }

        public void GetObjectData(SerializationInfo info, StreamingContext ctxt)
        {
            info.AddValue("projectClusterName", clusterName);
            info.AddValue("functionName", functionName);
        }
    }
}
