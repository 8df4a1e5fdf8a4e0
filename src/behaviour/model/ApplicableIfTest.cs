/*
 * Decides whether the "if" part of a policy statement holds for one message between a sender, a
 * receiver and a subject agent, given the context instances in scope. It walks the tokens that
 * PolicyStatementAnalyser has already produced and turns each one into a true or false entry in
 * the current condition group. Each "and" or "or" token closes that group and stores it with its
 * joining value. A second pass then folds the groups from left to right into one result. The
 * "number" and "string" comparison tokens depend on state left by earlier tokens: the subject
 * kind, the subject name and the operator.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PMisuseAn.behaviour.model;
using PMisuseAn.io;
using System.Collections;
using PMisuseAn.util;
using System.Windows.Forms;
using System.Collections.Specialized;

namespace PMisuseAn.behaviour.model
{
    public class ApplicableIfTest
    {

        /// <summary>
        /// statAnalyser.tokenisedIfContent must already be filled, and its entries are read in
        /// their stored order. Each entry maps a part number to pairs of token kind and token text.
        /// An empty token list yields one empty group, which counts as true, so the method returns
        /// true.
        /// </summary>
        public static bool applicableIfAnalysis(Agent sendAgent, Agent receiveAgent, Agent subjectAgent, State message_s, Transition message_t, List<Object> parameterisedContextInstances, PolicyStatementAnalyser statAnalyser, Context contextInstance)
        {

            bool applicable = false;
            bool isAgregateFunction = false;

            // expressionContentType, comparisonSide and compareOperator carry the left side and
            // the operator of a comparison from earlier tokens to the "number" or "string" token
            // that completes it. They are not reset at "and" or "or", so a comparison can use a
            // subject or operator that was set in an earlier group.
            string expressionContentType = "";
            string expressionContentType_prev = "";
            string comparisonSide = "";
            string compareOperator = "";
            // cond_content is the group being built: its keys are counter values and its values
            // are bools. cond_cont maps each finished group, keyed by that instance, to the join
            // that follows it. ListDictionary enumerates in insertion order, and the evaluation
            // loop relies on that.
            ListDictionary cond_content = new ListDictionary();
            ListDictionary cond_cont = new ListDictionary();

            // The counter only gives each entry a distinct key, because ListDictionary.Add throws
            // on a duplicate. Evaluation reads only the values, so the starting value taken from
            // totalInteractions does not change the result.
            int statementCount = HistorySerialisationEngine.totalInteractions();


            foreach (DictionaryEntry totCon in statAnalyser.tokenisedIfContent)
            {
                int currPart = (int)totCon.Key;
                Dictionary<string, string> currPartDets = (Dictionary<string, string>)totCon.Value;

                foreach (KeyValuePair<String, String> content in currPartDets)
                {
                    String theKey = content.Key;
                    String theValue = content.Value;

                    // A functional attribute is true when it names the message state. When there
                    // is no state, it is true when it names the end state of the message
                    // transition. If message_s is set, message_t is never consulted. If both are
                    // null, the entry is false.
                    if (theKey.Equals("functionalAttribute"))
                    {

                        bool functionalAttributeFound = false;

                        if (message_s != null)
                        {
                            if (message_s.name.Equals(theValue))
                            {
                                applicable = true;
                                cond_content.Add(statementCount, true);
                                statementCount++;
                                functionalAttributeFound = true;

                                comparisonSide = theValue;
                                expressionContentType = theKey;
                            }
                        }
                        else if (message_t != null)
                        {
                            string transTarget = message_t.endState;
                            if (transTarget.Equals(theValue))
                            {
                                applicable = true;
                                functionalAttributeFound = true;
                                cond_content.Add(statementCount, true);
                                statementCount++;

                                comparisonSide = theValue;
                                expressionContentType = theKey;
                            }
                        }

                        if (!functionalAttributeFound)
                        {
                            cond_content.Add(statementCount, false);
                            statementCount++;
                        }

                    }
                    else if (theKey.Equals("policyFunction"))
                    {
                        bool attributeFound = false;

                        // A policy function is recorded as true unconditionally and becomes the
                        // comparison subject, without any check against the context instances.
                        applicable = true;
                        cond_content.Add(statementCount, true);
                        statementCount++;
                        attributeFound = true;

                        comparisonSide = theValue;
                        expressionContentType = theKey;

                    }
                    else if (theKey.Equals("attribute"))
                    {
                        bool attributeFound = false;

                        // The token is true when some Attribute among the context instances has
                        // this name, and only the first match counts. comparisonSide and
                        // expressionContentType change only on a match, so an attribute that is
                        // not found leaves the previous subject in place.
                        foreach (object parameterisedContextInstance in parameterisedContextInstances)
                        {
                            object cInstance = parameterisedContextInstance;
                            Attribute attributeInst = cInstance as Attribute;
                            if (attributeInst != null)
                            {
                                if (attributeInst.name.Equals(theValue))
                                {
                                    cond_content.Add(statementCount, true);
                                    statementCount++;
                                    attributeFound = true;

                                    comparisonSide = theValue;
                                    expressionContentType = theKey;

                                    break;
                                }
                            }
                        }
                        if (!attributeFound)
                        {
                            cond_content.Add(statementCount, false);
                            statementCount++;
                        }
                    }
                    else if (theKey.Equals("number"))
                    {
                        Double tmp;
                        // An entry is added only when the token parses as a double and the current
                        // subject kind is "attribute"; otherwise the token adds nothing to the
                        // group. For example, with subject "age", operator ">" and token "18", an
                        // attribute age with activeDomain "21" gives 21 > 18, so the entry is
                        // true. An attribute whose activeDomain is "abc" is skipped.
                        if (Double.TryParse(theValue, out tmp))
                        {

                            Double valParsed = Convert.ToDouble(theValue);

                            if (expressionContentType.Equals("attribute"))
                            {
                                bool attributeFound = false;

                                foreach (object parameterisedContextInstance in parameterisedContextInstances)
                                {
                                    object cInstance = parameterisedContextInstance;
                                    Attribute attributeInst = cInstance as Attribute;
                                    if (attributeInst != null)
                                    {
                                        // The only operators handled are "=", "≠", "<" and ">". Any
                                        // other operator matches nothing and records false.
                                        if (compareOperator.Equals("="))
                                        {
                                            if (attributeInst.name.Equals(comparisonSide))
                                            {
                                                if (Double.TryParse(attributeInst.activeDomain, out tmp))
                                                {
                                                    Double attrValue = Convert.ToDouble(attributeInst.activeDomain);
                                                    if (attrValue == valParsed)
                                                    {
                                                        cond_content.Add(statementCount, true);
                                                        statementCount++;
                                                        attributeFound = true;
                                                        break;
                                                    }
                                                }
                                            }
                                        }
                                        else if (compareOperator.Equals("≠"))
                                        {
                                            // The loop stops at the first hit. With several
                                            // attributes of the same name, any one whose value
                                            // differs makes the "≠" entry true.
                                            if (attributeInst.name.Equals(comparisonSide))
                                            {
                                                if (Double.TryParse(attributeInst.activeDomain, out tmp))
                                                {
                                                    Double attrValue = Convert.ToDouble(attributeInst.activeDomain);
                                                    if (!(attrValue == valParsed))
                                                    {
                                                        cond_content.Add(statementCount, true);
                                                        statementCount++;
                                                        attributeFound = true;
                                                        break;
                                                    }
                                                }
                                            }
                                        }
                                        else if (compareOperator.Equals("<"))
                                        {
                                            if (attributeInst.name.Equals(comparisonSide))
                                            {
                                                if (Double.TryParse(attributeInst.activeDomain, out tmp))
                                                {
                                                    Double attrValue = Convert.ToDouble(attributeInst.activeDomain);
                                                    if (attrValue < valParsed)
                                                    {
                                                        cond_content.Add(statementCount, true);
                                                        statementCount++;
                                                        attributeFound = true;
                                                        break;
                                                    }
                                                }
                                            }
                                        }


                                        else if (compareOperator.Equals(">"))
                                        {
                                            if (attributeInst.name.Equals(comparisonSide))
                                            {
                                                if (Double.TryParse(attributeInst.activeDomain, out tmp))
                                                {
                                                    Double attrValue = Convert.ToDouble(attributeInst.activeDomain);
                                                    if (attrValue > valParsed)
                                                    {
                                                        cond_content.Add(statementCount, true);
                                                        statementCount++;
                                                        attributeFound = true;
                                                        break;
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                                if (!attributeFound)
                                {
                                    cond_content.Add(statementCount, false);
                                    statementCount++;
                                }
                            }
                        }
                    }
                    else if (theKey.Equals("string"))
                    {
                        // Text comparisons support only "=" and "≠", using case-sensitive ordinal
                        // String.Equals. An "attribute" subject compares the named attribute's
                        // activeDomain. A sender, receiver or subject compares that agent's
                        // agentName, and comparisonSide is not used. Any other subject kind, such
                        // as "groupFunction", records false.
                        bool attributeFound = false;

                        if (expressionContentType.Equals("attribute"))
                        {
                            foreach (object parameterisedContextInstance in parameterisedContextInstances)
                            {
                                object cInstance = parameterisedContextInstance;
                                Attribute attributeInst = cInstance as Attribute;
                                if (attributeInst != null)
                                {
                                    if (compareOperator.Equals("="))
                                    {
                                        if (attributeInst.name.Equals(comparisonSide))
                                        {
                                            if (attributeInst.activeDomain.Equals(theValue))
                                            {
                                                cond_content.Add(statementCount, true);
                                                statementCount++;
                                                attributeFound = true;
                                                break;
                                            }
                                        }
                                    }
                                    else if (compareOperator.Equals("≠"))
                                    {
                                        if (attributeInst.name.Equals(comparisonSide))
                                        {
                                            if (!attributeInst.activeDomain.Equals(theValue))
                                            {
                                                cond_content.Add(statementCount, true);
                                                statementCount++;
                                                attributeFound = true;
                                                break;
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        else if (expressionContentType.Equals("receiver"))
                        {

                            // receiveAgent must be non-null here, just as sendAgent and
                            // subjectAgent must be in the branches below, or the call throws
                            // NullReferenceException.
                            if (compareOperator.Equals("="))
                            {
                                if (receiveAgent.agentName.Equals(theValue))
                                {
                                    cond_content.Add(statementCount, true);
                                    statementCount++;
                                    attributeFound = true;
                                }
                            }
                            else if (compareOperator.Equals("≠"))
                            {
                                if (!receiveAgent.agentName.Equals(theValue))
                                {
                                    cond_content.Add(statementCount, true);
                                    statementCount++;
                                    attributeFound = true;
                                }
                            }
                        }
                        else if (expressionContentType.Equals("sender"))
                        {
                            if (compareOperator.Equals("="))
                            {
                                if (sendAgent.agentName.Equals(theValue))
                                {
                                    cond_content.Add(statementCount, true);
                                    statementCount++;
                                    attributeFound = true;
                                }
                            }
                            else if (compareOperator.Equals("≠"))
                            {
                                if (!sendAgent.agentName.Equals(theValue))
                                {
                                    cond_content.Add(statementCount, true);
                                    statementCount++;
                                    attributeFound = true;
                                }
                            }

                        }
                        else if (expressionContentType.Equals("subject"))
                        {
                            if (compareOperator.Equals("="))
                            {
                                if (subjectAgent.agentName.Equals(theValue))
                                {
                                    cond_content.Add(statementCount, true);
                                    statementCount++;
                                    attributeFound = true;
                                }
                            }
                            else if (compareOperator.Equals("≠"))
                            {
                                if (!subjectAgent.agentName.Equals(theValue))
                                {
                                    cond_content.Add(statementCount, true);
                                    statementCount++;
                                    attributeFound = true;
                                }
                            }
                        }
                        if (!attributeFound)
                        {
                            cond_content.Add(statementCount, false);
                            statementCount++;
                        }
                    }
                    else if (theKey.Equals("and"))
                    {

                        //Next set of conditions are 'connected' with an and as opposed to an or
                        cond_content.Add(statementCount, true);
                        // Like other structural tokens, the join token itself is recorded as true,
                        // so it never makes its group false.
                        statementCount++;

                        //Now append this ListDictionary to the CND and close, ready for the next connected ListDictionary of conditions
                        expressionContentType_prev = theValue;
                        // The group instance becomes the key, and the token text becomes the join
                        // value that the evaluation loop reads after this group.
                        cond_cont.Add(cond_content, theValue);
                        cond_content = new System.Collections.Specialized.ListDictionary();
                    }
                    else if (theKey.Equals("or"))
                    {
                        // The evaluation loop recognises only the join values "∧" and "V". With
                        // any other join text, the next evaluated group simply replaces the
                        // result.
                        cond_content.Add(statementCount, true);
                        statementCount++;

                        expressionContentType_prev = theValue;
                        cond_cont.Add(cond_content, theValue);
                        cond_content = new System.Collections.Specialized.ListDictionary();
                    }
                    else if (theKey.Equals("sender"))
                    {
                        // Marks the sender as the subject of the next "string" comparison. The
                        // entry itself is always true.
                        cond_content.Add(statementCount, true);
                        statementCount++;
                        expressionContentType = theKey;
                        comparisonSide = theValue;
                    }
                    else if (theKey.Equals("lessthan")
                            || theKey.Equals("greaterthan")
                            || theKey.Equals("equals")
                            || theKey.Equals("notequals"))
                    {
                        cond_content.Add(statementCount, true);
                        statementCount++;
                        // The stored operator is the token text, not the token kind. Later
                        // comparisons act only when that text is "=", "≠", "<" or ">".
                        compareOperator = theValue;



                    }
                    else if (theKey.Equals("receiver"))
                    {
                        cond_content.Add(statementCount, true);
                        statementCount++;
                        expressionContentType = theKey;
                        comparisonSide = theValue;
                    }
                    else if (theKey.Equals("subject"))
                    {
                        cond_content.Add(statementCount, true);
                        statementCount++;
                        expressionContentType = theKey;
                        comparisonSide = theValue;
                    }
                    else if (theKey.Equals("groupFunction"))
                    {
                        bool attributeFound = false;


                        // The token is true when some GroupFunction instance has this
                        // functionName. A match makes "groupFunction" the subject kind, which
                        // neither comparison branch handles. A following "string" token then
                        // records false, and a following "number" token records nothing.
                        foreach (object parameterisedContextInstance in parameterisedContextInstances)
                        {
                            object cInstance = parameterisedContextInstance;
                            GroupFunction groupFunctionInst = cInstance as GroupFunction;
                            if (groupFunctionInst != null)
                            {
                                if (groupFunctionInst.functionName.Equals(theValue))
                                {
                                    isAgregateFunction = true;
                                    cond_content.Add(statementCount, true);
                                    statementCount++;
                                    attributeFound = true;
                                    expressionContentType = theKey;
                                    comparisonSide = theValue;
                                    break;
                                }
                            }
                        }
                        if (!attributeFound)
                        {
                            cond_content.Add(statementCount, false);
                            statementCount++;
                        }

                    }
                    else if (theKey.Equals("openingBracket"))
                    {
                        // Opening and closing brackets of both kinds and commas are all recorded
                        // as true, so they never change a group's outcome.
                        cond_content.Add(statementCount, true);
                        statementCount++;
                    }
                    else if (theKey.Equals("comma"))
                    {
                        cond_content.Add(statementCount, true);
                        statementCount++;
                    }
                    else if (theKey.Equals("closingBracket"))
                    {
                        if (applicable)
                        {
                            applicable = false;
                        }
                        else if (isAgregateFunction)
                        {
                            isAgregateFunction = false;

                        }
                        cond_content.Add(statementCount, true);
                        statementCount++;

                    }
                    else if (theKey.Equals("closingsquarebracket"))
                    {
                        cond_content.Add(statementCount, true);
                        statementCount++;
                    }
                    else if (theKey.Equals("openingsquarebracket"))
                    {
                        cond_content.Add(statementCount, true);
                        statementCount++;
                    }
                }
            }
            // The final group has no join after it and is stored with "NOJOIN". Keys compare by
            // reference, so adding an instance that is already a key would throw; in that case a
            // copy of its entries is stored instead.
            if (cond_cont.Contains(cond_content)) //finish adding the last ListDictionary to the CND
            {
                ListDictionary dummy = new ListDictionary();
                foreach (DictionaryEntry lasta in cond_content)
                {
                    dummy.Add(lasta.Key, lasta.Value);
                }
                cond_cont.Add(dummy, "NOJOIN");
            }
            else
            {
                cond_cont.Add(cond_content, "NOJOIN");
            }


            // result changes only when a group is evaluated. If a false "∧" group makes every
            // later group skipped, the method returns false.
            bool result = false;
            bool skipAndChain = false;
            // Groups are evaluated from left to right. A false group followed by "∧" makes the
            // rest of its "∧" chain false, and evaluation resumes after the next "V". A true group
            // followed by "V" stops with true. Otherwise, the result is simply whatever the later
            // group gives. For example, F V T gives true, while T ∧ F gives false.
            foreach (DictionaryEntry part in cond_cont)
            {
                ListDictionary cond_subsection = (ListDictionary)part.Key;
                string andor = (string)part.Value;

                // While skipping, a group that ends in "∧" keeps the skip on. The group that ends
                // in "V" is also skipped but turns the skip off, so the group after it is
                // evaluated. For example, in F ∧ T V T, the first group starts the skip, the
                // second is passed over, and the third gives true.
                if (skipAndChain)
                {
                    skipAndChain = andor.Equals("∧");
                    continue;
                }

                bool trueConditionsFound = false;
                bool falseCondirionFound = false;

                // A group is true only if every one of its entries is true, so an empty group is
                // true.
                foreach (DictionaryEntry subsectElem in cond_subsection)
                {
                    bool andorBool = (bool)subsectElem.Value;
                    if (!andorBool)
                    {
                        falseCondirionFound = true;
                    }
                }

                if (!falseCondirionFound)
                {
                    trueConditionsFound = true;
                }
                else
                {
                    trueConditionsFound = false;
                }
                result = trueConditionsFound;

                // A true group that ends in "∧" moves on, and its value is replaced by the next
                // group that is evaluated.
                if (andor.Equals("∧"))
                {
                    if (!result)
                    {
                        skipAndChain = true;
                    }
                }
                else if (andor.Equals("V"))
                {
                    // "NOJOIN" matches neither branch, so the last group's value stands as the
                    // result.
                    if (trueConditionsFound)
                    {
                        break;
                    }
                }


            }
            return result;

        } //End function

    } //End class
}
