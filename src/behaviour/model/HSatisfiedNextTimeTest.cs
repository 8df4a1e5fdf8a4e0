/*
 * Decides whether a tokenised condition holds on the recorded interaction keyed one above a given
 * sequence number. satisfiedAnalysis looks up history entry intSeqNo + 1 through
 * HistorySerialisationEngine. For each sender/receiver pair in that entry whose sender, receiver
 * and subject agent names equal the given ones, it walks the condition's tokens and records one
 * true or false result per token. The first such pair is the exception and is only counted.
 * Results are cut into groups at every "and" or "or" token and at the end of each evaluated pair.
 * The groups are then folded left to right into one boolean. All working state is local to the
 * call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections;
using System.Collections.Specialized;
using System.Resources;

using PMisuseAn.io;

namespace PMisuseAn.behaviour.model
{
    /// <summary>
    /// Has no fields; its only member is the static satisfiedAnalysis.
    /// </summary>
    public class HSatisfiedNextTimeTest
    {
        /// <summary>
        /// tokenisedContent is an ordered ListDictionary whose values are Dictionary&lt;string,
        /// string&gt; maps from a token kind (such as "attribute", "equals", "number" or "and") to
        /// its text. The result is false in three cases: entry intSeqNo + 1 is absent or
        /// unreadable; at most one pair matches the three agents, since the first match is not
        /// evaluated; or the fold below comes out false.
        /// </summary>
        public static bool satisfiedAnalysis(Agent sendAgent, Agent receiveAgent, Agent subjectAgent, ListDictionary tokenisedContent, Context contextInstance, int intSeqNo)
        {
            // ld_token gathers bool results for the group being built, keyed by token number.
            // ld_satisfied maps each finished group, using the dictionary object itself as the
            // key, to its join text. That text comes from the "and" or "or" token that closed the
            // group, or is "NOJOIN" for the group closed at the end of a pair. ListDictionary
            // keeps insertion order, which the fold relies on.
            ListDictionary ld_token = new ListDictionary();
            ListDictionary ld_satisfied = new ListDictionary();

            // Holds the text of the latest "temporalconstraint" token and is never reset during
            // the call.
            string strTemporalConstraint = "";

            // Token keys start after the number of stored interactions and advance with every
            // token added, so each key in a group is distinct.
            int intToken = HistorySerialisationEngine.totalInteractions();
            // Only ever goes from 0 to 1, across all history elements and pairs of the entry, so
            // only the first matching pair in the whole entry is passed over.
            int intCounter = 0;

            //enumerate through the history list stored in the file in reverse order starting at intSeqNo+1
            Stack<int> stackedIntList = HistorySerialisationEngine.getStackedInteractionList();
            // Enumerating a Stack<int> reads it from top to bottom without popping. Only a key
            // equal to intSeqNo + 1 is acted on, so with no such key nothing is evaluated and the
            // method returns false.
            foreach (int intKey in stackedIntList)
            {
                int intSeqNum = intKey;
                if (intSeqNum == (intSeqNo + 1))
                {
                    // The history is read for the agent named by the static
                    // EmulationEnvironmentWindow.sourceAgentName, so the outcome depends on that
                    // shared value at the moment of the call.
                    HistoryItem hItem = HistorySerialisationEngine.deSerialiseInteractionHistory(intKey, EmulationEnvironmentWindow.sourceAgentName);
                    int intCount = 0;
                    // Up to four more reads are tried if deserialisation returns null; an entry
                    // still unreadable is skipped.
                    while (hItem == null && intCount < 4) //make sure there's no null values returned
                    {
                        hItem = HistorySerialisationEngine.deSerialiseInteractionHistory(intKey, EmulationEnvironmentWindow.sourceAgentName);
                        intCount++;
                    }

                    if (hItem == null)
                    {
                        // Moves on to the next stack key, leaving nothing recorded for this one.
                        continue;
                    }
                    // Each entry of interactionHistoryItem is one history element. Its key is the
                    // element's access list. Its value maps sender/receiver agent pairs to that
                    // pair's subject agent and its State or Transition.
                    ListDictionary ld_Hist = hItem.interactionHistoryItem;
                    foreach (DictionaryEntry dEntHS in ld_Hist) //Dictionary Entry - this entry corresponds to the state machine name and enumeration of access
                    {
                        // Both casts throw InvalidCastException if a stored element has another
                        // shape. accList is searched later for Attribute objects by name and
                        // GroupFunction objects by functionName.
                        List<object> accList = (List<object>)dEntHS.Key;
                        Dictionary<Dictionary<Agent, Agent>, ListDictionary> senReceiver_State_TransitionInfo = (Dictionary<Dictionary<Agent,Agent>, ListDictionary>)dEntHS.Value;
                        // These are reset per history element but not per sender/receiver pair. A
                        // pair whose inner dictionaries are empty therefore keeps the agents and
                        // state of the previous pair in the same element.
                        State state_ = null;
                        Transition t_ = null;

                        Agent senderAgent_ = null;
                        Agent receiverAgent_ = null;
                        Agent subjectAgent_ = null;

                        //enumerate the state/transition attributes of this middle-layer element
                        foreach (KeyValuePair<Dictionary<Agent, Agent>, ListDictionary> kvp in senReceiver_State_TransitionInfo)
                        {
                            Dictionary<Agent, Agent> senReceiver = kvp.Key;
                            // When a key dictionary holds several sender/receiver pairs, the last
                            // one enumerated is the one compared below.
                            foreach (KeyValuePair<Agent, Agent> kvp2 in senReceiver)
                            {
                                senderAgent_ = kvp2.Key;
                                receiverAgent_ = kvp2.Value;
                            }

                            //enumerate state/transition attribute list
                            ListDictionary ld_stateTransition = kvp.Value;
                            foreach (DictionaryEntry dEnTS in ld_stateTransition)
                            {
                                // Each entry is keyed by the subject agent and holds either a
                                // State or a Transition. The last entry decides subjectAgent_.
                                // Setting one of state_ and t_ clears the other, so the
                                // functionalAttribute test sees only one. A value of any other
                                // type leaves both as they were.
                                subjectAgent_ = (Agent)dEnTS.Key;
                                if (dEnTS.Value is State)
                                {
                                    state_ = (State)dEnTS.Value;
                                    t_ = null;
                                }
                                else if (dEnTS.Value is Transition)
                                {
                                    t_ = (Transition)dEnTS.Value;
                                    state_ = null;
                                }
                            }

                            //check to see whether or not this item in the interaction sequence has matched before
                            if ((sendAgent.agentName.Equals(senderAgent_.agentName) && receiveAgent.agentName.Equals(receiverAgent_.agentName))
                                && subjectAgent.agentName.Equals(subjectAgent_.agentName))
                            {
                                // The first pair in the entry that matches all three agent names
                                // is only counted; evaluation starts with the next match. For
                                // example, if pairs P1, P2 and P3 all match, P1 adds nothing,
                                // while P2 and P3 each add their own groups, each ending in a
                                // "NOJOIN" group.
                                if (intCounter == 0)
                                {
                                    intCounter++;
                                    continue;
                                }

                                // Per evaluated pair, operand and operand_type remember the latest
                                // operand token (attribute, sender, receiver, subject,
                                // groupFunction or a matched functionalAttribute). comp_operator
                                // holds the latest comparison text, so a following "number" or
                                // "string" token can test that operand. These start empty, so a
                                // "string" token with no earlier operand records false, and a
                                // "number" token records nothing.
                                bool init = false;
                                bool boolGroupFunc = false;

                                string operand = "";
                                string operand_type = "";
                                string bool_operator = "";
                                string comp_operator = "";

                                //enumerate attribute map of this element
                                foreach (DictionaryEntry de in tokenisedContent)
                                {
                                    Dictionary<string, string> attrMap = (Dictionary<string, string>)de.Value;
                                    foreach (KeyValuePair<string, string> kvp_attr in attrMap)
                                    {
                                        string key = kvp_attr.Key;
                                        string value = kvp_attr.Value;
                                        // Matches the pair's state by name or, for a transition,
                                        // its end state; with neither set, the result is false.
                                        // For example, value "Idle" against a transition whose
                                        // endState is "Idle" records true and makes "Idle" the
                                        // operand.
                                        if (key.Equals("functionalAttribute"))
                                        {
                                            bool boolMatchedAtt = false;
                                            if (state_ != null)
                                            {
                                                if (state_.name.Equals(value))
                                                {
                                                    init = true;
                                                    ld_token.Add(intToken, true); //an attribute always has to evaluate to true
                                                    intToken++;
                                                    boolMatchedAtt = true;
                                                    operand = value;
                                                    operand_type = key;
                                                }
                                            }
                                            else if (t_ != null)
                                            {
                                                // A transition is matched by the state it ends in,
                                                // not by its own name.
                                                String stateOfTransition = t_.endState;
                                                if (stateOfTransition.Equals(value))
                                                {
                                                    init = true;
                                                    boolMatchedAtt = true;
                                                    ld_token.Add(intToken, true);
                                                    intToken++;
                                                    operand = value;
                                                    operand_type = key;
                                                }
                                            }

                                            // A miss is recorded as a false token under the next
                                            // token key.
                                            if (!boolMatchedAtt) //to make sure our ld_token ordering is right
                                                ld_token.Add(intToken++, false); //perform this check because of the numerical structure of the attribute list
                                        }
                                        else if (key.Equals("temporalconstraint"))
                                        {
                                            // A temporal constraint always records true; its only
                                            // effect is the LAST-TIME check at the end of the pair
                                            // loop.
                                            ld_token.Add(intToken, true);
                                            strTemporalConstraint = value;
                                            intToken++;
                                        }
                                        else if (key.Equals("attribute"))
                                        {
                                            // True when any Attribute in the access list has this
                                            // name. Only a match replaces operand and
                                            // operand_type, so after a miss a later value token
                                            // still tests the previous operand.
                                            bool boolMatchedAttr = false;
                                            foreach (object obj in accList)
                                            {
                                                object element = obj;
                                                Attribute attribute = element as Attribute;

                                                if (attribute != null)
                                                {
                                                    if (attribute.name.Equals(value))
                                                    {
                                                        ld_token.Add(intToken, true);
                                                        intToken++;
                                                        boolMatchedAttr = true;
                                                        operand = value;
                                                        operand_type = key;
                                                        break;
                                                    }
                                                }
                                            }

                                            if (!boolMatchedAttr)
                                            {
                                                ld_token.Add(intToken, false);
                                                intToken++;
                                            }
                                        }
                                        else if (key.Equals("number"))
                                        {
                                            double dNumConvert;
                                            // double.TryParse uses the current culture, so whether
                                            // text such as "1,5" parses depends on the machine's
                                            // settings.
                                            if (double.TryParse(value, out dNumConvert))
                                            {
                                                //convert to a double
                                                double convertVal = Convert.ToDouble(value);
                                                // Numbers are compared only against attributes; for
                                                // any other operand, this token adds no result at
                                                // all.
                                                if (operand_type.Equals("attribute"))
                                                {
                                                    // The attribute's activeDomain is the left-hand side
                                                    // and the token's number the right. For example,
                                                    // with comparison "<", activeDomain "17" and number
                                                    // "18", 17 < 18 records true. An activeDomain that
                                                    // does not parse as a double never matches.
                                                    Boolean boolValWithinActiveDomain = false;
                                                    foreach (object obj in accList)
                                                    {
                                                        object element = obj;
                                                        Attribute attribute = element as Attribute;

                                                        if (attribute != null)
                                                        {
                                                            // comp_operator holds the comparison symbol.
                                                            if (comp_operator.Equals("="))
                                                            {
                                                                if (attribute.name.Equals(operand))
                                                                {
                                                                    if (double.TryParse(attribute.activeDomain, out dNumConvert))
                                                                    {
                                                                        //convert attribute active domain to double
                                                                        double convertAttrVal = Convert.ToDouble(attribute.activeDomain);
                                                                        // This is exact double equality: "2.0" and "2" match
                                                                        // because both parse to 2.
                                                                        if (convertAttrVal == convertVal) //compare the two values
                                                                        {
                                                                            ld_token.Add(intToken, true);
                                                                            intToken++;
                                                                            boolValWithinActiveDomain = true;
                                                                            break;
                                                                        }
                                                                    }
                                                                }
                                                            }
                                                            else if (comp_operator.Equals("≠"))
                                                            {
                                                                if (attribute.name.Equals(operand))
                                                                {
                                                                    if (double.TryParse(attribute.activeDomain, out dNumConvert))
                                                                    {
                                                                        //convert attribute active domain to double
                                                                        double convertAttrVal = Convert.ToDouble(attribute.activeDomain);
                                                                        if (convertAttrVal != convertVal) //compare the two values
                                                                        {
                                                                            ld_token.Add(intToken, true);
                                                                            intToken++;
                                                                            boolValWithinActiveDomain = true;
                                                                            break;
                                                                        }
                                                                    }
                                                                }
                                                            }
                                                            else if (comp_operator.Equals("<"))
                                                            {
                                                                if (attribute.name.Equals(operand))
                                                                {
                                                                    if (double.TryParse(attribute.activeDomain, out dNumConvert))
                                                                    {
                                                                        //convert attribute active domain to double
                                                                        double convertAttrVal = Convert.ToDouble(attribute.activeDomain);
                                                                        if (convertAttrVal < convertVal) //compare the two values
                                                                        {
                                                                            ld_token.Add(intToken, true);
                                                                            intToken++;
                                                                            boolValWithinActiveDomain = true;
                                                                            break;
                                                                        }
                                                                    }
                                                                }

                                                            }
                                                            else if (comp_operator.Equals(">"))
                                                            {
                                                                if (attribute.name.Equals(operand))
                                                                {
                                                                    if (double.TryParse(attribute.activeDomain, out dNumConvert))
                                                                    {
                                                                        //convert attribute active domain to double
                                                                        double convertAttrVal = Convert.ToDouble(attribute.activeDomain);
                                                                        if (convertAttrVal > convertVal) //compare the two values
                                                                        {
                                                                            ld_token.Add(intToken, true);
                                                                            intToken++;
                                                                            boolValWithinActiveDomain = true;
                                                                            break;
                                                                        }
                                                                    }
                                                                }
                                                            }
                                                        }
                                                    }

                                                    // Recorded when no attribute with the operand's name
                                                    // passes the test, including when comp_operator is
                                                    // none of "=", "≠", "<" and ">".
                                                    if (!boolValWithinActiveDomain)
                                                    {
                                                        ld_token.Add(intToken, false);
                                                        intToken++;
                                                    }
                                                }
                                            }
                                        }
                                        else if (key.Equals("string"))
                                        {
                                            // Text comparison. For an attribute operand it tests
                                            // that attribute's activeDomain; for a sender,
                                            // receiver or subject operand it tests the pair's own
                                            // agent name, not the operand text. Any other operand
                                            // type, such as groupFunction, records false, as do
                                            // the "<" and ">" symbols.
                                            bool boolMatchedAtt = false;
                                            if (operand_type.Equals("attribute"))
                                            {
                                                foreach (object obj in accList)
                                                {
                                                    object element = obj;
                                                    Attribute attribute = element as Attribute;

                                                    if (attribute != null)
                                                    {
                                                        if (comp_operator.Equals("="))
                                                        {
                                                            if (attribute.name.Equals(operand))
                                                            {
                                                                // string.Equals here is an exact, case-sensitive
                                                                // ordinal comparison, so "Admin" does not match
                                                                // "admin".
                                                                if (attribute.activeDomain.Equals(value))
                                                                {
                                                                    ld_token.Add(intToken, true);
                                                                    intToken++;
                                                                    boolMatchedAtt = true;
                                                                    break;
                                                                }
                                                            }
                                                        }
                                                        else if (comp_operator.Equals("≠"))
                                                        {
                                                            if (attribute.name.Equals(operand))
                                                            {
                                                                // Records true for the first attribute with the
                                                                // operand's name whose activeDomain differs from the
                                                                // token text.
                                                                if (!attribute.activeDomain.Equals(value))
                                                                {
                                                                    ld_token.Add(intToken, true);
                                                                    intToken++;
                                                                    boolMatchedAtt = true;
                                                                    break;
                                                                }

                                                            }
                                                        }
                                                    }
                                                }

                                            }
                                            else if (operand_type.Equals("receiver"))
                                            {
                                                // Example: after a "receiver" token, an "equals"
                                                // token with text "=" and a "string" token "B", this
                                                // records true only when the pair's receiver agent
                                                // is named "B".
                                                if (comp_operator.Equals("="))
                                                {
                                                    if (receiverAgent_.agentName.Equals(value))
                                                    {
                                                        ld_token.Add(intToken, true);
                                                        intToken++;
                                                        boolMatchedAtt = true;
                                                    }
                                                }
                                                else if (comp_operator.Equals("≠"))
                                                {
                                                    if (!receiverAgent_.agentName.Equals(value))
                                                    {
                                                        ld_token.Add(intToken, true);
                                                        intToken++;
                                                        boolMatchedAtt = true;
                                                    }
                                                }
                                            }
                                            else if (operand_type.Equals("sender"))
                                            {
                                                if (comp_operator.Equals("="))
                                                {
                                                    if (senderAgent_.agentName.Equals(value))
                                                    {
                                                        ld_token.Add(intToken, true);
                                                        intToken++;
                                                        boolMatchedAtt = true;
                                                    }
                                                }
                                                else if (comp_operator.Equals("≠"))
                                                {
                                                    if (!senderAgent_.agentName.Equals(value))
                                                    {
                                                        ld_token.Add(intToken, true);
                                                        intToken++;
                                                        boolMatchedAtt = true;
                                                    }
                                                }
                                            }
                                            else if (operand_type.Equals("subject"))
                                            {
                                                if (comp_operator.Equals("="))
                                                {
                                                    if (subjectAgent_.agentName.Equals(value))
                                                    {
                                                        ld_token.Add(intToken, true);
                                                        intToken++;
                                                        boolMatchedAtt = true;
                                                    }
                                                }
                                                else if (comp_operator.Equals("≠"))
                                                {
                                                    if (!subjectAgent_.agentName.Equals(value))
                                                    {
                                                        ld_token.Add(intToken, true);
                                                        intToken++;
                                                        boolMatchedAtt = true;
                                                    }
                                                }
                                            }
                                            if (!boolMatchedAtt)
                                            {
                                                ld_token.Add(intToken, false);
                                                intToken++;
                                            }
                                        }
                                        else if (key.Equals("and"))
                                        {
                                            // Records true for the "and" token itself, then closes
                                            // the current group with the token's text as its join.
                                            // The fold below recognises only "∧" and "V", so any
                                            // other join text behaves like "NOJOIN".
                                            ld_token.Add(intToken, true);
                                            intToken++;

                                            bool_operator = value;

                                            //join what we've got so far into an applicable ListDictionary structure with a join
                                            ld_satisfied.Add(ld_token, value);
                                            // A new dictionary is needed because the old one is
                                            // now a key in ld_satisfied; adding to it would change
                                            // a finished group.
                                            ld_token = new ListDictionary();
                                        }
                                        else if (key.Equals("or"))
                                        {
                                            // Works like "and": the closed group's join is this
                                            // token's text, which the fold expects to be "V".
                                            ld_token.Add(intToken, true);
                                            intToken++;

                                            bool_operator = value;

                                            //join what we've got so far into an applicable ListDictionary structure with a join
                                            ld_satisfied.Add(ld_token, value);
                                            ld_token = new ListDictionary();
                                        }
                                        else if (key.Equals("sender"))
                                        {
                                            // An operand token records true by itself; its value
                                            // is only tested by a later "string" token.
                                            ld_token.Add(intToken, true);
                                            intToken++;
                                            operand_type = key;
                                            operand = value;

                                        }
                                        else if (key.Equals("lessthan") || key.Equals("greaterthan") || key.Equals("equals") || key.Equals("notequals"))
                                        {
                                            // Comparison tokens record true and store their text
                                            // as comp_operator. The tests look for the symbols
                                            // "=", "≠", "<" and ">" rather than the token kind, so
                                            // "lessthan" takes effect only if its text is "<".
                                            ld_token.Add(intToken, true);
                                            intToken++;
                                            comp_operator = value;
                                        }
                                        else if (key.Equals("receiver"))
                                        {
                                            ld_token.Add(intToken, true);
                                            intToken++;
                                            operand_type = key;
                                            operand = value;
                                        }
                                        else if (key.Equals("subject"))
                                        {
                                            ld_token.Add(intToken, true);
                                            intToken++;
                                            operand_type = key;
                                            operand = value;
                                        }
                                        else if (key.Equals("groupFunction"))
                                        {
                                            // True when the access list holds a GroupFunction
                                            // whose functionName equals the value. On a miss, the
                                            // operand stays unchanged, as with "attribute".
                                            bool boolGF = false;
                                            foreach (object obj in accList)
                                            {
                                                object element = obj;
                                                GroupFunction gf = element as GroupFunction;

                                                if (gf != null)
                                                {
                                                    if (gf.functionName.Equals(value))
                                                    {
                                                        // boolGroupFunc is set only on a match and is
                                                        // cleared by a later closing bracket.
                                                        boolGroupFunc = true;

                                                        ld_token.Add(intToken, true);
                                                        intToken++;
                                                        boolGF = true;
                                                        operand_type = key;
                                                        operand = value;
                                                        break;
                                                    }
                                                }
                                            }

                                            if (!boolGF)
                                            {
                                                ld_token.Add(intToken, false);
                                                intToken++;
                                            }
                                        }
                                        else if (key.Equals("openingBracket"))
                                        {
                                            // Brackets and commas record true but do not split
                                            // groups; only "and" and "or" tokens and the end of a
                                            // pair do that.
                                            ld_token.Add(intToken, true);
                                            intToken++;
                                        }
                                        else if (key.Equals("comma"))
                                        {
                                            ld_token.Add(intToken, true);
                                            intToken++;
                                        }
                                        else if (key.Equals("closingBracket"))
                                        {
                                            // A closing bracket clears init if it is set,
                                            // otherwise the group-function flag, and in either
                                            // case records true.
                                            if (init)
                                                init = false;
                                            else if (boolGroupFunc)
                                                boolGroupFunc = false;

                                            // Keyed by the next token key.
                                            ld_token.Add(intToken, true);
                                            intToken++;
                                        }
                                        else if (key.Equals("closingsquarebracket"))
                                        {
                                            ld_token.Add(intToken, true);
                                            intToken++;
                                        }
                                        else if (key.Equals("openingsquarebracket"))
                                        {
                                            ld_token.Add(intToken, true);
                                            intToken++;
                                        }
                                    }
                                }

                                // ListDictionary compares keys with Equals, which for a
                                // ListDictionary is reference identity, so this check finds only
                                // the very same instance already used as a key. The copy avoids
                                // the ArgumentException that Add throws on a duplicate key.
                                if (ld_satisfied.Contains(ld_token))
                                {
                                    //make sure we get a new instance of the list dictionary
                                    ListDictionary ld_new = new ListDictionary();
                                    foreach (DictionaryEntry dent in ld_token)
                                    {
                                        ld_new.Add(dent.Key, dent.Value);
                                    }
                                    ld_satisfied.Add(ld_new, "NOJOIN");
                                }
                                else
                                {
                                    ld_satisfied.Add(ld_token, "NOJOIN");
                                }
                                // Each evaluated pair leaves the next one an empty group. Token
                                // numbers keep increasing across pairs, so keys never repeat.
                                ld_token = new ListDictionary();
                            }

                            // Once a "temporalconstraint" token with text "LAST-TIME" has been
                            // seen, the rest of this element's pairs are skipped. Because the text
                            // is never reset, every later element of the entry also stops after
                            // its first pair.
                            if (strTemporalConstraint.Equals("LAST-TIME"))
                                break;
                        }
                    }
                }
            }

            Boolean satisfied = false;
            // Groups are folded left to right: a false group before "∧" skips the rest of its "∧"
            // chain, a true group before "V" stops early, otherwise the last group decides.
            bool skipAndChain = false;
            // Example: G1 is false and joined by "∧", G2 is true and joined by "V", and G3 is true
            // and joined by "NOJOIN". G1 sets skipAndChain. G2 is skipped and, because its join is
            // "V", clears the flag. G3 is then evaluated, so the result is true. If G1 were true
            // and joined by "V" instead, the loop would stop at G1 and return true.
            foreach (DictionaryEntry de in ld_satisfied)
            {
                ListDictionary ld = (ListDictionary)de.Key;
                string valueop = (string)de.Value;
                // A skipped group leaves satisfied unchanged, so if every remaining group is
                // skipped, the false from the group that started the skip is returned.
                if (skipAndChain)
                {
                    skipAndChain = valueop.Equals("∧");
                    continue;
                }
                bool hasFalseEntry = false;
                // A group is true only when every result in it is true. An empty group, which an
                // evaluated pair leaves when tokenisedContent is empty, counts as true.
                foreach (DictionaryEntry de2 in ld)
                {
                    bool v2 = (bool)de2.Value;
                    if (!v2)
                    {
                        hasFalseEntry = true;
                    }
                }

                if (!hasFalseEntry)
                    satisfied = true;
                else
                    satisfied = false;


                // For "NOJOIN" or any other join text, none of these branches applies, and the
                // next group simply overwrites satisfied.
                if (valueop.Equals("∧") && !satisfied)
                    skipAndChain = true;
                else if (valueop.Equals("∧") && satisfied)
                    continue;
                else if (valueop.Equals("V") && satisfied)
                    break;
                else if (valueop.Equals("V") && !satisfied)
                    continue;
            }

            // With no groups at all, for example when no pair after the first one matched, this is
            // still the initial false.
            return satisfied;
        }
    }
}
