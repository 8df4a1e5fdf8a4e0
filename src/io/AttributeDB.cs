/*
 * Wraps one Attribute together with the cluster name current when it is built, and serializes both
 * through the ISerializable pair below: the special constructor reads back exactly the keys that
 * GetObjectData writes.
 */
using System;

namespace PMisuseAn.io {
    [Serializable()]
    public class AttributeDB : System.Runtime.Serialization.ISerializable {
        public Attribute attribute;
        public String clusterName;

        public AttributeDB(Attribute attribute_) {
            this.attribute = attribute_;
            // Read from MainWindow's static clusterName, so that field must already hold the right
            // project before an AttributeDB is created.
            clusterName = PMisuseAn.MainWindow.clusterName;
        }

        public AttributeDB(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext ctxt) {

            // The key is projectClusterName, not the field name; renaming it on one side only
            // would break reading of stored records.
            this.clusterName = (String)info.GetValue("projectClusterName", typeof(string));
            this.attribute = (Attribute)info.GetValue("attribute", typeof(Attribute));

        }

        public void GetObjectData(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext ctxt) {
            info.AddValue("projectClusterName", clusterName);
            info.AddValue("attribute", attribute);
        }
    }
}
