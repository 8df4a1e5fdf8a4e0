/*
 * Decides whether a tokenised specification holds across the recorded interactions in which given
 * sender, receiver and subject agents took part. satisfiedAnalysis reads each stored history entry
 * through HistorySerialisationEngine. It keeps only the send/receive pairs whose three agent names
 * match the arguments, and walks the tokens in order against that pair's generated content and its
 * state or transition. Each token records a true or false entry in the current group, and
 * "and"/"or" tokens close that group under the token's value as its join key. Once every entry has
 * been read, the groups are evaluated in collection order, with "∧" and "V" join keys steering how
 * the final Boolean is reached.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;

using PMisuseAn.io;

namespace PMisuseAn.behaviour.model
{
    /// <summary>
    /// Has no fields. Each call builds its groups from scratch and reads history only through the
    /// static HistorySerialisationEngine calls and EmulationEnvironmentWindow.sourceAgentName.
    /// </summary>
    public class SatisfiedAllTimeTest
    {
        //================================================================================================
        public static Boolean satisfiedAnalysis(Agent sendAgent, Agent receiveAgent, Agent subjectAgent, 
            ListDictionary tokenisedContent, Context contextInstance)
        {
            // The current group maps a running id to true or false, one entry per token that
            // records a result. It is moved into interactionInstanceHolder at each "and"/"or"
            // token and at the end of each matching pair. A group with no false entry counts as
            // satisfied, so an empty group counts as satisfied too.
            ListDictionary newItem = new ListDictionary();
            // Holds all groups in collection order, keyed by the group object itself. The value is
            // the join key: the "and"/"or" token value, or "NOJOIN" for the last group of a pair.
            ListDictionary interactionInstanceHolder = new ListDictionary();
            // Holds the value of the most recent temporalconstraint token seen in any matching
            // pair of any history entry.
            String tmpConstraint = "";

            // Ids start at the stored interaction count and only increase; they are never reset
            // between history entries or pairs, so no group ever receives a duplicate key.
            // Example: with 5 stored interactions, the first token result is keyed 5 and the next
            // 6.
            int interactionInstanceId = HistorySerialisationEngine.totalInteractions();
            // Stays false when no history entry matches the three agents, because the evaluation
            // loop then has no groups to read.
            Boolean tmpStatisfyAllTime = false;

            // Enumerating a Stack<int> with foreach yields items from the top down, so the most
            // recently pushed index is read first. That order also fixes the order in which groups
            // are collected and evaluated.
            Stack<int> interactionIndexList = HistorySerialisationEngine.getStackedInteractionList();

            foreach (int interactionIndex in interactionIndexList)
            {
                // Reads the entry stored under this index for the source agent named in
                // EmulationEnvironmentWindow.
                HistoryItem item = HistorySerialisationEngine.deSerialiseInteractionHistory(
                    interactionIndex, EmulationEnvironmentWindow.sourceAgentName);

                // A null read is retried up to seven more times, eight reads in all, before the
                // entry is given up.
                int iterator = 0;
                while (item == null && iterator < 7)
                {
                    item = HistorySerialisationEngine.deSerialiseInteractionHistory(
                        interactionIndex, EmulationEnvironmentWindow.sourceAgentName);
                    iterator++;
                }

                // An entry that still cannot be read after all attempts is skipped.
                if (item == null)
                {
                    continue;
                }

                // Each entry's key is the generated content, a list that may hold Attribute and
                // GroupFunction objects. Its value maps sender/receiver dictionaries to state
                // histories, and the casts below throw if an entry holds other types.
                ListDictionary interactionHistory = item.interactionHistoryItem;

                // One history item can hold several content entries, and each can contribute
                // groups of its own.
                foreach (DictionaryEntry kvp in interactionHistory)
                {
                    //INTERACTION SPECIFICATION
                    List<Object> generatedContent = (List<Object>)kvp.Key;

                    //AGENT CAPABILITIES
                    Dictionary<Dictionary<Agent, Agent>, ListDictionary> sendReceiveSet = (Dictionary<Dictionary<Agent, Agent>, ListDictionary>)kvp.Value;
                    // These are declared per content entry rather than per send/receive pair. A
                    // pair whose dictionaries are empty, or hold neither a State nor a Transition,
                    // therefore keeps the values left by the previous pair of the same entry.
                    State agentState = null;
                    Transition agentTransition = null;
                    Agent sendAgentInstance = null, receiveAgentInstance = null, subjectAgentInstance = null;

                    // Every send/receive pair of a content entry is checked separately, and each
                    // matching pair produces its own groups.
                    foreach (KeyValuePair<Dictionary<Agent, Agent>, ListDictionary> sendReceive in sendReceiveSet)
                    {
                        //AGENT CAPABILITIES
                        Dictionary<Agent, Agent> sendReceiveInstance = sendReceive.Key;
                        // When the dictionary holds several pairs, the last one enumerated
                        // supplies the sender and receiver.
                        foreach (KeyValuePair<Agent, Agent> innerSendReceive in sendReceiveInstance)
                        {
                            //the sending agent
                            sendAgentInstance = innerSendReceive.Key;
                            //the receiving agent
                            receiveAgentInstance = innerSendReceive.Value;
                        }

                        //OBJECT OF THE INTERACTION
                        ListDictionary stateHistory = sendReceive.Value;
                        // Likewise, the last entry supplies the subject and the final state or
                        // transition.
                        foreach (DictionaryEntry kvpI in stateHistory)
                        {
                            //the subject agent
                            subjectAgentInstance = (Agent)kvpI.Key;
                            // At most one of agentState and agentTransition stays set: a State
                            // clears the transition and a Transition clears the state. The
                            // functionalAttribute test below therefore checks whichever came last.
                            if (kvpI.Value is State)
                            {
                                agentState = (State)kvpI.Value;
                                agentTransition = null;
                            }
                            else if (kvpI.Value is Transition)
                            {
                                agentTransition = (Transition)kvpI.Value;
                                agentState = null;
                            }
                        }

                        // Names are compared rather than object references. The test relies on the
                        // loops above having set all three instances, and only a pair matching
                        // sender, receiver and subject is evaluated and adds groups.
                        if (sendAgent.agentName.Equals(sendAgentInstance.agentName) &&
                            receiveAgent.agentName.Equals(receiveAgentInstance.agentName) &&
                            subjectAgent.agentName.Equals(subjectAgentInstance.agentName))
                        {
                            // Per-pair parsing state, reset for every matching pair. tmpValueType
                            // and tmpValue hold the operand named by the last attribute,
                            // functionalAttribute, sender, receiver, subject or groupFunction
                            // token, and tmpMathsOpp holds the last comparison symbol. Number and
                            // string tokens therefore depend on the tokens that came before them.
                            Boolean resultState = false;
                            Boolean groupTestFunction = false;
                            String tmpValue = "";
                            String tmpValueType = "";
                            String tmpAndOrKey = "";
                            String tmpMathsOpp = "";

                            // Tokens are visited in the order they were inserted into
                            // tokenisedContent, and every inner pair of a token's dictionary is
                            // handled as a token of its own.
                            foreach (DictionaryEntry kvpI in tokenisedContent)
                            {
                                //token position
                                int tokenKey = (int)kvpI.Key;
                                Dictionary<String, String> dummyDictionary = (Dictionary<String, String>)kvpI.Value;

                                foreach (KeyValuePair<String, String> tokenValuePair in dummyDictionary)
                                {
                                    //contents of the token
                                    String tokenId = tokenValuePair.Key;
                                    String tokenValue = tokenValuePair.Value;

                                    // A functional attribute is met when the current state's name
                                    // equals the token, or, when only a transition is known, when
                                    // the transition's end state equals it. With neither known, it
                                    // records false.
                                    if (tokenId.Equals("functionalAttribute"))
                                    {
                                        Boolean resultTwo = false;
                                        // The state is tested first; the transition is consulted
                                        // only when no state was recorded.
                                        if (agentState != null)
                                        {
                                            if (agentState.name.Equals(tokenValue))
                                            {
                                                resultState = true;
                                                // Each branch adds under the current id and then
                                                // increments it, which keeps the next id free.
                                                newItem.Add(interactionInstanceId, true);
                                                interactionInstanceId++;
                                                resultTwo = true;
                                                tmpValue = tokenValue;
                                                tmpValueType = tokenId;
                                            }
                                        }
                                        else if (agentTransition != null)
                                        {
                                            // The transition's endState string is used, so a
                                            // transition satisfies the token when it leads into
                                            // the named state.
                                            String tmpEndState = agentTransition.endState;

                                            if (tmpEndState.Equals(tokenValue))
                                            {
                                                resultState = true;
                                                resultTwo = true;
                                                newItem.Add(interactionInstanceId, true);
                                                interactionInstanceId++;
                                                tmpValue = tokenValue;
                                                tmpValueType = tokenId;
                                            }
                                        }

                                        if (!resultTwo)
                                        {
                                            // Recording false stops this group from being
                                            // satisfied.
                                            newItem.Add(interactionInstanceId, false);
                                            interactionInstanceId++;
                                        }
                                    }
                                    else if (tokenId.Equals("temporalconstraint"))
                                    {
                                        // A temporal constraint records true; only its value is
                                        // kept, in tmpConstraint.
                                        newItem.Add(interactionInstanceId, true);
                                        tmpConstraint = tokenValue;
                                        interactionInstanceId++;
                                    }
                                    else if (tokenId.Equals("attribute"))
                                    {
                                        // The token holds when any Attribute in the generated
                                        // content has the token's name. The search stops at the
                                        // first match, and the as-cast passes over items that are
                                        // not Attribute objects.
                                        Boolean result = false;
                                        foreach (Object attribute in generatedContent)
                                        {
                                            Object contentItem = attribute;
                                            Attribute attributeItem = contentItem as Attribute;
                                            if (attributeItem != null)
                                            {
                                                if (attributeItem.name.Equals(tokenValue))
                                                {
                                                    newItem.Add(interactionInstanceId, true);
                                                    interactionInstanceId++;
                                                    result = true;
                                                    // Remembering the attribute name lets a later
                                                    // operator and number or string token compare that
                                                    // attribute's value.
                                                    tmpValue = tokenValue;
                                                    tmpValueType = tokenId;
                                                    break;
                                                }
                                            }
                                        }

                                        if (!result)
                                        {
                                            newItem.Add(interactionInstanceId, false);
                                            interactionInstanceId++;
                                        }
                                    }
                                    else if (tokenId.Equals("number"))
                                    {
                                        // A number token adds an entry only when it parses as a
                                        // double and the remembered operand is an attribute.
                                        // Otherwise nothing is added and the group is left as it
                                        // was.
                                        double value;
                                        //is the token value a number
                                        if (double.TryParse(tokenValue, out value))
                                        {
                                            //see if the agent has an attribute of the same value
                                            Double tmpValueNumber = Convert.ToDouble(tokenValue);

                                            //is the number an attribute?
                                            if(tmpValueType.Equals("attribute"))
                                            {
                                                // Looks for an attribute with the remembered name
                                                // whose activeDomain also parses as a number. It
                                                // compares that value, on the left, with the token,
                                                // on the right, using the remembered symbol.
                                                // Example: tokens attribute "age", lessthan "<",
                                                // number "18", with age's activeDomain "17", give 17
                                                // < 18, so true is recorded.
                                                Boolean result = false;
                                                foreach (Object attribute in generatedContent)
                                                {
                                                    Object contentItem = attribute;
                                                    Attribute attributeItem = contentItem as Attribute;
                                                    if (attributeItem != null)
                                                    {
                                                        // Only "=", "≠", "<" and ">" are tested; with any
                                                        // other remembered symbol no attribute matches and
                                                        // false is recorded.
                                                        if (tmpMathsOpp.Equals("="))
                                                        {
                                                            if (attributeItem.name.Equals(tmpValue))
                                                            {
                                                                // A same-named attribute whose value does not parse,
                                                                // or does not meet the comparison, is passed over
                                                                // and the search continues. Another attribute with
                                                                // that name can still match.
                                                                if (double.TryParse(attributeItem.activeDomain, out value))
                                                                {
                                                                    Double valueX = Convert.ToDouble(attributeItem.activeDomain);
                                                                    // This is exact double equality after parsing, so
                                                                    // "17" and "17.0" compare equal.
                                                                    if (valueX == tmpValueNumber)
                                                                    {
                                                                        newItem.Add(interactionInstanceId, true);
                                                                        interactionInstanceId++;
                                                                        result = true;
                                                                        break;
                                                                    }
                                                                }
                                                            }
                                                        }
                                                        else if (tmpMathsOpp.Equals("≠"))
                                                        {
                                                            if (attributeItem.name.Equals(tmpValue))
                                                            {
                                                                if (double.TryParse(attributeItem.activeDomain, out value))
                                                                {
                                                                    Double valueX = Convert.ToDouble(attributeItem.activeDomain);
                                                                    if (valueX != tmpValueNumber)
                                                                    {
                                                                        newItem.Add(interactionInstanceId, true);
                                                                        interactionInstanceId++;
                                                                        result = true;
                                                                        break;
                                                                    }
                                                                }
                                                            }
                                                        }
                                                        else if (tmpMathsOpp.Equals("<"))
                                                        {
                                                            if (attributeItem.name.Equals(tmpValue))
                                                            {
                                                                if (double.TryParse(attributeItem.activeDomain, out value))
                                                                {
                                                                    Double valueX = Convert.ToDouble(attributeItem.activeDomain);
                                                                    if (valueX < tmpValueNumber)
                                                                    {
                                                                        newItem.Add(interactionInstanceId, true);
                                                                        interactionInstanceId++;
                                                                        result = true;
                                                                        break;
                                                                    }
                                                                }
                                                            }
                                                        }
                                                        else if (tmpMathsOpp.Equals(">"))
                                                        {
                                                            if (attributeItem.name.Equals(tmpValue))
                                                            {
                                                                if (double.TryParse(attributeItem.activeDomain, out value))
                                                                {
                                                                    Double valueX = Convert.ToDouble(attributeItem.activeDomain);
                                                                    if (valueX > tmpValueNumber)
                                                                    {
                                                                        newItem.Add(interactionInstanceId, true);
                                                                        interactionInstanceId++;
                                                                        result = true;
                                                                        break;
                                                                    }
                                                                }
                                                            }
                                                        }
                                                    }
                                                }

                                                // False is recorded when no attribute met the
                                                // comparison.
                                                if (!result)
                                                {
                                                    newItem.Add(interactionInstanceId, false);
                                                    interactionInstanceId++;
                                                }
                                            }                                           
                                        }
                                    }
                                    //string comparison
                                    else if (tokenId.Equals("string"))
                                    {
                                        // A string token adds exactly one entry. The remembered
                                        // operand decides whether an attribute's activeDomain or
                                        // the pair's receiver, sender or subject name is compared
                                        // with the token, and only "=" and "≠" can yield true.
                                        Boolean result = false;
                                        if (tmpValueType.Equals("attribute"))
                                        {
                                            foreach (Object attribute in generatedContent)
                                            {
                                                Object contentItem = attribute;
                                                Attribute attributeItem = contentItem as Attribute;
                                                if (attributeItem != null)
                                                {
                                                    if (tmpMathsOpp.Equals("="))
                                                    {
                                                        if (attributeItem.name.Equals(tmpValue))
                                                        {
                                                            // The attribute's activeDomain text is compared with
                                                            // the token using exact string equality.
                                                            if (attributeItem.activeDomain.Equals(tokenValue))
                                                            {
                                                                newItem.Add(interactionInstanceId, true);
                                                                interactionInstanceId++;
                                                                result = true;
                                                                break;
                                                            }
                                                        }
                                                    }
                                                    else if (tmpMathsOpp.Equals("≠"))
                                                    {
                                                        if (attributeItem.name.Equals(tmpValue))
                                                        {
                                                            // "≠" holds at the first same-named attribute whose
                                                            // text differs from the token.
                                                            if (!attributeItem.activeDomain.Equals(tokenValue))
                                                            {
                                                                newItem.Add(interactionInstanceId, true);
                                                                interactionInstanceId++;
                                                                result = true;
                                                                break;
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                        else if (tmpValueType.Equals("receiver"))
                                        {
                                            // Compares against the receiver of the pair being
                                            // evaluated, which has already matched receiveAgent by
                                            // name.
                                            if (tmpMathsOpp.Equals("="))
                                            {
                                                if (receiveAgentInstance.agentName.Equals(tokenValue))
                                                {
                                                    newItem.Add(interactionInstanceId, true);
                                                    interactionInstanceId++;
                                                    result = true;
                                                }
                                            }
                                            else if (tmpMathsOpp.Equals("≠"))
                                            {
                                                if (!receiveAgentInstance.agentName.Equals(tokenValue))
                                                {
                                                    newItem.Add(interactionInstanceId, true);
                                                    interactionInstanceId++;
                                                    result = true;
                                                }
                                            }
                                        }
                                        else if (tmpValueType.Equals("sender"))
                                        {
                                            // Same test as for the receiver, applied to the pair's
                                            // sender name.
                                            if (tmpMathsOpp.Equals("="))
                                            {
                                                if (sendAgentInstance.agentName.Equals(tokenValue))
                                                {
                                                    newItem.Add(interactionInstanceId, true);
                                                    interactionInstanceId++;
                                                    result = true;
                                                }
                                            }
                                            else if (tmpMathsOpp.Equals("≠"))
                                            {
                                                if (!sendAgentInstance.agentName.Equals(tokenValue))
                                                {
                                                    newItem.Add(interactionInstanceId, true);
                                                    interactionInstanceId++;
                                                    result = true;
                                                }
                                            }
                                        }
                                        else if (tmpValueType.Equals("subject"))
                                        {
                                            // Same test again, applied to the pair's subject name.
                                            if (tmpMathsOpp.Equals("="))
                                            {
                                                if (subjectAgentInstance.agentName.Equals(tokenValue))
                                                {
                                                    newItem.Add(interactionInstanceId, true);
                                                    interactionInstanceId++;
                                                    result = true;
                                                }
                                            }
                                            else if (tmpMathsOpp.Equals("≠"))
                                            {
                                                if (!subjectAgentInstance.agentName.Equals(tokenValue))
                                                {
                                                    newItem.Add(interactionInstanceId, true);
                                                    interactionInstanceId++;
                                                    result = true;
                                                }
                                            }
                                        }

                                        // False is recorded when no test matched, including
                                        // operand types such as functionalAttribute or
                                        // groupFunction, which this branch does not compare.
                                        if (!result)
                                        {
                                            newItem.Add(interactionInstanceId, false);
                                            interactionInstanceId++;
                                        }
                                    }
                                    else if (tokenId.Equals("and"))
                                    {
                                        // The join token records true inside the group it closes.
                                        // The group is then stored with the token's value as its
                                        // join key, and a fresh group begins.
                                        newItem.Add(interactionInstanceId, true);
                                        interactionInstanceId++;
                                        tmpAndOrKey = tokenValue;

                                        interactionInstanceHolder.Add(newItem, tokenValue);
                                        // newItem is replaced rather than cleared because the
                                        // stored key is the same object; clearing it would empty
                                        // the stored group.
                                        newItem = new ListDictionary();
                                    }
                                    else if (tokenId.Equals("or"))
                                    {
                                        newItem.Add(interactionInstanceId, true);
                                        interactionInstanceId++;
                                        tmpAndOrKey = tokenValue;

                                        // "or" is handled just as "and" is here; the two differ
                                        // only when the evaluation loop reads the stored join
                                        // value.
                                        interactionInstanceHolder.Add(newItem, tokenValue);
                                        newItem = new ListDictionary();
                                    }
                                    else if (tokenId.Equals("sender"))
                                    {
                                        // Records true and names the operand that a following
                                        // string token compares against the pair's agent.
                                        newItem.Add(interactionInstanceId, true);
                                        interactionInstanceId++;
                                        tmpValueType = tokenId;
                                        tmpValue = tokenValue;
                                    }
                                    else if (tokenId.Equals("lessthan") || tokenId.Equals("greaterthan") ||
                                        tokenId.Equals("equals") || tokenId.Equals("notequals"))
                                    {
                                        // Stores the token's value, the symbol that the number and
                                        // string branches test, rather than the token id.
                                        newItem.Add(interactionInstanceId, true);
                                        interactionInstanceId++;
                                        tmpMathsOpp = tokenValue;
                                    }
                                    else if (tokenId.Equals("receiver"))
                                    {
                                        newItem.Add(interactionInstanceId, true);
                                        interactionInstanceId++;
                                        tmpValueType = tokenId;
                                        tmpValue = tokenValue;
                                    }
                                    else if (tokenId.Equals("subject"))
                                    {
                                        newItem.Add(interactionInstanceId, true);
                                        interactionInstanceId++;
                                        tmpValueType = tokenId;
                                        tmpValue = tokenValue;
                                    }
                                    else if (tokenId.Equals("groupFunction"))
                                    {
                                        // Holds when the generated content contains a
                                        // GroupFunction whose functionName equals the token. A
                                        // match sets groupTestFunction and makes the function the
                                        // current operand.
                                        Boolean result = false;
                                        foreach (Object contentInner in generatedContent)
                                        {
                                            Object contentItem = contentInner;
                                            GroupFunction attributeItem = contentItem as GroupFunction;
                                            if (attributeItem != null)
                                            {
                                                // Names are compared exactly, and the first matching
                                                // function ends the search.
                                                if (
                                                    attributeItem.functionName.Equals(tokenValue))
                                                {
                                                    groupTestFunction = true;
                                                    newItem.Add(interactionInstanceId, true);
                                                    interactionInstanceId++;
                                                    result = true;
                                                    tmpValueType = tokenId;
                                                    tmpValue = tokenValue;
                                                    break;
                                                }
                                            }
                                        }

                                        if (!result)
                                        {
                                            newItem.Add(interactionInstanceId, false);
                                            interactionInstanceId++;
                                        }
                                    }
                                    else if (tokenId.Equals("openingBracket"))
                                    {
                                        // Structural tokens record true, so they never make a
                                        // group fail.
                                        newItem.Add(interactionInstanceId, true);
                                        interactionInstanceId++;
                                    }
                                    else if (tokenId.Equals("comma"))
                                    {
                                        newItem.Add(interactionInstanceId, true);
                                        interactionInstanceId++;
                                    }
                                    else if (tokenId.Equals("closingBracket"))
                                    {
                                        // A closing bracket clears resultState if it is set, and
                                        // otherwise groupTestFunction, one flag per bracket. It
                                        // records true either way.
                                        if (resultState)
                                        {
                                            resultState = false;
                                        }
                                        else if (groupTestFunction)
                                        {
                                            groupTestFunction = false;
                                        }

                                        newItem.Add(interactionInstanceId, true);
                                        interactionInstanceId++;
                                    }
                                    else if (tokenId.Equals("closingsquarebracket"))
                                    {
                                        newItem.Add(interactionInstanceId, true);
                                        interactionInstanceId++;

                                    }
                                    else if (tokenId.Equals("openingsquarebracket"))
                                    {
                                        newItem.Add(interactionInstanceId, true);
                                        interactionInstanceId++;
                                    }
                                }
                            }

                            // Keys are compared by reference; a copy is added if this newItem
                            // instance is already a key.
                            if (interactionInstanceHolder.Contains(newItem))
                            {
                                ListDictionary newItemInner = new ListDictionary();
                                foreach (DictionaryEntry kvpTwoEntry in newItem)
                                {
                                    newItemInner.Add(kvpTwoEntry.Key, kvpTwoEntry.Value);
                                }
                                // Adding the same instance again would throw, since ListDictionary
                                // rejects a duplicate key, so a copy is stored under "NOJOIN".
                                interactionInstanceHolder.Add(newItemInner, "NOJOIN");
                            }                         
                            else
                            {
                                // The last group of each matching pair is stored under "NOJOIN"
                                // even when it is empty, as happens when the last token was "and"
                                // or "or".
                                interactionInstanceHolder.Add(newItem, "NOJOIN");
                            }
                            // A fresh group lets the next matching pair start without entries.
                            newItem = new ListDictionary();
                        }
                    }
                }
            }
            /**************************************************************/
            /*LOOK AT THE JOINED SPEC AND SEE IF  ALL ARE TRUE FROM 
            THE RELATED HISTORY ENTRIES*/
            /**************************************************************/
            bool skipAndChain = false;
            // Groups are evaluated in collection order. The result is that of the last group
            // evaluated, unless a satisfied "V" group ends the loop early. Example: G1 {true,
            // true} "∧", G2 {true, false} "V", G3 {true} "NOJOIN" evaluate to true, false and
            // true, so true is returned.
            foreach (DictionaryEntry kvpTwo in interactionInstanceHolder)
            {                
                // Only the entry values of each group are read; the ids are not.
                ListDictionary interactionInstance = (ListDictionary)kvpTwo.Key;
                String andOrOrKey = (String)kvpTwo.Value;
                // While skipping, a group joined by "∧" keeps the skip going. The first group with
                // any other join key is also skipped and then ends the skip. Example: G1 false
                // "∧", G2 "∧", G3 "V", G4 "NOJOIN" evaluates G1, skips G2 and G3, then evaluates
                // G4.
                if (skipAndChain)
                {
                    skipAndChain = andOrOrKey.Equals("∧");
                    continue;
                }
                // A group fails if any entry is false; all of its entries are still read.
                Boolean failed = false;

                foreach (DictionaryEntry kvpTwoEntry in interactionInstance)
                {
                    // Each value was stored as a Boolean by the token branches above.
                    Boolean value = (Boolean)kvpTwoEntry.Value;
                    if (!value)
                    {
                        failed = true;
                    }
                }

                // Every evaluated group overwrites tmpStatisfyAllTime, so earlier results do not
                // accumulate. Skipped groups leave it at the false value of the group that started
                // the skip.
                if (!failed)
                {
                    tmpStatisfyAllTime = true;
                }
                else
                {
                    tmpStatisfyAllTime = false;
                }

                // A false group joined by "∧" skips the rest of its "∧" chain. A true group joined
                // by "V" ends evaluation with true. Any other group, including "NOJOIN", lets evaluation
                // continue to the next group.
                if (andOrOrKey.Equals("∧") && !tmpStatisfyAllTime)
                {
                    // Following groups are skipped as described above, and tmpStatisfyAllTime is
                    // left unchanged while they are.
                    skipAndChain = true;
                }
                else if (andOrOrKey.Equals("∧") && tmpStatisfyAllTime)
                {

                }
                else if (andOrOrKey.Equals("V") && tmpStatisfyAllTime)
                {
                    // A satisfied "V" group returns true at once, whatever later groups hold.
                    break;
                }
                else if (andOrOrKey.Equals("V") && !tmpStatisfyAllTime)
                {

                }
            }

            // Returns false when no groups were collected, when the last evaluated group failed,
            // or when the loop ended while skipping an "∧" chain after a failed group.
            return tmpStatisfyAllTime;
        }//end of satisfaction function
        //================================================================================================
    }

}/*EOC*/
