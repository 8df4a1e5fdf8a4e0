/*
 * Resolves each word of a space-separated aggregation statement to an Attribute known for the
 * current cluster, searching agent attributes, then environmental ones, then regulatory ones. The
 * constructor does all the work, splitting the premise word from the rest and collecting the
 * recognised attributes. Callers then read the results through three get-only properties.
 */
using System;
using System.Collections.Generic;
using PMisuseAn.io;

namespace PMisuseAn.behaviour.model
{
    public class AggregationStatementAnalyser
    {
        /// <summary>
        /// Field initialisers run before the constructor body, so all three lists are loaded for
        /// MainWindow.clusterName before tokenisation looks any word up, and each new analyser
        /// loads them again.
        /// </summary>
        private List<Attribute> agentAttributes = MisUseAnObjectsDB.loadAgentAttributes(MainWindow.clusterName);
        //Attributes which are about emulation environment not agents in the emulation
        private List<Attribute> environmentalAttributes = MisUseAnObjectsDB.loadEnvironmentAttributes(MainWindow.clusterName);
        private List<Attribute> regulatoryAttributes = MisUseAnObjectsDB.loadRegulatoryAttributes(MainWindow.clusterName);
        /// <summary>
        /// Cleared at the first non-empty word and never set back.
        /// </summary>
        private bool isFirstAttribute = true;
        
        //Conjoined attributes comprising one premise attribute
        private List<Attribute> attributesInStatement_;
        //The premise attribute
        private Attribute premiseAttribute_;
        //All remaining conjoined attributes
        private List<Attribute> conclusionAttributes_;
        public AggregationStatementAnalyser(string aggregationStatement)
        {
            attributesInStatement_ = new List<Attribute>();
            conclusionAttributes_ = new List<Attribute>();
            aggregationStatementTokenisation(aggregationStatement);
        }

        private void aggregationStatementTokenisation(string aggregationStatement)
        {
           
            // Splits on a single space only: runs of spaces yield empty strings, which the check
            // below skips, while tabs or line breaks stay inside a word.
            String[] tokenisedAggregationStatement = System.Text.RegularExpressions.Regex.Split(aggregationStatement, " ");

             foreach (string word in tokenisedAggregationStatement){
                 if (word != null && !word.Trim().Equals(""))
                 {
                     Attribute attribute = getAttribute(word);
                     // The first word gives premiseAttribute; every later word, recognised or
                     // not, goes to conclusionAttributes.
                     if (isFirstAttribute){
                         premiseAttribute_ = attribute;
                         isFirstAttribute = false;
                     }
                     else{
                         conclusionAttributes_.Add(attribute);
                     }
                     // An unrecognised word still leaves a null premise or a null conclusion
                     // entry. For words a x b with x unknown, conclusions are [null, b] and this
                     // list is [a, b].
                     if (attribute != null){
                         attributesInStatement_.Add(attribute);
                     }
                 }
            }
        }
        /// <summary>
        /// Returns the first exact, case-sensitive name match, so a name found in several lists
        /// resolves to the earlier list; null when nothing matches.
        /// </summary>
        private Attribute getAttribute(String word)
        {
            Attribute attr = null;
            foreach (Attribute attribute in agentAttributes)
            {
                if (attribute.name.Equals(word))
                {
                    attr = attribute;
                    return attr;
                }
            }
           foreach (Attribute attribute in environmentalAttributes){
               if (attribute.name.Equals(word)){
                   attr = attribute;
                   return attr;
               }
            }
            foreach (Attribute attribute in regulatoryAttributes)
            {
                if (attribute.name.Equals(word))
                {
                    attr = attribute;
                    return attr;
                }
            }
            return attr;
        }
        public List<Attribute> attributesInStatement{
            get{ return this.attributesInStatement_;}
        }

        public Attribute premiseAttribute{
            get{ return this.premiseAttribute_;}
        }

        public List<Attribute> conclusionAttributes{
            get{ return this.conclusionAttributes_;}
        }

    }
}
