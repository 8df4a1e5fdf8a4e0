/*
 * Bundles the inputs and outcome of one adaptation decision into a single serializable record:
 * threats, threatened attributes, the chosen action and rules, parallel lists of utilities and
 * frequencies, two constants, and decision strings. The main constructor stores the caller's list
 * references as given, without copying them. Serialization is custom: GetObjectData writes each
 * field under a string key, and the (SerializationInfo, StreamingContext) constructor reads the
 * same keys back. Those two methods must list identical names and types.
 */
using PMisuseAn.behaviour.model;
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace PMisuseAn.behaviour.adaptation
{
    /// <summary>
    /// Because the class implements ISerializable, the formatter calls GetObjectData and the
    /// special constructor below instead of copying the fields itself.
    /// </summary>
    [Serializable]
    public class AdaptationDescriptor:ISerializable
    {
        /// <summary>
        /// Lists left without an initializer, or set to null, stay null until the constructor
        /// assigns them.
        /// </summary>
        public List<Threat> threats=null;
        public List<Attribute> threathenedOperationalAttributes = null;
        public string adaptationAction = "";
        public List<double> maxUtilityFunctions;
        public List<double> sensitivity_level_utilitys;
        public List<double> obf_level_utilitys;
        public double sensitivity_level_constant = 0.0;
        public double obf_level_constant = 0.0;
        public List<string> decisions;
        public string adaptationRule = "";
        public string metaAdaptationRule = "";
        public List<double> threatFrequencys = null;
        public List<List<string>> h_adaptationActionss = null;


        /// <summary>
        /// Every argument is stored by reference, so later changes the caller makes to these lists
        /// are visible through this descriptor.
        /// </summary>
        public AdaptationDescriptor(
            List<Threat> threats_
            ,List<Attribute> threathenedOperationalAttributes_
            , string adaptationAction_
            , List<double> maxUtilityFunctions_
            , List<double> sensitivity_level_utilitys_
            , List<double> obf_level_utilitys_
            , double sensitivity_level_constant_ 
            , double obf_level_constant_ 
            , List<string> decisions_
            , string adaptationRule_
            , string metaAdaptationRule_
            , List<double> threatFrequencys_
            , List<List<string>> h_adaptationActionss_)
        {
           threats = threats_;
            threathenedOperationalAttributes = threathenedOperationalAttributes_;
            adaptationAction = adaptationAction_;
            maxUtilityFunctions = maxUtilityFunctions_;
            sensitivity_level_utilitys = sensitivity_level_utilitys_;
            obf_level_utilitys = obf_level_utilitys_;
            sensitivity_level_constant = sensitivity_level_constant_;
            obf_level_constant = obf_level_constant_;
            decisions = decisions_;
            adaptationRule = adaptationRule_;
            metaAdaptationRule = metaAdaptationRule_;
            threatFrequencys = threatFrequencys_;
            h_adaptationActionss = h_adaptationActionss_;


        }


        /// <summary>
        /// GetValue throws when a key is absent from the stream, so every key written in
        /// GetObjectData must be read here with the same spelling.
        /// </summary>
        public AdaptationDescriptor(SerializationInfo info, StreamingContext ctxt)
        {
            this.threats = (List<Threat>)info.GetValue("threats", typeof(List<Threat>));
            this.threathenedOperationalAttributes = (List<Attribute>)info.GetValue("threathenedOperationalAttributes", typeof(List<Attribute>));
            this.adaptationAction = (string)info.GetValue("adaptationAction", typeof(string));
            this.maxUtilityFunctions = (List<double>)info.GetValue("maxUtilityFunctions", typeof(List<double>));
            this.sensitivity_level_utilitys = (List<double>)info.GetValue("sensitivity_level_utilitys", typeof(List<double>));            
            this.obf_level_utilitys = (List<double>)info.GetValue("obf_level_utilitys", typeof(List<double>));
            // The double written at GetObjectData comes back boxed, and the cast unboxes it;
            // changing the field type needs both sides changed.
            this.sensitivity_level_constant = (double)info.GetValue("sensitivity_level_constant", typeof(double));
            this.obf_level_constant = (double)info.GetValue("obf_level_constant", typeof(double));
            this.decisions = (List<string>)info.GetValue("decisions", typeof(List<string>));
            this.adaptationRule = (string)info.GetValue("adaptationRule", typeof(string));
            this.metaAdaptationRule = (string)info.GetValue("metaAdaptationRule", typeof(string));
            this.threatFrequencys= (List<double>)info.GetValue("threatFrequencys", typeof(List<double>));
            this.h_adaptationActionss = (List<List<string>>)info.GetValue("h_adaptationActionss", typeof(List<List<string>>));
        }

        /// <summary>
        /// A null list is written as null and read back as null, so code using a restored
        /// descriptor must handle nulls just as with a new one.
        /// </summary>
        public void GetObjectData(SerializationInfo info, StreamingContext ctxt)
        {
            info.AddValue("threats", this.threats);
            info.AddValue("threathenedOperationalAttributes", this.threathenedOperationalAttributes);
            info.AddValue("adaptationAction", this.adaptationAction);
            info.AddValue("maxUtilityFunctions", this.maxUtilityFunctions);
            info.AddValue("sensitivity_level_utilitys", this.sensitivity_level_utilitys);
            info.AddValue("obf_level_utilitys", this.obf_level_utilitys);
            info.AddValue("sensitivity_level_constant", this.sensitivity_level_constant);
            info.AddValue("obf_level_constant", this.obf_level_constant);
            info.AddValue("decisions", this.decisions);
            info.AddValue("adaptationRule", this.adaptationRule);
            info.AddValue("metaAdaptationRule", this.metaAdaptationRule);
            info.AddValue("threatFrequencys", this.threatFrequencys);
            info.AddValue("h_adaptationActionss", this.h_adaptationActionss);
        
        }
    }
}
