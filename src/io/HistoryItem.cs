/*
 * A serialisable history entry holding one interaction's ListDictionary, its creation time and the
 * cluster name current in MainWindow when it was built. Serialisation is custom: GetObjectData
 * writes three named values and the deserialisation constructor reads them back.
 */
using System;
using System.Runtime.Serialization;
using System.Xml.Serialization;
using System.Windows;
using System.Collections.Specialized;

namespace PMisuseAn.io
{
    [Serializable()]
    class HistoryItem : ISerializable
    {

        public DateTime timestamp;
        public ListDictionary interactionHistoryItem;
        public string clusterName;

        public HistoryItem(ListDictionary interactionHistoryItem_)
        {
            timestamp = DateTime.Now;
            interactionHistoryItem = interactionHistoryItem_;
            clusterName = MainWindow.clusterName;
        }

        /// <summary>
        /// Values are read by name, so the keys must stay identical to those in GetObjectData;
        /// renaming one stops stored files from loading.
        /// </summary>
        public HistoryItem(SerializationInfo info, StreamingContext ctxt)
        {
            clusterName = (string)info.GetValue("projectClusterName", typeof(string));
            timestamp = (DateTime)info.GetValue("timeStamp", typeof(DateTime));       //Reconstruct the properties in our MyObject with what we stored in the info parameters
            interactionHistoryItem = (ListDictionary)info.GetValue("interactionItem", typeof(ListDictionary));
        }

        public void GetObjectData(SerializationInfo info, StreamingContext ctxt)
        {

            info.AddValue("projectClusterName", clusterName);    
            info.AddValue("timeStamp", timestamp);
            info.AddValue("interactionItem", interactionHistoryItem); 
   
        }
    }
}
