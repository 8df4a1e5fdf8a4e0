/*
 * Checks whether a tokenised condition held in some interaction recorded strictly before a given
 * sequence number, for one sender, receiver and subject. History records are read through
 * HistorySerialisationEngine, and only interactions whose sender, receiver and subject names all
 * match are scored. Each token of the condition becomes a true or false proposition, tested
 * against the interaction's state or transition, its attribute objects and its agents. Connective
 * tokens cut the propositions into groups, which are then folded in order using the "∧" and "V"
 * join texts. The first record entry whose fold ends true returns true; otherwise the result is
 * false.
 */
using System;
using System.Collections;
using System.Collections.Specialized;
using System.Collections.Generic;
using System.Linq;
using PMisuseAn;
using PMisuseAn.io;

namespace PMisuseAn.behaviour.model
{
	/// <summary>
	/// Contains only a static check and no fields; every call starts from fresh locals and the
	/// state held by HistorySerialisationEngine.
	/// </summary>
	public class HSatisfiedPreviouslyTest
	{
        /// <summary>
        /// Returns true once a history entry numbered below intSeqNo holds an interaction between
        /// the three given agents, compared by agentName, for which tokenisedContent evaluates
        /// true. tokenisedContent maps a position to a dictionary from token kind to token value,
        /// such as "receiver" to an agent name or "equals" to "=". Returns false when nothing
        /// qualifies, including an empty history.
        /// </summary>
        public static bool satisfiedAnalysis(Agent sendAgent, Agent receiveAgent, Agent subjectAgent, ListDictionary tokenisedContent, Context contextInstance,int intSeqNo)
        {

            // Propositions of the group being built. The key is a running number from propSeqNo
            // and the value is one token's true or false outcome. The group is stored and replaced
            // at each connective and at the end of each matching interaction.
            ListDictionary propositionsInvestigated = new ListDictionary();
            // Stored groups in closing order, each mapped to its join text. That text is the value
            // of the connective that closed the group, or "NOJOIN" for an interaction's final
            // group.
            ListDictionary combinedPropositionsInvestigated = new ListDictionary();

            String temporalConstraint = "";
            // Starting key for propositions. Keys only need to stay unique within a
            // ListDictionary, whose Add throws on a duplicate, and the evaluation reads values
            // only, so the start number does not affect the answer. It grows by one for each
            // recorded proposition over the whole call.
            int propSeqNo = HistorySerialisationEngine.totalInteractions();

            bool globalBool=false;

            int globalCountTrue=0;
            int globalCountX = 0;

            // The recorded interaction sequence numbers, held as a stack.
            Stack<int> historyInteractionList = HistorySerialisationEngine.getStackedInteractionList();

            // A Stack<int> enumerates from the most recently pushed number down, so later records
            // are tried before earlier ones and a true result stops the walk early.
            foreach (int objHistInteractionSequence in historyInteractionList)
            {
                // Only entries strictly before intSeqNo count, so the entry equal to intSeqNo is
                // skipped. With intSeqNo 5, entries 1 to 4 are read and 5 onward are skipped.
                if(objHistInteractionSequence>=intSeqNo)
                {
                    continue;
                }

                // Loads the history record for this number, also keyed by the static
                // EmulationEnvironmentWindow.sourceAgentName.
                HistoryItem histItem = HistorySerialisationEngine.deSerialiseInteractionHistory(objHistInteractionSequence, EmulationEnvironmentWindow.sourceAgentName);
				int holdStart=0;
				// Retries a null read up to four more times without waiting, for at most five
				// reads per record.
				while( histItem==null && holdStart < 4)
				{
					histItem = HistorySerialisationEngine.deSerialiseInteractionHistory(objHistInteractionSequence, EmulationEnvironmentWindow.sourceAgentName);
					holdStart++;
				}
				// A record that is still null after the retries is skipped, and the walk continues
				// with the next number.
				if (histItem == null)
				{
					continue;
				}


                ListDictionary historyItemRetrieved = histItem.interactionHistoryItem;

                // Every record entry pairs a list of attribute objects (the key) with a map of
                // interactions (the value). The casts below need exactly these types and throw
                // InvalidCastException otherwise.
                foreach (DictionaryEntry listDictionary in historyItemRetrieved)
                {
                    List<object> attributes = (List<object>)listDictionary.Key;

                    Dictionary <Dictionary<Agent, Agent>, ListDictionary> agentDetails = (Dictionary<Dictionary<Agent, Agent>, ListDictionary>)listDictionary.Value;

                    // Cleared for each record entry, but not between the interactions inside it.
                    // An interaction that sets none of them keeps the values left by the
                    // interaction before.
                    State state=null;
                    Transition transition=null;
                    Agent agentSend=null;
                    Agent agentReceive=null;
                    Agent agentSubject=null;

                    // One key of agentDetails per interaction: a sender-to-receiver map plus
                    // subject entries carrying a State or a Transition.
                    foreach (KeyValuePair<Dictionary<Agent, Agent>, ListDictionary> kvpAgentDetails in agentDetails) //Agent Details are interactions
                    {
                        Dictionary<Agent, Agent> sendReceiveAgents = kvpAgentDetails.Key;
                        // When the map holds several pairs, the pair enumerated last decides
                        // agentSend and agentReceive.
                        foreach (KeyValuePair<Agent, Agent> kvpAgentSendReceive in sendReceiveAgents)
                        {
                            agentSend = kvpAgentSendReceive.Key;
                            agentReceive = kvpAgentSendReceive.Value;
                        }

                        ListDictionary agentSubjectandOrState = kvpAgentDetails.Value;
                        // agentSubject comes from the last entry. A State value replaces state and
                        // clears transition, a Transition value does the opposite, and other
                        // values change neither.
                        foreach (DictionaryEntry agentSubjectState in agentSubjectandOrState)
                        {
                            agentSubject = (Agent)agentSubjectState.Key;

                            if (agentSubjectState.Value is State)
                            {
                                state = (State)agentSubjectState.Value;
                                transition = null;
                            }
                            else if (agentSubjectState.Value is Transition)
                            {
                                transition = (Transition)agentSubjectState.Value;
                                state = null;
                            }
                        }

                        // Scores only interactions whose three agent names equal the requested
                        // ones, using ordinal, case-sensitive comparison. A non-matching
                        // interaction adds no groups.
                        if (sendAgent.agentName.Equals(agentSend.agentName) && receiveAgent.agentName.Equals(agentReceive.agentName) && subjectAgent.agentName.Equals(agentSubject.agentName))
                        {

                            bool bracketInBracket = false;
                            bool oneInBracket = false;
                            String objectItem = "";
                            String lastItem = "";
                            String lastill = "";
                            String lastition = "";


                            // Tokens are scored in the ListDictionary's insertion order. When one
                            // token dictionary holds several kind/value pairs, each pair is
                            // processed in turn.
                            foreach (DictionaryEntry docItems in tokenisedContent)
                            {
                                int position = (int)docItems.Key;
                                Dictionary<string, string> item = (Dictionary<string, string>)docItems.Value;


                                foreach (KeyValuePair<string, string> keyvalues in item)
                                {

                                    String key = keyvalues.Key;
                                    String valuesItem = keyvalues.Value;

                                    // Selects the handling by token kind. The comparison is exact,
                                    // so a kind with different spelling or case reaches no branch
                                    // and records nothing.
                                    if (key.Equals("functionalAttribute"))
                                    {
                                        bool foundAttribute = false;
                                        // The interaction's state name is tried first, and the
                                        // transition's end state only when there is no state. An
                                        // interaction with neither records false for this token.
                                        if (state != null)
                                        {
                                            if (state.name.Equals(valuesItem))
                                            {
                                                bracketInBracket = true;
                                                propositionsInvestigated.Add(propSeqNo, true);
                                                propSeqNo++;
                                                foundAttribute = true;
                                                // On a hit this token becomes the subject for what
                                                // follows. As lastItem is then
                                                // "functionalAttribute", a later number adds nothing
                                                // and a later string adds false.
                                                objectItem = valuesItem;
                                                lastItem = key;
                                            }
                                        }
                                        else if (transition != null)
                                        {
                                            String endState = transition.endState;
                                            if (endState.Equals(valuesItem))
                                            {
                                                bracketInBracket = true;
                                                foundAttribute = true;
                                                propositionsInvestigated.Add(propSeqNo, true);
                                                propSeqNo++;
                                                objectItem = valuesItem;
                                                lastItem = key;
                                            }
                                        }

                                        // On a miss, false is recorded and objectItem and lastItem
                                        // keep whatever an earlier token gave them.
                                        if (!foundAttribute)
                                        {
                                            propositionsInvestigated.Add(propSeqNo, false);
                                            propSeqNo++;

                                        }


                                    }
                                    else if (key.Equals("temporalconstraint"))
                                    {
                                        // Always recorded as true, so the temporal constraint
                                        // cannot turn its group false.
                                        propositionsInvestigated.Add(propSeqNo, true);
                                        temporalConstraint = valuesItem;
                                        propSeqNo++;
                                    }
                                    else if (key.Equals("attribute"))
                                    {
                                        // Searches the entry's attribute objects for an Attribute
                                        // with this name. Objects of other types, such as
                                        // GroupFunction, fail the as cast and are skipped, and the
                                        // search stops at the first hit.
                                        bool foundAttribute = false;
                                        foreach (object attribute in attributes)
                                        {
                                            object attributeObject = attribute;
                                            Attribute attributeInstance = attributeObject as Attribute;


                                            if (attributeInstance != null)
                                            {
                                                if (attributeInstance.name.Equals(valuesItem))
                                                {
                                                    propositionsInvestigated.Add(propSeqNo, true);
                                                    propSeqNo++;
                                                    foundAttribute = true;
                                                    // These are set only on a hit, so a number or string
                                                    // that follows refers to this attribute only when it
                                                    // was found.
                                                    objectItem = valuesItem;
                                                    lastItem = key;
                                                    break;

                                                }
                                            }
                                        }

                                        if (!foundAttribute)
                                        {
                                            propositionsInvestigated.Add(propSeqNo, false);
                                            propSeqNo++;

                                        }

                                    }
                                    else if (key.Equals("number"))
                                    {
                                        // Scored only when the text parses as a number and the
                                        // last subject token was a found attribute. In every other
                                        // case nothing is added; a number after a subject token,
                                        // for example, leaves the group as it was.
                                        double result;
                                        if (Double.TryParse(valuesItem, out result))
                                        {
                                            // Reparses the text TryParse already accepted, giving
                                            // the same value; both parse with the current culture.
                                            double valueNum = System.Convert.ToDouble((valuesItem));
                                            if (lastItem.Equals("attribute"))
                                            {
                                                bool foundAttribute = false;
                                                foreach (object attribute in attributes)
                                                {
                                                    object attributeObject = attribute;
                                                    Attribute attributeInstance = attributeObject as Attribute;

                                                    // Only the Attribute whose name equals objectItem is
                                                    // compared, and only when its activeDomain parses.
                                                    // Example: attribute "count", greaterthan ">",
                                                    // number "10" with activeDomain "12" records true
                                                    // since 12 > 10. With activeDomain "8" no branch
                                                    // hits and false is recorded after the loop.
                                                    if (attributeInstance != null)
                                                    {
                                                        // Numbers support "=", "≠", "<" and ">". Any
                                                        // other symbol finds no hit and records false.
                                                        if (lastill.Equals("="))
                                                        {
                                                            if (attributeInstance.name.Equals(objectItem))
                                                            {
                                                                if (Double.TryParse(attributeInstance.activeDomain, out result))
                                                                {
                                                                    double valueNumObj = System.Convert.ToDouble((attributeInstance.activeDomain));
                                                                    // Uses exact double equality. "2" and "2.00" both
                                                                    // become 2 and match.
                                                                    if (valueNumObj == valueNum)
                                                                    {
                                                                        propositionsInvestigated.Add(propSeqNo, true);
                                                                        propSeqNo++;
                                                                        foundAttribute = true;

                                                                        break;

                                                                    }
                                                                }

                                                            }
                                                        }
                                                        else if (lastill.Equals("≠"))
                                                        {
                                                            if (attributeInstance.name.Equals(objectItem))
                                                            {
                                                                if (Double.TryParse(attributeInstance.activeDomain, out result))
                                                                {
                                                                    double valueNumObj = System.Convert.ToDouble((attributeInstance.activeDomain));
                                                                    if (!(valueNumObj == valueNum))
                                                                    {
                                                                        propositionsInvestigated.Add(propSeqNo, true);
                                                                        propSeqNo++;
                                                                        foundAttribute = true;

                                                                        break;

                                                                    }
                                                                }

                                                            }
                                                        }
                                                        else if (lastill.Equals("<"))
                                                        {
                                                            if (attributeInstance.name.Equals(objectItem))
                                                            {
                                                                if (Double.TryParse(attributeInstance.activeDomain, out result))
                                                                {
                                                                    double valueNumObj = System.Convert.ToDouble((attributeInstance.activeDomain));
                                                                    if (valueNumObj < valueNum)
                                                                    {
                                                                        propositionsInvestigated.Add(propSeqNo, true);
                                                                        propSeqNo++;
                                                                        foundAttribute = true;

                                                                        break;

                                                                    }
                                                                }

                                                            }
                                                        }
                                                        else if (lastill.Equals(">"))
                                                        {
                                                            if (attributeInstance.name.Equals(objectItem))
                                                            {
                                                                if (Double.TryParse(attributeInstance.activeDomain, out result))
                                                                {
                                                                    double valueNumObj = System.Convert.ToDouble((attributeInstance.activeDomain));
                                                                    if (valueNumObj > valueNum)
                                                                    {
                                                                        propositionsInvestigated.Add(propSeqNo, true);
                                                                        propSeqNo++;
                                                                        foundAttribute = true;

                                                                        break;

                                                                    }
                                                                }

                                                            }
                                                        }
                                                    }

                                                }

                                                // Records false when the comparison failed for every
                                                // attribute, when activeDomain was not numeric, or
                                                // when the named attribute was not present.
                                                if (!foundAttribute)
                                                {
                                                    propositionsInvestigated.Add(propSeqNo, false);
                                                    propSeqNo++;

                                                }

                                            }


                                        }

                                    }
                                    else if (key.Equals("string"))
                                    {
                                        // The value is compared with the target of the last
                                        // subject token: an attribute's activeDomain, or the
                                        // interaction's receiver, sender or subject name. Strings
                                        // support only "=" and "≠", so "<" or ">" here ends in
                                        // false.
                                        bool foundAttribute = false;
                                        if (lastItem.Equals("attribute"))
                                        {
                                            foreach (object attribute in attributes)
                                            {
                                                object attributeObject = attribute;
                                                Attribute attributeInstance = attributeObject as Attribute;

                                                if (attributeInstance != null)
                                                {
                                                    if (lastill.Equals("="))
                                                    {
                                                        if (attributeInstance.name.Equals(objectItem))
                                                        {
                                                            // Ordinal, case-sensitive equality, so "Closed" and
                                                            // "closed" differ.
                                                            if (attributeInstance.activeDomain.Equals(valuesItem))
                                                            {
                                                                propositionsInvestigated.Add(propSeqNo, true);
                                                                propSeqNo++;
                                                                foundAttribute = true;

                                                                break;

                                                            }

                                                        }
                                                    }
                                                    else if (lastill.Equals("≠"))
                                                    {
                                                        if (attributeInstance.name.Equals(objectItem))
                                                        {
                                                            if (!attributeInstance.activeDomain.Equals(valuesItem))
                                                            {
                                                                propositionsInvestigated.Add(propSeqNo, true);
                                                                propSeqNo++;
                                                                foundAttribute = true;

                                                                break;
                                                            }

                                                        }
                                                    }
                                                }
                                            }
                                        }
                                        else if (lastItem.Equals("receiver"))
                                        {
                                            // Reads the receiver stored in the interaction rather
                                            // than the value of the preceding receiver token. For
                                            // a receiver named R, "= R" records true and "≠ R"
                                            // records false.
                                            if (lastill.Equals("="))
                                            {
                                                if (agentReceive.agentName.Equals(valuesItem))
                                                {
                                                    propositionsInvestigated.Add(propSeqNo, true);
                                                    propSeqNo++;
                                                    foundAttribute = true;
                                                }

                                            }
                                            else if (lastill.Equals("≠"))
                                            {
                                                if (!agentReceive.agentName.Equals(valuesItem))
                                                {
                                                    propositionsInvestigated.Add(propSeqNo, true);
                                                    propSeqNo++;
                                                    foundAttribute = true;
                                                }

                                            }
                                        }
                                        else if (lastItem.Equals("sender"))
                                        {
                                            if (lastill.Equals("="))
                                            {
                                                if (agentSend.agentName.Equals(valuesItem))
                                                {
                                                    propositionsInvestigated.Add(propSeqNo, true);
                                                    propSeqNo++;
                                                    foundAttribute = true;
                                                }

                                            }
                                            else if (lastill.Equals("≠"))
                                            {
                                                if (!agentSend.agentName.Equals(valuesItem))
                                                {
                                                    propositionsInvestigated.Add(propSeqNo, true);
                                                    propSeqNo++;
                                                    foundAttribute = true;
                                                }
                                            }
                                        }
                                        else if (lastItem.Equals("subject"))
                                        {
                                            if (lastill.Equals("="))
                                            {
                                                if (agentSubject.agentName.Equals(valuesItem))
                                                {
                                                    propositionsInvestigated.Add(propSeqNo, true);
                                                    propSeqNo++;
                                                    foundAttribute = true;
                                                }
                                            }
                                            else if (lastill.Equals("≠"))
                                            {
                                                if (!agentSubject.agentName.Equals(valuesItem))
                                                {
                                                    propositionsInvestigated.Add(propSeqNo, true);
                                                    propSeqNo++;
                                                    foundAttribute = true;
                                                }
                                            }
                                        }
                                        // The common fall-through for any failed string
                                        // comparison. It also covers a lastItem of
                                        // "functionalAttribute" or "groupFunction", which has no
                                        // branch above.
                                        if (!foundAttribute)
                                        {
                                            propositionsInvestigated.Add(propSeqNo, false);
                                            propSeqNo++;
                                        }
                                    }


                                    else if (key.Equals("and"))
                                    {
                                        // The connective adds a true entry to the group it ends.
                                        // The group is then stored under the token value as its
                                        // join text and replaced by an empty one, so each stored
                                        // group ends with the connective's true entry.
                                        propositionsInvestigated.Add(propSeqNo, true);
                                        lastition = valuesItem;
                                        propSeqNo++;
                                        combinedPropositionsInvestigated.Add(propositionsInvestigated, valuesItem);
                                        propositionsInvestigated = new ListDictionary();
                                    }
                                    else if (key.Equals("or"))
                                    {
                                        // Same handling as "and". Only the stored token value
                                        // later decides whether the group acts as "∧", as "V" or
                                        // as neither.
                                        propositionsInvestigated.Add(propSeqNo, true);
                                        lastition = valuesItem;
                                        propSeqNo++;
                                        combinedPropositionsInvestigated.Add(propositionsInvestigated, valuesItem);
                                        propositionsInvestigated = new ListDictionary();
                                    }
                                    else if (key.Equals("sender"))
                                    {
                                        // Agent tokens always score true and make the next string
                                        // token compare against that agent of the interaction. The
                                        // token's own value goes into objectItem but is not what
                                        // the string is compared with.
                                        propositionsInvestigated.Add(propSeqNo, true);
                                        lastItem = key;
                                        objectItem = valuesItem;
                                        propSeqNo++;
                                    }
                                    else if (key.Equals("lessthan") || key.Equals("greaterthan") || key.Equals("equals") || key.Equals("notequals"))
                                    {
                                        // Keeps the operator symbol from the token value. It
                                        // applies to every later number or string in this
                                        // interaction until another comparison token replaces it.
                                        propositionsInvestigated.Add(propSeqNo, true);
                                        lastill = valuesItem;
                                        propSeqNo++;
                                    }
                                    else if (key.Equals("receiver"))
                                    {
                                        propositionsInvestigated.Add(propSeqNo, true);
                                        lastItem = key;
                                        objectItem = valuesItem;
                                        propSeqNo++;
                                    }
                                    else if (key.Equals("subject"))
                                    {
                                        propositionsInvestigated.Add(propSeqNo, true);
                                        lastItem = key;
                                        objectItem = valuesItem;
                                        propSeqNo++;
                                    }



                                    else if (key.Equals("groupFunction"))
                                    {
                                        // Matches a GroupFunction by functionName against the
                                        // token value. Attribute objects fail the cast and are
                                        // skipped.
                                        bool foundAttribute = false;

                                        foreach (object attribute in attributes)
                                        {
                                            object attributeObject = attribute;

                                            GroupFunction attributeInstance = attributeObject as GroupFunction;


                                            if (attributeInstance != null)
                                            {
                                                if (attributeInstance.functionName.Equals(valuesItem))
                                                {
                                                    oneInBracket = true;
                                                    propositionsInvestigated.Add(propSeqNo, true);
                                                    propSeqNo++;
                                                    foundAttribute = true;
                                                    // Once lastItem is "groupFunction", a later string
                                                    // adds false and a later number adds nothing.
                                                    lastItem = key;
                                                    objectItem = valuesItem;

                                                    break;

                                                }
                                            }
                                        }

                                        if (!foundAttribute)
                                        {
                                            propositionsInvestigated.Add(propSeqNo, false);
                                            propSeqNo++;

                                        }

                                    }

                                    else if (key.Equals("openingBracket"))
                                    {
                                        // Brackets and commas are structural and always add a true
                                        // entry.
                                        propositionsInvestigated.Add(propSeqNo, true);
                                        propSeqNo++;
                                    }
                                    else if (key.Equals("comma"))
                                    {
                                        propositionsInvestigated.Add(propSeqNo, true);
                                        propSeqNo++;
                                    }
                                    else if (key.Equals("closingBracket"))
                                    {
                                        if (bracketInBracket == true)
                                        {
                                            bracketInBracket = false;
                                        }
                                        else if (oneInBracket == true)
                                        {
                                            oneInBracket = false;
                                        }
                                        // Adds true for the closing bracket regardless of the
                                        // bracket flags.
                                        propositionsInvestigated.Add(propSeqNo, true);
                                        propSeqNo++;
                                    }
                                    else if (key.Equals("closingsquarebracket"))
                                    {
                                        propositionsInvestigated.Add(propSeqNo, true);
                                        propSeqNo++;
                                    }
                                    else if (key.Equals("openingsquarebracket"))
                                    {
                                        propositionsInvestigated.Add(propSeqNo, true);
                                        propSeqNo++;
                                    }


                                }

                            }


                            //Check If already exists

                            if (combinedPropositionsInvestigated.Contains(propositionsInvestigated))
                            {
                                // ListDictionary compares keys by reference here. Adding a
                                // reference that is already stored would throw on a duplicate
                                // key, so a copy with the same entries is stored instead.
                                ListDictionary newListDictionary = new ListDictionary();
                                foreach (DictionaryEntry de in propositionsInvestigated)
                                {
                                    newListDictionary.Add(de.Key, de.Value);

                                }

                                combinedPropositionsInvestigated.Add(newListDictionary, "NOJOIN");
                            }
                            else
                            {
                                // The last group of the interaction gets "NOJOIN", a join text
                                // that neither starts skipping nor ends the scan.
                                combinedPropositionsInvestigated.Add(propositionsInvestigated, "NOJOIN");
                            }
                            // Starts a new group for the next matching interaction. The stored
                            // groups are kept, so all matching interactions of this record entry
                            // are folded together below.
                            propositionsInvestigated = new ListDictionary();
                        }
                    }

                    // The fold runs once per record entry over every group collected from it.
                    // skipAndChain is set while the groups following a false "∧" group are being
                    // passed over.
                    bool skipAndChain = false;
                    foreach (DictionaryEntry de in combinedPropositionsInvestigated)
                    {
                        ListDictionary lD = (ListDictionary)de.Key;
                        String isThisAndOr = (String)de.Value;
                        // A passed-over group continues the skip only when its own join is "∧".
                        // With "A ∧", "B V", "C ∧", "D" and A false, B is passed over and C and D
                        // are evaluated.
                        if (skipAndChain)
                        {
                            skipAndChain = isThisAndOr.Equals("∧");
                            continue;
                        }

                        // A group is true only if none of its entries is false. An empty group,
                        // left when the condition ends with a connective, is therefore true.
                        bool hasFalseEntry = false;

                        foreach (DictionaryEntry ji in lD)
                        {
                            bool onlyChecks = (bool)ji.Value;

                            if (onlyChecks == false)
                            {
                                hasFalseEntry = true;
                            }

                        }
                        // Each evaluated group replaces globalBool, so unless a break occurs the
                        // entry's result is the last evaluated group's result; groups true then
                        // false give false.
                        if (hasFalseEntry == true)
                        {
                            globalBool = false;

                        }
                        else
                        {
                            globalBool = true;
                        }

                        // With groups "A ∧", "B V", "C": A false skips B and leaves the result to
                        // C. A true and B false leave the result to C. Any other join text never
                        // stops the scan.
                        if (isThisAndOr.Equals("∧") && globalBool == false)
                        {
                            skipAndChain = true;
                        }
                        else if (isThisAndOr.Equals("V") && globalBool == true)
                        {
                            // A true group joined by "V" decides the entry as true, and the
                            // remaining groups are not read.
                            break;
                        }
                    }
                    // A true outcome ends the scan with true. A false one clears the groups
                    // before the next entry.
                    if (globalBool == true)
                    {
                        // Stops at once; no older history record is deserialised after a true
                        // entry.
                        return true;
                    }
                    else if (globalBool == false)
                    {
                        combinedPropositionsInvestigated = new ListDictionary();

                    }

                }
            }

            // Reaching this line means no record entry evaluated true, so the value is false. It
            // is also false when no record lies below intSeqNo or none matched the agents.
            return globalBool;

        }
	}
}
