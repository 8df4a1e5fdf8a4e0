/*
 * Holds fourteen string settings behind plain get/set properties and turns them into a list of
 * label/value rows. Callers fill the properties in any order. getPropertyValues then reads each
 * one back through its property and pairs it with a display label, in a fixed order that differs
 * from the declaration order. No property checks or changes its value on assignment, so whatever
 * was stored, null included, is what the list receives.
 */
using System;
using System.Collections.Generic;

namespace PMisuseAn.behaviour.adaptation
{
    public class AdaptationDescriptorBinding
    {
        /// <summary>
        /// Each backing field is null until its property is assigned. Only the property accessors
        /// touch these fields; getPropertyValues reads them through the properties.
        /// </summary>
        private string seqTimeline_;
        private string attSensLevel_;
        private string sensitivityLevelConstant_;
        private string sensitivityLevelUtilitys_;
        private string attObfsLevel_;
        private string obfuscationLevelConstant_;
        private string obfuscationLevelUtilitys_;
        private string individualAdaptationAction_;
        private string individualExpectedUtility_;
        private string aggregateAdaptationAction_;
        private string adaptationRule_;
        private string metaAdaptationRule_;
        private string threatFrequencies_;
        private string h_adaptationActions_;

        public string seqTimeline
        {
            get { return seqTimeline_; }
            set { seqTimeline_ = value; }
        }

        public string attObfsLevel
        {
            get { return attObfsLevel_; }
            set { attObfsLevel_ = value; }
        }

        public string attSensLevel
        {
            get { return attSensLevel_; }
            set { attSensLevel_ = value; }
        }

        /// <summary>
        /// The public name attAdaptationAction and the field individualAdaptationAction_ refer to
        /// the same value.
        /// </summary>
        public string attAdaptationAction
        {
            get { return individualAdaptationAction_; }
            set { individualAdaptationAction_ = value; }
        }

        /// <summary>
        /// Stored in individualExpectedUtility_. getPropertyValues emits it as the last row, even
        /// though it is the fifth property declared.
        /// </summary>
        public string attExpectedUtility
        {
            get { return individualExpectedUtility_; }
            set { individualExpectedUtility_ = value; }
        }

        public string aggregateAdaptationAction
        {
            get { return aggregateAdaptationAction_; }
            set { aggregateAdaptationAction_ = value; }
        }

        public string adaptationRule
        {
            get { return adaptationRule_; }
            set { adaptationRule_ = value; }
        }

        public string metaAdaptationRule
        {
            get { return metaAdaptationRule_; }
            set { metaAdaptationRule_ = value; }
        }

        public string threatFrequencies
        {
            get { return threatFrequencies_; }
            set { threatFrequencies_ = value; }
        }

        /// <summary>
        /// Backed by h_adaptationActions_ and listed under the label History Actions.
        /// </summary>
        public string historyAdaptationActions
        {
            get { return h_adaptationActions_; }
            set { h_adaptationActions_ = value; }
        }

        public string SLConstant
        {
            get { return sensitivityLevelConstant_; }
            set { sensitivityLevelConstant_ = value; }
        }

        public string SLUtilities
        {
            get { return sensitivityLevelUtilitys_; }
            set { sensitivityLevelUtilitys_ = value; }
        }

        public string OLConstant
        {
            get { return obfuscationLevelConstant_; }
            set { obfuscationLevelConstant_ = value; }
        }

        public string OLUtilities
        {
            get { return obfuscationLevelUtilitys_; }
            set { obfuscationLevelUtilitys_ = value; }
        }

        /// <summary>
        /// Builds a new list on every call, so callers can change the list without affecting this
        /// object. Each row is a new AdaptationBindingInverse: Property holds a label and Value
        /// holds the matching property. Multi-word labels put \r\n between the words so each word
        /// sits on its own line. Timeline and the four SL/OL rows use single-word labels.
        /// </summary>
        public List<AdaptationBindingInverse> getPropertyValues()
        {
            List<AdaptationBindingInverse> adaptationBindingInverseList = new List<AdaptationBindingInverse>();

            // binder is reassigned to a fresh instance before each row; reusing one instance would
            // make every list entry the same object.
            AdaptationBindingInverse binder = new AdaptationBindingInverse();
            binder.Property = "Timeline";
            // Timeline is the only value added without a trailing newline, so a null seqTimeline
            // stays null in its row.
            binder.Value = seqTimeline;
            adaptationBindingInverseList.Add(binder);

            binder = new AdaptationBindingInverse();
            binder.Property = "Attribute\r\nObfuscation\r\nLevel";
            // Concatenation turns a null property into an empty string, so an unset value appears
            // as a lone newline. For example, attObfsLevel "3" becomes "3" followed by a newline.
            binder.Value = attObfsLevel+"\n";
            adaptationBindingInverseList.Add(binder);

            binder = new AdaptationBindingInverse();
            binder.Property = "Attribute\r\nSensitivity\r\nLevel";
            binder.Value = attSensLevel+"\n";
            adaptationBindingInverseList.Add(binder);

            binder = new AdaptationBindingInverse();
            binder.Property = "Attribute\r\nAdaptation\r\nAction";
            binder.Value = attAdaptationAction+"\n";
            adaptationBindingInverseList.Add(binder);

            binder = new AdaptationBindingInverse();
            binder.Property = "Aggregate\r\nAdaptation\r\nAction";
            binder.Value = aggregateAdaptationAction+"\n";
            adaptationBindingInverseList.Add(binder);

            binder = new AdaptationBindingInverse();
            binder.Property = "Threat\r\nFrequency";
            binder.Value = threatFrequencies+"\n";
            adaptationBindingInverseList.Add(binder);

            binder = new AdaptationBindingInverse();
            binder.Property = "Adaptation\r\nRule";
            binder.Value = adaptationRule+"\n";
            adaptationBindingInverseList.Add(binder);


            binder = new AdaptationBindingInverse();
            binder.Property = "Meta-\r\nAdaptation\r\nRule";
            binder.Value = metaAdaptationRule+"\n";
            adaptationBindingInverseList.Add(binder);

            binder = new AdaptationBindingInverse();
            binder.Property = "History\r\nActions";
            binder.Value = historyAdaptationActions + "\n";
            adaptationBindingInverseList.Add(binder);

            binder = new AdaptationBindingInverse();
            binder.Property = "SLConstant";
            binder.Value = SLConstant+"\n";
            adaptationBindingInverseList.Add(binder);

            binder = new AdaptationBindingInverse();
            binder.Property = "SLUtilities";
            binder.Value = SLUtilities+"\n";
            adaptationBindingInverseList.Add(binder);

            binder = new AdaptationBindingInverse();
            binder.Property = "OLConstant";
            binder.Value = OLConstant+"\n";
            adaptationBindingInverseList.Add(binder);

            binder = new AdaptationBindingInverse();
            binder.Property = "OLUtilities";
            binder.Value = OLUtilities+"\n";
            adaptationBindingInverseList.Add(binder);
            
            // Added last, after the OL rows, although its property is declared among the attribute
            // values. Code that relies on row positions finds it at index 13 of the 14 rows.
            binder = new AdaptationBindingInverse();
            binder.Property = "Attribute\r\nExpected\r\nUtility";
            binder.Value = attExpectedUtility + "\n";
            adaptationBindingInverseList.Add(binder);

            return adaptationBindingInverseList;
        }
    }
}
