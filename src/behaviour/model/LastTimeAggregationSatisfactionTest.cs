/*
 * Decides whether tokenised aggregation policy statements hold against the recorded interaction
 * history, and stores one verdict per analysed statement in processedAggregationStatements.
 * satisfiedAnalysis first has extractAttributeAndJoinsFromStatement split the statement's tokens
 * after "entails" into joins of attributes, each join tagged "and" or "or". For each attribute in
 * a join it loads the attribute and has checkAttributePolicySatisfaction produce one boolean per
 * kept history record. It folds those record booleans under the attribute's "union" or
 * "intersection" operator, then folds the joins under their "and"/"or" tags. Attributes that carry
 * aggregation statements of their own are analysed recursively on the same instance, so nested
 * verdicts are written to the same field before the outer one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections;
using System.Collections.Specialized;
using PMisuseAn.io;
using PMisuseAn.behaviour.model;
using PMisuseAn.util;
using System.Windows.Media.Animation;
namespace PMisuseAn.behaviour.model
{
    /// <summary>
    /// An instance keeps state only in processedAggregationStatements, so the recursive calls in
    /// satisfiedAnalysis must run on one instance for all nested verdicts to collect there.
    /// checkAttributePolicySatisfaction is static and keeps nothing between calls; each call
    /// re-reads the history store.
    /// </summary>
    class LastTimeAggregationSatisfactionTest
    {
        /// <summary>
        /// For the give aggregation statement constraint
        /// </summary>
        /// <param name="sendAgent"></param>
        /// <param name="receiveAgent"></param>
        /// <param name="subjectAgent"></param>
        /// <param name="tokenisedAggregationThenContent"></param>
        /// <param name="tokenisedContent"></param>
        public void satisfiedAnalysis(Agent sendAgent, Agent receiveAgent, Agent subjectAgent, ListDictionary tokenisedAggregationThenContent, ListDictionary tokenisedContent, string aggregationStatement, Context contextInstance)
        {

            // The returned ListDictionary has exactly one entry: the attributes found before
            // "entails" as key and the ordered joins found after it as value. The loop below
            // therefore runs at most once.
            ListDictionary idsOfAttributesReferencedby_Aggregation = extractAttributeAndJoinsFromStatement(tokenisedAggregationThenContent, contextInstance);
            // Maps the collection of evaluated joins to the statement text. At most one entry is
            // added, because the enclosing loop makes at most one pass.
            Dictionary<Dictionary<Dictionary<Dictionary<Attribute, Dictionary<Dictionary<Dictionary<Agent, Agent>, ListDictionary>, bool>>, string>, string>, string> statementCompiledContent = new Dictionary<Dictionary<Dictionary<Dictionary<Attribute, Dictionary<Dictionary<Dictionary<Agent, Agent>, ListDictionary>, bool>>, string>, string>, string>();
            // Stays false when there are no joins, for example when the tokens hold no "entails"
            // or nothing after it, and that false is what gets stored for the statement.
            bool aggregation_temporalSatisfied = false;
            // Set when an "or" join comes out true or an "and" join comes out false; it stops the
            // join loop and the outer loop.
            bool breakLoop = false;
            foreach (DictionaryEntry item in idsOfAttributesReferencedby_Aggregation)
            {
                ListDictionary attributes = (ListDictionary)item.Key;
                ListDictionary joins = (ListDictionary)item.Value;
                // Created once per outer entry, so it grows by one evaluated join per pass of the
                // join loop. The evaluation loop further down re-walks every join collected so
                // far, so on the third join it evaluates joins one, two and three in that order.
                Dictionary<Dictionary<Dictionary<Attribute, Dictionary<Dictionary<Dictionary<Agent, Agent>, ListDictionary>, bool>>, string>, string> statementEvaluatedIdList = new Dictionary<Dictionary<Dictionary<Attribute, Dictionary<Dictionary<Dictionary<Agent, Agent>, ListDictionary>, bool>>, string>, string>();
                // Each join maps running integer counters to one-entry ListDictionaries of
                // attribute name to operator ("union", "intersection" or ")"). The join's value is
                // the "and" or "or" token key under which it was closed.
                foreach (DictionaryEntry joinIds in joins)
                {
                    ListDictionary join = (ListDictionary)joinIds.Key;
                    string operatorType = (string)joinIds.Value;
                    // Each key here is a new one-entry dictionary pairing an attribute with its
                    // per-record results, mapped to that attribute's operator. Because the keys
                    // are fresh objects compared by reference, Add never meets a duplicate.
                    Dictionary<Dictionary<Attribute, Dictionary<Dictionary<Dictionary<Agent, Agent>, ListDictionary>, bool>>, string> compoundEvaValues = new Dictionary<Dictionary<Attribute, Dictionary<Dictionary<Dictionary<Agent, Agent>, ListDictionary>, bool>>, string>();
                    foreach (DictionaryEntry attributeId in join)
                    {
                        bool breaksearch = false;
                        // After the inner loop this holds the results for the last entry of
                        // attributesList. The short-circuit check below reads those results.
                        Dictionary<Dictionary<Dictionary<Agent, Agent>, ListDictionary>, bool> attributeEvalAggregationStatement = null;
                        string attributeID = null;
                        String operation = null;
                        // As built by extractAttributeAndJoinsFromStatement, this holds a single
                        // attribute-name-to-operator pair.
                        ListDictionary attributesList = (ListDictionary)attributeId.Value;
                        foreach (DictionaryEntry attribute in attributesList)
                        {
                            attributeID = (String)attribute.Key;
                            operation = (String)attribute.Value;
                            // The name taken from the statement's tokens is used as the identifier
                            // to load the attribute within the current MainWindow.clusterName.
                            Attribute attribute1 = MisUseAnObjectsDB.loadAttributeFull(attributeID, MainWindow.clusterName);
                            // get policy statement attached to attribute
                            attributeEvalAggregationStatement = checkAttributePolicySatisfaction(sendAgent, receiveAgent, subjectAgent, tokenisedAggregationThenContent, tokenisedContent, attribute1, contextInstance);
                            // Wrapping the attribute and its per-record results in a one-entry
                            // dictionary keeps them together when the evaluation loop later walks
                            // compoundEvaValues.
                            Dictionary<Attribute, Dictionary<Dictionary<Dictionary<Agent, Agent>, ListDictionary>, bool>> attributeEval = new Dictionary<Attribute, Dictionary<Dictionary<Dictionary<Agent, Agent>, ListDictionary>, bool>>();
                            attributeEval.Add(attribute1, attributeEvalAggregationStatement);
                            compoundEvaValues.Add(attributeEval, operation);
                            // Aggregation statements attached to the loaded attribute are analysed
                            // as nested statements before this join is evaluated further.
                            List<string> aggregationContent = attribute1.aggregation_statements;
                            if (aggregationContent.Count > 0)
                            {
                                foreach (string item1 in aggregationContent)
                                {
                                    string statement = (string)item1;
                                    // Each nested statement gets a new analyser. Its tokenised
                                    // then-part becomes the aggregation content of the recursive
                                    // call, while tokenisedContent is passed on unchanged. The
                                    // recursive call writes its own entry into
                                    // processedAggregationStatements and leaves this call's local
                                    // result untouched.
                                    PolicyStatementAnalyser pa = new PolicyStatementAnalyser();
                                    pa.ifThenUnlessContentTokenisation(statement);
                                    satisfiedAnalysis(sendAgent, receiveAgent, subjectAgent, pa.tokenisedThenContent, tokenisedContent, statement, contextInstance);
                                }
                            }
                        }
                        // Short-circuits the join when any record result already settles the
                        // attribute's operator. For example, if B is under "union" with results
                        // {r1: false, r2: true}, r2 stops the search, and the join's later
                        // attributes are never loaded or added to compoundEvaValues. Under
                        // "intersection" the first false result stops it, and under ")" nothing
                        // does.
                        foreach (KeyValuePair<Dictionary<Dictionary<Agent, Agent>, ListDictionary>, bool> item1 in attributeEvalAggregationStatement)
                        {
                            KeyValuePair<Dictionary<Dictionary<Agent, Agent>, ListDictionary>, bool> data = item1;
                            bool synthesiseOperator = data.Value;
                            if (synthesiseOperator && operation.Equals("union"))
                            {
                                breaksearch = true;
                                break;
                            }
                            else if (!synthesiseOperator && operation.Equals("intersection"))
                            {
                                breaksearch = true;
                                break;
                            }
                        }
                        // Leaves only the attribute loop of the current join; the join itself is
                        // still recorded and evaluated below.
                        if (breaksearch) break;
                    }
                    // The join's attribute evaluations are stored under the join's "and"/"or" tag
                    // before the join is folded.
                    statementEvaluatedIdList.Add(compoundEvaValues, operatorType);
                    // Walks every join stored for this statement so far, not only the one just
                    // added. Unless an earlier join stops the walk, the last join walked decides
                    // aggregation_temporalSatisfied.
                    foreach (KeyValuePair<Dictionary<Dictionary<Attribute, Dictionary<Dictionary<Dictionary<Agent, Agent>, ListDictionary>, bool>>, string>, string> nextStatedid in statementEvaluatedIdList)
                    {
                        //get the attribute evlauation list
                        var nextNonCompound = nextStatedid.Key;
                        string nextComparator = nextStatedid.Value;
                        // Reset once per join, not per attribute. The folding loops below
                        // overwrite it attribute by attribute, so the join's value is the one left
                        // by the last attribute enumerated. An attribute with no record results
                        // leaves the previous attribute's value in place.
                        bool logicallyConjoinValue = false;
                        foreach (KeyValuePair<Dictionary<Attribute, Dictionary<Dictionary<Dictionary<Agent, Agent>, ListDictionary>, bool>>, string> attr1 in nextNonCompound)
                        {
                            var nextBoundDictionary = attr1.Key;
                            var nextAttribute = attr1.Value;
                            foreach (KeyValuePair<Attribute, Dictionary<Dictionary<Dictionary<Agent, Agent>, ListDictionary>, bool>> boundAttribute in nextBoundDictionary)
                            {
                                Attribute evaluatedAttribute = boundAttribute.Key;
                                Dictionary<Dictionary<Dictionary<Agent, Agent>, ListDictionary>, bool> attributeEvaluations = boundAttribute.Value;
                                // The record counter and previous operator restart for each
                                // attribute, so each attribute is folded on its own over its
                                // record results.
                                int atrCount = 0;
                                string prevComparator = "";
                                // Folds one attribute's per-record booleans. Together with the
                                // assignment at the end of each step, the effect is: under
                                // "union", stop at the first true record, otherwise end with the
                                // last record's false. Under "intersection", stop at the first
                                // false record, otherwise end true. Under ")", the last record's
                                // value is taken. Example for union over false, false, true: step
                                // 0 gives false, step 1 gives false, step 2 sets true and breaks.
                                foreach (KeyValuePair<Dictionary<Dictionary<Agent, Agent>, ListDictionary>, bool> attrData in attributeEvaluations)
                                {
                                    KeyValuePair<Dictionary<Dictionary<Agent, Agent>, ListDictionary>, bool> data = attrData;
                                    bool synthesiseOperator = data.Value;
                                    // The first record has no previous value to combine with, so
                                    // the attribute's own operator decides at once whether it
                                    // stops the fold.
                                    if (atrCount == 0)
                                    {
                                        if (synthesiseOperator && nextAttribute.Equals("union"))
                                        {
                                            logicallyConjoinValue = true;
                                            break;
                                        }
                                        else if (!synthesiseOperator && nextAttribute.Equals("union"))
                                        {
                                            logicallyConjoinValue = false;
                                        }
                                        else if (!synthesiseOperator && nextAttribute.Equals("intersection"))
                                        {
                                            logicallyConjoinValue = false;
                                            break;
                                        }
                                        else if (synthesiseOperator && nextAttribute.Equals("intersection"))
                                        {
                                            logicallyConjoinValue = true;
                                        }
                                        // Remembers the operator so later records of this
                                        // attribute take the branch below.
                                        prevComparator = nextAttribute;
                                    }
                                    else
                                    {
                                        // From the second record on, the running value is the
                                        // previous record's result. Example for intersection over
                                        // true, false, true: step 1 finds true with "intersection"
                                        // and sets false, the line below keeps false, and step 2
                                        // finds false with "intersection" and breaks, so the
                                        // result is false.
                                        if (logicallyConjoinValue == true && prevComparator.Equals("union")) break;
                                        else if (logicallyConjoinValue == false && prevComparator.Equals("union"))
                                        {
                                            if (synthesiseOperator == true)
                                            {
                                                logicallyConjoinValue = true;
                                                break;
                                            }
                                            else if (synthesiseOperator == false)
                                            {
                                                logicallyConjoinValue = false;
                                            }
                                        }
                                        else if (logicallyConjoinValue == true && prevComparator.Equals("intersection"))
                                        {
                                            if (synthesiseOperator == true)
                                            {
                                                logicallyConjoinValue = true;
                                            }
                                            else if (synthesiseOperator == false)
                                            {
                                                logicallyConjoinValue = false;
                                            }
                                        }
                                        else if (logicallyConjoinValue == false && prevComparator.Equals("intersection"))
                                        {
                                            break;
                                        }
                                        prevComparator = nextAttribute;
                                    }
                                    // Overrides whatever the branches assigned, so after each
                                    // record that did not break the fold, the running value equals
                                    // that record's own result. Records that did break already
                                    // left a matching value.
                                    logicallyConjoinValue = data.Value;
                                    atrCount++;
                                }
                            }
                        }
                        // The join result combines with the statement's boolean under the join's own
                        // stored joiner. A true join under "or" or a false join under "and" settles
                        // the whole statement and stops every outer loop through breakLoop. Any
                        // other joiner string leaves aggregation_temporalSatisfied unchanged.
                        if (logicallyConjoinValue && nextComparator.Equals("or"))
                        {
                            aggregation_temporalSatisfied = true;
                            breakLoop = true;
                            break;
                        }
                        else if (!logicallyConjoinValue && nextComparator.Equals("or"))
                        {
                            aggregation_temporalSatisfied = false;
                        }
                        else if (logicallyConjoinValue && nextComparator.Equals("and"))
                        {
                            aggregation_temporalSatisfied = true;
                        }
                        else if (!logicallyConjoinValue && nextComparator.Equals("and"))
                        {
                            breakLoop = true;
                            aggregation_temporalSatisfied = false;
                            break;
                        }
                    }
                    // Ends the join loop once a join has settled the whole statement.
                    if (breakLoop) break;
                }
                // Recorded before the break that follows, so the joins evaluated up to and
                // including the deciding one stay paired with the statement text.
                statementCompiledContent.Add(statementEvaluatedIdList, aggregationStatement);
                if (breakLoop) break; //shortcut to finish aggregation temporal evaluation throws away any initial discoveries that may have been processed
            }
            // One entry is added per call. The key is a fresh object, so Add never collides.
            // Nested calls made for attribute aggregation statements finish first, so their
            // entries come before this statement's entry.
            processedAggregationStatements.Add(statementCompiledContent, aggregation_temporalSatisfied);
        }
        /// <summary>
        /// Extracts the Ids for the attribute, composes and the joins for using in evalulaties all of the attributes in the policy definition
        /// </summary>
        /// <param name="tokenisedAggregationThenContent"></param>
        /// <returns></returns>
        private ListDictionary extractAttributeAndJoinsFromStatement(ListDictionary tokenisedAggregationThenContent, Context contextInstance)
        {
            String temporalContraint = "";
            int totalInteractions = HistorySerialisationEngine.totalInteractions();
            // Premise attributes, the "attribute" tokens seen before "entails", keyed by a running
            // counter from 0.
            ListDictionary attributes = new ListDictionary();
            int attributeCounter = 0;

            // Ordered joins of the conclusion; each key is a join ListDictionary and each value is
            // the "and" or "or" token key that closed it.
            ListDictionary dictionary = new ListDictionary();
            // The join being built. Its integer keys come from joinCounter, which never resets, so
            // a second join continues numbering where the first stopped.
            ListDictionary join = new ListDictionary();
            int joinCounter = 0;
            // Flips once at the first "entails" token. Attribute tokens after it are no longer
            // premises; they are only paired into joins when an operator token follows.
            bool entailsFound = false;
            // Holds the most recent attribute token and is not cleared after use, so two operator
            // tokens after one attribute pair that same attribute twice.
            String attribute = "";
            String operation = "";
            String boolean1 = "";
            // Example: tokens attribute P, entails, attribute B, union, attribute C,
            // closingBracket, and, attribute D, intersection give premises {0: P} and joins {{0:
            // {B: union}, 1: {C: ")"}}: "and", {2: {D: intersection}}: "and"}. An attribute with
            // no operator token after it is never paired into a join.
            foreach (DictionaryEntry item in tokenisedAggregationThenContent)
            {
                // Token keys are expected to be integers; the cast throws on any other key type.
                int id1 = (int)item.Key;
                Dictionary<string, string> subdictionary = (Dictionary<string, string>)item.Value;
                foreach (KeyValuePair<string, string> data in subdictionary)
                {
                    var key = data.Key;
                    var value = data.Value;
                    if (key.Equals("temporalconstraint"))
                    {
                        temporalContraint = value;
                    }
                    else if (key.Equals("attribute"))
                    {
                        attribute = value;
                        // An attribute token with an empty value is not counted as a premise.
                        if (!entailsFound && attribute.Count() > 0)
                        {
                            attributes.Add(attributeCounter, value);
                            attributeCounter++;
                        }
                    }
                    else if (key.Equals("entails"))
                    {
                        // The entails value is kept in operation, but only the flag matters for
                        // the tokens that follow.
                        operation = value;
                        entailsFound = true;
                    }
                    else if (key.Equals("union"))
                    {
                        operation = value;
                        // a|b|c&d
                        if (entailsFound && attribute.Count() > 0)
                        {
                            // The pair stores the token key "union" rather than its value, which
                            // is the exact string satisfiedAnalysis compares against.
                            ListDictionary attributeOp = new ListDictionary();
                            attributeOp.Add(attribute, key);
                            join.Add(joinCounter, attributeOp);
                            joinCounter++;
                        }
                    }
                    else if (key.Equals("intersection"))
                    {
                        operation = value;
                        if (entailsFound && attribute.Count() > 0)
                        {
                            // Stores the token key "intersection" for the same reason as the union
                            // case.
                            ListDictionary attributeOp = new ListDictionary();
                            attributeOp.Add(attribute, key);
                            join.Add(joinCounter, attributeOp);
                            joinCounter++;
                        }
                    }
                    else if (key.Equals("closingBracket"))
                    {
                        operation = value;
                        if (entailsFound && attribute.Count() > 0)
                        {
                            ListDictionary attributeOp = new ListDictionary();
                            // The attribute is paired with ")". In satisfiedAnalysis that operator
                            // never short-circuits a join, and its fold ends with the value of the
                            // attribute's last record.
                            attributeOp.Add(attribute, ")");
                            join.Add(joinCounter, attributeOp);
                            joinCounter++;
                        }
                    }
                    else if (key.Equals("and"))
                    {
                        boolean1 = value;
                        // An "and" before "entails" is ignored, so premise attributes never form
                        // joins.
                        if (entailsFound)
                        {
                            // A join reaches the result when an "and" or "or" follows it, or
                            // as an "and" join at the end of the tokens.
                            dictionary.Add(join, key);
                            // A new join object is started so the one just stored is not changed
                            // by later tokens.
                            join = new ListDictionary();
                        }
                    }
                    else if (key.Equals("or"))
                    {
                        boolean1 = value;
                        if (entailsFound)
                        {
                            // Same as the "and" case, but the stored tag "or" lets a true join
                            // settle the statement.
                            dictionary.Add(join, key);
                            join = new ListDictionary();
                        }
                    }
                    else if (key.Equals("openingBracket"))
                    {
                        // Opening brackets, square brackets and any unlisted token keys add
                        // nothing here; grouping is reflected only by the ")" pairing.
                        continue;
                    }
                    else if (key.Equals("closingsquarebracket"))
                    {
                        continue;
                    }
                    else if (key.Equals("openingsquarebracket"))
                    {
                        continue;
                    }

                }

            }
            // A statement whose tokens end right after "and" or "or" leaves an empty join, which
            // is not added.
            if (join.Count > 0)
            {
                dictionary.Add(join, "and");
            }
            // Always returns exactly one entry, which is why the outer loop in satisfiedAnalysis
            // makes at most one pass.
            return new ListDictionary { { attributes, dictionary } };
        }

        /// <summary>
        /// Walks the stacked interaction history and, for each interaction of the subject agent whose active action or event
        /// carries the given attribute, evaluates the tokenised policy content into true/false entries per clause.
        /// The clauses are synthesised into a single boolean for the interaction record, which is returned keyed by the agents of the record.
        /// With a LAST-TIME operator only the latest matching record is considered.
        /// </summary>
        /// <param name="sendAgent"></param>
        /// <param name="receiveAgent"></param>
        /// <param name="subjectAgent"></param>
        /// <param name="tokenisedAggregationThenContent"></param>
        /// <param name="tokenisedContent"></param>
        /// <param name="attribute"></param>
        /// <returns></returns>
        private static Dictionary<Dictionary<Dictionary<Agent, Agent>, ListDictionary>, bool> checkAttributePolicySatisfaction(Agent sendAgent, Agent receiveAgent, Agent subjectAgent, ListDictionary tokenisedAggregationThenContent, ListDictionary tokenisedContent, Attribute attribute, Context contextInstance)
        {
            // Clause store shared by every record this call evaluates. Each key is a clause of
            // boolean entries and each value is the joiner label that closed it, or "NOJOIN" for a
            // record's final clause.
            ListDictionary data1 = new ListDictionary();
            // The clause being filled by the token walk. It is replaced with a new object after
            // each joiner token and after each record.
            ListDictionary currentEval1 = new ListDictionary();
            // Stays empty until a temporalconstraint token is read during a token walk, so the
            // LAST-TIME exits cannot fire before the first record is evaluated.
            string aggregationOperator = "";
            // Used only as a running source of keys for clause entries. Every Add is followed by
            // an increment, so keys never repeat within a clause; the starting value does not
            // change any result.
            int totalInteractions = HistorySerialisationEngine.totalInteractions();
            // Keyed by each kept record's agents dictionary. Dictionaries compare by reference, so
            // a different record object is a different key.
            Dictionary<Dictionary<Dictionary<Agent, Agent>, ListDictionary>, bool> aggregationRepository = new Dictionary<Dictionary<Dictionary<Agent, Agent>, ListDictionary>, bool>();
            // Counts skipped subject records; only whether it is still 0 affects the code below.
            int temporalEval = 0;
            // A Stack enumerates from its top, so the most recently pushed interaction id is
            // visited first. Under LAST-TIME, the first record that gets evaluated is therefore
            // the one nearest the top.
            Stack<int> interactionSet = HistorySerialisationEngine.getStackedInteractionList();
            foreach (int interactionId in interactionSet)
            {
                // Each interaction is deserialised for the
                // EmulationEnvironmentWindow.sourceAgentName agent. Ids that yield no item are
                // passed over.
                HistoryItem item = HistorySerialisationEngine.deSerialiseInteractionHistory(interactionId, EmulationEnvironmentWindow.sourceAgentName);
                if (item == null)
                {
                    continue;
                }
                ListDictionary history = item.interactionHistoryItem;
                foreach (DictionaryEntry interactionEntry in history)
                {
                    // The action list can hold Attribute and GroupFunction objects among others.
                    // The tests below pick them out with "as" casts and ignore every other type.
                    List<object> actionList = (List<object>)interactionEntry.Key;
                    Dictionary<Dictionary<Agent, Agent>, ListDictionary> agents = (Dictionary<Dictionary<Agent, Agent>, ListDictionary>)interactionEntry.Value;
                    State state = null;
                    Transition transition = null;
                    Agent sender = null;
                    Agent target = null;
                    Agent agent1 = null;
                    // State, transition and agent1 are declared per history entry, not per agent
                    // pair, so they carry over to the next pair if its data is empty.
                    foreach (KeyValuePair<Dictionary<Agent, Agent>, ListDictionary> agentpair in agents)
                    {
                        Dictionary<Agent, Agent> sendToList = (Dictionary<Agent, Agent>)agentpair.Key;

                        // If the pair dictionary holds several entries, the last one enumerated
                        // sets sender and target.
                        foreach (KeyValuePair<Agent, Agent> sendTo in sendToList)
                        {
                            sender = (Agent)sendTo.Key;
                            target = (Agent)sendTo.Value;
                        }
                        ListDictionary data = agentpair.Value;

                        // The last entry wins. Clearing the other field leaves exactly one of
                        // state or transition set when any entry is a State or a Transition.
                        foreach (DictionaryEntry item12 in data)
                        {
                            agent1 = (Agent)item12.Key;
                            if (item12.Value is State)
                            {
                                state = (State)item12.Value;
                                transition = null;
                            }
                            else if (item12.Value is Transition)
                            {
                                transition = (Transition)item12.Value;
                                state = null;
                            }
                        }
                        // Only records whose last-listed agent has the subject agent's name are
                        // considered.
                        if (subjectAgent.agentName.Equals(agent1.agentName))
                        {
                            // The first subject record met in the history is skipped without
                            // evaluation, whatever it carries. Example: with subject records at
                            // stack ids 9, 8 and 7, id 9 is skipped and id 8 is the first one that
                            // can be evaluated.
                            if (temporalEval == 0)
                            {
                                temporalEval++;
                                // This continue also bypasses the LAST-TIME check at the end of
                                // the pair loop, so the walk goes on to the next record.
                                continue;
                            }
                            bool processStateTransition = false;
                            // The record is evaluated only if the attribute, matched by name, is
                            // one of the parameterised operational attributes of the state's
                            // active action or of the transition's active event.
                            if (state != null)
                            {
                                Action subject = state.activeAction;
                                if (subject != null)
                                {
                                    foreach (Attribute attr in subject.parameterisedOperationalAttributes)
                                    {
                                        if (attribute.name.Equals(attr.name))
                                        {
                                            processStateTransition = true;
                                            break;
                                        }
                                    }
                                }
                            }
                            else if (transition != null)
                            {
                                if (transition.activeEvent != null)
                                {
                                    foreach (Attribute attr in transition.activeEvent.parameterisedOperationalAttributes)
                                    {
                                        if (attribute.name.Equals(attr.name))
                                        {
                                            processStateTransition = true;
                                            break;
                                        }
                                    }
                                }
                            }
                            // Records that do not carry the attribute contribute no result and do
                            // not trigger the LAST-TIME exit.
                            if (!processStateTransition) continue;
                            // Parsing context is reset per record. _attribute and _subject
                            // remember the last subject-setting token, and operator1 the last
                            // comparison operator, for the number and string tokens that follow.
                            bool inner_join = false;
                            bool function_join = false;
                            string _subject = "";
                            string _attribute = "";
                            string operator1 = "";
                            string last = "";
                            // Walks the policy content once per kept record. Most tokens append
                            // one boolean entry to the current clause: structural tokens append
                            // true, and tests append true or false. A number token that does not
                            // parse, or that does not follow a matched attribute, appends nothing.
                            foreach (DictionaryEntry item11 in tokenisedContent)
                            {
                                int id1 = (int)item11.Key;
                                Dictionary<string, string> subdictionary = (Dictionary<string, string>)item11.Value;
                                foreach (KeyValuePair<string, string> data1_ in subdictionary)
                                {
                                    var key = data1_.Key;
                                    var value = data1_.Value;
                                    // The test passes when the current state's name, or the
                                    // transition's end state, equals the token value. With neither
                                    // a state nor a transition, the entry is false.
                                    if (key.Equals("functionalAttribute"))
                                    {

                                        bool found = false;
                                        if (state != null)
                                        {
                                            if (state.name.Equals(value))
                                            {
                                                inner_join = true;
                                                currentEval1.Add(totalInteractions, true);
                                                totalInteractions++;
                                                found = true;
                                                _subject = value;
                                                _attribute = key;
                                            }
                                        }
                                        else if (transition != null)
                                        {
                                            String attributeFunctionalTransitionName = transition.endState;
                                            if (attributeFunctionalTransitionName.Equals(value))
                                            {
                                                inner_join = true;
                                                found = true;
                                                currentEval1.Add(totalInteractions, true);
                                                totalInteractions++;
                                                _subject = value;
                                                _attribute = key;
                                            }
                                        }
                                        if (!found)
                                        {
                                            currentEval1.Add(totalInteractions, false);
                                            totalInteractions++;
                                        }
                                    }
                                    else if (key.Equals("temporalconstraint"))
                                    {
                                        currentEval1.Add(totalInteractions, true);
                                        aggregationOperator = value;
                                        totalInteractions++;
                                    }
                                    else if (key.Equals("attribute"))
                                    {
                                        bool found = false;
                                        foreach (object item1 in actionList)
                                        {
                                            object itemValue = item1;
                                            Attribute actionAttribute = itemValue as Attribute;
                                            if (actionAttribute != null)
                                            {
                                                if (actionAttribute.name.Equals(value))
                                                {
                                                    currentEval1.Add(totalInteractions, true);
                                                    totalInteractions++;
                                                    found = true;
                                                    _subject = value;
                                                    _attribute = key;
                                                    break;
                                                }
                                            }
                                        }
                                        if (!found)
                                        {
                                            currentEval1.Add(totalInteractions, false);
                                            totalInteractions++;
                                        }
                                    }
                                    else if (key.Equals("number"))
                                    {
                                        double number;
                                        bool isNumber = Double.TryParse(value, out number);
                                        if (isNumber)
                                        {
                                            // The parsed token value is kept here because each
                                            // later TryParse on an attribute's activeDomain
                                            // overwrites number with that attribute's own value.
                                            double number_search = Convert.ToDouble(value);
                                            // Numeric comparison applies only while the context is
                                            // a matched attribute; under sender, receiver, subject
                                            // or groupFunction a number token adds no entry.
                                            if (_attribute.Equals("attribute"))
                                            {
                                                bool found = false;
                                                foreach (object item3 in actionList)
                                                {
                                                    object itemValue = item3;
                                                    Attribute actionAttribute = itemValue as Attribute;
                                                    if (actionAttribute != null)
                                                    {
                                                        // Operators are compared as literal text: "=", "≠",
                                                        // "<" and ">". An operator outside this set never
                                                        // matches, so the token ends up false.
                                                        if (operator1.Equals("="))
                                                        {
                                                            if (actionAttribute.name.Equals(_subject))
                                                            {
                                                                // An attribute whose activeDomain does not parse as
                                                                // a number is passed over, so a lone non-numeric
                                                                // value ends the token as false.
                                                                if (double.TryParse(actionAttribute.activeDomain, out number))
                                                                {
                                                                    double activeDomain_number = Convert.ToDouble(actionAttribute.activeDomain);
                                                                    if (activeDomain_number == number_search)
                                                                    {
                                                                        currentEval1.Add(totalInteractions, true);
                                                                        totalInteractions++;
                                                                        found = true;
                                                                        break;
                                                                    }
                                                                }
                                                            }
                                                        }
                                                        else if (operator1.Equals("≠"))
                                                        {
                                                            if (actionAttribute.name.Equals(_subject))
                                                            {
                                                                if (double.TryParse(actionAttribute.activeDomain, out number))
                                                                {

                                                                    double activeDomain_number = Convert.ToDouble(actionAttribute.activeDomain);
                                                                    if (activeDomain_number != number_search)
                                                                    {
                                                                        currentEval1.Add(totalInteractions, true);
                                                                        totalInteractions++;
                                                                        found = true;
                                                                        break;
                                                                    }
                                                                }
                                                            }
                                                        }
                                                        else if (operator1.Equals("<"))
                                                        {
                                                            if (actionAttribute.name.Equals(_subject))
                                                            {
                                                                if (double.TryParse(actionAttribute.activeDomain, out number))
                                                                {
                                                                    double activeDomain_number = Convert.ToDouble(actionAttribute.activeDomain);
                                                                    if (activeDomain_number < number_search)
                                                                    {
                                                                        currentEval1.Add(totalInteractions, true);
                                                                        totalInteractions++;
                                                                        found = true;
                                                                        break;
                                                                    }
                                                                }
                                                            }
                                                        }
                                                        else if (operator1.Equals(">"))
                                                        {
                                                            if (actionAttribute.name.Equals(_subject))
                                                            {
                                                                if (double.TryParse(actionAttribute.activeDomain, out number))
                                                                {
                                                                    double activeDomain_number = Convert.ToDouble(actionAttribute.activeDomain);
                                                                    // Example: an action attribute named level with
                                                                    // activeDomain "5", operator ">" and number token
                                                                    // "3" gives 5 > 3, so a true entry. With "<" the
                                                                    // loop ends without a match and the false entry
                                                                    // below is added.
                                                                    if (activeDomain_number > number_search)
                                                                    {
                                                                        currentEval1.Add(totalInteractions, true);
                                                                        totalInteractions++;
                                                                        found = true;
                                                                        break;
                                                                    }
                                                                }
                                                            }
                                                        }
                                                    }
                                                }
                                                // Exactly one false entry is appended when no
                                                // attribute satisfied the comparison.
                                                if (!found)
                                                {
                                                    currentEval1.Add(totalInteractions, false);
                                                    totalInteractions++;
                                                }
                                            }
                                        }
                                    }
                                    else if (key.Equals("string"))
                                    {
                                        bool found = false;
                                        // Under an attribute context, the attribute's activeDomain
                                        // text is compared with the token value. Only "=" and "≠"
                                        // can match here, so "<" or ">" always gives false.
                                        if (_attribute.Equals("attribute"))
                                        {
                                            foreach (object item2 in actionList)
                                            {
                                                object itemValue = item2;
                                                Attribute actionAttribute = itemValue as Attribute;
                                                if (actionAttribute != null)
                                                {
                                                    if (operator1.Equals("="))
                                                    {
                                                        if (actionAttribute.name.Equals(_subject))
                                                        {
                                                            if (actionAttribute.activeDomain.Equals(value))
                                                            {
                                                                currentEval1.Add(totalInteractions, true);
                                                                totalInteractions++;
                                                                found = true;
                                                                break;
                                                            }
                                                        }
                                                    }
                                                    else if (operator1.Equals("≠"))
                                                    {
                                                        if (actionAttribute.name.Equals(_subject))
                                                        {
                                                            if (!actionAttribute.activeDomain.Equals(value))
                                                            {
                                                                currentEval1.Add(totalInteractions, true);
                                                                totalInteractions++;
                                                                found = true;
                                                                break;
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                        else if (_attribute.Equals("receiver"))
                                        {
                                            foreach (object item2 in actionList)
                                            {
                                                object itemValue = item2;
                                                if (operator1.Equals("="))
                                                {
                                                    if (receiveAgent.agentName.Equals(value))
                                                    {
                                                        currentEval1.Add(totalInteractions, true);
                                                        totalInteractions++;
                                                        found = true;
                                                        break;
                                                    }
                                                }
                                                else if (operator1.Equals("≠"))
                                                {
                                                    if (!receiveAgent.agentName.Equals(value))
                                                    {
                                                        currentEval1.Add(totalInteractions, true);
                                                        totalInteractions++;
                                                        found = true;
                                                        break;
                                                    }
                                                }
                                            }
                                        }
                                        else if (_attribute.Equals("sender"))
                                        {
                                            foreach (object item2 in actionList)
                                            {
                                                object itemValue = item2;
                                                if (operator1.Equals("="))
                                                {
                                                    if (sendAgent.agentName.Equals(value))
                                                    {
                                                        currentEval1.Add(totalInteractions, true);
                                                        totalInteractions++;
                                                        found = true;
                                                        break;
                                                    }
                                                }
                                                else if (operator1.Equals("≠"))
                                                {
                                                    if (!sendAgent.agentName.Equals(value))
                                                    {
                                                        currentEval1.Add(totalInteractions, true);
                                                        totalInteractions++;
                                                        found = true;
                                                        break;
                                                    }
                                                }
                                            }
                                        }
                                        else if (_attribute.Equals("subject"))
                                        {
                                            foreach (object item2 in actionList)
                                            {
                                                object itemValue = item2;
                                                if (operator1.Equals("="))
                                                {
                                                    if (subjectAgent.agentName.Equals(value))
                                                    {
                                                        currentEval1.Add(totalInteractions, true);
                                                        totalInteractions++;
                                                        found = true;
                                                        break;
                                                    }
                                                }
                                                else if (operator1.Equals("≠"))
                                                {
                                                    if (!subjectAgent.agentName.Equals(value))
                                                    {
                                                        currentEval1.Add(totalInteractions, true);
                                                        totalInteractions++;
                                                        found = true;
                                                        break;
                                                    }
                                                }
                                            }

                                        }
                                        // One false entry when no comparison held, including under
                                        // contexts none of these branches handle.
                                        if (!found)
                                        {
                                            currentEval1.Add(totalInteractions, false);
                                            totalInteractions++;
                                        }
                                    }
                                    else if (key.Equals("and"))
                                    {
                                        // The joiner adds a true entry, then the clause is stored
                                        // under the token's value and a new clause begins.
                                        // Example: attribute A, and, attribute B gives clause 1
                                        // with A's entry plus true, stored under that value, and
                                        // clause 2 with B's entry, stored later as "NOJOIN".
                                        currentEval1.Add(totalInteractions, true);
                                        totalInteractions++;
                                        last = value;
                                        data1.Add(currentEval1, value);
                                        currentEval1 = new ListDictionary();
                                    }
                                    else if (key.Equals("or"))
                                    {
                                        currentEval1.Add(totalInteractions, true);
                                        totalInteractions++;
                                        last = value;
                                        data1.Add(currentEval1, value);
                                        currentEval1 = new ListDictionary();
                                    }
                                    else if (key.Equals("sender"))
                                    {
                                        currentEval1.Add(totalInteractions, true);
                                        totalInteractions++;
                                        _attribute = key;
                                        _subject = value;
                                    }
                                    else if (key.Equals("lessthan") || key.Equals("greaterthan") || key.Equals("equals") || key.Equals("notequals"))
                                    {
                                        currentEval1.Add(totalInteractions, true);
                                        totalInteractions++;
                                        operator1 = value;
                                    }
                                    else if (key.Equals("receiver"))
                                    {
                                        currentEval1.Add(totalInteractions, true);
                                        totalInteractions++;
                                        _attribute = key;
                                        _subject = value;
                                    }
                                    else if (key.Equals("subject"))
                                    {
                                        currentEval1.Add(totalInteractions, true);
                                        totalInteractions++;
                                        _attribute = key;
                                        _subject = value;
                                    }
                                    else if (key.Equals("groupFunction"))
                                    {
                                        bool found = false;
                                        foreach (object item2 in actionList)
                                        {
                                            object itemValue = item2;
                                            GroupFunction groupFunction = itemValue as GroupFunction;
                                            if (groupFunction != null)
                                            {
                                                if (groupFunction.functionName.Equals(value))
                                                {
                                                    function_join = true;
                                                    currentEval1.Add(totalInteractions, true);
                                                    totalInteractions++;
                                                    found = true;
                                                    _attribute = key;
                                                    _subject = value;
                                                    break;
                                                }
                                            }
                                        }
                                        if (!found)
                                        {
                                            currentEval1.Add(totalInteractions, false);
                                            totalInteractions++;
                                        }
                                    }
                                    else if (key.Equals("openingBracket"))
                                    {
                                        currentEval1.Add(totalInteractions, true);
                                        totalInteractions++;
                                    }
                                    else if (key.Equals("comma"))
                                    {
                                        currentEval1.Add(totalInteractions, true);
                                        totalInteractions++;
                                    }
                                    else if (key.Equals("closingBracket"))
                                    {
                                        if (inner_join)
                                        {
                                            inner_join = false;
                                        }
                                        else if (function_join)
                                        {
                                            function_join = false;
                                        }
                                        currentEval1.Add(totalInteractions, true);
                                        totalInteractions++;
                                    }
                                    else if (key.Equals("closingsquarebracket"))
                                    {
                                        currentEval1.Add(totalInteractions, true);
                                        totalInteractions++;
                                    }
                                    else if (key.Equals("openingsquarebracket"))
                                    {
                                        currentEval1.Add(totalInteractions, true);
                                        totalInteractions++;
                                    }
                                }

                            }

                            // data1 lives outside the history loops, so clauses from earlier
                            // records are still present. If this clause object is already a key,
                            // a copy is added instead, since ListDictionary.Add throws on a
                            // duplicate key.
                            if (data1.Contains(currentEval1))
                            {
                                ListDictionary data2 = new ListDictionary();
                                foreach (DictionaryEntry item4 in currentEval1)
                                {
                                    data2.Add(item4.Key, item4.Value);
                                }
                                data1.Add(data2, "NOJOIN");
                            }
                            else
                            {
                                // A record's last clause is stored as "NOJOIN", so the walk below
                                // never stops or starts a skip on it.
                                data1.Add(currentEval1, "NOJOIN");
                            }
                            // A new clause object is started so the next record's token walk
                            // begins empty.
                            currentEval1 = new ListDictionary();
                            bool logicallyConjoinValue = false;
                            bool skipAndChain = false;
                            // Because data1 still holds clauses from earlier kept records, the
                            // walk starts with the oldest stored clause; under LAST-TIME only one
                            // record is evaluated, so only its clauses are present. Example: c1
                            // false "∧", c2 true "V", c3 true "NOJOIN": c1 starts a skip, c2 is
                            // skipped and, being "V", ends it, and c3 gives true.
                            foreach (DictionaryEntry item2 in data1)
                            {
                                ListDictionary subDictionary = (ListDictionary)item2.Key;
                                string subValue = (string)item2.Value;
                                // A skipped clause is not evaluated and leaves the running value
                                // false. Skipping continues while the skipped clauses are labelled
                                // "∧".
                                if (skipAndChain)
                                {
                                    skipAndChain = subValue.Equals("∧");
                                    continue;
                                }
                                // A clause counts as true only when every entry in it is true.
                                bool hasFalseEntry = false;
                                foreach (DictionaryEntry itemEntry in subDictionary)
                                {
                                    bool subValue1 = (bool)itemEntry.Value;
                                    if (!subValue1)
                                    {
                                        hasFalseEntry = true;
                                    }
                                }
                                if (!hasFalseEntry)
                                {
                                    logicallyConjoinValue = true;
                                }
                                else
                                {
                                    logicallyConjoinValue = false;
                                }
                                // A false clause skips the rest of its "∧" chain, and a true clause
                                // stops the walk under "V". Otherwise the walk continues, so the result is the
                                // value of the last clause examined. "NOJOIN" clauses never stop
                                // the walk.
                                if (subValue.Equals("∧"))
                                {
                                    if (!logicallyConjoinValue)
                                        skipAndChain = true;
                                }
                                else if (subValue.Equals("∧") && logicallyConjoinValue)
                                {
                                }
                                else if (subValue.Equals("V") && logicallyConjoinValue)
                                {
                                    break;
                                }
                                else if (subValue.Equals("V") && !logicallyConjoinValue)
                                {
                                }
                            }
                            // One boolean per kept record, keyed by that record's agents
                            // dictionary.
                            aggregationRepository.Add(agents, logicallyConjoinValue);
                        }
                        // aggregationOperator is set only by a temporalconstraint token while
                        // content is evaluated. This break and the two below leave every loop, so
                        // LAST-TIME evaluates the latest matching record only.
                        if (aggregationOperator.Equals("LAST-TIME")) break; // this makes sure computation is not repeated for agents in the history the operator type is LAST-TIME etc.
                    }
                    if (aggregationOperator.Equals("LAST-TIME")) break;
                }
                if (aggregationOperator.Equals("LAST-TIME")) break;
            }
            // Empty when no subject record after the first one carried the attribute;
            // satisfiedAnalysis then has no record results to fold for it.
            return aggregationRepository;
        }

        /// <summary>
        /// Holds one verdict per satisfiedAnalysis call on this instance, nested calls included.
        /// Each key pairs the evaluated joins with the statement text, and the value is the
        /// statement's combined result.
        /// </summary>
        public Dictionary<Dictionary<Dictionary<Dictionary<Dictionary<Attribute, Dictionary<Dictionary<Dictionary<Agent, Agent>, ListDictionary>, bool>>, string>, string>, string>, bool> processedAggregationStatements = new Dictionary<Dictionary<Dictionary<Dictionary<Dictionary<Attribute, Dictionary<Dictionary<Dictionary<Agent, Agent>, ListDictionary>, bool>>, string>, string>, string>, bool>();

    }
}
