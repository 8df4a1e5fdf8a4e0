/*
 * Wraps a Group together with its cluster name for binary serialization, using custom key-based
 * writing and reading.
 */
using System;
using System.Runtime.Serialization;
using PMisuseAn.behaviour.model;

namespace PMisuseAn.io
{
    [Serializable]
    public class GroupDB : ISerializable
    {
        public Group group;
        public string clusterName;
        public GroupDB(Group group_)
        {
            this.group = group_;
            // The cluster is taken from MainWindow.clusterName at construction, so this object
            // keeps that name even if the open cluster changes later.
            this.clusterName = MainWindow.clusterName;
        }

        public GroupDB(SerializationInfo info, StreamingContext ctxt)
        {
            // The key "projectClusterName" must match the one written in GetObjectData;
            // DomainClusterDB and PolicyFunctionDB use the same key.
            this.clusterName = (string)info.GetValue("projectClusterName", typeof(string));
            this.group = (Group)info.GetValue("group", typeof(Group));
        }

        /// <summary>
        /// GetObjectData function
        /// </summary>
        public void GetObjectData(SerializationInfo info, StreamingContext ctxt)
        {
            info.AddValue("projectClusterName", this.clusterName);
            info.AddValue("group", this.group);
        }
    }
}
