/*
 * Splits a policy statement of the form IF ... THEN ... UNLESS ... into its three sections and
 * classifies each space-separated word in them. ifThenUnlessTokenisation fills the public
 * if_content, then_content and unless_content fields. ifThenUnlessContentTokenisation calls it and
 * turns each section into an ordered ListDictionary of type-to-word pairs, while getIfAttribute
 * finds the attribute named by the first attribute word of the IF section. Both depend on getType,
 * which checks fixed operator symbols first and then the name lists loaded for the current cluster
 * when the analyser is constructed. The content fields are shared state, so getIfAttribute reads
 * whatever the most recent tokenisation call left there.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections.Specialized;
using System.Text.RegularExpressions;
using PMisuseAn.io;
namespace PMisuseAn.util
{
    public class PolicyStatementAnalyser
    {
        /// <summary>
        /// These lookup lists are loaded once per instance, in field initialisers, for whatever
        /// MainWindow.clusterName holds when the analyser is constructed; getType and
        /// getIfAttribute only read them.
        /// </summary>
        private List<Attribute> agentAttributes = MisUseAnObjectsDB.loadAgentAttributes(MainWindow.clusterName);
        private List<Attribute> functionalAttributes = MisUseAnObjectsDB.loadFunctionalAttributes(MainWindow.clusterName);
        private List<Attribute> environmentalAttributes = MisUseAnObjectsDB.loadEnvironmentAttributes(MainWindow.clusterName);
        private List<Attribute> regulatoryAttributes = MisUseAnObjectsDB.loadRegulatoryAttributes(MainWindow.clusterName);
        private List<Actor> actors = MisUseAnObjectsDB.loadAllActorsFull(MainWindow.clusterName);
        private List<String> agentNames = MisUseAnObjectsDB.loadAllAgentNames(MainWindow.clusterName);
        private List<String> groupNames = MisUseAnObjectsDB.loadAllGroupNamesDB(MainWindow.clusterName);
        private List<String> groupFunctions = MisUseAnObjectsDB.loadAllGroupFunctions(MainWindow.clusterName);
        private List<String> policyFunctions = MisUseAnObjectsDB.loadAllPolicyFunctions(MainWindow.clusterName);


        /// <summary>
        /// Raw section text set by ifThenUnlessTokenisation, including its surrounding spaces; each
        /// is null when its section is absent or the statement was not split.
        /// </summary>
        public String if_content;
        public String then_content;
        public String unless_content;
        /// <summary>
        /// Keys are Int32 positions counted from 0; each value is a single-entry Dictionary mapping
        /// the type from getType to the original word.
        /// </summary>
        public ListDictionary tokenisedIfContent;
        public ListDictionary tokenisedThenContent;
        public ListDictionary tokenisedUnlessContent;


        /// <summary>
        /// Starts with empty dictionaries so readers get empty collections rather than null before
        /// any tokenisation call.
        /// </summary>
        public PolicyStatementAnalyser()
        {
            tokenisedIfContent = new ListDictionary();
            tokenisedThenContent = new ListDictionary();
            tokenisedUnlessContent = new ListDictionary();
        }
        
        public void ifThenUnlessTokenisation(String statement)
        {
            // Cleared first so a previous statement's sections do not survive a DO[NILL] statement
            // or one without IF.
            if_content = null;
            then_content = null;
            unless_content = null;

            // Only the exact text DO[NILL] is skipped here; all three sections then stay null.
            if (!statement.Equals("DO[NILL]"))
            {
                if (!statement.Contains("IF")) return;

                // Regex.Split cuts at every occurrence of IF, including inside longer words, and
                // index 1 keeps only the text between the first and second cut. For "IF a > 1 THEN
                // b UNLESS c" this gives " a > 1 THEN b UNLESS c".
                string[] afterIFkeyword = Regex.Split(statement, "IF");
                String str1 = afterIFkeyword[1];
                String[] afterTHENkeyword = Regex.Split(str1, "THEN");
                if_content = afterTHENkeyword[0];
                // Requires a THEN after the IF, because index 1 of the split is read
                // unconditionally.
                String str2 = afterTHENkeyword[1];

                // UNLESS is optional; when it appears more than once, text after the second
                // occurrence is not kept.
                String[] afterUNLESSkeyword = Regex.Split(str2, "UNLESS");
                then_content = afterUNLESSkeyword[0];
                if (afterUNLESSkeyword.Count() > 1)
                {
                    unless_content = afterUNLESSkeyword[1];
                }
            }
        }

        public Attribute getIfAttribute()
        {
            // Stays null when there is no IF section or no word in it is typed as "attribute".
            Attribute ifAttribute = null;
            if (if_content != null)
            {                
                // Splitting on a single space turns leading, trailing or doubled spaces into empty
                // words.
                String[] svOfallIfAttributes = Regex.Split(if_content, " ");                
                foreach (String rawWord in svOfallIfAttributes)
                { 
                    // Regex.Split returns no null elements, so this condition holds for every
                    // piece, and empty words also reach getType.
                    if (rawWord != null || !rawWord.Trim().Equals(""))
                    {
                        string type = getType(rawWord);                                                
                        // Functional attributes are typed "functionalAttribute" by getType, so
                        // they are never returned here.
                        if (type != null && type.Equals("attribute"))
                        {
                            bool foundMatch = false;
                            // The loop does not stop at a match, so if a list holds two attributes
                            // with the same name, the later one is kept. The agent, regulatory,
                            // environmental order matches the order getType checks these lists.
                            foreach (Attribute anA in agentAttributes)
                            {
                                if (anA.name.Equals(rawWord))
                                {
                                    ifAttribute = anA;
                                    foundMatch = true;
                                }
                            }
                            if (!foundMatch)
                            {
                                foreach (Attribute anA in regulatoryAttributes)
                                {
                                    if (anA.name.Equals(rawWord))
                                    {
                                        ifAttribute = anA;
                                        foundMatch = true;
                                    }
                                }
                            }
                            if (!foundMatch)
                            {
                                foreach (Attribute anA in environmentalAttributes)
                                {
                                    if (anA.name.Equals(rawWord))
                                    {
                                        ifAttribute = anA;
                                        foundMatch = true;
                                    }
                                }
                            }
                            // Stops at the first word typed "attribute"; that type guarantees one
                            // of the three lists above contains the word, so ifAttribute is set by
                            // then.
                            break;
                        }
                    }                                        
                }
            }
            return ifAttribute;
        }

        public void ifThenUnlessContentTokenisation(String statement)
        {
            // New dictionaries are created on every call, so references taken earlier by callers
            // keep the previous statement's tokens.
            tokenisedIfContent = new ListDictionary();
            tokenisedThenContent = new ListDictionary();
            tokenisedUnlessContent = new ListDictionary();

            // If the statement is DO[NILL] or lacks IF, all sections remain null and the three
            // dictionaries stay empty.
            ifThenUnlessTokenisation(statement);

            if (if_content != null)
            {
                // Keys count only words that received a type, so they stay consecutive. For " a >
                // 1 " with a as an agent attribute, the result is 0:{attribute:a},
                // 1:{greaterthan:>}, 2:{number:1}.
                Int32 ifKey = 0;
                String[] svOfallIfAttributes = Regex.Split(if_content, " ");
                foreach (String rawWord in svOfallIfAttributes)
                {
                    if (rawWord != null || !rawWord.Trim().Equals(""))
                    {
                        string type = getType(rawWord);
                        // Words for which getType returns null, such as the empty pieces produced
                        // by extra spaces, are dropped without using a key.
                        if (type != null)
                        {
                            Dictionary<string, string> typeWordPair = new Dictionary<string, string>();
                            typeWordPair.Add(type, rawWord);
                            tokenisedIfContent.Add(ifKey, typeWordPair);
                            ifKey++;
                        }
                    }
                }
            }

            // Uses the same scheme as the IF section, with its own key counter starting again at
            // 0.
            if (then_content != null)
            {
                Int32 thenKey = 0;
                String[] svOfallThenAttributes = Regex.Split(then_content, " ");
                foreach (String rawWord in svOfallThenAttributes)
                {
                    if (rawWord != null || !rawWord.Trim().Equals(""))
                    {
                        string type = getType(rawWord);
                        if (type != null)
                        {
                            Dictionary<string, string> typeWordPair = new Dictionary<string, string>();
                            typeWordPair.Add(type, rawWord);
                            tokenisedThenContent.Add(thenKey, typeWordPair);
                            thenKey++;
                        }
                    }
                }
            }
                        
            // The UNLESS section follows the same scheme and stays empty when the statement has no
            // UNLESS.
            if (unless_content != null)
            {
                Int32 unlessKey = 0;
                String[] svOfallUnlessAttributes = Regex.Split(unless_content, " ");
                foreach (String rawWord in svOfallUnlessAttributes)
                {
                    if (rawWord != null || !rawWord.Trim().Equals(""))
                    {
                        string type = getType(rawWord);
                        if (type != null)
                        {
                            Dictionary<string, string> typeWordPair = new Dictionary<string, string>();
                            typeWordPair.Add(type, rawWord);
                            tokenisedUnlessContent.Add(unlessKey, typeWordPair);
                            unlessKey++;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Classifies one word by exact, case-sensitive match, and the first rule that matches
        /// wins: temporal keywords, brackets, comparison and logic symbols, arithmetic symbols and
        /// role words, then the loaded lists, then number, then any non-blank string. The word must
        /// not be null, because word.Equals is called on it directly.
        /// </summary>
        public String getType(String word)
        {
            String type = null;

            // Temporal keywords are matched in upper case only; "previously" falls through to the
            // later checks.
            if (word.Equals("PREVIOUSLY") || word.Equals("EVENTUALLY") || word.Equals("NEXT-TIME") || word.Equals("LAST-TIME") || word.Equals("ALL-TIME") || word.Equals("HENCEFORTH"))
            {
                type = "temporalconstraint";
                return type;
            }


            if (word.Equals("["))
            {
                type = "openingsquarebracket";
                return type;
            }
            else if (word.Equals("]"))
            {
                type = "closingsquarebracket";
                return type;
            }

            if (word.Equals("<"))
            {
                type = "lessthan";
                return type;
            }
            else if (word.Equals(">"))
            {
                type = "greaterthan";
                return type;
            }
            else if (word.Equals("="))
            {
                type = "equals";
                return type;
            }
            else if (word.Equals("≠"))
            {
                type = "notequals";
                return type;
            }


            else if (word.Equals("⇔"))
            {
                type = "equilavence";
                return type;
            }
            else if (word.Equals("⊨"))
            {
                type = "entails";
                return type;
            }
            else if (word.Equals("⊆"))
            {
                // Both ⊆ and ⊂ map to "subset", so later consumers cannot tell them apart.
                type = "subset";
                return type;
            }
            else if (word.Equals("⊂"))
            {
                type = "subset";
                return type;
            }
            else if (word.Equals("∪"))
            {
                type = "union";
                return type;
            }
            else if (word.Equals("∩"))
            {
                type = "intersection";
                return type;
            }
            else if (word.Equals("∈"))
            {
                type = "elementOf";
                return type;
            }
            else if (word.Equals("∉"))
            {
                type = "notElementof";
                return type;
            }
            else if (word.Equals("¬"))
            {
                type = "not";
                return type;
            }
            else if (word.Equals("→"))
            {
                type = "implies";
                return type;
            }
            else if (word.Equals("V"))
            {
                // A capital V is always read as "or", so an agent, group or attribute named V is
                // never reached by the list lookups below.
                type = "or";
                return type;
            }
            else if (word.Equals("∧"))
            {
                type = "and";
                return type;
            }
            else if (word.Equals("("))
            {
                type = "openingBracket";
                return type;
            }
            else if (word.Equals(")"))
            {
                type = "closingBracket";
                return type;
            }
            else if (word.Equals("+"))
            {
                type = "plus";
                return type;
            }
            else if (word.Equals(","))
            {
                type = "comma";
                return type;
            }
            else if (word.Equals("-"))
            {
                type = "minus";
                return type;
            }
            else if (word.Equals("*"))
            {
                type = "multiplication";
                return type;
            }
            else if (word.Equals("/"))
            {
                type = "division";
                return type;
            }
            else if (word.Equals("sender"))
            {
                type = "sender";
                return type;
            }
            else if (word.Equals("receiver"))
            {
                type = "receiver";
                return type;
            }
            else if (word.Equals("subject"))
            {
                type = "subject";
                return type;
            }
            else
            {
                // The lists are checked in a fixed order, so a name that appears in several lists
                // gets the type of the earliest one; for example, an agent attribute that is also
                // an agent name is typed "attribute".
                foreach (Attribute anA in agentAttributes)
                {
					if (anA.name.Equals(word))
					{
						type = "attribute";
						return type;
					}
                }
                foreach (Attribute anA in regulatoryAttributes)
                {
                    if (anA.name.Equals(word))
                    {
                        type = "attribute";
                        return type;
                    }
                }
                // Functional attributes get their own type and are checked after regulatory but
                // before environmental attributes.
                foreach (Attribute anA in functionalAttributes)
                {
                    if (anA.name.Equals(word))
                    {
                        type = "functionalAttribute";
                        return type;
                    }
                }
                foreach (Attribute anA in environmentalAttributes)
                {
                    if (anA.name.Equals(word))
                    {
                        type = "attribute";
                        return type;
                    }
                }
                // Policy functions are matched before group functions, agent names and group
                // names, so a shared name resolves to "policyFunction".
                foreach (String any in policyFunctions)
				{
					if (any.Equals(word))
					{
						type = "policyFunction";
						return type;
					}
				}
				foreach (String any in groupFunctions)
				{
					if (any.Equals(word))
					{
						type = "groupFunction";
						return type;
					}
				}
				foreach (String anA in agentNames)
				{
					if (anA.Equals(word))
					{
						type = "agent";
						return type;
					}
				}
				foreach (String anA in groupNames)
				{
					if (anA.Equals(word))
					{
						type = "group";
						return type;
					}
				}        
				double val;                
				// double.TryParse uses the current culture, so "3.5" becomes "number", while
				// "12abc" fails to parse and becomes "string" below.
				if (double.TryParse(word, out val))
				{
					type = "number";
					return type;
				}
				else if (word.Trim().TrimEnd().TrimStart().Count() > 0)
				{
					type = "string";
					return type;
				}
            }
            // Null is reached only for an empty or whitespace-only word that matched no list; the
            // tokenisation methods drop such words.
            return type;
        }      
    }
 }
