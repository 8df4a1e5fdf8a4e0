/*
 * A serialisable record of a threat adaptation. It holds the adaptation descriptor, the violating
 * policy statement, message transition, context, rationale and timeline position, tagged with a
 * cluster name. The ordinary constructor fills it from its arguments and the current
 * MainWindow.clusterName. The serialisation constructor and GetObjectData read and write the same
 * named values, so the two must stay in step.
 */
using System;
using System.Runtime.Serialization;
using PMisuseAn.behaviour.adaptation;


namespace PMisuseAn.io
{
    [Serializable]
    public class ThreatAdaptationActionDescDB:ISerializable
    {
        public String clusterName;
        public AdaptationDescriptor ad;
        public String violatingPolicyStatement;
        public String threatMessageTransition;
		public String violatingContext;
		public String rationale;
        public int seqTimeline;



        
        
        public ThreatAdaptationActionDescDB(AdaptationDescriptor ad_, String violatingPolicyStatement_, String threatMessageTransition_, String violatingContext_,
            String rationale_, int seqTimeline_)
        {
            // The cluster name is taken from MainWindow when the record is created, not from the
            // arguments.
            clusterName = MainWindow.clusterName;
            ad = ad_;
            
            violatingPolicyStatement = violatingPolicyStatement_;
           
            threatMessageTransition = threatMessageTransition_;
            violatingContext = violatingContext_;
            rationale = rationale_;
            seqTimeline = seqTimeline_;
            

        }


        /// <summary>
        /// Reads clusterName under the key "projectClusterName". Renaming a key here or in
        /// GetObjectData leaves already stored records unreadable, since GetValue fails on a
        /// missing name.
        /// </summary>
        public ThreatAdaptationActionDescDB(SerializationInfo info, StreamingContext ctxt)
        {

            clusterName = (String)info.GetValue("projectClusterName", typeof(String));
            violatingPolicyStatement = (String)info.GetValue("violatingPolicyStatement", typeof(String));
            threatMessageTransition = (String)info.GetValue("threatMessageTransition", typeof(String));
            violatingContext = (String)info.GetValue("violatingContext", typeof(String));
            rationale = (String)info.GetValue("rationale", typeof(String));
            seqTimeline = (int)info.GetValue("seqTimeline", typeof(int));

            ad = (AdaptationDescriptor)info.GetValue("adaptationDescriptor", typeof(AdaptationDescriptor));
        }


        /// <summary>
        /// Writes the same seven keys the serialisation constructor reads. The descriptor is stored
        /// as an object, so AdaptationDescriptor must itself be serialisable.
        /// </summary>
        public void GetObjectData(SerializationInfo info, StreamingContext ctxt)
        {

            info.AddValue("projectClusterName", clusterName);
            info.AddValue("violatingPolicyStatement", violatingPolicyStatement);
            info.AddValue("threatMessageTransition", threatMessageTransition);
            info.AddValue("violatingContext", violatingContext);
            info.AddValue("rationale", rationale);
            info.AddValue("seqTimeline", seqTimeline);

            info.AddValue("adaptationDescriptor", ad);
        }

    }
}
