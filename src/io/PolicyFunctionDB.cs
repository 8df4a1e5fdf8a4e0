using System;
using System.Runtime.Serialization;

namespace PMisuseAn.io
{
   /// <summary>
   /// The cluster name is stored under the key "projectClusterName", not the field name. Renaming
   /// the field is harmless, but changing the key breaks existing files.
   /// </summary>
   [Serializable]
    public class PolicyFunctionDB : ISerializable
   {
       public string functionName;
       // Each class object below need to contain the name of the cluster it is associated with
       public string clusterName;
        /// <summary>
        /// The cluster comes from MainWindow.clusterName at construction time, so the active
        /// cluster must already be set when this object is created.
        /// </summary>
        public PolicyFunctionDB(string functionName_)
        {
            this.functionName = functionName_;
            this.clusterName = MainWindow.clusterName;
        }

        
        public PolicyFunctionDB(SerializationInfo info, StreamingContext ctxt)
        {
            this.clusterName = (string)info.GetValue("projectClusterName", typeof(string));
            this.functionName = (string)info.GetValue("functionName", typeof(string));
        }

        /// <summary>
        /// GetObjectData function
        /// </summary>
        public void GetObjectData(SerializationInfo info, StreamingContext ctxt)
        {
            info.AddValue("projectClusterName", this.clusterName);
            info.AddValue("functionName", this.functionName);
        }
   }
}
