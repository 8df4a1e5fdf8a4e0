using PMisuseAn.behaviour.model;
using System;
using System.Runtime.Serialization;

namespace PMisuseAn.io
{
    /// <summary>
    /// Stores only the cluster name, under the same "projectClusterName" key as the other database
    /// classes.
    /// </summary>
    [Serializable]
    public class DomainClusterDB:ISerializable
    {
        /// <summary>
        /// Each class object  below need to contain the name of the cluster it is associated with
        /// </summary>
        public string clusterName;
        /// <summary>
        /// Unlike PolicyFunctionDB and GroupDB, the cluster name is passed in rather than read from
        /// MainWindow.
        /// </summary>
        public DomainClusterDB(string clusterName_)
        {
            this.clusterName = clusterName_;
        }

        public DomainClusterDB(SerializationInfo info, StreamingContext ctxt)
        {
           this.clusterName = (string)info.GetValue("projectClusterName", typeof(string));             
        }

        /// <summary>
        /// GetObjectData function
        /// </summary>
        public void GetObjectData(SerializationInfo info, StreamingContext ctxt)
        {
           info.AddValue("projectClusterName", this.clusterName);
        }        
    }
}
