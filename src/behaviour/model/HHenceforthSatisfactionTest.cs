/*
 * Decides whether a tokenised policy condition holds against the recorded interaction history.
 * satisfiedAnalysis walks the history sequence numbers, loads each record for the emulation's
 * source agent, and selects the interactions whose sender, receiver and subject names equal the
 * given agents. For each selected interaction, every token appends a true or false entry to the
 * current segment. "and" and "or" tokens close the segment with their value as its join operator,
 * and the end of the tokens closes it with NOJOIN. All segments from all selected interactions are
 * then folded in order into one boolean, and copySegment supplies a distinct key whenever a
 * segment object is already stored.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;

using PMisuseAn.io;

namespace PMisuseAn.behaviour.model
{
    /// <summary>
    /// For a given actuation, there may be multiple sets of policies.  
    /// Each set will be resolved as a separate Mergible Mis-use Scenario (MMS)
    /// - Add items into a mergible mis-use scenario
    /// while generating the tokenised lists of the policies
    /// </summary>
    public class HHenceforthSatisfactionTest
    {
        /// <summary>
        /// Only interactions whose sequence number is at least intSeqNo are examined. Agent and
        /// attribute names are compared with string.Equals, so matching is ordinal and
        /// case-sensitive.
        /// </summary>
        public static bool satisfiedAnalysis(Agent sendAgent, Agent receiveAgent, 
            Agent subjectAgent, ListDictionary tokenisedContent, Context contextInstance, int intSeqNo)
        {
            // Ordered map from each closed segment to the join operator that followed it; the
            // final fold reads it in insertion order.
            ListDictionary tokenisedIndexCrntValue = new ListDictionary();
            // Segment being built: running serial number mapped to the boolean outcome of one
            // token.
            ListDictionary transitionSequence = new ListDictionary();            
            string cnlOperator = "";
            // Serials only serve as unique keys inside a segment. Every Add is followed by an
            // increment, so a segment never gets a duplicate key, and the starting value has no
            // effect on the result.
            int variableSerial = HistorySerialisationEngine.totalInteractions();

            bool transitionSatisfy = false;

            // Stack<T> enumerates in pop order, so the most recently pushed sequence number is
            // scanned first.
            Stack<int> interactionSeqNos = HistorySerialisationEngine.getStackedInteractionList();
            int intArchiveNo;
            HistoryItem hx;
            int serialNoCount;

            foreach (int interactionSeqNo in interactionSeqNos)//index start from 1; while agent interaction sequence nio in history stream starts from 0, so index=(inter-1)
            {
                intArchiveNo = interactionSeqNo;
                // Numbers below intSeqNo are skipped, so only the given interaction and those with
                // higher numbers are examined.
                if (intArchiveNo < intSeqNo)
                {
                    continue;
                }
                // A load that returns null is retried up to four more times, five attempts in all;
                // a record still missing after that is skipped.
                hx = HistorySerialisationEngine.deSerialiseInteractionHistory(interactionSeqNo, EmulationEnvironmentWindow.sourceAgentName);
                serialNoCount = 0;
                while (hx == null && serialNoCount < 4)
                {
                    hx = HistorySerialisationEngine.deSerialiseInteractionHistory(interactionSeqNo, EmulationEnvironmentWindow.sourceAgentName);
                    serialNoCount++;
                }
                if (hx == null)
                {
                    continue;
                }
                // Each entry maps a list of objects (searched below for Attribute and
                // GroupFunction items) to a map from a sender-to-receiver pair to a
                // subject-to-state-or-transition map. The casts below assume exactly this layout
                // and throw InvalidCastException for any other.
                ListDictionary hax = hx.interactionHistoryItem;

                foreach (DictionaryEntry de in hax)
                {
                    List<Object> agentLists = (List<Object>)de.Key;
                    Dictionary<Dictionary<Agent, Agent>, ListDictionary> hp = (Dictionary<Dictionary<Agent, Agent>, ListDictionary>)de.Value;

                    //mis-use fragment ls
                    State st = null;
                    // These hold the last pair and the last subject entry seen. They are declared
                    // once per history entry, so within one entry they carry over from one inner
                    // map entry to the next.
                    Transition tt = null;
                    Agent pAgent = null;
                    Agent qAgent = null;
                    Agent rAgent = null;

                    foreach (KeyValuePair<Dictionary<Agent, Agent>, ListDictionary> kvp in hp)
                    {
                        Dictionary<Agent, Agent> abpd = kvp.Key;

                        // When the pair map has several entries, only the last one is used.
                        foreach (KeyValuePair<Agent, Agent> bp in abpd)
                        {
                            pAgent = bp.Key;
                            qAgent = bp.Value;
                        }

                        ListDictionary dx = kvp.Value;

                        // rAgent is the interaction's subject. Only one of st and tt is set at a
                        // time; an entry whose value is neither keeps the previous one, and with
                        // several entries the last one decides.
                        foreach (DictionaryEntry dictionaryEntry in dx)
                        {
                            rAgent = (Agent)dictionaryEntry.Key;

                            if (dictionaryEntry.Value is State)
                            {
                                st = (State)dictionaryEntry.Value;
                                tt = null;
                            }
                            else if (dictionaryEntry.Value is Transition)
                            {
                                tt = (Transition)dictionaryEntry.Value;
                                st = null;
                            }
                        }

                        //agent = rf fsm, subjectAgent = M.fsm
                        if (sendAgent.agentName.Equals(pAgent.agentName) && receiveAgent.agentName.Equals(qAgent.agentName)
                            && subjectAgent.agentName.Equals(rAgent.agentName))
                        {
                            {
                                // The parse context is reset for each selected interaction.
                                // attrVarctrl and attrValue hold the kind and value of the last
                                // context-setting token, and operatorOp holds the last comparison
                                // symbol. transitionSequence is not reset here, so entries
                                // continue in the segment object stored at the end of the previous
                                // selected interaction.
                                bool transferCurrStateActiveStatus = false;
                                bool concurrOpStatus = false;

                                string attrValue = "";
                                string attrVarctrl = "";
                                string cnlOpertorPrevious = "";
                                string operatorOp = "";


                                //for each tokenised instance of a mergible MS
                                foreach (DictionaryEntry entry in tokenisedContent)
                                {
                                    // ListDictionary returns its entries in insertion order, which
                                    // is the order in which the tokens are evaluated.
                                    int index = (int)entry.Key;
                                    Dictionary<string, string> tokenMisUseInstance = (Dictionary<string, string>)entry.Value;

                                    foreach (KeyValuePair<string, string> kvpTokenInstance in tokenMisUseInstance)
                                    {
                                        string token = (string)kvpTokenInstance.Key;
                                        string tokenCtrVal = (string)kvpTokenInstance.Value;

                                        // Only functionalAttribute, attribute, number, string and
                                        // groupFunction tokens can add false. Every other
                                        // recognised token adds true, and an unrecognised token
                                        // adds nothing, so neither changes a segment's outcome.
                                        if (token.Equals("functionalAttribute"))
                                        {
                                            //set readings as previous state may be enabled
                                            bool status2 = false;

                                            // True when the recorded state's name equals the token
                                            // value, or for a transition when its endState does; a
                                            // match also makes this the context for a following
                                            // comparison. When neither st nor tt is set, the entry
                                            // is false.
                                            if (st != null)
                                            {
                                                if (st.name.Equals(tokenCtrVal))
                                                {
                                                    transferCurrStateActiveStatus = true;
                                                    transitionSequence.Add(variableSerial, true);
                                                    variableSerial++;
                                                    status2 = true;
                                                    attrValue = tokenCtrVal;
                                                    attrVarctrl = token;
                                                }
                                            }
                                            else if (tt != null)
                                            {
                                                // For a transition, the target state is tested, not
                                                // the start state.
                                                string aaa = tt.endState;
                                                if (aaa.Equals(tokenCtrVal))
                                                {
                                                    transferCurrStateActiveStatus = true;
                                                    status2 = true;
                                                    transitionSequence.Add(variableSerial, true);
                                                    variableSerial++;
                                                    attrValue = tokenCtrVal;
                                                    attrVarctrl = token;
                                                }
                                            }

                                            if (status2 == false)
                                            {
                                                transitionSequence.Add(variableSerial, false);
                                                variableSerial++;
                                            }
                                        }
                                        else if (token.Equals("temporalconstraint"))
                                        {
                                            //cannot evaluate temporal constraint - so mark it as true
                                            transitionSequence.Add(variableSerial, true);
                                            cnlOperator = tokenCtrVal;
                                            variableSerial++;
                                        }
                                        else if (token.Equals("attribute"))
                                        {
                                            // True when any Attribute in the interaction's object
                                            // list has the token's name. On a miss, attrVarctrl
                                            // and attrValue keep their earlier values, so a
                                            // following value token is compared in the earlier
                                            // context.
                                            bool status2 = false;
                                            foreach (Object agentObj in agentLists)
                                            {
                                                Object obj = agentObj;
                                                Attribute attrInAgent = obj as Attribute;

                                                if (attrInAgent != null)
                                                {
                                                    // The first match wins and the loop stops, so only
                                                    // one true is added.
                                                    if (attrInAgent.name.Equals(tokenCtrVal))
                                                    {
                                                        transitionSequence.Add(variableSerial, true);
                                                        variableSerial++;
                                                        status2 = true;
                                                        attrValue = tokenCtrVal;
                                                        attrVarctrl = token;
                                                        break;
                                                    }
                                                }
                                            }

                                            if (status2 == false)
                                            {
                                                transitionSequence.Add(variableSerial, false);
                                                variableSerial++;
                                            }
                                        }
                                        else if (token.Equals("number"))
                                        {
                                            double d;

                                            if (double.TryParse(tokenCtrVal, out d))
                                            {
                                                double aa = Convert.ToDouble(tokenCtrVal);

                                                // Looks for an attribute named attrValue whose
                                                // activeDomain parses as a number and satisfies
                                                // operatorOp against the token. Example: operatorOp
                                                // ">", token "5" and activeDomain "7" give 7 > 5, so
                                                // true is added and the search stops; activeDomain
                                                // "3" or "abc" leads to false.
                                                if (attrVarctrl.Equals("attribute"))
                                                {
                                                    bool status2 = false;
                                                    foreach (Object agentObj in agentLists)
                                                    {
                                                        Object obj = agentObj;
                                                        Attribute attrInAgent = obj as Attribute;

                                                        if (attrInAgent != null)
                                                        {
                                                            // operatorOp holds the value of the last comparison
                                                            // token. The values it is matched against must be
                                                            // exactly "=", "≠", "<" or ">". Any other value
                                                            // gives false.
                                                            if (operatorOp.Equals("="))
                                                            {
                                                                if (attrInAgent.name.Equals(attrValue))
                                                                {
                                                                    if (double.TryParse(attrInAgent.activeDomain, out d))
                                                                    {
                                                                        double vc = Convert.ToDouble(attrInAgent.activeDomain);

                                                                        // Exact double equality: "2.50" and "2.5" match, but
                                                                        // values that differ only by rounding do not.
                                                                        if (vc == aa)
                                                                        {
                                                                            transitionSequence.Add(variableSerial, true);
                                                                            variableSerial++;
                                                                            status2 = true;
                                                                            break;
                                                                        }
                                                                    }
                                                                }
                                                            }
                                                            else if (operatorOp.Equals("≠"))
                                                            {
                                                                if (attrInAgent.name.Equals(attrValue))
                                                                {
                                                                    if (double.TryParse(attrInAgent.activeDomain, out d))
                                                                    {
                                                                        double vc = Convert.ToDouble(attrInAgent.activeDomain);

                                                                        if (vc != aa)
                                                                        {
                                                                            transitionSequence.Add(variableSerial, true);
                                                                            variableSerial++;
                                                                            status2 = true;
                                                                            break;
                                                                        }
                                                                    }
                                                                }
                                                            }
                                                            else if (operatorOp.Equals("<"))
                                                            {
                                                                if (attrInAgent.name.Equals(attrValue))
                                                                {
                                                                    if (double.TryParse(attrInAgent.activeDomain, out d))
                                                                    {
                                                                        double vc = Convert.ToDouble(attrInAgent.activeDomain);

                                                                        if (vc < aa)
                                                                        {
                                                                            transitionSequence.Add(variableSerial, true);
                                                                            variableSerial++;
                                                                            status2 = true;
                                                                            break;
                                                                        }
                                                                    }
                                                                }
                                                            }
                                                            else if (operatorOp.Equals(">"))
                                                            {
                                                                if (attrInAgent.name.Equals(attrValue))
                                                                {
                                                                    if (double.TryParse(attrInAgent.activeDomain, out d))
                                                                    {
                                                                        double vc = Convert.ToDouble(attrInAgent.activeDomain);

                                                                        if (vc > aa)
                                                                        {
                                                                            transitionSequence.Add(variableSerial, true);
                                                                            variableSerial++;
                                                                            status2 = true;
                                                                            break;
                                                                        }
                                                                    }
                                                                }
                                                            }
                                                        }
                                                    }

                                                    // One false is added when no attribute satisfied the
                                                    // comparison, so in attribute context a number token
                                                    // adds exactly one entry.
                                                    if (status2 == false)
                                                    {
                                                        transitionSequence.Add(variableSerial, false);
                                                        variableSerial++;
                                                    }
                                                }
                                            }
                                        }
                                        else if (token.Equals("string"))
                                        {
                                            // A string token is compared against the context set
                                            // by the last context-setting token: an attribute's
                                            // activeDomain, or the recorded receiver, sender or
                                            // subject agent name. Only "=" and "≠" are handled;
                                            // any other operator, or another context such as
                                            // functionalAttribute or groupFunction, adds false.
                                            bool status2 = false;
                                            if (attrVarctrl.Equals("attribute"))
                                            {
                                                foreach (Object agentObj in agentLists)
                                                {
                                                    Object obj = agentObj;
                                                    Attribute attrInAgent = obj as Attribute;
                                                    if (attrInAgent != null)
                                                    {
                                                        // For "≠", true is added as soon as one attribute of
                                                        // that name has a different value, even if another
                                                        // attribute of the same name equals it.
                                                        if (operatorOp.Equals("="))
                                                        {
                                                            if (attrInAgent.name.Equals(attrValue))
                                                            {
                                                                // Plain text equality, so "5.0" differs from "5"
                                                                // here.
                                                                if (attrInAgent.activeDomain.Equals(tokenCtrVal))
                                                                {
                                                                    transitionSequence.Add(variableSerial, true);
                                                                    variableSerial++;
                                                                    status2 = true;
                                                                    break;
                                                                }
                                                            }
                                                        }
                                                        else if (operatorOp.Equals("≠"))
                                                        {
                                                            if (attrInAgent.name.Equals(attrValue))
                                                            {
                                                                if (!attrInAgent.activeDomain.Equals(tokenCtrVal))
                                                                {
                                                                    transitionSequence.Add(variableSerial, true);
                                                                    variableSerial++;
                                                                    status2 = true;
                                                                    break;
                                                                }
                                                            }
                                                        }
                                                    }
                                                }
                                            }//end token with a preceeding "attribute" - if(attrVarctrl.Equals("attribute"))
                                            else if (attrVarctrl.Equals("receiver"))
                                            {
                                                // The receiver token's own value in attrValue is not
                                                // what is compared; the test uses the receiver name
                                                // of the recorded interaction, qAgent. Example: "="
                                                // with token "agentA" is true only when the recorded
                                                // receiver is named agentA.
                                                if (operatorOp.Equals("="))
                                                {
                                                    if (qAgent.agentName.Equals(tokenCtrVal))
                                                    {
                                                        transitionSequence.Add(variableSerial, true);
                                                        variableSerial++;
                                                        status2 = true;
                                                    }
                                                }
                                                else if (operatorOp.Equals("≠"))
                                                {
                                                    if (!qAgent.agentName.Equals(tokenCtrVal))
                                                    {
                                                        transitionSequence.Add(variableSerial, true);
                                                        variableSerial++;
                                                        status2 = true;
                                                    }
                                                }
                                            }//end token with a preceeding "receiver" - else if (attrVarctrl.Equals("receiver"))
                                            else if (attrVarctrl.Equals("sender"))
                                            {
                                                // Same test against the recorded sender, pAgent.
                                                if (operatorOp.Equals("="))
                                                {
                                                    if (pAgent.agentName.Equals(tokenCtrVal))
                                                    {
                                                        transitionSequence.Add(variableSerial, true);
                                                        variableSerial++;
                                                        status2 = true;
                                                    }
                                                }
                                                else if (operatorOp.Equals("≠"))
                                                {
                                                    if (!pAgent.agentName.Equals(tokenCtrVal))
                                                    {
                                                        transitionSequence.Add(variableSerial, true);
                                                        variableSerial++;
                                                        status2 = true;
                                                    }
                                                }
                                            }//end token with a preceeding "sender" - else if (attrVarctrl.Equals("sender"))
                                            else if (attrVarctrl.Equals("subject"))
                                            {
                                                // Same test against the recorded subject, rAgent.
                                                if (operatorOp.Equals("="))
                                                {
                                                    if (rAgent.agentName.Equals(tokenCtrVal))
                                                    {
                                                        transitionSequence.Add(variableSerial, true);
                                                        variableSerial++;
                                                        status2 = true;
                                                    }
                                                }
                                                else if (operatorOp.Equals("≠"))
                                                {
                                                    if (!rAgent.agentName.Equals(tokenCtrVal))
                                                    {
                                                        transitionSequence.Add(variableSerial, true);
                                                        variableSerial++;
                                                        status2 = true;
                                                    }
                                                }
                                            }//end token with a preceeding "subject" - else if (attrVarctrl.Equals("subject"))

                                            if (status2 == false)
                                            {
                                                transitionSequence.Add(variableSerial, false);
                                                variableSerial++;
                                            }
                                        }
                                        else if (token.Equals("and"))
                                        {
                                            // Adds true for the join token itself, then closes the
                                            // segment and records it with the token value, which
                                            // the fold below reads as "∧" or "V"; a new segment
                                            // object starts afterwards. The Contains check is
                                            // needed because ListDictionary.Add throws
                                            // ArgumentException on a duplicate key. ListDictionary
                                            // does not override Equals, so keys match by
                                            // reference, and when the current object is already a
                                            // key a copy is stored instead.
                                            transitionSequence.Add(variableSerial, true);
                                            variableSerial++;
                                            cnlOpertorPrevious = tokenCtrVal;
                                            //special point: first segregation of all token sequences evaluations in to isolated dictionries
                                            tokenisedIndexCrntValue.Add(tokenisedIndexCrntValue.Contains(transitionSequence) ? copySegment(transitionSequence) : transitionSequence, tokenCtrVal);
                                            transitionSequence = new ListDictionary();
                                        }
                                        else if (token.Equals("or"))
                                        {
                                            // Same as for "and": the segment is closed with the
                                            // token value as its join operator.
                                            transitionSequence.Add(variableSerial, true);
                                            variableSerial++;
                                            cnlOpertorPrevious = tokenCtrVal;
                                            //special point: first segregation of all token sequences evaluations in to isolated dictionries
                                            tokenisedIndexCrntValue.Add(tokenisedIndexCrntValue.Contains(transitionSequence) ? copySegment(transitionSequence) : transitionSequence, tokenCtrVal);
                                            transitionSequence = new ListDictionary();
                                        }
                                        else if (token.Equals("sender"))
                                        {
                                            //token value set true - set true if sender is satisfied
                                            transitionSequence.Add(variableSerial, true);
                                            variableSerial++;
                                            // Makes the sender the context for the next string
                                            // token.
                                            attrVarctrl = token;
                                            attrValue = tokenCtrVal;
                                        }
                                        else if (token.Equals("lessthan") || token.Equals("greaterthan") || token.Equals("equals") || token.Equals("notequals"))
                                        {
                                            // Only tokenCtrVal is kept, so the token value must be
                                            // one of the symbols that the value tests check.
                                            transitionSequence.Add(variableSerial, true);
                                            variableSerial++;
                                            operatorOp = tokenCtrVal;
                                        }
                                        else if (token.Equals("receiver"))
                                        {
                                            //true if receiver is satisfied to operationalise
                                            transitionSequence.Add(variableSerial, true);
                                            variableSerial++;
                                            // Makes the receiver the context for the next string
                                            // token.
                                            attrVarctrl = token;
                                            attrValue = tokenCtrVal;
                                        }
                                        else if (token.Equals("subject"))
                                        {
                                            // Makes the subject the context for the next string
                                            // token.
                                            transitionSequence.Add(variableSerial, true);
                                            variableSerial++;
                                            attrVarctrl = token;
                                            attrValue = tokenCtrVal;
                                        }
                                        else if (token.Equals("groupFunction"))
                                        {
                                            // True when the interaction's object list holds a
                                            // GroupFunction whose functionName equals the token
                                            // value. A match also sets the context to
                                            // groupFunction, so a string token right after it adds
                                            // false.
                                            bool status2 = false;
                                            foreach (Object agentObj in agentLists)
                                            {
                                                Object obj = agentObj;
                                                GroupFunction grpf = obj as GroupFunction;

                                                if (grpf != null)
                                                {
                                                    if (grpf.functionName.Equals(tokenCtrVal))
                                                    {
                                                        concurrOpStatus = true;
                                                        transitionSequence.Add(variableSerial, true);
                                                        variableSerial++;
                                                        status2 = true;
                                                        attrVarctrl = token;
                                                        attrValue = tokenCtrVal;
                                                        break;
                                                    }
                                                }
                                            }
                                            if (status2 == false)
                                            {
                                                transitionSequence.Add(variableSerial, false);
                                                variableSerial++;
                                            }
                                        }
                                        else if (token.Equals("openingBracket"))
                                        {
                                            // Brackets and commas are structural only and add
                                            // true.
                                            transitionSequence.Add(variableSerial, true);
                                            variableSerial++;
                                        }
                                        else if (token.Equals("comma"))
                                        {
                                            transitionSequence.Add(variableSerial, true);
                                            variableSerial++;
                                        }
                                        else if (token.Equals("closingBracket"))
                                        {
                                            // Clears the state flag, or the group-function flag
                                            // when the state flag was not set; one closing bracket
                                            // clears at most one flag.
                                            if (transferCurrStateActiveStatus)
                                            {
                                                transferCurrStateActiveStatus = false;
                                            }
                                            else if (concurrOpStatus)
                                            {
                                                concurrOpStatus = false;
                                            }
                                            transitionSequence.Add(variableSerial, true);
                                            variableSerial++;
                                        }
                                        else if (token.Equals("closingsquarebracket"))
                                        {
                                            transitionSequence.Add(variableSerial, true);
                                            variableSerial++;
                                        }
                                        else if (token.Equals("openingsquarebracket"))
                                        {
                                            transitionSequence.Add(variableSerial, true);
                                            variableSerial++;
                                        }
                                    }
                                }

                                // Closes the last segment of this interaction with NOJOIN.
                                // transitionSequence is not replaced here, so the next selected
                                // interaction appends to the object just stored, and the Contains
                                // check then stores a copy.
                                tokenisedIndexCrntValue.Add(tokenisedIndexCrntValue.Contains(transitionSequence) ? copySegment(transitionSequence) : transitionSequence, "NOJOIN");
                            }
                        }
                    }
                }
            }

            // Folds all segments in insertion order across all selected interactions; skipAndChain
            // marks that an earlier false segment before "∧" is still being skipped.
            bool skipAndChain = false;
            foreach (DictionaryEntry ent in tokenisedIndexCrntValue)
            {
                ListDictionary lsDictTests = (ListDictionary)ent.Key;
                string joinOper = (string)ent.Value;
                if (skipAndChain)
                {
                    // A skipped segment keeps the skip going only if its own operator is "∧". The
                    // segment that ends the chain is itself skipped, and transitionSatisfy keeps
                    // its false value.
                    skipAndChain = joinOper.Equals("∧");
                    continue;
                }

                // A segment is true when none of its entries is false, so an empty segment counts
                // as true.
                bool hasFalseEntry = false;

                foreach (DictionaryEntry de in lsDictTests)
                {
                    bool val = (bool)de.Value;
                    if (val == false)
                        hasFalseEntry = true;
                }
                if (!hasFalseEntry)
                {
                    transitionSatisfy = true;
                }
                else
                {
                    transitionSatisfy = false;
                }
                // A false segment before "∧" skips the rest of its "∧" chain, and "V" stops at the
                // first true one. NOJOIN and any other operator value move on. The result is the last segment evaluated, and
                // false when there were no segments.
                if (joinOper.Equals("∧") && transitionSatisfy == false)
                {
                    // Example: segments A false with "∧", B with "∧", C with "V", and D true with
                    // NOJOIN. A starts the skip, B and C are skipped, C's "V" ends the skip, and D
                    // is evaluated, so the result is true. If the list ended at C, the result
                    // would be false.
                    skipAndChain = true;
                }
                else if (joinOper.Equals("∧") && transitionSatisfy == true)
                {
                    continue;
                }
                else if (joinOper.Equals("V") && transitionSatisfy == true)
                {
                    // Stops at the first true segment before "V"; later segments, including those
                    // of other interactions, are not evaluated.
                    break;
                }
                else if (joinOper.Equals("V") && transitionSatisfy == false)
                {
                    continue;
                }
            }
            return transitionSatisfy;
        }

        /// <summary>
        /// Shallow copy with the same keys, values and order; the new object is a distinct key in
        /// tokenisedIndexCrntValue.
        /// </summary>
        private static ListDictionary copySegment(ListDictionary source)
        {
            ListDictionary ls = new ListDictionary();
            foreach (DictionaryEntry dictionaryEntry in source)
            {
                ls.Add(dictionaryEntry.Key, dictionaryEntry.Value);
            }
            return ls;
        }
    }
}
