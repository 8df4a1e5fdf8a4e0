/*
 * A serialisable record of a policy statement with its transmission principle, ID and owning
 * cluster, written and read through custom named values.
 */
using System;
using System.Runtime.Serialization;
using System.Xml.Serialization;
using System.Windows;

namespace PMisuseAn.io
{
    [Serializable()]
    public class PolicyStatementDB : ISerializable
    {

        public string policyStatement;
        public string transmissionPrinciple;
        public string policyID;
        public string clusterName;

        /// <summary>
        /// The cluster name is copied from MainWindow.clusterName at construction, so a later
        /// change of cluster does not alter existing records.
        /// </summary>
        public PolicyStatementDB(string policyStatement_, string transmissionPrinciple_, string policyID_)
        {
            policyStatement = policyStatement_;
            transmissionPrinciple = transmissionPrinciple_;
            policyID = policyID_;
            clusterName = MainWindow.clusterName;
        }

        /// <summary>
        /// Values are fetched by name, so read order need not match write order, but each key must
        /// match GetObjectData exactly. A key absent from the stored data makes GetValue throw
        /// SerializationException.
        /// </summary>
        public PolicyStatementDB(SerializationInfo info, StreamingContext ctxt)
        {
            clusterName = (string)info.GetValue("projectClusterName", typeof(string));
            policyStatement = (string)info.GetValue("policyStatement", typeof(string));       //Reconstruct the properties in our MyObject with what we stored in the info parameters
            policyID = (string)info.GetValue("policyID", typeof(string));
            transmissionPrinciple = (string)info.GetValue("transmissionPrinciple", typeof(string));
        }

        public void GetObjectData(SerializationInfo info, StreamingContext ctxt)
        {
            info.AddValue("projectClusterName", clusterName);    
            info.AddValue("policyStatement", policyStatement);
            info.AddValue("policyID", policyID);
            info.AddValue("transmissionPrinciple", transmissionPrinciple);
        }

    }
}
