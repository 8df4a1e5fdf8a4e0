/*
 * Decides whether a tokenised condition held in the stored interaction history for one sender,
 * receiver and subject. The method reads each history id from HistorySerialisationEngine's stacked
 * list and deserialises that item. For every entry whose agents match by name, it walks the tokens
 * and records a true or false per token into a question dictionary. A token of kind and or or
 * closes the current question into the ordered test dictionary, with the token's text as its
 * operator, and the end of the tokens closes it with NOJOIN. A second pass folds those groups left
 * to right into one result, cutting short on ∧ and V, while local identifier and operator strings
 * carry what each number or string token is compared against.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
 using System.Collections.Specialized;
using PMisuseAn.io;

namespace PMisuseAn.behaviour.model
{
    /// <summary>
    /// Holds only the static satisfiedAnalysis check; nothing is kept between calls, since every
    /// dictionary, flag and counter it uses is local to the call.
    /// </summary>
    public class SatisfiedLastTimeTest
    {

        /// <summary>
        /// Returns whether the tokenised condition held in the recorded history for the given
        /// sender, receiver and subject. Each matching history entry adds one NOJOIN-terminated
        /// question to test, and the questions are then combined through their ∧ and V operators.
        /// A LAST-TIME condition stops at the most recent matching entry.
        /// </summary>
        public static bool satisfiedAnalysis(Agent sendAgent, Agent receiveAgent, Agent subjectAgent, ListDictionary tokenisedContent, Context contextInstance)
        {
            
            // Ordered groups of answers: each key is a question dictionary and each value the
            // operator joining it to the next group, either an and/or token's text or NOJOIN.
            // ListDictionary keeps insertion order, which the final fold relies on.
            ListDictionary test = new ListDictionary();
            // Answers for the group being built, keyed by testNumber. Only the values are read
            // when the result is folded, so the keys serve just to keep each Add distinct.
            ListDictionary question = new ListDictionary();
            // Set from a temporalconstraint token's text and compared with LAST-TIME after each
            // evaluated dataContent pair. It is never cleared, so once set it carries across all
            // later history entries.
            String timeIndication = "";
            // Starting key for answers. It is increased after every Add into question, so no
            // question ever receives a duplicate key, whatever value totalInteractions returns.
            int testNumber = HistorySerialisationEngine.totalInteractions();
            int how = 0;

            // Enumerating a Stack<int> yields the most recently pushed id first, so history is
            // scanned from the last pushed interaction back towards the first; the LAST-TIME exit
            // depends on that order.
            Stack<int> stack_1 = HistorySerialisationEngine.getStackedInteractionList(); 
            foreach (int stackEntry in stack_1) { 

                
                // Loads the history item for this id and the agent named by the static
                // sourceAgentName; a null result counts as a failed read and is retried below.
                HistoryItem hi = HistorySerialisationEngine.deSerialiseInteractionHistory(stackEntry, EmulationEnvironmentWindow.sourceAgentName);

                int loop = 0;
                // Reads the entry up to four more times, five attempts in all. An entry still
                // unreadable is skipped.
                while (hi == null && loop < 4)
                {
                    hi = HistorySerialisationEngine.deSerialiseInteractionHistory(stackEntry, EmulationEnvironmentWindow.sourceAgentName);
                    loop++;
                }
                // An entry that stays unreadable adds no group to test at all, neither true nor
                // false.
                if (hi == null)
                {
                    continue;
                }
                // Each key is the attribute list recorded with an interaction; each value maps a
                // sender-to-receiver dictionary onto goal information for that interaction.
                ListDictionary savedData = hi.interactionHistoryItem;

                //need to check saved data to see if requirements are met
                foreach (DictionaryEntry historyPair in savedData) { 



                    // The list is searched below for Attribute and GroupFunction items; any other
                    // object in it is passed over by the as casts.
                    List<object> attributes = (List<object>)historyPair.Key;
                    Dictionary<Dictionary<Agent, Agent>, ListDictionary> dataContent = (Dictionary<Dictionary<Agent, Agent>, ListDictionary>)historyPair.Value;
                    // Declared per history pair, not per dataContent pair, so agents, state and
                    // transition set for one dataContent pair persist into the next unless
                    // overwritten.
                    State currentState = null;
                    Transition currentTransition = null;
                    Agent sendAgentInMAS = null;
                    Agent receiveAgentInMAS = null;
                    Agent subjectAgentInMAS = null;

                    //now access the dataContent but use methods available in .NET
                    foreach (KeyValuePair<Dictionary<Agent, Agent>, ListDictionary> dataContentPair in dataContent)
                    { 
                         //send agent and receive agent values
                        Dictionary<Agent, Agent> sendReceiveAgentsPair = dataContentPair.Key;
                        // With several pairs, the last one enumerated gives the sender and
                        // receiver; with one pair, that pair does.
                        foreach(KeyValuePair<Agent, Agent> sendReceiveAgentsPairEntry in sendReceiveAgentsPair){
                            sendAgentInMAS = sendReceiveAgentsPairEntry.Key;
                            receiveAgentInMAS = sendReceiveAgentsPairEntry.Value;
                        }

                        // Keys are subject agents; values may be a State, a Transition or some
                        // other object.
                        ListDictionary goalInformationDict = dataContentPair.Value;
                        foreach (DictionaryEntry goalInfo in goalInformationDict)
                        {
                            // The last goal entry decides the subject. A State clears any
                            // transition and a Transition clears any state, so at most one of the
                            // two is set; a value of another type leaves both as they were.
                            subjectAgentInMAS = (Agent)goalInfo.Key;

                            if (goalInfo.Value is State)
                            {
                                currentState = (State)goalInfo.Value;
                                currentTransition = null;

                            }
                            else if (goalInfo.Value is Transition)
                            {
                                currentTransition = (Transition)goalInfo.Value;
                                currentState = null;

                            }


                        }

                        // Only history recorded for the same three agent names is evaluated; a
                        // match on sender and receiver with another subject adds nothing. The
                        // three InMAS agents must be non-null here, as their names are read.
                        if (sendAgent.agentName.Equals(sendAgentInMAS.agentName) && receiveAgent.agentName.Equals(receiveAgentInMAS.agentName)
                            && subjectAgent.agentName.Equals(subjectAgentInMAS.agentName))
                        {
                            // Token state starts fresh for every matching dataContent pair, while
                            // test keeps accumulating groups across all matching entries.
                            bool stateFound = false;
                            bool groupFunctionFound = false;
                            // previousIdentifier holds the text of the last identifying token and
                            // currentIdentifier its kind; a later number or string token is
                            // compared against them.
                            String previousIdentifier = "";
                            String currentIdentifier = "";
                            String logicOperator = "";
                            // Set by a comparison token; the number and string branches test it
                            // against =, ≠, < and >. If no comparison token came first, no branch
                            // matches and the value scores false.
                            String comparisonOperator = "";



                            // Each token's value is a dictionary from kind to text, and every pair
                            // is handled in order. Most kinds append exactly one answer; an
                            // unknown kind, or a number that fails to parse or does not follow an
                            // attribute, appends none.
                            foreach (DictionaryEntry pair in tokenisedContent)
                            {
                                Dictionary<String, String> IDPair = (Dictionary<String, String>)pair.Value;

                                foreach (KeyValuePair<String, String> entry in IDPair)
                                {
                                    string subExpression = entry.Key;
                                    string value = entry.Value;

                                    // A functionalAttribute token matches when the entry's state
                                    // name, or its transition's end state, equals the token text.
                                    // Exactly one answer is added: true on a match, otherwise
                                    // false, including when the entry has neither state nor
                                    // transition.
                                    if (subExpression.Equals("functionalAttribute"))
                                    {
                                        bool functionalAttributeFound = false;
                                        if (currentState != null)
                                        {
                                            
                                            string stateContent = currentState.name;
                                            if (stateContent.Equals(value))
                                            {
                                                stateFound = true;
                                                question.Add(testNumber, true);
                                                testNumber++;
                                                functionalAttributeFound = true;
                                                previousIdentifier = value;
                                                currentIdentifier = subExpression;
                                            }

                                        }
                                        else if (currentTransition != null)
                                        {
                                            // For a transition the end state is compared, so a
                                            // transition into the named state counts the same as
                                            // being in it.
                                            string stateContent = currentTransition.endState;
                                            {
                                                if (stateContent.Equals(value))
                                                {
                                                    stateFound = true;
                                                    functionalAttributeFound = true;
                                                    question.Add(testNumber, true);
                                                    testNumber++;
                                                    previousIdentifier = value;
                                                    currentIdentifier = subExpression;

                                                }
                                            }
                                        }

                                        if (!functionalAttributeFound)
                                        {
                                            question.Add(testNumber, false);
                                            testNumber++;
                                        }

                        
                                    }
                                    else if (subExpression.Equals("temporalconstraint")) 
                                    { 
                                        // The temporal token always scores true; its only effect
                                        // is to record its text, and LAST-TIME ends the whole scan
                                        // once this dataContent pair is done.
                                        question.Add(testNumber, true);
                                        timeIndication = value;
                                        testNumber++;
                                    }
                                    else if (subExpression.Equals("attribute"))//value = attribute name
                                    {
                                        // Scores true if any Attribute in the entry's list has
                                        // this name, and on a match makes it the identifier for a
                                        // following number or string. A miss adds one false and
                                        // leaves the earlier identifier in place.
                                        bool attributeFound = false;
                                        List<object> attribs = attributes;
                                        foreach (object attrib in attribs)
                                        {
                                            object myAttribute = attrib;
                                            Attribute attribContent = myAttribute as Attribute;
                                            if (attribContent != null)
                                            {
                                                String name = attribContent.name;
                                                if (name.Equals(value))
                                                {
                                                    attributeFound = true;
                                                    question.Add(testNumber, true);
                                                    testNumber++;
                                                    previousIdentifier = value;
                                                    currentIdentifier = subExpression;
                                                    break;
                                                }
                                            }
                                        }

                                        if (!attributeFound)
                                        {
                                            question.Add(testNumber, false);
                                            testNumber++;
                                        }


                                    }
                                    //Process number
                                    else if (subExpression.Equals("number")) //value = number
                                    {
                                        // The token text must parse as a double, or nothing is
                                        // added. It is compared only when the last matched
                                        // identifier was an attribute, and then exactly one answer
                                        // results.
                                        double outcome;
                                        if (double.TryParse(value, out outcome))
                                        {
                                            double numberFound = Convert.ToDouble(value);
                                            
                                            if (currentIdentifier.Equals("attribute"))
                                            {
                                                List<object> attribs = attributes;
                                                bool foundTestNumber = false;
                                                foreach (object attrib in attribs)
                                                {
                                                    
                                                    object myAttribute = attrib;
                                                    Attribute attribContent = myAttribute as Attribute;
                                                    
                                                        if (attribContent != null)
                                                        {
                                                            // For each Attribute named previousIdentifier whose
                                                            // activeDomain parses as a double, the domain is
                                                            // compared with the token's number. For example,
                                                            // with < and token 10, an activeDomain of 7.5 adds
                                                            // true and stops the search, while 12 moves on to
                                                            // the next attribute.
                                                            if (comparisonOperator.Equals("="))
                                                            {
                                                                if (attribContent.name.Equals(previousIdentifier))
                                                                {

                                                                    if (double.TryParse(attribContent.activeDomain, out outcome))
                                                                    {
                                                                        double attributeDomainValue = Convert.ToDouble(attribContent.activeDomain);
                                                                        
                                                                        if (attributeDomainValue == numberFound)
                                                                        {
                                                                            question.Add(testNumber, true);
                                                                            testNumber++;
                                                                            foundTestNumber = true;
                                                                            break;
                                                                        }
                                                                    }
                                                                }
                                                            }
                                                            else if (comparisonOperator.Equals("≠"))
                                                            {
                                                                if (attribContent.name.Equals(previousIdentifier))
                                                                {

                                                                    if (double.TryParse(attribContent.activeDomain, out outcome))
                                                                    {
                                                                        double attributeDomainValue = Convert.ToDouble(attribContent.activeDomain);
                                                                        if (attributeDomainValue != numberFound)
                                                                        {
                                                                            question.Add(testNumber, true);
                                                                            testNumber++;
                                                                            foundTestNumber = true;
                                                                            break;
                                                                        }
                                                                    }
                                                                }
                                                            }
                                                            else if (comparisonOperator.Equals("<"))
                                                            {
                                                                if (attribContent.name.Equals(previousIdentifier))
                                                                {

                                                                    if (double.TryParse(attribContent.activeDomain, out outcome))
                                                                    {
                                                                        double attributeDomainValue = Convert.ToDouble(attribContent.activeDomain);
                                                                        if (attributeDomainValue < numberFound)
                                                                        {
                                                                            question.Add(testNumber, true);
                                                                            testNumber++;
                                                                            foundTestNumber = true;
                                                                            break;
                                                                        }
                                                                    }
                                                                }
                                                            }
                                                            else if (comparisonOperator.Equals(">"))
                                                            {
                                                                if (attribContent.name.Equals(previousIdentifier))
                                                                {

                                                                    if (double.TryParse(attribContent.activeDomain, out outcome))
                                                                    {
                                                                        double attributeDomainValue = Convert.ToDouble(attribContent.activeDomain);
                                                                        if (attributeDomainValue > numberFound)
                                                                        {
                                                                            question.Add(testNumber, true);
                                                                            testNumber++;
                                                                            foundTestNumber = true;
                                                                            break;
                                                                        }
                                                                    }
                                                                }
                                                            }
                                                        }
                                                    }

                                                // No attribute met the comparison, or the operator
                                                // was not one of the four handled, so a single false
                                                // is added.
                                                if (!foundTestNumber)
                                                {
                                                    question.Add(testNumber, false);
                                                    testNumber++;
                                                }

                                            
                                            }
                                        }
                                    }
                                    else if (subExpression.Equals("string")) //value = string
                                    {

                                        // String tokens compare text by ordinal equality with no
                                        // parsing, and only = and ≠ are handled, so < or > with a
                                        // string always scores false.
                                        bool foundTestNumber = false;
                                        // Against an attribute the activeDomain of an Attribute
                                        // named previousIdentifier is compared; with ≠, the first
                                        // such attribute whose domain differs decides true.
                                        if (currentIdentifier.Equals("attribute"))
                                        {
                                            List<object> attribs = attributes;
                                            foreach (object attrib in attribs)
                                            {
                                                {
                                                    object myAttribute = attrib;
                                                    Attribute attribContent = myAttribute as Attribute;
                                                    if (attribContent != null)
                                                    {
                                                        if (comparisonOperator.Equals("="))
                                                        {
                                                            if (attribContent.name.Equals(previousIdentifier))
                                                            {

                                                                if (attribContent.activeDomain.Equals(value))
                                                                {
                                                                    question.Add(testNumber, true);
                                                                    testNumber++;
                                                                    foundTestNumber = true;
                                                                    break;
                                                                }
                                                            }
                                                        }
                                                        else if (comparisonOperator.Equals("≠"))
                                                        {
                                                            if (attribContent.name.Equals(previousIdentifier))
                                                            {

                                                                if (!attribContent.activeDomain.Equals(value))
                                                                {
                                                                    question.Add(testNumber, true);
                                                                    testNumber++;
                                                                    foundTestNumber = true;
                                                                    break;
                                                                }
                                                            }
                                                        }
                                                    }
                                                } }
                                        }
                                        else if (currentIdentifier.Equals("receiver"))
                                        {


                                            // The text is compared with the agent name taken from
                                            // this history entry. Since those names already had to
                                            // match the arguments, this in effect checks the token
                                            // text against the agents passed in.
                                            if (comparisonOperator.Equals("="))
                                            {
                                                if (receiveAgentInMAS.agentName.Equals(value))
                                                {
                                                    question.Add(testNumber, true);
                                                    testNumber++;
                                                    foundTestNumber = true;
                                                }
                                            }
                                            else if (comparisonOperator.Equals("≠"))
                                            {


                                                if (!receiveAgentInMAS.agentName.Equals(value))
                                                {
                                                    question.Add(testNumber, true);
                                                    testNumber++;
                                                    foundTestNumber = true;
                                                }
                                            }

                                        }
                                        else if (currentIdentifier.Equals("sender"))
                                        {


                                            if (comparisonOperator.Equals("="))
                                            {
                                                if (sendAgentInMAS.agentName.Equals(value))
                                                {
                                                    question.Add(testNumber, true);
                                                    testNumber++;
                                                    foundTestNumber = true;
                                                }
                                            }
                                            else if (comparisonOperator.Equals("≠"))
                                            {

                                                if (!sendAgentInMAS.agentName.Equals(value))
                                                {
                                                    question.Add(testNumber, true);
                                                    testNumber++;
                                                    foundTestNumber = true;
                                                }
                                            }

                                        }
                                        else if (currentIdentifier.Equals("subject"))
                                        {


                                            if (comparisonOperator.Equals("="))
                                            {
                                                if (subjectAgentInMAS.agentName.Equals(value))
                                                {
                                                    question.Add(testNumber, true);
                                                    testNumber++;
                                                    foundTestNumber = true;
                                                }
                                            }
                                            else if (comparisonOperator.Equals("≠"))
                                            {


                                                if (!subjectAgentInMAS.agentName.Equals(value))
                                                {
                                                    question.Add(testNumber, true);
                                                    testNumber++;
                                                    foundTestNumber = true;
                                                }
                                            }

                                        }


                                        // One false is added whenever no path above matched,
                                        // including when currentIdentifier is empty,
                                        // functionalAttribute or groupFunction.
                                        if (!foundTestNumber)
                                        {
                                            question.Add(testNumber, false);
                                            testNumber++;
                                        }


                                    }


                                        else if (subExpression.Equals("and")) //value = and
                                        {
                                            // The operator token scores true, then closes the
                                            // current group into test with the token text as its
                                            // joining operator and starts a new group. The fold
                                            // acts only on the texts ∧ and V.
                                            question.Add(testNumber, true);
                                            testNumber++;
                                            logicOperator = value;
                                            test.Add(question, value);
                                            question = new ListDictionary();



                                        }

                                        else if (subExpression.Equals("or")) //value = or
                                        {
                                            question.Add(testNumber, true);
                                            testNumber++;
                                            logicOperator = value;
                                            test.Add(question, value);
                                            question = new ListDictionary();
                                        }

                                        else if (subExpression.Equals("sender")) //value = sender
                                        {
                                            // Identity tokens always score true; they only choose
                                            // which agent name the next string token is compared
                                            // with.
                                            question.Add(testNumber, true);
                                            testNumber++;
                                            currentIdentifier = subExpression;
                                            previousIdentifier = value;
                                        }

                                        else if (subExpression.Equals("lessthan") || subExpression.Equals("greaterthan")
                                            || subExpression.Equals("equals") || subExpression.Equals("notequals")) //value = lessthan / greater than / equal to / not equal to
                                        {
                                            // Comparison tokens score true and store their text,
                                            // which is acted on only if it is =, ≠, < or >.
                                            question.Add(testNumber, true);
                                            testNumber++;
                                            comparisonOperator = value;

                                        }

                                        else if (subExpression.Equals("receiver")) //value = receiver
                                        {
                                            question.Add(testNumber, true);
                                            testNumber++;
                                            currentIdentifier = subExpression;
                                            previousIdentifier = value;
                                        }

                                        else if (subExpression.Equals("subject")) //value = subject
                                        {
                                            question.Add(testNumber, true);
                                            testNumber++;
                                            currentIdentifier = subExpression;
                                            previousIdentifier = value;
                                        }


                                        else if (subExpression.Equals("groupFunction"))
                                        {
                                            // Scores true when a GroupFunction in the attribute
                                            // list has this function name, and then becomes the
                                            // current identifier. Neither the number nor the
                                            // string branch handles it, so a following number adds
                                            // nothing and a following string adds false.
                                            bool foundValue = false;
                                            foreach (object attrib in attributes)
                                            {
                                                {
                                                    object myAttribute = attrib;
                                                    GroupFunction fun = myAttribute as GroupFunction;
                                                    if (fun != null)
                                                    {
                                                        if (fun.functionName.Equals(value))
                                                        {
                                                            groupFunctionFound = true;
                                                            question.Add(testNumber, true);
                                                            testNumber++;
                                                            foundValue = true;
                                                            currentIdentifier = subExpression;
                                                            previousIdentifier = value;
                                                            break;
                                                        }
                                                    }

                                                }
                                            
                                        
                                            }

                                            if (!foundValue)
                                            {
                                                question.Add(testNumber, false);
                                                testNumber++;
                                            }
                                            
                                        }

                                        
                                        else if (subExpression.Equals("openingBracket")) //value = opening bracket
                                        {
                                            // Bracket and comma tokens are structural and always
                                            // score true, so they never change a group's outcome.
                                            question.Add(testNumber, true);
                                            testNumber++;
                                        }

                                     


                                        else if (subExpression.Equals("comma")) //value = comma
                                        {
                                            question.Add(testNumber, true);
                                            testNumber++;
                                        }


                                        else if (subExpression.Equals("closingBracket")) //value = closingBracket
                                        {

                                            // Clears whichever found flag is set, the state flag
                                            // first; both are also reset for each matching entry.
                                            if (stateFound)
                                            {
                                                stateFound = false;
                                            }
                                            else if (groupFunctionFound)
                                            {

                                                groupFunctionFound = false;
                                            }
                                            question.Add(testNumber, true);
                                            testNumber++;
                                        }

                                        else if (subExpression.Equals("closingsquarebracket")) //value = closingsquarebracket
                                        {

                                            question.Add(testNumber, true);
                                            testNumber++;
                                        }


                                        else if (subExpression.Equals("openingsquarebracket")) //value = openingsquarebracket
                                        {

                                            question.Add(testNumber, true);
                                            testNumber++;



                                        }


                                    }
                                }

                                    // ListDictionary compares keys by reference; a copy is
                                    // stored if this question object is already a key.
                                    if (test.Contains(question))
                                    {
                                        ListDictionary questionInsert = new ListDictionary();
                                        foreach (DictionaryEntry dictionaryLoop in question)
                                        {
                                            questionInsert.Add(dictionaryLoop.Key, dictionaryLoop.Value);
                                        }
                                        test.Add(questionInsert, "NOJOIN");
                                    }
                                    else
                                    {
                                        // Whatever operator token came last, the final group of
                                        // each matching entry is closed with NOJOIN.
                                        test.Add(question, "NOJOIN");
                                    }
                                    // A fresh group is needed because the one just stored is now a
                                    // key of test; the next matching pair starts empty.
                                    question = new ListDictionary();
                            }
                        



                        // timeIndication is set only while a matching entry is evaluated, so once
                        // LAST-TIME has been seen this break and the two below leave every loop:
                        // only the most recent matching entry decides.
                        if (timeIndication.Equals("LAST-TIME"))
                            break;
                    }
                    if (timeIndication.Equals("LAST-TIME"))
                        break;
                }
                if (timeIndication.Equals("LAST-TIME"))
                    break;
            }
            // Stays false when test is empty, that is when no history entry matched the three
            // agents or none could be read.
            bool testResult = false;
            // Set after a false group joined by ∧, to skip the groups the ∧ chain still covers.
            bool skipAndChain = false;
            foreach (DictionaryEntry entry in test)
            {
                ListDictionary tests = (ListDictionary)entry.Key;
                String logicOperator = (String)entry.Value;
                if (skipAndChain)
                {
                    // Skipping goes on while skipped groups are themselves joined by ∧; the first
                    // skipped group with another operator is the last one skipped. For example
                    // [false] ∧, [true] ∧, [true] NOJOIN skips both later groups and returns the
                    // false kept from the first.
                    skipAndChain = logicOperator.Equals("∧");
                    continue;
                }

                // A group is true only if every answer in it is true; an empty group counts as
                // true.
                bool hasFalseEntry = false;
                foreach (DictionaryEntry questionEntry in tests)
                {
                    bool answer = (bool)questionEntry.Value;

                    if (!answer)
                    {
                        hasFalseEntry = true;

                    }

                }

                if (!hasFalseEntry)
                    testResult = true;
                else
                    testResult = false;

                // A false group followed by ∧ skips the rest of its ∧ chain, and a true group
                // followed by V ends evaluation with true. Any other operator, including NOJOIN, lets the
                // next group decide. For example, [true] V then [false] NOJOIN returns true, while
                // [false] V then [true] NOJOIN returns true from the last group.
                if (logicOperator.Equals("∧") && !testResult)
                {
                    skipAndChain = true;

                }
                else if ((logicOperator.Equals("∧") && testResult))
                {

                }
                else if (logicOperator.Equals("V") && testResult)
                {
                    break;
                }
                else if (logicOperator.Equals("V") && !testResult)
                {
                    
                }
                
            }

            // Returns the result of the last group evaluated, or true from the V exit.
            return testResult;

            }


        }
}
