/*
 * Decides whether a tokenised rule expression holds for one earlier interaction taken from the
 * serialised history, and returns a single boolean. The only method picks the history item
 * numbered intSeqNo - 1 and reads it with retries. For each recorded interaction whose sender,
 * receiver and subject names equal the given agents' names, it walks the tokens and records one
 * true or false entry per token in a group dictionary. And and or tokens close the current group
 * and store it in overallResults together with their join text, and the end of the token list
 * stores the open group as "NOJOIN". A final left-to-right fold over the stored groups turns the
 * entries into the result. The class has no fields, so each call works only on its locals and on
 * the history store it reads.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections.Specialized;
using PMisuseAn.behaviour.model;
using PMisuseAn.io;
using System.Windows;
using System.Windows.Controls;

/// <summary>
/// This class contains the functionality to analyse the producitons
/// against the interaction history. Mainly it is concerned with the analysis of
/// the LAST-TIME results
/// </summary>
namespace PMisuseAn.behaviour.model
{
    /// <summary>
    /// Holds only the static satisfiedAnalysis. The given agents are matched against history by
    /// agentName, never by reference. The method returns false whenever no group reaches the fold,
    /// for example when no history index equals intSeqNo - 1 or no recorded interaction matches all
    /// three names.
    /// </summary>
    public class HSatisfiedLastTimeTest
    {
        //the satifsied analysis function
        public static bool satisfiedAnalysis(Agent sendAgent, Agent receiveAgent, Agent subjectAgent, ListDictionary tokenisedContent, Context contextInstance, int intSeqNo)
        {
            // Holds the current group: a running integer maps to true or false, with one entry per
            // processed token. A single false entry makes the whole group false in the fold at the
            // end.
            ListDictionary tempHSatisfied = new ListDictionary();
            // Holds the closed groups in insertion order, each group dictionary mapped to its join
            // text. ListDictionary finds keys with Equals, which is reference identity for a
            // ListDictionary, so two groups with equal contents are still distinct keys.
            ListDictionary overallResults = new ListDictionary();
            // Holds the text of the last temporalconstraint token. It lives for the whole call, so
            // once it reads "LAST-TIME" it also cuts short every later entry's pass over its
            // interactions, after the first interaction checked.
            String tempTimeE = "";

            //iterate through the history of interactions to match the pattern
            int interactionPatternHNo = PMisuseAn.io.HistorySerialisationEngine.totalInteractions();
            // Counts matched interactions and is never reset. Only the first interaction in the
            // whole call that matches all three agent names is skipped, and every later match is
            // analysed.
            int countS = 0;


             //iterate through all the interactions which have taken place and determine if the pattern matches.
            Stack<int> allInteractions = PMisuseAn.io.HistorySerialisationEngine.getStackedInteractionList();
            // Each stacked index is tested against intSeqNo - 1. When the stack holds no such
            // index, nothing is analysed and the method returns false.
            foreach (int intIndex in allInteractions)
            {
                //test hypothesis against propositions
                int intIndexTemp = intIndex;

                //set the previous index to the current sequence number, which means that we have to execute just one iteration.
                if (intIndexTemp != intSeqNo - 1)
                {
                    // Only the interaction just before intSeqNo is analysed. For example, intSeqNo
                    // 7 keeps index 6 and skips all others, so the test looks back exactly one
                    // step.
                    continue;
                }

                HistoryItem hiAtI = PMisuseAn.io.HistorySerialisationEngine.deSerialiseInteractionHistory(intIndex, EmulationEnvironmentWindow.sourceAgentName);

                // At most five reads in all. An item still unreadable by then is skipped.
                int loop = 0;
                while(hiAtI==null && loop<4)
                {
                    hiAtI = PMisuseAn.io.HistorySerialisationEngine.deSerialiseInteractionHistory(intIndex, EmulationEnvironmentWindow.sourceAgentName);
                    loop++;
                }
                if (hiAtI == null)
                {
                    continue;
                }
                // The casts below require the item to map each parameterised context instance list
                // to the interactions generated from it. A key or value of any other type throws
                // InvalidCastException.
                ListDictionary hisAtI = hiAtI.interactionHistoryItem;

                foreach (System.Collections.DictionaryEntry hisEntry in hisAtI)
                {
                    List<object> parameterisedInstances = (List<object>)hisEntry.Key;
                    Dictionary<Dictionary<Agent, Agent>, ListDictionary> interactionHistoryX = (Dictionary<Dictionary<Agent, Agent>, ListDictionary>)hisEntry.Value;

                    // These are declared once per history entry. A state or transition set by one
                    // interaction instance stays until a later instance of the same entry
                    // overwrites it, and setting one always clears the other.
                    State history_state = null;
                    Transition history_transition = null;
                    Agent history_sender = null;
                    Agent history_receiver = null;
                    Agent history_subject = null;

                    foreach (KeyValuePair<Dictionary<Agent, Agent>, ListDictionary> interactionInstance in interactionHistoryX)
                    {
                        // When the sender-receiver dictionary holds several pairs, or the message
                        // dictionary several entries, the last one read wins.
                        Dictionary<Agent, Agent> history_sender_receiver = interactionInstance.Key;
                        foreach (KeyValuePair<Agent, Agent> kvp_s_r in history_sender_receiver)
                        {
                            history_sender = kvp_s_r.Key;
                            history_receiver = kvp_s_r.Value;
                        }
                        ListDictionary history_state_transition = interactionInstance.Value;
                        foreach (System.Collections.DictionaryEntry de in history_state_transition)
                        {
                            history_subject = (Agent)de.Key;
                            if (de.Value is State)
                            {
                                history_state = (State)de.Value;
                                history_transition = null;
                            }
                            else if (de.Value is Transition)
                            {
                                history_transition = (Transition)de.Value;
                                history_state = null;
                            }
                        }
                        //if agents match
                        if (sendAgent.agentName.Equals(history_sender.agentName) && receiveAgent.agentName.Equals(history_receiver.agentName) && subjectAgent.agentName.Equals(history_subject.agentName))
                        {

                            //first time pass is redundant
                            if (countS == 0)
                            {
                                // The first matching interaction is consumed without analysis. Its
                                // continue also bypasses the LAST-TIME check at the end of this
                                // loop body.
                                countS++;
                                continue;
                            }


                            //first start the processing of the tokenised content
                            bool conditionCompleted = false;
                            // These are set when a functionalAttribute or groupFunction token
                            // matches. A closingBracket clears one of them per bracket, and the
                            // condition flag goes first.
                            bool functionCompleted = false;
                            // These carry context from one token to the next within this
                            // interaction. previousTokenName and previousTokenValue remember the
                            // last attribute, role, functional attribute or function token, and
                            // previousTokenOperator holds the last comparison text. All of them
                            // start empty again for each matching interaction.
                            String previousTokenValue = "";
                            String previousTokenName = "";
                            String previousTokenType = "";
                            String previousTokenOperator = "";

                            foreach (System.Collections.DictionaryEntry de in tokenisedContent)
                            {
                                // Each token is an int key with a dictionary from token kind to
                                // token text.
                                Dictionary<string, string> dTokenEntry = (Dictionary<string, string>)de.Value;
                                //get each entry
                                foreach (KeyValuePair<string, string> desEntry in dTokenEntry)
                                {
                                    // nameKey holds the token kind and tokenType the token text.
                                    // Each branch below adds exactly one entry for its token, with
                                    // two exceptions: a number token adds none when its text is
                                    // not numeric or the previous name is not attribute, and a
                                    // kind that no branch lists also adds none.
                                    string nameKey = desEntry.Key;
                                    string tokenType = desEntry.Value;

                                    //check every token type to ensure analysis

                                    if (nameKey.Equals("functionalAttribute"))
                                    {
                                        bool avail = false;
                                        //if its a state message, then we have state as history_state
                                        if (history_state != null)
                                        {

                                            // A state message satisfies the token when the state's
                                            // own name equals the token text.
                                            if (history_state.name.Equals(tokenType))
                                            {
                                                conditionCompleted = true;//stop adding to H satisfied
                                                // Every add uses the running counter and then
                                                // increments it. ListDictionary.Add throws
                                                // ArgumentException on a duplicate key, so an add
                                                // that skipped the increment would make the
                                                // following add fail.
                                                tempHSatisfied.Add(interactionPatternHNo, true);
                                                interactionPatternHNo++;
                                                avail = true;
                                                previousTokenValue = tokenType;
                                                previousTokenName = nameKey;
                                            }
                                        }
                                        //if its a transition message, then we have transition as history_transition
                                        else if (history_transition != null)
                                        {
                                            // A transition message satisfies the token when the
                                            // name of the state it leads to equals the token text.
                                            string endState = history_transition.endState;
                                            if (endState.Equals(tokenType))
                                            {
                                                conditionCompleted = true;
                                                avail = true;
                                                tempHSatisfied.Add(interactionPatternHNo, true);
                                                interactionPatternHNo++;
                                                previousTokenValue = tokenType;
                                                previousTokenName = nameKey;
                                            }
                                        }

                                        // This branch is also reached when the interaction carried
                                        // neither a state nor a transition.
                                        if (!avail)
                                        {
                                            // Keyed by the running counter, like other entries.
                                            tempHSatisfied.Add(interactionPatternHNo, false);
                                            interactionPatternHNo++;
                                        }

                                    }
                                    else if (nameKey.Equals("temporalconstraint"))
                                    {
                                        // A temporal constraint never fails its group. It only
                                        // records its text for the LAST-TIME check after the token
                                        // loop.
                                        tempHSatisfied.Add(interactionPatternHNo, true);
                                        tempTimeE = tokenType;
                                        interactionPatternHNo++;
                                    }
                                    //with pi we are looking for the instance of attribute wherever it has been declared
                                    else if (nameKey.Equals("attribute"))
                                    {
                                        bool avail = false;
                                        //get the attribute from the parameterised context instances
                                        foreach (object o in parameterisedInstances)
                                        {
                                            object instance = o;
                                            Attribute pi_attr = instance as Attribute;
                                            if (pi_attr != null)
                                            {
                                                // Only presence counts here. The token is true when
                                                // any Attribute in the instances has this name,
                                                // whatever its active domain, and testing the value
                                                // is left to a following number or string token.
                                                if (pi_attr.name.Equals(tokenType))
                                                {
                                                    tempHSatisfied.Add(interactionPatternHNo, true);
                                                    interactionPatternHNo++;
                                                    avail = true;

                                                    previousTokenValue = tokenType;
                                                    previousTokenName = nameKey;
                                                    break;
                                                }
                                            }
                                        }
                                        if (!avail)//if the value was not satisfied, then we have no option but to break!!
                                        {

                                            tempHSatisfied.Add(interactionPatternHNo, false);
                                            interactionPatternHNo++;
                                        }
                                    }
                                    else if (nameKey.Equals("number"))
                                    {
                                        double ignore;
                                        if (double.TryParse(tokenType, out ignore))
                                        {
                                            double tToken = Convert.ToDouble(tokenType);

                                            //check the previous token type to do an attribute to number comparison
                                            if (previousTokenName.Equals("attribute"))
                                            {
                                                // For example, tokens attribute "age", "<" and
                                                // number "18" with age's active domain "16" compare
                                                // 16 < 18 and add true. An active domain of "20", a
                                                // non-numeric domain, or an operator other than =,
                                                // ≠, < and > matches no branch, so a single false is
                                                // added after the loop.
                                                bool avail = false;
                                                //get the attribute from the parameterised context instances
                                                foreach (object o in parameterisedInstances)
                                                {
                                                    object instance = o;
                                                    Attribute param_attr = instance as Attribute;
                                                    if (param_attr != null)
                                                    {
                                                        if (previousTokenOperator.Equals("="))
                                                        {
                                                            if (param_attr.name.Equals(previousTokenValue))
                                                            {
                                                                if (double.TryParse(param_attr.activeDomain, out ignore))
                                                                {

                                                                    double xnumb = Convert.ToDouble(param_attr.activeDomain);
                                                                    // This is exact double equality: "5" and "5.0"
                                                                    // match, while values that differ only by rounding
                                                                    // do not.
                                                                    if (xnumb == tToken)
                                                                    {
                                                                        tempHSatisfied.Add(interactionPatternHNo, true);
                                                                        interactionPatternHNo++;
                                                                        avail = true;
                                                                        break;
                                                                    }
                                                                }
                                                            }
                                                        }
                                                        else if (previousTokenOperator.Equals("≠"))
                                                        {
                                                            if (param_attr.name.Equals(previousTokenValue))
                                                            {
                                                                if (double.TryParse(param_attr.activeDomain, out ignore))
                                                                {

                                                                    double xnumb = Convert.ToDouble(param_attr.activeDomain);
                                                                    if (xnumb != tToken)
                                                                    {
                                                                        tempHSatisfied.Add(interactionPatternHNo, true);
                                                                        interactionPatternHNo++;
                                                                        avail = true;
                                                                        break;
                                                                    }
                                                                }
                                                            }
                                                        }
                                                        else if (previousTokenOperator.Equals("<"))
                                                        {
                                                            if (param_attr.name.Equals(previousTokenValue))
                                                            {
                                                                if (double.TryParse(param_attr.activeDomain, out ignore))
                                                                {

                                                                    double xnumb = Convert.ToDouble(param_attr.activeDomain);
                                                                    if (xnumb < tToken)
                                                                    {
                                                                        tempHSatisfied.Add(interactionPatternHNo, true);
                                                                        interactionPatternHNo++;
                                                                        avail = true;
                                                                        break;
                                                                    }
                                                                }
                                                            }
                                                        }
                                                        else if (previousTokenOperator.Equals(">"))
                                                        {
                                                            if (param_attr.name.Equals(previousTokenValue))
                                                            {
                                                                if (double.TryParse(param_attr.activeDomain, out ignore))
                                                                {

                                                                    double xnumb = Convert.ToDouble(param_attr.activeDomain);
                                                                    if (xnumb > tToken)
                                                                    {
                                                                        tempHSatisfied.Add(interactionPatternHNo, true);
                                                                        interactionPatternHNo++;
                                                                        avail = true;
                                                                        break;
                                                                    }
                                                                }
                                                            }
                                                        }
                                                    }
                                                }
                                                if (!avail)//if the value was not satisfied, then we have no option but to break!!
                                                {
                                                    tempHSatisfied.Add(interactionPatternHNo, false);
                                                    interactionPatternHNo++;
                                                }
                                            }
                                        }
                                    }
                                    else if (nameKey.Equals("string"))
                                    {
                                        // String comparisons support only = and ≠ and use an
                                        // exact, case-sensitive string.Equals. The previous token
                                        // picks the left side: an attribute's active domain, or
                                        // the name of the recorded sender, receiver or subject.
                                        bool avail = false;
                                        //check the previous token type to do an attribute to number comparison
                                        if (previousTokenName.Equals("attribute"))
                                        {
                                            foreach (object o in parameterisedInstances)
                                            {
                                                object instance = o;
                                                Attribute param_attr = instance as Attribute;
                                                {
                                                    if (param_attr != null)
                                                    {
                                                        if (previousTokenOperator.Equals("="))
                                                        {
                                                            if (param_attr.name.Equals(previousTokenValue))
                                                            {

                                                                if (param_attr.activeDomain.Equals(tokenType))
                                                                {
                                                                    tempHSatisfied.Add(interactionPatternHNo, true);
                                                                    interactionPatternHNo++;
                                                                    avail = true;
                                                                    break;
                                                                }

                                                            }
                                                        }
                                                        else if (previousTokenOperator.Equals("≠"))
                                                        {
                                                            if (param_attr.name.Equals(previousTokenValue))
                                                            {

                                                                if (!param_attr.activeDomain.Equals(tokenType))
                                                                {
                                                                    tempHSatisfied.Add(interactionPatternHNo, true);
                                                                    interactionPatternHNo++;
                                                                    avail = true;
                                                                    break;
                                                                }

                                                            }
                                                        }

                                                    }
                                                }
                                            }
                                        }
                                        else if (previousTokenName.Equals("receiver"))
                                        {
                                            if (previousTokenOperator.Equals("="))
                                            {
                                                // The recorded agents have already been required to
                                                // match the given sender, receiver and subject by
                                                // name. So "receiver = X" is true exactly when
                                                // receiveAgent is named X.
                                                if (history_receiver.agentName.Equals(tokenType))
                                                {
                                                    tempHSatisfied.Add(interactionPatternHNo, true);
                                                    interactionPatternHNo++;
                                                    avail = true;
                                                }
                                            }
                                            else if (previousTokenOperator.Equals("≠"))
                                            {
                                                if (!history_receiver.agentName.Equals(tokenType))
                                                {
                                                    tempHSatisfied.Add(interactionPatternHNo, true);
                                                    interactionPatternHNo++;
                                                    avail = true;
                                                }
                                            }

                                        }
                                        else if (previousTokenName.Equals("sender"))
                                        {
                                            if (previousTokenOperator.Equals("="))
                                            {
                                                if (history_sender.agentName.Equals(tokenType))
                                                {
                                                    tempHSatisfied.Add(interactionPatternHNo, true);
                                                    interactionPatternHNo++;
                                                    avail = true;
                                                }
                                            }
                                            else if (previousTokenOperator.Equals("≠"))
                                            {
                                                if (!history_sender.agentName.Equals(tokenType))
                                                {
                                                    tempHSatisfied.Add(interactionPatternHNo, true);
                                                    interactionPatternHNo++;
                                                    avail = true;
                                                }
                                            }

                                        }
                                        else if (previousTokenName.Equals("subject"))
                                        {
                                            if (previousTokenOperator.Equals("="))
                                            {
                                                if (history_subject.agentName.Equals(tokenType))
                                                {
                                                    tempHSatisfied.Add(interactionPatternHNo, true);
                                                    interactionPatternHNo++;
                                                    avail = true;
                                                }
                                            }
                                            else if (previousTokenOperator.Equals("≠"))
                                            {
                                                if (!history_subject.agentName.Equals(tokenType))
                                                {
                                                    tempHSatisfied.Add(interactionPatternHNo, true);
                                                    interactionPatternHNo++;
                                                    avail = true;
                                                }
                                            }
                                        }

                                        // A previous token of any other kind, such as
                                        // functionalAttribute or groupFunction, leaves avail
                                        // false, so the token adds false.
                                        if (!avail)
                                        {
                                            tempHSatisfied.Add(interactionPatternHNo, false);
                                            interactionPatternHNo++;
                                        }
                                    }
                                    else if (nameKey.Equals("and"))
                                    {
                                        // An and or or token closes the current group. It adds its
                                        // own true entry, stores the group with the token text as
                                        // its join value, and starts a fresh group. The fold
                                        // matches join values against "∧" and "V", and any other
                                        // text acts like "NOJOIN".
                                        tempHSatisfied.Add(interactionPatternHNo, true);
                                        interactionPatternHNo++;
                                        previousTokenType = tokenType;
                                        overallResults.Add(tempHSatisfied,tokenType);
                                        tempHSatisfied = new ListDictionary();
                                    }
                                    else if (nameKey.Equals("or"))
                                    {
                                        tempHSatisfied.Add(interactionPatternHNo, true);
                                        interactionPatternHNo++;
                                        previousTokenType = tokenType;
                                        // This branch is the same as the and branch. The two
                                        // differ only in the join text that the fold reads later.
                                        overallResults.Add(tempHSatisfied, tokenType);
                                        tempHSatisfied = new ListDictionary();
                                    }
                                    else if (nameKey.Equals("sender"))
                                    {
                                        // The role tokens sender, receiver and subject always add
                                        // true. They only set the left side that the next string
                                        // token compares against.
                                        tempHSatisfied.Add(interactionPatternHNo, true);
                                        interactionPatternHNo++;
                                        previousTokenName = nameKey;
                                        previousTokenValue = tokenType;
                                    }

                                    else if (nameKey.Equals("lessthan") || nameKey.Equals("greaterthan") || nameKey.Equals("equals") || nameKey.Equals("notequals"))
                                    {
                                        // Operator tokens add true and leave previousTokenName
                                        // alone. The attribute or role before them therefore stays
                                        // the left side of the comparison that follows.
                                        tempHSatisfied.Add(interactionPatternHNo, true);
                                        interactionPatternHNo++;
                                        // This stored text, not the token kind, is what the number
                                        // and string tests compare: "=", "≠", "<" or ">".
                                        previousTokenOperator = tokenType;
                                    }
                                    else if (nameKey.Equals("receiver"))
                                    {
                                        tempHSatisfied.Add(interactionPatternHNo, true);
                                        interactionPatternHNo++;
                                        previousTokenName = nameKey;
                                        previousTokenValue = tokenType;
                                    }
                                    else if (nameKey.Equals("subject"))
                                    {
                                        tempHSatisfied.Add(interactionPatternHNo, true);
                                        interactionPatternHNo++;
                                        previousTokenName = nameKey;
                                        previousTokenValue = tokenType;
                                    }
                                    else if (nameKey.Equals("groupFunction"))
                                    {
                                        bool avail = false;
                                        //get the Group function (name of the function) from the parameterised context instances
                                        foreach (object obj in parameterisedInstances)
                                        {
                                            // Only the function name is compared. The agent and
                                            // group names stored in each GroupFunction play no
                                            // part in the match.
                                            GroupFunction gfO = obj as GroupFunction;
                                            if (gfO != null)
                                            {
                                                if (gfO.functionName.Equals(tokenType))
                                                {
                                                    functionCompleted = true;
                                                    tempHSatisfied.Add(interactionPatternHNo, true);
                                                    interactionPatternHNo++;
                                                    avail = true;
                                                    previousTokenName = nameKey;
                                                    previousTokenValue = tokenType;
                                                    break;
                                                }
                                            }
                                        }
                                        if (!avail)//if the value was not satisfied, then we have no option but to break!!
                                        {

                                            tempHSatisfied.Add(interactionPatternHNo, false);
                                            interactionPatternHNo++;
                                        }
                                    }
                                    else if (nameKey.Equals("openingBracket"))
                                    {
                                        // Brackets and commas always add true, so they never make
                                        // a group fail.
                                        tempHSatisfied.Add(interactionPatternHNo, true);
                                        interactionPatternHNo++;
                                    }
                                    else if (nameKey.Equals("comma"))
                                    {
                                        tempHSatisfied.Add(interactionPatternHNo, true);
                                        interactionPatternHNo++;
                                    }
                                    else if (nameKey.Equals("closingBracket"))
                                    {
                                        // A closing bracket clears at most one flag, the condition
                                        // flag first.
                                        if (conditionCompleted)
                                        {
                                            conditionCompleted = false;
                                        }
                                        else if (functionCompleted)
                                        {
                                            functionCompleted = false;
                                        }
                                        // Keyed by the running counter, like other entries.
                                        tempHSatisfied.Add(interactionPatternHNo, true);
                                        interactionPatternHNo++;
                                    }
                                    else if (nameKey.Equals("closingsquarebracket"))
                                    {
                                        tempHSatisfied.Add(interactionPatternHNo, true);
                                        interactionPatternHNo++;
                                    }
                                    else if (nameKey.Equals("openingsquarebracket"))
                                    {
                                        tempHSatisfied.Add(interactionPatternHNo, true);
                                        interactionPatternHNo++;
                                    }

                                }

                            }


                            //Add the current species to the results list. Ensure that no two results are identical
                            if (overallResults.Contains(tempHSatisfied))
                            {
                                // tempHSatisfied is not replaced after the NOJOIN add below, so a
                                // later matching interaction appends to the same object, which is
                                // already a key. Adding it again would throw, so its current
                                // entries are copied into a new dictionary that serves as a
                                // distinct key. The group stored earlier, being the same object,
                                // also shows the appended entries.
                                ListDictionary uniqueTempHSatisfied = new ListDictionary();
                                foreach (System.Collections.DictionaryEntry uniqD in tempHSatisfied)
                                {
                                    uniqueTempHSatisfied.Add(uniqD.Key, uniqD.Value);
                                }
                                // NOJOIN marks a group closed by the end of the token list rather
                                // than by an and or or token.
                                overallResults.Add(uniqueTempHSatisfied, "NOJOIN");
                            }
                            else
                            {
                                overallResults.Add(tempHSatisfied, "NOJOIN");
                            }

                        }


                        //interesting bit--------the temporal value is parsed and used to extend the H Test
                        if (tempTimeE.Equals("LAST-TIME"))
                        {
                            // This leaves the remaining interactions of the current history entry,
                            // while the outer loop still moves on to the next entry. Interactions
                            // that did not match the agents also reach this check.
                            break;
                        }

                    }
                }

            }

            //parse the overall results to determine if the pattern was satisfied
            bool result = false;
            // This flag is true while groups are skipped after a false group joined by ∧. The skip
            // runs through the rest of that ∧ chain and also consumes the first following group
            // whose join is not ∧.
            bool skipAndChain = false;
            foreach (System.Collections.DictionaryEntry res in overallResults)
            {
                // Groups are read in the order they were added, which follows the token order,
                // with one closing NOJOIN group for each analysed interaction.
                ListDictionary specieList = (ListDictionary)res.Key;
                String specieType = (String)res.Value;
                if (skipAndChain)
                {
                    skipAndChain = specieType.Equals("∧");
                    continue;
                }
                // A group is true when none of its entries is false. An empty group, such as the
                // one stored when the token list ends right after an and or or token, counts as
                // true.
                bool hasFalseEntry = false;
                foreach (System.Collections.DictionaryEntry specie in specieList)
                {
                    bool s = (bool)specie.Value;
                    if (!s)
                    {
                        hasFalseEntry = true;
                    }
                }
                if (!hasFalseEntry)
                {
                    result = true;
                }
                else
                {
                    result = false;
                }

                //there is an AND in the species, then a false skips the rest of its AND chain
                if (specieType.Equals("∧") && !result)
                {
                    // result is overwritten by each group, so it ends as the value of the group
                    // where the fold stops, or of the last group. For example, [A true, ∧] then [B
                    // false, NOJOIN] gives false; [A false, V] then [B true, NOJOIN] gives true;
                    // [A false, ∧], [B true, V] then [C true, NOJOIN] gives true.
                    skipAndChain = true;
                }
                //there is an AND in the species and we have a true, so we continue
                else if (specieType.Equals("∧") && result)
                {
                    // A true group joined by ∧ keeps result true only until the next group's value
                    // replaces it.
                    continue;
                }
                //there is an OR in the species then if we have a true we should break else we continue
                else if (specieType.Equals("V") && result)
                {
                    // A true group joined by V ends the fold with true.
                    break;
                }
                else if (specieType.Equals("V") && !result)
                {
                    continue;
                }

            }

            // A NOJOIN group matches none of the branches above, so its value stands unless a
            // later group replaces it. With no groups at all, the initial false is returned.
            return result;
        }

    }
}
