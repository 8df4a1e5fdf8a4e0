/*
 * A serialisable record pairing an aggregation statement with the cluster name current when it was
 * created. The public constructor copies the cluster name from the static MainWindow.clusterName.
 * GetObjectData and the deserialising constructor write and read both values under matching keys.
 */
using System;
using System.Linq;
using System.Runtime.Serialization;

namespace PMisuseAn.io
{
    [Serializable]
    public class AttributeAggregationStatementDB : ISerializable
    {
        public String aggregationStatement;
        public String clusterName;

        public AttributeAggregationStatementDB(String aggregationStatement_)
        {
            this.aggregationStatement = aggregationStatement_;
            this.clusterName = MainWindow.clusterName;
        }

        /// <summary>
        /// The cluster name is stored under the key "projectClusterName", not "clusterName".
        /// Changing the key on one side only stops the other from finding the value.
        /// </summary>
        public AttributeAggregationStatementDB(SerializationInfo info, StreamingContext ctxt)
        {
            //Get the values from info and assign them to the appropriate properties
            this.clusterName = (String)info.GetValue("projectClusterName", typeof(String));
            this.aggregationStatement = (String)info.GetValue("aggregationStatement", typeof(String));
        }

        public void GetObjectData(SerializationInfo info, StreamingContext ctxt)
        {
            info.AddValue("projectClusterName", clusterName);
            info.AddValue("aggregationStatement", aggregationStatement);
        }
    }
}
