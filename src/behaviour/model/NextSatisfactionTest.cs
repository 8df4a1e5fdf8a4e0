/*
 * Decides whether a tokenised guard expression holds for one message between agents. Tokens are
 * read in order, and each adds a true or false entry to the current group. Operand tokens are
 * checked against the message's state or transition, the given Attribute and GroupFunction
 * instances, or the sender, receiver and subject names, while operator, role and bracket tokens
 * add true. An "and" or "or" token closes the group and records its joining operator, and the
 * groups are then combined left to right into one boolean. Comparisons depend on state carried
 * between tokens: the last attribute or agent role named and the last comparison symbol seen.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;

namespace PMisuseAn.behaviour.model
{

    class NextSatisfactionTest
    {
        /// <summary>
        /// tokenisedContent maps an int ID to a dictionary from syntax type to token text, and the
        /// entries are read in enumeration order, so the guard's token order must be kept there.
        /// parameterisedContextInstances may mix types: only Attribute and GroupFunction items are
        /// examined and others are passed over. The result is true when the group where combination
        /// stops has no false entry. An empty tokenisedContent leaves one empty group and so
        /// returns true.
        /// </summary>
        public static bool nextSatisfactionAnalysis(Agent sendAgent, Agent receiveAgent, Agent subjectAgent, 
            State message_s, Transition message_t,
            List<Object> parameterisedContextInstances, ListDictionary tokenisedContent, Context contextInstance)
        {

            

            // Set when a functionalAttribute or groupFunction operand matches, and cleared again
            // at a closingBracket token.
            bool nextHolds = false;
            bool groupFunctHolds = false;

            // These carry context from one token to a later one. tokenKey and tokenValue hold the
            // last role or attribute named, set by attribute, sender, receiver, subject and
            // groupFunction tokens. comparisonOperator holds the text of the last comparison
            // token, which the number and string branches test against "=", "≠", "<" and ">".
            string tokenValue = "";
            string tokenKey = "";
            string previousOperator = "";
            string comparisonOperator = "";

            // lists used to record predicate boolean encsapsulation 
            ListDictionary contextInstances = new ListDictionary();
            // Maps each closed group to the text of the operator that follows it, in insertion
            // order; the ListDictionary object itself is the key. The final group gets "NOJOIN".
            ListDictionary listDs = new ListDictionary();

            // Seed for the entry keys. Each entry takes the current rCount and rCount then rises
            // by one, so keys never repeat within a call; ListDictionary.Add needs this because it
            // throws ArgumentException on a duplicate key. The start value is the file count that
            // HistorySerialisationEngine.totalInteractions() returns for its last used source
            // agent.
            int rCount = PMisuseAn.io.HistorySerialisationEngine.totalInteractions();


            // iterate though the guard using syntax tags recorded in the dictionary structure
            foreach (DictionaryEntry dEntry in tokenisedContent)
            {
                int objID = (int)dEntry.Key;
                Dictionary<string, string> objSyntaxTags = (Dictionary<string, string>)dEntry.Value;

                foreach (KeyValuePair<string, string> kv in objSyntaxTags)
                {
                    string syntaxType = kv.Key;
                    string objString = kv.Value;


                    // Next-state operand: true when the message is a state with this name or, if
                    // no state is given, a transition whose endState is this name. When a state is
                    // given the transition is not consulted, and when neither is given the entry
                    // is false.
                    if (syntaxType.Equals("functionalAttribute"))
                    {

                        bool found = false;
                        if (message_s != null)
                        {
                            if (message_s.name.Equals(objString))
                            {
                                nextHolds = true;
                                contextInstances.Add(rCount, true);
                                 ++rCount;
                                found = true;
                                tokenValue = objString;
                                tokenKey = syntaxType;
                            }
                        }
                        else if (message_t != null)
                        {
                            string endState = message_t.endState;
                            if (endState.Equals(objString))
                            {
                                nextHolds = true;
                                found = true;
                                contextInstances.Add(rCount, true);
                                ++rCount;
                                tokenValue = objString;
                                tokenKey = syntaxType;
                            }
                        }

                        if (!found)
                        {
                            contextInstances.Add(rCount, false);
                            ++rCount;
                        }

                    }
                    else if (syntaxType.Equals("attribute"))
                    {
                        bool found = false;


                        // Attribute operand: true when any Attribute instance has this name. Only
                        // a match updates tokenKey and tokenValue, so after a miss a following
                        // number or string is compared under whatever role was recorded before.
                        foreach (Object elem in parameterisedContextInstances)
                        {
                            Object obj = elem;

                            Attribute att = obj as Attribute;

                            if (att != null)
                            {

                                // deal with the attributes
                                if (att.name.Equals(objString))
                                {
                                    contextInstances.Add(rCount, true);
                                    ++rCount;
                                    found = true;
                                    tokenValue = objString;
                                    tokenKey = syntaxType;
                                    break;
                                }
                            }
                        }


                        if (!found)
                        {
                            contextInstances.Add(rCount, false);
                            ++rCount;
                        }


                    }
                    else if (syntaxType.Equals("number"))
                    {
                        // Number operand: adds an entry only when the text parses as a double and
                        // the last recorded role is an attribute. Otherwise this token adds
                        // nothing to the group.
                        double converted;
                        if (Double.TryParse(objString, out converted))
                        {
                            double value = Convert.ToDouble(objString);

                            // The attribute named by tokenValue is on the left side. With "<",
                            // activeDomain "17" and the number 18, 17 < 18 gives true. An
                            // attribute whose activeDomain does not parse as a double cannot
                            // match.
                            if (tokenKey.Equals("attribute"))
                            {
                                bool found = false;

                                foreach (Object elem in parameterisedContextInstances)
                                {
                                    Object obj = elem;

                                    Attribute att = obj as Attribute;
                                    if (att != null)
                                    {
                                        // deal with the attributes
                                        if (comparisonOperator.Equals("="))
                                        {
                                            if (att.name.Equals(tokenValue))
                                            {
                                                if (Double.TryParse(att.activeDomain, out converted))
                                                {
                                                    double attrValue = Convert.ToDouble(att.activeDomain);
                                                    if (attrValue == value)
                                                    {
                                                        contextInstances.Add(rCount, true);
                                                        ++rCount;
                                                        found = true;
                                                        break;
                                                    }

                                                }
                                            }
                                        }
                                        else if (comparisonOperator.Equals("≠"))
                                        {
                                            if (att.name.Equals(tokenValue))
                                            {
                                                if (Double.TryParse(att.activeDomain, out converted))
                                                {
                                                    double attrValue = Convert.ToDouble(att.activeDomain);
                                                    if (attrValue != value)
                                                    {
                                                        contextInstances.Add(rCount, true);
                                                        ++rCount;
                                                        found = true;
                                                        break;
                                                    }

                                                }
                                            }
                                        }
                                        else if (comparisonOperator.Equals("<"))
                                        {
                                            if (att.name.Equals(tokenValue))
                                            {
                                                if (Double.TryParse(att.activeDomain, out converted))
                                                {
                                                    double attrValue = Convert.ToDouble(att.activeDomain);
                                                    if (attrValue < value)
                                                    {
                                                        contextInstances.Add(rCount, true);
                                                        ++rCount;
                                                        found = true;
                                                        break;
                                                    }

                                                }
                                            }
                                        }
                                        else if (comparisonOperator.Equals(">"))
                                        {
                                            if (att.name.Equals(tokenValue))
                                            {
                                                if (Double.TryParse(att.activeDomain, out converted))
                                                {
                                                    double attrValue = Convert.ToDouble(att.activeDomain);
                                                    if (attrValue > value)
                                                    {
                                                        contextInstances.Add(rCount, true);
                                                        ++rCount;
                                                        found = true;
                                                        break;
                                                    }

                                                }
                                            }
                                        }
                                    }
                                }

                                // Each number token that reaches this point adds exactly one
                                // entry. It is false when no attribute with that name satisfies
                                // the comparison, including when comparisonOperator is empty or is
                                // any symbol other than the four tested.
                                if (!found)
                                {
                                    contextInstances.Add(rCount, false);
                                    ++rCount;
                                }
                            }

                        }
                    }
                    else if (syntaxType.Equals("string"))
                    {
                        // String operand: adds one entry in every case, true only when the
                        // comparison under the recorded role holds. Roles other than attribute,
                        // receiver, sender and subject, and operators other than "=" and "≠", give
                        // false.
                        bool found = false;

                        // Compares the activeDomain text of the attribute named tokenValue with
                        // the token, exactly and case-sensitively.
                        if (tokenKey.Equals("attribute"))
                        {

                            foreach (Object elem in parameterisedContextInstances)
                            {
                                Object obj = elem;

                                Attribute att = obj as Attribute;
                                if (att != null)
                                {
                                    // deal with the attributes
                                    if (comparisonOperator.Equals("="))
                                    {
                                        if (att.name.Equals(tokenValue))
                                        {
                                            if (att.activeDomain.Equals(objString))
                                            {
                                                contextInstances.Add(rCount, true);
                                                ++rCount;
                                                found = true;
                                                break;
                                            }
                                        }
                                    }
                                    else if (comparisonOperator.Equals("≠"))
                                    {
                                        if (att.name.Equals(tokenValue))
                                        {
                                            if (!att.activeDomain.Equals(objString))
                                            {
                                                contextInstances.Add(rCount, true);
                                                ++rCount;
                                                found = true;
                                                break;
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        else if (tokenKey.Equals("receiver"))
                        {

                            // For agent roles the token is compared with the agentName of the
                            // agent passed for that role, not with tokenValue. That agent argument
                            // must be non-null when such a comparison is reached.
                            if (comparisonOperator.Equals("="))
                            {
                                if (receiveAgent.agentName.Equals(objString))
                                {
                                    contextInstances.Add(rCount, true);
                                    ++rCount;
                                    found = true;
                                }
                            }
                            else if (comparisonOperator.Equals("≠"))
                            {
                                if (!receiveAgent.agentName.Equals(objString))
                                {
                                    contextInstances.Add(rCount, true);
                                    ++rCount;
                                    found = true;
                                }
                            }
                        }
                        else if (tokenKey.Equals("sender"))
                        {
                            if (comparisonOperator.Equals("="))
                            {
                                if (sendAgent.agentName.Equals(objString))
                                {
                                    contextInstances.Add(rCount, true);
                                    ++rCount;
                                    found = true;
                                }
                            }
                            else if (comparisonOperator.Equals("≠"))
                            {
                                if (!sendAgent.agentName.Equals(objString))
                                {
                                    contextInstances.Add(rCount, true);
                                    ++rCount;
                                    found = true;
                                }
                            }
                        }
                        else if (tokenKey.Equals("subject"))
                        {
                            if (comparisonOperator.Equals("="))
                            {
                                if (subjectAgent.agentName.Equals(objString))
                                {
                                    contextInstances.Add(rCount, true);
                                    ++rCount;
                                    found = true;
                                }
                            }
                            else if (comparisonOperator.Equals("≠"))
                            {
                                if (!subjectAgent.agentName.Equals(objString))
                                {
                                    contextInstances.Add(rCount, true);
                                    ++rCount;
                                    found = true;
                                }
                            }
                        }

                        if (!found)
                        {
                            contextInstances.Add(rCount, false);
                            ++rCount;
                        }

                    }
                    else if (syntaxType.Equals("and"))
                    {
                        // The operator token itself adds true, so it never fails its group. The
                        // group is then stored with the operator text as its joining operator and
                        // a fresh group starts. The evaluation below recognises only "∧" and "V"
                        // as operator text.
                        contextInstances.Add(rCount, true);
                        ++rCount;
                        previousOperator = objString;
                        listDs.Add(contextInstances, objString);
                        contextInstances = new ListDictionary();
                    }
                    else if (syntaxType.Equals("or"))
                    {
                        contextInstances.Add(rCount, true);
                        ++rCount; 
                        previousOperator = objString;
                        listDs.Add(contextInstances, objString);
                        contextInstances = new ListDictionary();
                    }
                    else if (syntaxType.Equals("sender"))
                    {
                        // Role tokens add true and record the role, so that a later string token
                        // is compared with the sender's name.
                        contextInstances.Add(rCount, true);
                        ++rCount;
                        tokenKey = syntaxType;
                        tokenValue = objString;
                    }
                    else if (syntaxType.Equals("lessthan") || syntaxType.Equals("greaterthan") || syntaxType.Equals("equals") || syntaxType.Equals("notequals"))
                    {
                        // Comparison tokens are matched by syntax type but stored by their text.
                        // That text must be "=", "≠", "<" or ">" for a later number or string
                        // comparison to succeed.
                        contextInstances.Add(rCount, true);
                        ++rCount;
                        comparisonOperator = objString;
                    }
                    else if (syntaxType.Equals("receiver"))
                    {
                        contextInstances.Add(rCount, true);
                        ++rCount;
                        tokenKey = syntaxType;
                        tokenValue = objString;
                    }
                    else if (syntaxType.Equals("subject"))
                    {
                        contextInstances.Add(rCount, true);
                        ++rCount;
                        tokenKey = syntaxType;
                        tokenValue = objString;
                    }
                    else if (syntaxType.Equals("groupFunction"))
                    {
                        // Group function operand: true when any GroupFunction instance has this
                        // functionName; on a match it becomes the recorded role.
                        bool found = false;
                        foreach (Object elem in parameterisedContextInstances)
                        {
                            Object obj = elem;

                            GroupFunction groupFunct = obj as GroupFunction;
                            if (groupFunct != null)
                            {

                                // deal with the attributes
                                if (groupFunct.functionName.Equals(objString))
                                {
                                    groupFunctHolds = true;
                                    contextInstances.Add(rCount, true);
                                    ++rCount;
                                    found = true;
                                    tokenKey = syntaxType;
                                    tokenValue = objString;
                                    break;
                                }

                            }
                        }

                        if(!found)
                        {
                            contextInstances.Add(rCount, false);
                            ++rCount;
                        }
                    }
                    else if (syntaxType.Equals("openingBracket"))
                    {
                        // Brackets and commas only add true, so they never fail a group; bracketed
                        // parts are not evaluated as separate groups.
                        contextInstances.Add(rCount, true);
                        ++rCount;
                    }
                    else if (syntaxType.Equals("comma"))
                    {
                        contextInstances.Add(rCount, true);
                        ++rCount;
                    }
                    else if (syntaxType.Equals("closingBracket"))
                    {
                        // Clears nextHolds if it is set and otherwise groupFunctHolds, so nested
                        // brackets unwind one flag at a time, next-state first.
                        if (nextHolds)
                            nextHolds = false;
                        else if (groupFunctHolds)
                            groupFunctHolds = false;

                        contextInstances.Add(rCount, true);
                        ++rCount;
                    }
                    else if (syntaxType.Equals("closingsquarebracket"))
                    {
                        contextInstances.Add(rCount, true);
                        ++rCount;
                    }
                    else if (syntaxType.Equals("openingsquarebracket"))
                    {
                        contextInstances.Add(rCount, true);
                        ++rCount;
                    }
                }
            }

            // Stores the last group with "NOJOIN". Adding an object that is already a key would
            // throw ArgumentException, so in that case a copy with the same entries is stored
            // instead.
            if (listDs.Contains(contextInstances))
            {
                ListDictionary ld = new ListDictionary();
                foreach (DictionaryEntry de in contextInstances)
                {
                    ld.Add(de.Key, de.Value);
                }

                listDs.Add(ld, "NOJOIN");
            }
            else
                listDs.Add(contextInstances, "NOJOIN");


            // Groups are evaluated left to right, "∧" binding before "V", and the result is whether
            // the group where evaluation stops is fulfilled. With groups A(∧) B(V) C: A false gives
            // C's result; A true and B true gives true; A true and B false gives C's result.
            bool singleContextFulfilled = false;

            bool skipAndChain = false;
            // listDs enumerates in insertion order. For example, "sender = alice ∧ age > 18" gives
            // group one [true, true, name check, true] joined by "∧" and group two [attribute
            // found, true, activeDomain > 18] with "NOJOIN". If the sender is alice and
            // activeDomain is "20", both groups are fully true and the result is true.
            foreach (DictionaryEntry de in listDs)
            {

                ListDictionary ldebug = (ListDictionary)de.Key;
                string operatr = (string)de.Value;
                // A skipped group is not checked, and its own operator decides whether skipping
                // goes on. A run of "∧" groups after a failure is passed over, and skipping ends
                // after the first group joined by anything else. If every remaining group is
                // skipped, the result stays false from the failed group: A(∧) B(NOJOIN) with A
                // false returns false.
                if (skipAndChain)
                {
                    skipAndChain = operatr.Equals("∧");
                    continue;
                }

                // A group is fulfilled only when all its entries are true.
                bool hasFalseEntry = false;
                // A group with no entries has no false entry and so counts as fulfilled.
                foreach (DictionaryEntry deDebug in ldebug)
                {
                    bool deDebugInside = (bool)deDebug.Value;
                    if (!deDebugInside)
                        hasFalseEntry = true;

                }

                if (!hasFalseEntry)
                    singleContextFulfilled = true;
                else
                    singleContextFulfilled = false;

                // A failing "∧" group skips the rest of its "∧" chain and a fulfilled "V" group
                // ends with true. Otherwise the next group decides.
                if (operatr.Equals("∧") && !singleContextFulfilled)
                {
                    skipAndChain = true;
                }
                else if (operatr.Equals("V") && singleContextFulfilled)
                {
                    break;
                }
            }

            // This is the value of the last group evaluated, or of the failing "∧" group when all
            // later groups were skipped. A failing "V" group or a "NOJOIN" group hands over to the
            // next group if there is one.
            return singleContextFulfilled;
        }

    }
}
