/*
 * Decides whether a tokenised constraint held for some earlier recorded interaction among a given
 * sender, receiver and subject. It walks the interaction numbers supplied by
 * HistorySerialisationEngine, loads each history entry, and for every recorded
 * sender/receiver/subject triple that matches the arguments by agent name it turns the tokens into
 * groups of true/false entries, one entry per token, split at each "and" or "or" token. The groups
 * are then scanned in order with their joining operators. The first interaction element whose
 * groups end in success stops the search, and false is returned when none does.
 */
using System;
using System.Collections;
using System.Collections.Specialized;
using PMisuseAn.io;
using System.Collections.Generic;

namespace PMisuseAn.behaviour.model
{
    public class SatisfiedPreviouslyTest
    {
        /// <summary>
        /// tokenisedContent maps an int position to a dictionary of token kind to token text, and
        /// it is read in the ListDictionary's insertion order, so tokens must have been added in
        /// the order they appear in the constraint.
        /// </summary>
        public static Boolean satisfiedAnalysis(Agent sendAgent, Agent receiveAgent, Agent subjectAgent, ListDictionary tokenisedContent, Context contextInstance)
        {
            // The group being built: each key is a number taken from contextCount and each value
            // is a Boolean saying whether that token held for the interaction being checked.
            ListDictionary containingParentheses = new ListDictionary();//eb -> String (ok)
            // Each finished group becomes a key here, with the text of the token that closed it as
            // the value, or NOJOIN for the last group; ListDictionary keeps insertion order, and
            // the evaluation below depends on that order.
            ListDictionary CNFListDictionary = new ListDictionary();//parenthesiseGroup -> conjOrDisjunction
            String outerConjOrDisConstraint = "";

            // Used only as the first key for group entries; it rises by one for every entry and is
            // not reset in this method, so keys stay distinct across groups, pairs and
            // interactions, which ListDictionary.Add requires because it throws on a duplicate
            // key. With 5 stored interactions the first entry gets key 5, the next 6, and so on.
            int contextCount = HistorySerialisationEngine.totalInteractions();
            // Becomes true only through a group evaluation below; if no recorded triple matches
            // the arguments it stays false.
            Boolean success = false;

            // Enumerating a Stack<int> yields the last pushed number first, so the order of
            // history entries checked follows the push order of the returned stack, reversed.
            Stack<int> newStackNumbersList = HistorySerialisationEngine.getStackedInteractionList();

            foreach (int number in newStackNumbersList)
            {
                //deserialise
                HistoryItem linkedlsOfInteraction = HistorySerialisationEngine.deSerialiseInteractionHistory(number, EmulationEnvironmentWindow.sourceAgentName);

                int triedCount = 0;
                // The first read plus up to four retries; an entry still unreadable is skipped.
                while (linkedlsOfInteraction == null && triedCount < 4)
                {
                    linkedlsOfInteraction = HistorySerialisationEngine.deSerialiseInteractionHistory(number, EmulationEnvironmentWindow.sourceAgentName);
                    triedCount++;
                }

                if (linkedlsOfInteraction == null)
                {
                    continue;
                }
                // Each entry of the history item is one recorded element: its key is the list of
                // recorded elements, and its value maps sender-to-receiver dictionaries to a list
                // of subject agents paired with a State or Transition.
                ListDictionary listDictionary = linkedlsOfInteraction.interactionHistoryItem; //list of the list of linked lists
                foreach (DictionaryEntry de in listDictionary)
                {
                    // Only Attribute and GroupFunction items in this list are consulted below;
                    // items of any other type are passed over by the is checks.
                    List<Object> lsOfElements = (List<Object>)de.Key; //contains attributes representing property values of interests
                    Dictionary<Dictionary<Agent, Agent>, ListDictionary> dic = (Dictionary<Dictionary<Agent, Agent>, ListDictionary>)de.Value;

                    // Reset for every recorded element so a state, transition or agent from the
                    // previous element does not carry over.
                    State sState = null;
                    Transition sTransition = null;
                    Agent subjectAc = null;
                    Agent senAg = null;
                    Agent recAg = null;

                    // Every matching sender/receiver/subject pair in this element appends its
                    // groups to CNFListDictionary, so groups from several matching pairs are
                    // scanned together afterwards.
                    foreach (KeyValuePair<Dictionary<Agent, Agent>, ListDictionary> pair in dic)
                    {
                        Dictionary<Agent, Agent> senRecPair = pair.Key;
                        // If this dictionary holds several entries, the last one enumerated
                        // decides the sender and receiver used below.
                        foreach (KeyValuePair<Agent, Agent> pair1 in senRecPair)
                        {
                            senAg = pair1.Key;
                            recAg = pair1.Value;
                        }
                        ListDictionary ld = pair.Value;
                        // Each entry's key becomes the subject, so the last entry wins; setting a
                        // State clears the Transition and the other way round, so at most one of
                        // the two is non-null when the tokens are checked.
                        foreach (DictionaryEntry d in ld)
                        {
                            subjectAc = (Agent)d.Key;
                            if (d.Value is State)
                            {
                                sState = (State)d.Value;
                                sTransition = null;
                            }
                            else if (d.Value is Transition)
                            {
                                sTransition = (Transition)d.Value;
                                sState = null;
                            }
                        }

                        // Agents are matched by name only; the sender, receiver and subject set
                        // just above are read here and in the string comparisons below, so each
                        // recorded pair is expected to carry one sender/receiver entry and at
                        // least one subject entry.
                        if (sendAgent.agentName.Equals(senAg.agentName) && receiveAgent.agentName.Equals(recAg.agentName) && subjectAgent.agentName.Equals(subjectAc.agentName))
                        {
                            // These values live for one matching pair: tokenType and attr_name are
                            // set by the last naming token that matched (attribute,
                            // functionalAttribute, groupFunction) or by any sender, receiver or
                            // subject token, comparator by the last comparison token, and a later
                            // number or string token is judged against them even across "and" and
                            // "or" boundaries.
                            bool insideExternalFunctionPacket = false;
                            bool insideGroupFunctionPacket = false;
                            String attr_name = "";
                            String tokenType = "";
                            String outerOp = "";
                            String comparator = "";
                            // Every token kind handled below appends exactly one entry to the
                            // current group, except a number token, which appends nothing when its
                            // text is not numeric or the last naming token was not a matched
                            // attribute.
                            foreach (DictionaryEntry d in tokenisedContent) //for each proposition within a COLLECTIVE delegation constraint
                            {
                                int key = (int)d.Key;
                                Dictionary<string, string> contentDictionary = (Dictionary<String, string>)d.Value;
                                foreach (KeyValuePair<string, string> kv in contentDictionary)
                                {
                                    String ckey = kv.Key;
                                    String value = kv.Value;

                                    // A functional attribute holds when it names the current
                                    // state, or, when the element recorded a transition, the
                                    // transition's end state; for a transition ending in Idle, a
                                    // token with the text Idle gives a true entry and any other
                                    // text a false one.
                                    if (ckey.Equals("functionalAttribute"))
                                    {
                                        Boolean foundState = false;
                                        if (sState != null)
                                        {
                                            if (sState.name.Equals(value))
                                            {
                                                insideExternalFunctionPacket = true;
                                                containingParentheses.Add(contextCount, true); //to represent whether inside or outwith packets - context count 5.
                                                contextCount++;
                                                foundState = true;
                                                attr_name = value;
                                                tokenType = ckey;
                                            }
                                        }
                                        else if (sTransition != null)
                                        {
                                            // Only the end state of a transition is compared, not
                                            // where it started.
                                            String ss = sTransition.endState;
                                            if (ss.Equals(value))
                                            {
                                                insideExternalFunctionPacket = true;
                                                foundState = true;
                                                containingParentheses.Add(contextCount, true); //to represent whether inside or outwith packets - context count 5.
                                                contextCount++;
                                                attr_name = value;
                                                tokenType = ckey;
                                            }
                                        }

                                        if (!foundState)
                                        {
                                            containingParentheses.Add(contextCount, false); //to represent whether inside or outwith packets - context count 5.
                                            contextCount++;
                                        }
                                    }
                                    else if (ckey.Equals("temporalconstraint"))
                                    {
                                        // A temporal constraint token always gives a true entry;
                                        // its text is kept but plays no part in the result.
                                        containingParentheses.Add(contextCount, true); //to represent whether inside or outwith packets - context count 5.
                                        outerConjOrDisConstraint = value;
                                        contextCount++;
                                    }
                                    else if (ckey.Equals("attribute"))//check it is a data attribute of the sender,reciever or subject 
                                    {
                                        // True when any Attribute in the element list has this
                                        // name, and the first match ends the search; attr_name and
                                        // tokenType change only on a match, so after a miss a
                                        // following number or string token is still judged against
                                        // the earlier name.
                                        Boolean foundAttr = false;
                                        foreach (Object o in lsOfElements) //for each attribute
                                        {
                                            if (o is Attribute)
                                            {
                                                Attribute a = (Attribute)o;
                                                if (a.name.Equals(value))
                                                {
                                                    containingParentheses.Add(contextCount, true); //to represent whether inside or outwith packets - context count 5.
                                                    contextCount++;
                                                    foundAttr = true;
                                                    attr_name = value;
                                                    tokenType = ckey;
                                                    break;
                                                }
                                            }

                                        }
                                        if (!foundAttr)
                                        {
                                            containingParentheses.Add(contextCount, false); //to represent whether inside or outwith packets - context count 5.
                                            contextCount++;
                                        }
                                    }
                                    else if (ckey.Equals("number"))
                                    {
                                        double k;
                                        if (double.TryParse(value, out k))
                                        {
                                            double value2 = Convert.ToDouble(value);
                                            if (tokenType.Equals("attribute"))
                                            {
                                                Boolean foundNumAttr = false;
                                                foreach (Object o in lsOfElements) //for each attribute
                                                {
                                                    if (o is Attribute)
                                                    {
                                                        Attribute a = (Attribute)o;
                                                        // Only "=", "≠", "<" and ">" are recognised,
                                                        // compared as the stored comparator's text; any
                                                        // other comparator leaves foundNumAttr false and
                                                        // gives a false entry. With activeDomain "3", token
                                                        // "5" and comparator "<", 3 < 5 holds and the entry
                                                        // is true.
                                                        if (comparator.Equals("="))
                                                        {
                                                            if (a.name.Equals(attr_name))
                                                            {
                                                                // An attribute whose activeDomain is not numeric is
                                                                // passed over, so if no attribute of that name has a
                                                                // numeric value satisfying the comparison, the entry
                                                                // is false.
                                                                if (double.TryParse(a.activeDomain, out k))
                                                                {
                                                                    double value1 = Convert.ToDouble(a.activeDomain);
                                                                    // The doubles are compared exactly, so the entry is
                                                                    // true only when both texts parse to the same double
                                                                    // value.
                                                                    if (value1 == value2)
                                                                    {
                                                                        containingParentheses.Add(contextCount, true); //to represent whether inside or outwith packets - context count 5.
                                                                        contextCount++;
                                                                        foundNumAttr = true;
                                                                        break;
                                                                    }
                                                                }
                                                            }
                                                        }
                                                        else if (comparator.Equals("≠"))
                                                        {
                                                            if (a.name.Equals(attr_name))
                                                            {
                                                                if (double.TryParse(a.activeDomain, out k))
                                                                {
                                                                    double value1 = Convert.ToDouble(a.activeDomain);
                                                                    if (value1 != value2)
                                                                    {
                                                                        containingParentheses.Add(contextCount, true); //to represent whether inside or outwith packets - context count 5.
                                                                        contextCount++;
                                                                        foundNumAttr = true;
                                                                        break;
                                                                    }
                                                                }
                                                            }
                                                        }
                                                        else if (comparator.Equals("<"))
                                                        {
                                                            if (a.name.Equals(attr_name))
                                                            {
                                                                if (double.TryParse(a.activeDomain, out k))
                                                                {
                                                                    double value1 = Convert.ToDouble(a.activeDomain);
                                                                    if (value1 < value2)
                                                                    {
                                                                        containingParentheses.Add(contextCount, true); //to represent whether inside or outwith packets - context count 5.
                                                                        contextCount++;
                                                                        foundNumAttr = true;
                                                                        break;
                                                                    }
                                                                }
                                                            }
                                                        }
                                                        else if (comparator.Equals(">"))
                                                        {
                                                            if (a.name.Equals(attr_name))
                                                            {
                                                                if (double.TryParse(a.activeDomain, out k))
                                                                {
                                                                    double value1 = Convert.ToDouble(a.activeDomain);
                                                                    if (value1 > value2)
                                                                    {
                                                                        containingParentheses.Add(contextCount, true); //to represent whether inside or outwith packets - context count 5.
                                                                        contextCount++;
                                                                        foundNumAttr = true;
                                                                        break;
                                                                    }
                                                                }
                                                            }
                                                        }
                                                    }
                                                }
                                                // Exactly one entry is added for a numeric token
                                                // whose naming token was an attribute: true for the
                                                // first attribute that satisfies the comparison,
                                                // false otherwise.
                                                if (!foundNumAttr)
                                                {
                                                    containingParentheses.Add(contextCount, false); //to represent whether inside or outwith packets - context count 5.
                                                    contextCount++;
                                                }
                                            }
                                        }
                                    }
                                    else if (ckey.Equals("string"))
                                    {
                                        // A string token is compared against whatever the last
                                        // naming token chose: an attribute's activeDomain, or the
                                        // name of the matched receiver, sender or subject.
                                        Boolean foundStrAttr = false;
                                        // Only "=" and "≠" apply to strings, and String.Equals
                                        // compares ordinally and case-sensitively; a "<" or ">"
                                        // comparator gives a false entry.
                                        if (tokenType.Equals("attribute"))
                                        {
                                            foreach (Object o in lsOfElements) //for each attribute
                                            {
                                                if (o is Attribute)
                                                {
                                                    Attribute a = (Attribute)o;
                                                    if (comparator.Equals("="))
                                                    {
                                                        if (a.name.Equals(attr_name))
                                                        {
                                                            if (a.activeDomain.Equals(value))
                                                            {
                                                                containingParentheses.Add(contextCount, true); //to represent whether inside or outwith packets - context count 5.
                                                                contextCount++;
                                                                foundStrAttr = true;
                                                                break;
                                                            }
                                                        }
                                                    }
                                                    else if (comparator.Equals("≠"))
                                                    {
                                                        if (a.name.Equals(attr_name))
                                                        {
                                                            if (!a.activeDomain.Equals(value))
                                                            {
                                                                containingParentheses.Add(contextCount, true); //to represent whether inside or outwith packets - context count 5.
                                                                contextCount++;
                                                                foundStrAttr = true;
                                                                break;
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                        else if (tokenType.Equals("receiver"))
                                        {
                                            // recAg already matched receiveAgent by name above, so
                                            // "=" is true exactly when the token names the
                                            // receiver passed in; with a receiver named B, token B
                                            // gives true under "=" and false under "≠".
                                            if (comparator.Equals("="))
                                            {
                                                if (recAg.agentName.Equals(value))
                                                {
                                                    containingParentheses.Add(contextCount, true); //to represent whether inside or outwith packets - context count 5.
                                                    contextCount++;
                                                    foundStrAttr = true;
                                                }
                                            }
                                            else if (comparator.Equals("≠"))
                                            {
                                                if (!recAg.agentName.Equals(value))
                                                {
                                                    containingParentheses.Add(contextCount, true); //to represent whether inside or outwith packets - context count 5.
                                                    contextCount++;
                                                    foundStrAttr = true;
                                                }
                                            }
                                        }
                                        else if (tokenType.Equals("sender"))
                                        {
                                            if (comparator.Equals("="))
                                            {
                                                if (senAg.agentName.Equals(value))
                                                {
                                                    containingParentheses.Add(contextCount, true); //to represent whether inside or outwith packets - context count 5.
                                                    contextCount++;
                                                    foundStrAttr = true;
                                                }
                                            }
                                            else if (comparator.Equals("≠"))
                                            {
                                                if (!senAg.agentName.Equals(value))
                                                {
                                                    containingParentheses.Add(contextCount, true); //to represent whether inside or outwith packets - context count 5.
                                                    contextCount++;
                                                    foundStrAttr = true;
                                                }
                                            }
                                        }
                                        else if (tokenType.Equals("subject"))
                                        {
                                            if (comparator.Equals("="))
                                            {
                                                if (subjectAc.agentName.Equals(value))
                                                {
                                                    containingParentheses.Add(contextCount, true); //to represent whether inside or outwith packets - context count 5.
                                                    contextCount++;
                                                    foundStrAttr = true;
                                                }
                                            }
                                            else if (comparator.Equals("≠"))
                                            {
                                                if (!subjectAc.agentName.Equals(value))
                                                {
                                                    containingParentheses.Add(contextCount, true); //to represent whether inside or outwith packets - context count 5.
                                                    contextCount++;
                                                    foundStrAttr = true;
                                                }
                                            }
                                        }
                                        // Any other tokenType, such as functionalAttribute,
                                        // groupFunction or none set yet, also falls through to a
                                        // false entry.
                                        if (!foundStrAttr)
                                        {
                                            containingParentheses.Add(contextCount, false); //to represent whether inside or outwith packets - context count 5.
                                            contextCount++;
                                        }
                                    }

                                    else if (ckey.Equals("and"))
                                    {
                                        // The "and" token gets its own true entry in the group it
                                        // ends; that group is then stored with the token's text as
                                        // its joining operator and a new group begins. The
                                        // evaluation below acts on the texts "∧" and "V", not on
                                        // which token kind stored them.
                                        containingParentheses.Add(contextCount, true); //to represent whether inside or outwith packets - context count 5.
                                        contextCount++;
                                        outerOp = value;
                                        CNFListDictionary.Add(containingParentheses, value); //each collective delegation constraint is split up into a list that shows whether its parentheses were bracketed or not
                                        containingParentheses = new ListDictionary();
                                    }
                                    else if (ckey.Equals("or"))
                                    {
                                        // Works as the "and" branch does; the stored operator is
                                        // the token text, so what the scan does with this group
                                        // depends on that text alone.
                                        containingParentheses.Add(contextCount, true); //to represent whether inside or outwith packets - context count 5.
                                        contextCount++;
                                        outerOp = value;
                                        CNFListDictionary.Add(containingParentheses, value); //each collective delegation constraint is split up into a list that shows whether its parentheses were bracketed or not
                                        containingParentheses = new ListDictionary();

                                    }
                                    else if (ckey.Equals("sender"))
                                    {
                                        // A sender token always gives a true entry and makes a
                                        // following string token compare against the sender's
                                        // name.
                                        containingParentheses.Add(contextCount, true); //to represent whether inside or outwith packets - context count 5.
                                        contextCount++;
                                        tokenType = ckey;
                                        attr_name = value;
                                    }
                                    else if (ckey.Equals("lessthan") || ckey.Equals("greaterthan") || ckey.Equals("equals") || ckey.Equals("notequals"))
                                    {
                                        // Only the token's text is kept as the comparator; which
                                        // of the four kinds carried it makes no difference.
                                        containingParentheses.Add(contextCount, true); //to represent whether inside or outwith packets - context count 5.
                                        contextCount++;
                                        comparator = value;
                                    }
                                    else if (ckey.Equals("receiver"))
                                    {
                                        containingParentheses.Add(contextCount, true); //to represent whether inside or outwith packets - context count 5.
                                        contextCount++;
                                        tokenType = ckey;
                                        attr_name = value;
                                    }
                                    else if (ckey.Equals("subject"))
                                    {
                                        containingParentheses.Add(contextCount, true); //to represent whether inside or outwith packets - context count 5.
                                        contextCount++;
                                        tokenType = ckey;
                                        attr_name = value;
                                    }
                                    else if (ckey.Equals("groupFunction"))
                                    {
                                        // True when any GroupFunction in the element list has this
                                        // functionName; tokenType and attr_name change only on a
                                        // match, and a later string token with tokenType
                                        // groupFunction gives a false entry.
                                        Boolean gFoundState = false;
                                        foreach (Object o in lsOfElements) //for each attribute
                                        {
                                            if (o is GroupFunction)
                                            {
                                                GroupFunction g = (GroupFunction)o;
                                                if (g.functionName.Equals(value))
                                                {
                                                    insideGroupFunctionPacket = true;
                                                    containingParentheses.Add(contextCount, true); //to represent whether inside or outwith packets - context count 5.
                                                    contextCount++;
                                                    gFoundState = true;
                                                    tokenType = ckey;
                                                    attr_name = value;
                                                    break;
                                                }
                                            }
                                        }
                                        if (!gFoundState)
                                        {
                                            containingParentheses.Add(contextCount, false); //to represent whether inside or outwith packets - context count 5.
                                            contextCount++;
                                        }
                                    }
                                    else if (ckey.Equals("openingBracket"))
                                    {
                                        // Bracket and comma tokens always give true entries, so
                                        // they can never make a group fail.
                                        containingParentheses.Add(contextCount, true); //to represent whether inside or outwith packets - context count 5.
                                        contextCount++;
                                    }
                                    else if (ckey.Equals("comma"))
                                    {
                                        containingParentheses.Add(contextCount, true); //to represent whether inside or outwith packets - context count 5.
                                        contextCount++;
                                    }
                                    else if (ckey.Equals("closingBracket"))
                                    {
                                        // The external-function flag is cleared before the
                                        // group-function flag; either way the token adds a true
                                        // entry.
                                        if (insideExternalFunctionPacket)
                                        {
                                            insideExternalFunctionPacket = false;
                                        }
                                        else if (insideGroupFunctionPacket)
                                        {
                                            insideGroupFunctionPacket = false;
                                        }
                                        containingParentheses.Add(contextCount, true); //to represent whether inside or outwith packets - context count 5.
                                        contextCount++;
                                    }
                                    else if (ckey.Equals("closingsquarebracket"))
                                    {
                                        containingParentheses.Add(contextCount, true); //to represent whether inside or outwith packets - context count 5.
                                        contextCount++;
                                    }
                                    else if (ckey.Equals("openingsquarebracket"))
                                    {
                                        containingParentheses.Add(contextCount, true); //to represent whether inside or outwith packets - context count 5.
                                        contextCount++;
                                    }
                                }
                            }
                            // The group still open after the last token, which is empty if the
                            // constraint ended with "and" or "or", is stored with NOJOIN.
                            // ListDictionary matches a ListDictionary key by reference, and adding
                            // the same instance twice would throw, so a copy is stored when this
                            // exact instance is already a key. For "a ∧ b" the result is two
                            // groups: a's entry plus the true "and" entry under "∧", then b's
                            // entry under NOJOIN.
                            if (CNFListDictionary.Contains(containingParentheses))
                            {
                                ListDictionary containingParentheses1 = new ListDictionary();
                                foreach (DictionaryEntry d in containingParentheses)
                                {
                                    containingParentheses1.Add(d.Key, d.Value);
                                }
                                CNFListDictionary.Add(containingParentheses1, "NOJOIN");
                            }
                            else
                            {
                                CNFListDictionary.Add(containingParentheses, "NOJOIN");
                            }
                            // Gives the next matching pair an empty group to fill.
                            containingParentheses = new ListDictionary();
                        }
                    }
                    // Groups are read as AND-chains joined by "V". For "(A ∧ B) V C" stored as A
                    // under "∧", B under "V" and C under NOJOIN: if A fails, B is skipped and C
                    // alone decides; if A and B both hold, the scan stops true at B.
                    bool skipAndChain = false;
                    foreach (DictionaryEntry d in CNFListDictionary)
                    {
                        ListDictionary containingParentheses1 = (ListDictionary)d.Key;
                        String parenthesised = (String)d.Value;
                        // A skipped group's own operator decides whether skipping goes on, so a
                        // failure skips every following group up to and including the first one
                        // not joined by "∧".
                        if (skipAndChain)
                        {
                            skipAndChain = parenthesised.Equals("∧");
                            continue;
                        }

                        // A group succeeds only when every entry is true; an empty group
                        // succeeds.
                        Boolean hasFalseEntry = false;
                        // Every entry is checked without stopping early; the group fails if any
                        // one of them is false.
                        foreach (DictionaryEntry de1 in containingParentheses1)
                        {
                            Boolean actualValue = (Boolean)de1.Value;
                            if (!actualValue)
                            {
                                hasFalseEntry = true;
                            }
                        }

                        // success reflects only the group just evaluated, overwriting any earlier
                        // group's result.
                        if (!hasFalseEntry)
                        {
                            success = true;
                        }
                        else
                        {
                            success = false;
                        }

                        // A failing group joined by ∧ skips the rest of its ∧ chain, and a
                        // succeeding group joined by V stops the scan with success.
                        if (parenthesised.Equals("∧"))
                        {
                            if (!success)
                            {
                                skipAndChain = true;
                            }
                        }
                        else if (parenthesised.Equals("V"))
                        {
                            // A group under NOJOIN neither skips nor stops, so a later group from
                            // another matching pair can still overturn its result.
                            if (success == true)
                            {
                                break;
                            }
                        }
                    }
                    // A success ends the search over history; otherwise the groups and the
                    // current group's entries are cleared so the next interaction starts fresh.
                    if (success == true)
                        break;
                    else
                    { CNFListDictionary = new ListDictionary(); containingParentheses = new ListDictionary(); }
                }
                // Stops walking the history once an element has satisfied the constraint.
                if (success == true)
                    break;
            }
            // False when the stack is empty, no entry could be read, no recorded triple matched,
            // or the groups never ended in success.
            return success;
        }
    }
}
