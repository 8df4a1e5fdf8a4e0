/*
 * Decides whether an aggregation statement is satisfied by the stored interaction history and
 * records each verdict in processedAggregationStatements. satisfiedAnalysis has
 * extractAttributeAndJoinsFromStatement turn the tokenised "then" content into groups of
 * attribute/joiner pairs, each group tagged "and" or "or". For each attribute,
 * checkAttributePolicySatisfaction scores the tokenised content against history items about the
 * subject agent that involve that attribute, yielding one boolean per item. Those booleans are
 * folded by the attribute's union or intersection joiner, and the group results by "and"/"or".
 * Attributes carrying their own aggregation statements are analysed recursively, each adding its
 * own record.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using System.Collections.Specialized;
using PMisuseAn.io;
using PMisuseAn.util;

namespace PMisuseAn.behaviour.model
{
    /// <summary>
    /// Holds no state besides the public record below, which grows with each call and is never
    /// cleared by this class.
    /// </summary>
    class PreviouslyAggregationSatisfactionTest
    {
         /// <summary>
         /// Each satisfiedAnalysis call that completes, recursive ones included, adds one entry:
         /// the key maps the permutation's group records to the statement text, and the value is
         /// the final verdict. Keys are new Dictionary objects compared by reference, so repeated
         /// analyses of the same statement do not collide.
         /// </summary>
         public Dictionary<Dictionary<Dictionary<Dictionary<Dictionary<Attribute, Dictionary<Dictionary<Dictionary<Agent, Agent>, ListDictionary>, bool>>, string>, string>, string>, bool> processedAggregationStatements =
                    new Dictionary<Dictionary<Dictionary<Dictionary<Dictionary<Attribute, Dictionary<Dictionary<Dictionary<Agent, Agent>, ListDictionary>, bool>>, string>, string>, string>, bool>();

        /// <summary>
        /// The verdict is not returned but added to processedAggregationStatements.
        /// tokenisedAggregationThenContent supplies the attribute groups to test, while
        /// tokenisedContent is what every attribute is scored against; it is passed unchanged into
        /// the recursive calls.
        /// </summary>
        public void satisfiedAnalysis(Agent sendAgent, Agent receiveAgent, Agent subjectAgent, ListDictionary tokenisedAggregationThenContent, ListDictionary tokenisedContent, String aggregationStatement, Context contextInstance)
        {
           
            // Holds a single entry: the key lists attributes seen before an entails token, and the
            // value maps each attribute group to its "and"/"or" joiner.
            ListDictionary listdict = extractAttributeAndJoinsFromStatement(tokenisedAggregationThenContent, contextInstance);
            Dictionary<Dictionary<Dictionary<Dictionary<Attribute, Dictionary<Dictionary<Dictionary<Agent, Agent>, ListDictionary>, bool>>, string>, string>, string> satisifedStatement =
               new Dictionary<Dictionary<Dictionary<Dictionary<Attribute, Dictionary<Dictionary<Dictionary<Agent, Agent>, ListDictionary>, bool>>, string>, string>, string>();
                
            // val carries the verdict recorded at the end and stays false when there is no group,
            // for example when the content has no entails token. break_ carries an early verdict
            // out of the nested loops.
            bool val = false;
            bool break_ = false;
            foreach (DictionaryEntry permutationEntry in listdict)
            {
              
                ListDictionary statementPermutationAttributes = (ListDictionary)permutationEntry.Key;
                ListDictionary statementPermutationJoins = (ListDictionary)permutationEntry.Value;
                // Collects, for this permutation, each group's attribute records together with
                // that group's "and"/"or" joiner.
                Dictionary<Dictionary<Dictionary<Attribute, Dictionary<Dictionary<Dictionary<Agent, Agent>, ListDictionary>, bool>>, string>, string> statementPermutationDBs =
                        new Dictionary<Dictionary<Dictionary<Attribute, Dictionary<Dictionary<Dictionary<Agent, Agent>, ListDictionary>, bool>>, string>, string>();
                foreach (DictionaryEntry permJoinEntry in statementPermutationJoins)
                {
                    // statementPermJoins is one group: its entries are keyed by a counter, and
                    // each holds one attribute-name/joiner pair.
                    ListDictionary statementPermJoins = (ListDictionary)permJoinEntry.Key;
                    string statementPermJoin = (string)permJoinEntry.Value;
                    Dictionary<Dictionary<Attribute, Dictionary<Dictionary<Dictionary<Agent, Agent>, ListDictionary>, bool>>, string> permJoinDBs =
                        new Dictionary<Dictionary<Attribute, Dictionary<Dictionary<Dictionary<Agent, Agent>, ListDictionary>, bool>>, string>();
                    foreach (DictionaryEntry joinEntry in statementPermJoins)
                    {
                        bool joinOutcome = false;
                        // Stays null until the inner loop reads an attribute, and afterwards holds
                        // only the outcomes of the last attribute read, which the short-circuit
                        // check below tests.
                        Dictionary<Dictionary<Dictionary<Agent, Agent>, ListDictionary>, bool> attributeconstraintOutcomes = null;
                        String op = null;
                        String operand = null;
                        ListDictionary joinAttributes = (ListDictionary)joinEntry.Value;
                        foreach (DictionaryEntry operationattributeEntry in joinAttributes)
                        {
                           
                            // In each pair the key is the attribute name and the value is the kind
                            // of token that followed it: "union", "intersection" or ")".
                            op = (String)operationattributeEntry.Key;
                            operand = (String)operationattributeEntry.Value;
                            // Looks the attribute up by name for MainWindow.clusterName. Its name
                            // drives the inclusion check in checkAttributePolicySatisfaction, and
                            // its aggregation_statements drive the recursion below.
                            Attribute attribute = MisUseAnObjectsDB.loadAttributeFull(op, MainWindow.clusterName);
                            // One boolean per scored history item, keyed by that item's
                            // sender/receiver map.
                            attributeconstraintOutcomes = checkAttributePolicySatisfaction(sendAgent, receiveAgent, subjectAgent, tokenisedAggregationThenContent,tokenisedContent, attribute, contextInstance);
                            Dictionary<Attribute, Dictionary<Dictionary<Dictionary<Agent, Agent>, ListDictionary>, bool>> attributeConstraintDB = new Dictionary<Attribute, Dictionary<Dictionary<Dictionary<Agent, Agent>, ListDictionary>, bool>>();
                            attributeConstraintDB.Add(attribute, attributeconstraintOutcomes);
                            // attributeConstraintDB is a new object each time, so using it as a
                            // key cannot clash, even when the same attribute appears twice in a
                            // group.
                            permJoinDBs.Add(attributeConstraintDB, operand);
                            List<string> conclusionAggregationStatements = attribute.aggregation_statements;
                            // Each aggregation statement carried by the attribute is tokenised by
                            // PolicyStatementAnalyser and analysed recursively with the same
                            // agents and content. The nested verdicts are stored in
                            // processedAggregationStatements only and do not change val here.
                            if (conclusionAggregationStatements.Count > 0)
                            {
                                foreach (string conclusionPremiseStatement in conclusionAggregationStatements)
                                {

                                    PolicyStatementAnalyser subStatementAnalysis = new PolicyStatementAnalyser();
                                    // Fills tokenisedThenContent, which becomes the nested call's
                                    // source of groups.
                                    subStatementAnalysis.ifThenUnlessContentTokenisation(conclusionPremiseStatement);

                                    satisfiedAnalysis(sendAgent, receiveAgent, subjectAgent, subStatementAnalysis.tokenisedThenContent, tokenisedContent, conclusionPremiseStatement, contextInstance);
                                }
                            }
                        }
                        // Stops scoring the group once its joiner has decided it: under "union"
                        // any true outcome settles it, and under "intersection" any false one. A
                        // ")" joiner never stops early. Attributes after the break are neither
                        // scored nor recorded in permJoinDBs.
                        foreach (KeyValuePair<Dictionary<Dictionary<Agent, Agent>, ListDictionary>, bool> entry in attributeconstraintOutcomes)
                        {
                                KeyValuePair<Dictionary<Dictionary<Agent, Agent>, ListDictionary>, bool> permEntry = entry;
                                Boolean permSatisfaction = permEntry.Value;
                                if (permSatisfaction && operand.Equals("union")){
                                    joinOutcome = true; break;
                                }else if (!permSatisfaction && operand.Equals("intersection")){
                                    joinOutcome = true; break;
                                }
                            
                        }
                        // Ends the group loop, since the break above only left the outcome loop.
                        if (joinOutcome){
                            break;
                        }

                    }
                    // Records the group, possibly cut short, with its "and"/"or" joiner before the
                    // verdict is folded again.
                    statementPermutationDBs.Add(permJoinDBs, statementPermJoin);
                    // Folds every group recorded so far for this permutation, so adding a group
                    // triggers a fresh fold over the earlier ones as well.
                    foreach (KeyValuePair<Dictionary<Dictionary<Attribute, Dictionary<Dictionary<Dictionary<Agent, Agent>, ListDictionary>, bool>>, string>, string> outcomes in statementPermutationDBs)
                    {
                        Dictionary<Dictionary<Attribute, Dictionary<Dictionary<Dictionary<Agent, Agent>, ListDictionary>, bool>>, string> permDB = outcomes.Key;
                        string perm = outcomes.Value;
                        // Declared once per group record, not per attribute. The value left by the
                        // record's last attribute, or by an earlier one when the last has no
                        // outcomes, is what the "and"/"or" test below reads.
                        bool membershipOutcome = false;

                        foreach (KeyValuePair<Dictionary<Attribute, Dictionary<Dictionary<Dictionary<Agent, Agent>, ListDictionary>, bool>>, string> outcome in permDB)
                        {
                            Dictionary<Attribute, Dictionary<Dictionary<Dictionary<Agent, Agent>, ListDictionary>, bool>> dep = outcome.Key;
                           
                            string join = outcome.Value;

                            foreach (KeyValuePair<Attribute, Dictionary<Dictionary<Dictionary<Agent, Agent>, ListDictionary>, bool>> att_dat in dep)
                            {
                                Attribute a = att_dat.Key;
                                Dictionary<Dictionary<Dictionary<Agent, Agent>, ListDictionary>, bool> det = att_dat.Value;
                                // count tells the first outcome apart from later ones, and left
                                // keeps the joiner seen at the previous outcome.
                                int count = 0;
                                string left = "";
                                // Net effect per attribute: under "union" the result is true once
                                // any outcome is true, otherwise false; under "intersection" it is
                                // false at the first false outcome, otherwise true; under ")" it
                                // is the last outcome. For outcomes [false, true], "union" gives
                                // false at count 0, then true and a break at count 1, while
                                // "intersection" breaks at count 0 with false.
                                foreach (KeyValuePair<Dictionary<Dictionary<Agent, Agent>, ListDictionary>, bool> x_dat in det)
                                {

                                    KeyValuePair<Dictionary<Dictionary<Agent, Agent>, ListDictionary>, bool> permEntry = x_dat;
                                    Boolean permSatisfaction = permEntry.Value;
                                    if (count == 0)
                                    {
                                        // At the first outcome the branch depends on the current
                                        // joiner alone: a union hit or an intersection miss
                                        // settles the result at once.
                                        if (permSatisfaction && join.Equals("union"))
                                        {
                                            membershipOutcome = true;
                                            break;
                                        }
                                        else if (!permSatisfaction && join.Equals("union"))
                                        {
                                            membershipOutcome = false;
                                        }
                                        else if (!permSatisfaction && join.Equals("intersection"))
                                        {
                                            membershipOutcome = false;
                                            break;
                                        }
                                        else if (permSatisfaction && join.Equals("intersection"))
                                        {
                                            membershipOutcome = true;
                                        }

                                        left = join;
                                    }
                                    else
                                    {
                                        // From the second outcome on, the joiner and the result
                                        // carried from the previous outcome decide; a union result
                                        // that is already true ends the scan.
                                        if (membershipOutcome && left.Equals("union")){ break; }
                                        else if (!membershipOutcome && left.Equals("union"))
                                        {
                                            if (permSatisfaction)
                                            {
                                                membershipOutcome = true;
                                                break;
                                            }
                                            else if (!permSatisfaction)
                                            {
                                                membershipOutcome = false;
                                            }
                                          
                                        }
                                        else if (membershipOutcome && left.Equals("intersection"))
                                        {
                                            if (permSatisfaction)
                                            {
                                                membershipOutcome = true;
                                            }
                                            else if (!permSatisfaction)
                                            {
                                                membershipOutcome = false;
                                            }

                                        }
                                        else if (!membershipOutcome && left.Equals("intersection"))
                                        {
                                            // An intersection result that is already false stays
                                            // false, and later outcomes are not read.
                                            break;
                                        }
                                        left = join;
                                    }
                                    // Reached only when no break fired above. It overwrites the
                                    // branch result with the current outcome, which equals it in
                                    // every union and intersection branch that falls through and
                                    // gives ")" its last-outcome value.
                                    membershipOutcome = permEntry.Value;
                                    count++;

                                }
                            }
                        }
                        // "or" short-circuits on the first true group and "and" on the first false
                        // group, each group by its own stored joiner; break_ then also ends the
                        // group and permutation loops.
                        if (membershipOutcome && perm.Equals("or"))
                        {
                            val = true;
                            break_ = true;
                            break;
                        }

                        else if (!membershipOutcome && perm.Equals("or"))
                        {
                            val = false;
                        }
                        else if (membershipOutcome && perm.Equals("and"))
                        {
                            val = true;
                        }
                        else if (!membershipOutcome && perm.Equals("and"))
                        {
                            val = false;
                            break_ = true;
                            break;
                        }
                       
                    }
                    // Leaves the group loop after an early verdict, so later groups are not
                    // scored.
                    if (break_){break;}
                }
                // Records this permutation's groups with the statement text. This is also reached
                // after an early verdict, because the break comes after it.
                satisifedStatement.Add(statementPermutationDBs, aggregationStatement);
                if (break_){break;}
            }
            // The verdict from the last fold is recorded against all groups collected for this
            // statement.
            processedAggregationStatements.Add(satisifedStatement,val);
        }

        /// <summary>
        /// Splits the tokenised "then" content into attributes before the entailment (joined by
        /// union) and, after it, attribute/operator pairs grouped by each "and"/"or". The group
        /// after the last "and"/"or" is stored as an "and" group, so it decides the statement when
        /// the groups before it have not.
        /// </summary>
        private ListDictionary extractAttributeAndJoinsFromStatement(ListDictionary tokenisedAggregationThenContent, Context contextInstance)
        {
            String temporalConstraint = "";
            int stringTag = HistorySerialisationEngine.totalInteractions();
            // Attributes read before the first entails token, keyed 0, 1, 2 in order of
            // appearance; attributes after entails are not added here.
            ListDictionary operandsAndUnionOperationalAttributes = new ListDictionary();
            int operationattributesCount = 0;
            // The group being built after entails. Each entry, keyed by operationandsCount, is a
            // one-pair ListDictionary mapping an attribute name to its joiner. The counter is not
            // reset between groups.
            ListDictionary intersectionPermutations = new ListDictionary();
            // Maps each completed group to the kind of token that closed it, "and" or "or". The
            // key stored is the token kind, not its text, and satisfiedAnalysis compares against
            // the kind.
            ListDictionary operationalAnds = new ListDictionary();
            int operationandsCount = 0;
            bool containsEntails = false;
            String operationattribute = "", andOp = "", operand = "";
            // Tokens are read in the ListDictionary's insertion order; each position holds a map
            // from token kind to token text.
            foreach (DictionaryEntry posEntry in tokenisedAggregationThenContent)
            {
                int pos = (int)posEntry.Key;
                Dictionary<String,String> tokenEntry = (Dictionary<String,String>)posEntry.Value;

                foreach(KeyValuePair<String,String> entry in tokenEntry)
                {
                    String key = entry.Key; String value = entry.Value;
                    //Determine temporal constraint on a policy statement.
                    if (key.Equals("temporalconstraint"))
                    {
                        temporalConstraint = value;
                    }
                    //If token is identified as an aggregation attribute, add it to a list to use in looking up the user's 
                    //interaction with the system
                    else if (key.Equals("attribute"))
                    {
                        // operand keeps the most recent attribute after entails too, so the next
                        // union, intersection or closing bracket pairs with it. The length check
                        // skips empty attribute values.
                        operand = value;
                        if (!containsEntails && (operand).Count() > 0)
                        {
                            operandsAndUnionOperationalAttributes.Add(operationattributesCount, value);
                            operationattributesCount++;
                        }
                    }
                    //If an entailment operator identified, flags that previous attributes and what follows are intended to union this behaviour
                    //with a previous entailed behaviour
                    else if (key.Equals("entails"))
                    {
                        // From this token on, attributes stop going to the pre-entails list and
                        // joiners start filling groups.
                        operationattribute = value;
                        containsEntails = true;
                    }
                    //Union operator identified. This means the last identified could be a bracket.
                    else if (key.Equals("union"))
                    {
                        operationattribute = value;
                        // Example: after entails, the tokens b, union, c, closingBracket, or give
                        // a group {0: {b: union}, 1: {c: )}} stored under "or".
                        if (containsEntails && (operand).Count() > 0)
                        {
                            ListDictionary permutBoolUnion = new ListDictionary();
                            permutBoolUnion.Add(operand, key);
                            intersectionPermutations.Add(operationandsCount, permutBoolUnion);
                            operationandsCount++;

                        }
                    }
                    //Intersection operator identified. This means the last identified could be a bracket.
                    else if (key.Equals("intersection"))
                    {
                        operationattribute = value;
                        if (containsEntails && (operand).Count() > 0)
                        {
                            ListDictionary permutBoolIntersection = new ListDictionary();
                            permutBoolIntersection.Add(operand, key);
                            intersectionPermutations.Add(operationandsCount, permutBoolIntersection);
                            operationandsCount++;

                        }
                    }

                    //If statement delimited by openine and closing brackets, this is an intersection and union both possible entailments
                    //of a statement after an entailment operator.
                    else if (key.Equals("closingBracket"))
                    {
                        operationattribute = value;
                        if (containsEntails && (operand).Count() > 0)
                        {
                            ListDictionary permutBoolBrack = new ListDictionary();
                            permutBoolBrack.Add(operand, ")");
                            intersectionPermutations.Add(operationandsCount, permutBoolBrack);
                            operationandsCount++;

                        }
                    }
                    //Conjunction identified, flags that the attributes following are intended to form part of a conjunctive 
                    //set of attributes that represent a behaviour.
                    else if (key.Equals("and"))
                    {
                        andOp = value;
                        // Before entails, an "and" or "or" only updates andOp. Afterwards it
                        // closes the current group, even an empty one, and starts a new one.
                        if (containsEntails)
                        {
                            operationalAnds.Add(intersectionPermutations, key);
                            intersectionPermutations = new ListDictionary();
                        }
                    }
                    //Disjunction identified, flags that the attributes following are intended to form part of a disjunctive 
                    //set of attributes that represent a behaviour.
                    else if (key.Equals("or"))
                    {
                        andOp = value;
                        if (containsEntails)
                        {
                            operationalAnds.Add(intersectionPermutations, key);
                            intersectionPermutations = new ListDictionary();
                        }
                    }
                    else if (key.Equals("openingBracket"))
                    {
                       
                       
                    }
                    else if (key.Equals("closingsquarebracket"))
                    {
                    }
                    else if (key.Equals("openingsquarebracket"))
                    {
                    }



                }
            }
            if (intersectionPermutations.Count > 0)
            {
                operationalAnds.Add(intersectionPermutations, "and");
            }
            // Wraps both results as the single entry that satisfiedAnalysis iterates over.
            ListDictionary eventArray = new ListDictionary() { { operandsAndUnionOperationalAttributes, operationalAnds } };
            return eventArray;
        }

        /// <summary>
        /// Scores tokenisedContent against the stored interaction history for one attribute. The
        /// result holds one verdict per history item reached, keyed by that item's sender/receiver
        /// map; items skipped by the inclusion check get none. The sender, receiver and subject
        /// string checks compare against the sendAgent, receiveAgent and subjectAgent arguments,
        /// not against agents read from history.
        /// </summary>
        private static Dictionary<Dictionary<Dictionary<Agent, Agent>, ListDictionary>, bool> checkAttributePolicySatisfaction(Agent sendAgent, Agent receiveAgent, Agent subjectAgent, ListDictionary tokenisedAggregationThenContent, ListDictionary tokenisedContent, Attribute attribute, Context contextInstance)
        {
            
            ListDictionary permutationClauses = new ListDictionary();
            ListDictionary permutation = new ListDictionary();
            String temporalConstraint = "";
            int tag = HistorySerialisationEngine.totalInteractions();

            bool val = false;
            Dictionary<Dictionary<Dictionary<Agent, Agent>, ListDictionary>, bool> interactionDictionary = new Dictionary<Dictionary<Dictionary<Agent, Agent>, ListDictionary>, bool>();
              
            
            // Token results are keyed by a counter that starts at the interaction total, so keys
            // stay unique across interactions in one call.
            int clst = tag;
            // Interaction ids come from HistorySerialisationEngine. Each is deserialised for
            // EmulationEnvironmentWindow.sourceAgentName, and ids with no stored item are skipped.
            Stack<int> stackedInteractionList = HistorySerialisationEngine.getStackedInteractionList();
            foreach (int i in stackedInteractionList)
            {
                HistoryItem interactionHistoryItem = HistorySerialisationEngine.deSerialiseInteractionHistory(i, EmulationEnvironmentWindow.sourceAgentName);
                if (interactionHistoryItem == null)
                {
                    continue;
                }
                ListDictionary interactionHistoryList = interactionHistoryItem.interactionHistoryItem;
                foreach (DictionaryEntry histEntry in interactionHistoryList)
                {
                    // Each entry is judged by its own clauses, not by an earlier entry's result,
                    // also after the break below has left an interaction.
                    val = false;
                    // Clauses are collected anew for each history entry, while clst keeps counting
                    // up across entries.
                    permutationClauses = new ListDictionary();
                    // The key lists the objects recorded with the interaction; the attribute,
                    // number, string and groupFunction tokens look up Attribute and GroupFunction
                    // instances there. The value maps sender/receiver pairs to subject and
                    // state-or-transition entries.
                    List<Object> histEntryList = (List<Object>)histEntry.Key;
                    Dictionary<Dictionary<Agent, Agent>, ListDictionary> historyList = (Dictionary<Dictionary<Agent, Agent>, ListDictionary>)histEntry.Value;
                    State state = null;
                    Transition trans = null;
                    Agent subject = null;
                    Agent sender = null;
                    Agent receiver = null;
                    foreach(KeyValuePair<Dictionary<Agent,Agent>,ListDictionary> historyItem in historyList)
                    {
                        Dictionary<Agent, Agent> senderReceiver = historyItem.Key;
                        // If the map holds several pairs, the last one enumerated wins.
                        foreach( KeyValuePair<Agent,Agent> senderReceiverPair in senderReceiver){
                            sender = senderReceiverPair.Key;
                            receiver = senderReceiverPair.Value;
                        }
                        ListDictionary senderReceiverList = historyItem.Value;
                        // Likewise the last subject entry wins. Its value sets either state or
                        // trans and clears the other; a value of neither type leaves both as they
                        // were.
                        foreach (DictionaryEntry subjectStateTransitionEntry in senderReceiverList)
                        {
                            subject = (Agent)subjectStateTransitionEntry.Key;
                            if (subjectStateTransitionEntry.Value is State){
                                state = (State)subjectStateTransitionEntry.Value;
                                trans = null;
                            }
                            else if (subjectStateTransitionEntry.Value is Transition){
                                trans = (Transition)subjectStateTransitionEntry.Value;
                                state = null;
                            }
                        }

                        // Only items about the analysed subject agent are scored. For another
                        // subject no clause is built, but the fold below still runs on the clauses
                        // already collected for this history entry and records a verdict.
                        if (subjectAgent.agentName.Equals(subject.agentName))
                        {
                            Boolean inclusion = false;
                            // The attribute takes part only if its name appears among the
                            // parameterised operational attributes of the state's active action
                            // or, for a transition, of its active event.
                            if (state != null)
                            {
                                Action act = state.activeAction;
                                if (act != null)
                                {
                                    foreach (Attribute attr in act.parameterisedOperationalAttributes)
                                    {
                                        if (attribute.name.Equals(attr.name))
                                        {
                                            inclusion = true;
                                        }
                                    }
                                }
                            }
                            else if (trans != null)
                            {
                                if (trans.activeEvent != null)
                                {
                                    foreach (Attribute attr in trans.activeEvent.parameterisedOperationalAttributes)
                                    {
                                        if (attribute.name.Equals(attr.name))
                                        {
                                            inclusion = true;
                                        }
                                    }
                                }
                            }

                            // An item that does not involve the attribute is skipped before the
                            // fold, so it gets no verdict.
                            if (!inclusion) { continue; }
                            Boolean attributeEval = false;
                            Boolean nextOperationBracketOpen = false;
                            // State kept during the token walk: currOperationAttr and
                            // lastOperation name the last matched operand and its kind, and
                            // lastOperator holds the last comparison symbol, all read by the
                            // number and string checks.
                            string currOperationAttr = "", unionStr = "", lastOperator = "", lastOperation = "";

                            // Every recognised token appends one boolean to permutation. Brackets,
                            // commas, comparison operators, temporal constraints and
                            // sender/receiver/subject tokens always append true, so only failed
                            // matches make a clause false. Example: attribute, equals, string,
                            // with a matching activeDomain, appends true, true, true.
                            foreach (DictionaryEntry posEntry in tokenisedContent)
                            {
                                int pos = (int)posEntry.Key;
                                Dictionary<String, String> tokenEntry = (Dictionary<String, String>)posEntry.Value;

                                foreach (KeyValuePair<String, String> entry in tokenEntry)
                                {
                                    String key = entry.Key; String value = entry.Value;
                                    // A functional attribute matches the state's name or, for a
                                    // transition, its end state; with neither, it appends false.
                                    if (key.Equals("functionalAttribute"))
                                    {
                                        Boolean f_continue = false;
                                        if (state != null)
                                        {
                                            if (state.name.Equals(value))
                                            {
                                                attributeEval = true;
                                                // Each boolean takes the next clst value as its key,
                                                // so keys do not repeat within a call.
                                                permutation.Add(clst, true);
                                                clst++;
                                                f_continue = true;
                                                currOperationAttr = value;
                                                lastOperation = key;
                                            }
                                        }
                                        else if (trans != null)
                                        {
                                            String endState = trans.endState;
                                            if (endState.Equals(value))
                                            {
                                                attributeEval = true;
                                                f_continue = true;
                                                permutation.Add(clst, true);
                                                clst++;
                                                currOperationAttr = value;
                                                lastOperation = key;
                                            }
                                        }
                                        if (!f_continue){
                                        
                                            permutation.Add(clst, false);
                                            clst++;}
                                    }
                                    else if (key.Equals("temporalconstraint"))
                                    {
                                        permutation.Add(clst, true);
                                        temporalConstraint = value;
                                        clst++;
                                    }
                                    else if (key.Equals("attribute"))
                                    {
                                        // True when any Attribute recorded with the interaction
                                        // has this name. On a miss, currOperationAttr and
                                        // lastOperation keep their earlier values.
                                        Boolean f_continue = false;
                                        foreach (Object x in histEntryList)
                                        {

                                            Attribute at = x as Attribute;
                                            if (at != null)
                                            {
                                                if (at.name.Equals(value))
                                                {
                                                    permutation.Add(clst, true);
                                                    clst++;
                                                    currOperationAttr = value;
                                                    f_continue = true;
                                                    lastOperation = key;
                                                    break;
                                                }
                                            }
                                        }
                                        if (!f_continue)
                                        {
                                            permutation.Add(clst, false);
                                            clst++;
                                        }
                                    }
                                    else if (key.Equals("number"))
                                    {

                                        double f;

                                        // A token that does not parse as a double appends no
                                        // boolean.
                                        if (double.TryParse(value, out f))
                                        {
                                            double num2 = System.Convert.ToDouble(value);
                                            // A number only counts after an attribute token. The
                                            // comparison uses the operator from the last
                                            // lessthan/greaterthan/equals/notequals token.
                                            if (lastOperation.Equals("attribute"))
                                            {
                                                Boolean f_continue = false;
                                                foreach (Object x in histEntryList)
                                                {
                                                    Attribute at = x as Attribute;
                                                    if (at != null)
                                                    {
                                                        // The stored activeDomain is on the left of the
                                                        // comparison and the token's number on the right; a
                                                        // non-numeric activeDomain never matches.
                                                        if (lastOperator.Equals("="))
                                                        {
                                                            if (at.name.Equals(currOperationAttr))
                                                            {
                                                                if (double.TryParse(at.activeDomain, out f))
                                                                {

                                                                    double framNumber = System.Convert.ToDouble(at.activeDomain);
                                                                    if (framNumber == num2)
                                                                    {

                                                                        permutation.Add(clst, true);
                                                                        clst++;
                                                                        f_continue = true;
                                                                        break;
                                                                    }
                                                                }

                                                            }
                                                        }
                                                        else if (lastOperator.Equals("≠"))
                                                        {
                                                            if (at.name.Equals(currOperationAttr))
                                                            {
                                                                if (double.TryParse(at.activeDomain, out f))
                                                                {

                                                                    double framNumber = System.Convert.ToDouble(at.activeDomain);
                                                                    if (framNumber != num2)
                                                                    {

                                                                        permutation.Add(clst, true);
                                                                        clst++;
                                                                        f_continue = true;
                                                                        break;
                                                                    }
                                                                }
                                                            }
                                                        }
                                                        else if (lastOperator.Equals("<"))
                                                        {
                                                            if (at.name.Equals(currOperationAttr))
                                                            {
                                                                if (double.TryParse(at.activeDomain, out f))
                                                                {

                                                                    double framNumber = System.Convert.ToDouble(at.activeDomain);
                                                                    if (framNumber < num2)
                                                                    {
                                                                        permutation.Add(clst, true);
                                                                        clst++;
                                                                        f_continue = true;
                                                                        break;
                                                                    }
                                                                }
                                                            }
                                                        }
                                                        else if (lastOperator.Equals(">"))
                                                        {
                                                            if (at.name.Equals(currOperationAttr))
                                                            {
                                                                if (double.TryParse(at.activeDomain, out f))
                                                                {

                                                                    double framNumber = System.Convert.ToDouble(at.activeDomain);
                                                                    if (framNumber > num2)
                                                                    {
                                                                        permutation.Add(clst, true);
                                                                        clst++;
                                                                        f_continue = true;
                                                                        break;
                                                                    }
                                                                }
                                                            }
                                                        }


                                                    }
                                                }
                                                // Reached only when the number was tested and no
                                                // recorded attribute of that name satisfied the
                                                // comparison. Example: lastOperator "<",
                                                // activeDomain "3" and token "5" give 3 < 5, so true
                                                // was appended instead of this false.
                                                if (!f_continue)
                                                {
                                                    permutation.Add(clst, false);
                                                    clst++;
                                                }
                                            }
                                        }
                                    }
                                    //String value check
                                    else if (key.Equals("string"))
                                    {
                                        Boolean f_continue = false;
                                        // After an attribute, the string is compared with that
                                        // attribute's activeDomain using "=" or "≠"; any other
                                        // lastOperator leaves the token false.
                                        if (lastOperation.Equals("attribute"))
                                        {
                                            foreach (Object x in histEntryList)
                                            {
                                                Attribute at = x as Attribute;
                                                if (at != null)
                                                {
                                                    if (lastOperator.Equals("="))
                                                    {

                                                        if (at.name.Equals(currOperationAttr))
                                                        {
                                                            if (at.activeDomain.Equals(value))
                                                            {
                                                                permutation.Add(clst, true);
                                                                clst++;
                                                                f_continue = true;
                                                                break;
                                                            }
                                                        }
                                                    }
                                                    else if (lastOperator.Equals("≠"))
                                                    {

                                                        if (at.name.Equals(currOperationAttr))
                                                        {
                                                            if (!at.activeDomain.Equals(value))
                                                            {
                                                                permutation.Add(clst, true);
                                                                clst++;
                                                                f_continue = true;
                                                                break;

                                                            }
                                                        }
                                                    }
                                                    
                                                }
                                            }



                                        }
                                        else if (lastOperation.Equals("receiver"))
                                        {

                                            // Compares the receiveAgent argument's name with the
                                            // string under "=" or "≠". When no objects are
                                            // recorded for the interaction, the loop does not run
                                            // and the token stays false. The sender and subject
                                            // branches work the same way with sendAgent and
                                            // subjectAgent.
                                            foreach (Object x in histEntryList)
                                            {
                                                if (lastOperator.Equals("="))
                                                {
                                                    if (receiveAgent.agentName.Equals(value))
                                                    {
                                                        permutation.Add(clst, true);
                                                        clst++;
                                                        f_continue = true;
                                                        break;
                                                    }
                                                }
                                                else if (lastOperator.Equals("≠"))
                                                {
                                                    if (!receiveAgent.agentName.Equals(value))
                                                    {
                                                        permutation.Add(clst, true);
                                                        clst++;
                                                        f_continue = true;
                                                        break;
                                                    }
                                                }
                                                
                                            }

                                        }
                                        else if (lastOperation.Equals("sender"))
                                        {

                                            foreach (Object x in histEntryList)
                                            {
                                                if (lastOperator.Equals("="))
                                                {
                                                    if (sendAgent.agentName.Equals(value))
                                                    {
                                                        permutation.Add(clst, true);
                                                        clst++;
                                                        f_continue = true;
                                                        break;
                                                    }
                                                }
                                                else if (lastOperator.Equals("≠"))
                                                {
                                                    if (!sendAgent.agentName.Equals(value))
                                                    {
                                                        permutation.Add(clst, true);
                                                        clst++;
                                                        f_continue = true;
                                                        break;
                                                    }
                                                }

                                            }

                                        }
                                        else if (lastOperation.Equals("subject"))
                                        {

                                            foreach (Object x in histEntryList)
                                            {
                                                if (lastOperator.Equals("="))
                                                {
                                                    if (subjectAgent.agentName.Equals(value))
                                                    {
                                                        permutation.Add(clst, true);
                                                        clst++;
                                                        f_continue = true;
                                                        break;
                                                    }
                                                }
                                                else if (lastOperator.Equals("≠"))
                                                {
                                                    if (!subjectAgent.agentName.Equals(value))
                                                    {
                                                        permutation.Add(clst, true);
                                                        clst++;
                                                        f_continue = true;
                                                        break;
                                                    }
                                                }

                                            }

                                        }

                                        // A string that follows no attribute, sender, receiver or
                                        // subject also lands here and appends false.
                                        if (!f_continue)
                                        {
                                            permutation.Add(clst, false);
                                            clst++;
                                        }
                                    }
                                    else if (key.Equals("and"))
                                    {
                                        // The token itself appends true, then the clause is closed
                                        // with the token's text as its joiner; "or" below does the
                                        // same. The fold gives special handling only to the
                                        // joiners "∧" and "V".
                                        permutation.Add(clst, true);
                                        clst++;
                                        unionStr = value;
                                        permutationClauses.Add(permutation, value);
                                        permutation = new ListDictionary();
                                    }
                                    else if (key.Equals("or"))
                                    {
                                        permutation.Add(clst, true);
                                        clst++;
                                        unionStr = value;
                                        permutationClauses.Add(permutation, value);
                                        permutation = new ListDictionary();

                                    }
                                    else if (key.Equals("sender"))
                                    {
                                        // sender, receiver and subject tokens set the operand kind
                                        // that the next string token is checked against.
                                        permutation.Add(clst, true);
                                        clst++;
                                        lastOperation = key;
                                        currOperationAttr = value;
                                    }
                                    else if (key.Equals("lessthan") || key.Equals("greaterthan")
                                        || key.Equals("equals") || key.Equals("notequals"))
                                    {
                                        // Only lastOperator changes; the number and string checks
                                        // test it against "=", "≠", "<" and ">".
                                        permutation.Add(clst, true);
                                        clst++;
                                        lastOperator = value;

                                    }
                                    else if (key.Equals("receiver"))
                                    {
                                        permutation.Add(clst, true);
                                        clst++;
                                        lastOperation = key;

                                        currOperationAttr = value;
                                    }
                                    else if (key.Equals("subject"))
                                    {
                                        permutation.Add(clst, true);
                                        clst++;
                                        lastOperation = key;

                                        currOperationAttr = value;
                                    }
                                    else if (key.Equals("groupFunction"))
                                    {
                                        Boolean f_continue = false;
                                        foreach (Object x in histEntryList)
                                        {
                                            GroupFunction at = x as GroupFunction;
                                            if (at != null)
                                            {
                                                if (at.functionName.Equals(value))
                                                {
                                                    nextOperationBracketOpen = true;
                                                    permutation.Add(clst, true);
                                                    clst++;
                                                    f_continue = true;
                                                    lastOperation = key;
                                                    currOperationAttr = value;
                                                    break;
                                                }
                                            }
                                        }
                                        if (!f_continue)
                                        {
                                            permutation.Add(clst, false);
                                            clst++;
                                        }
                                    }
                                    else if (key.Equals("openingBracket"))
                                    {
                                        permutation.Add(clst, true);
                                        clst++;
                                    }
                                    else if (key.Equals("comma"))
                                    {
                                        permutation.Add(clst, true);
                                        clst++;
                                    }
                                    else if (key.Equals("closingBracket"))
                                    {
                                        // Clears attributeEval first, and nextOperationBracketOpen
                                        // only when attributeEval was not set.
                                        if (attributeEval)
                                        {
                                            attributeEval = false;
                                        }
                                        else if (nextOperationBracketOpen)
                                        {
                                            nextOperationBracketOpen = false;
                                        }
                                        permutation.Add(clst, true);
                                        clst++;
                                    }
                                    else if (key.Equals("closingsquarebracket"))
                                    {
                                        permutation.Add(clst, true);
                                        clst++;
                                    }
                                    else if (key.Equals("openingsquarebracket"))
                                    {
                                        permutation.Add(clst, true);
                                        clst++;
                                    }
                                }
                            }
                            // ListDictionary uses reference equality; a copy is added if this
                            // permutation object is already a key.
                            if (permutationClauses.Contains(permutation))
                            {
                                ListDictionary perm = new ListDictionary();
                                foreach (DictionaryEntry perEntry in permutation)
                                {
                                    perm.Add(perEntry.Key, perEntry.Value);
                                }
                                permutationClauses.Add(perm, "NOJOIN");
                            }
                            else
                            {
                                permutationClauses.Add(permutation, "NOJOIN");
                            }
                            permutation = new ListDictionary();
                        }

                        // Folds the clauses in the order they were added. A false clause joined by
                        // "∧" starts a skip, a true clause joined by "V" ends the fold, and
                        // otherwise val is the last evaluated clause. Example: [false ∧, true V,
                        // true NOJOIN] skips the second clause and ends true.
                        bool skipAndChain = false;
                        foreach (DictionaryEntry perEntry in permutationClauses)
                        {
                            ListDictionary k = (ListDictionary)perEntry.Key;
                            string joinOperator = (string)perEntry.Value;
                            if (skipAndChain)
                            {
                                // While skipping, the chain continues only through clauses joined
                                // by "∧"; the first clause with another joiner is the last one
                                // skipped.
                                skipAndChain = joinOperator.Equals("∧");
                                continue;
                            }

                            Boolean containsFalse = false;

                            foreach (DictionaryEntry kEntry in k)
                            {

                                Boolean bool_ = (Boolean)kEntry.Value;
                                if (!bool_)
                                {
                                    containsFalse = true;
                                }
                            }

                            // A clause is true only when none of its booleans is false, so an
                            // empty clause counts as true.
                            if (!containsFalse)
                            {
                                val = true;
                            }
                            else
                            {
                                val = false;
                            }

                            if (joinOperator.Equals("∧") && !val)
                            {
                                skipAndChain = true;
                            }
                            // A true clause joined by "V" ends the fold with val true.
                            if (joinOperator.Equals("V") && val)
                            {
                                break;
                            }
                        }
                        // val is the fold's result; when no clause was collected, the fold leaves
                        // it as it was.
                        interactionDictionary.Add(historyList, val);
                    }
                    // A satisfied entry ends the scan of this interaction's entries, and scanning
                    // resumes with the next interaction, so the result can hold verdicts from
                    // several interactions.
                    if (val) { break; }
                }
            }

            return interactionDictionary;

            
        }

    }
}
