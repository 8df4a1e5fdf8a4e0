/*
 * Decides whether an aggregation statement holds over every interaction in the serialised history.
 * satisfiedAnalysis has extractAttributeAndJoinsFromStatement split the statement into sequences
 * of attributes, each attribute carrying a union, intersection or ")" join and each sequence
 * closed by "and" or "or". For each attribute, checkAttributePolicySatisfaction walks the stacked
 * interaction list, tests the tokenised condition against each subject-agent state or transition
 * that carries the attribute, and returns one boolean per history mapping. satisfiedAnalysis folds
 * those booleans by the joins into one result and records it, with the whole dependency structure,
 * in processedAggregationStatements. Attributes with embedded aggregation statements are analysed
 * recursively into the same field.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Collections.Specialized;
/*
 * This class implements analysis of aggregatoin statements to check for satisfaction. This analysis is
 * carried out for the entire contextual history, thus the suffix All
 * Time
 */
using System.Linq;
using PMisuseAn.io;
using PMisuseAn.util;

namespace PMisuseAn.behaviour.model
{
    /// <summary>
    /// Holds no state except processedAggregationStatements, which every satisfiedAnalysis call on
    /// an instance adds to, recursive calls included. checkAttributePolicySatisfaction is static
    /// and gets its input from HistorySerialisationEngine, plus the source agent name from
    /// EmulationEnvironmentWindow.
    /// </summary>
    class AllTimeAggregationSatisfactionTest
    {
        /// <summary>
        /// Holds one entry per satisfiedAnalysis call. Reading the key from the outside in: the
        /// bundle results mapped to the statement text; then each sequence's attribute records
        /// mapped to its and/or join; then each attribute record mapped to its union, intersection
        /// or ")" join; and last the attribute mapped to its per-history-mapping results. The value
        /// is the joint result. Keys are fresh objects compared by reference, so analysing the same
        /// statement twice gives two entries. Nothing here clears it, so entries build up for the
        /// life of the instance.
        /// </summary>
        public Dictionary<Dictionary<Dictionary<Dictionary<Dictionary<Attribute, Dictionary<Dictionary<Dictionary<Agent, Agent>, ListDictionary>, bool>>, String>, String>, String>, bool> processedAggregationStatements = new Dictionary<Dictionary<Dictionary<Dictionary<Dictionary<Attribute, Dictionary<Dictionary<Dictionary<Agent, Agent>, ListDictionary>, bool>>, String>, String>, String>, bool>();
        /// <summary>
        /// tokenisedAggregationThenContent supplies the attribute structure, and tokenisedContent
        /// is the condition each attribute is tested against in the history. Only subjectAgent
        /// chooses which mappings are tested; all three agents can be compared by name through
        /// string tokens. Sequences are evaluated as they are built, so a true "or" sequence or a
        /// false "and" sequence stops the scan before later sequences are reached. The outcome is
        /// written to processedAggregationStatements, not returned.
        /// </summary>
        public void satisfiedAnalysis(Agent sendAgent, Agent receiveAgent, Agent subjectAgent, ListDictionary tokenisedAggregationThenContent, ListDictionary tokenisedContent, String aggregationStatement, Context contextInstance)
        {
            //get the attributes and joins associated with this aggregation
            ListDictionary policyAttributeAndJoinsDep = extractAttributeAndJoinsFromStatement(tokenisedAggregationThenContent, contextInstance);

            // Outermost result layer of this call: the bundle's sequence results mapped to this
            // aggregationStatement text. At the end it becomes the key of this call's entry in
            // processedAggregationStatements.
            Dictionary<Dictionary<Dictionary<Dictionary<Attribute, Dictionary<Dictionary<Dictionary<Agent, Agent>, ListDictionary>, Boolean>>, String>, String>, String> policyAttributeProcessingDep = new Dictionary<Dictionary<Dictionary<Dictionary<Attribute, Dictionary<Dictionary<Dictionary<Agent, Agent>, ListDictionary>, Boolean>>, String>, String>, String>();

            // Holds the result of the sequence evaluated most recently under its join. It stays
            // false when no sequence exists, for example when the statement has no "entails" token
            // and the bundle is therefore empty.
            bool jointresult = false;
            // Set when an "or" sequence comes out true or an "and" sequence comes out false. It
            // breaks out of the re-walk, then out of the sequence loop, then out of this bundle
            // loop.
            bool shortCircuit = false;
            // extractAttributeAndJoinsFromStatement returns a single entry, so this loop body runs
            // once per call.
            foreach (DictionaryEntry policyAttributeAndJoin in policyAttributeAndJoinsDep)
            {
                // The attribute names that appeared before "entails", keyed by position from 0.
                ListDictionary policyAttributes = (ListDictionary)policyAttributeAndJoin.Key;
                // The bundle. Each key is one sequence: position mapped to a one-entry
                // ListDictionary of attribute name to join. Each value is the "and" or "or" that
                // closed the sequence.
                ListDictionary policyAttributeJoins = (ListDictionary)policyAttributeAndJoin.Value;
                // Collects each sequence's attribute records, keyed to the sequence's and/or join,
                // in processing order. The evaluation below walks it again in full after every
                // addition.
                Dictionary<Dictionary<Dictionary<Attribute, Dictionary<Dictionary<Dictionary<Agent, Agent>, ListDictionary>, Boolean>>, String>, String> policyAttributeResultsDep = new Dictionary<Dictionary<Dictionary<Attribute, Dictionary<Dictionary<Dictionary<Agent, Agent>, ListDictionary>, Boolean>>, String>, String>();
                // Sequences arrive in the order their closing tokens appeared, because
                // ListDictionary keeps insertion order.
                foreach (DictionaryEntry policyAttributeJoin in policyAttributeJoins)
                {
                    // Keys are positions that keep counting across sequences, for example 0 and 1
                    // in the first sequence and 2 in the next.
                    ListDictionary policyAttributeSequence = (ListDictionary)policyAttributeJoin.Key;
                    String policyAttributeSequenceJoin = (String)policyAttributeJoin.Value;
                    // One entry per attribute evaluated in this sequence. Each entry is a fresh
                    // one-attribute record mapped to that attribute's union, intersection or ")"
                    // join.
                    Dictionary<Dictionary<Attribute, Dictionary<Dictionary<Dictionary<Agent, Agent>, ListDictionary>, Boolean>>, String> attributeResultsDep = new Dictionary<Dictionary<Attribute, Dictionary<Dictionary<Dictionary<Agent, Agent>, ListDictionary>, Boolean>>, String>();
                    // Stops early once an attribute's own join fires (see the check after the
                    // inner loop), so later attributes in the sequence are neither evaluated nor
                    // recorded.
                    foreach (DictionaryEntry policyAttribute in policyAttributeSequence)
                    {
                        Dictionary<Attribute, Dictionary<Dictionary<Dictionary<Agent, Agent>, ListDictionary>, Boolean>> attributeRecord = new Dictionary<Attribute, Dictionary<Dictionary<Dictionary<Agent, Agent>, ListDictionary>, Boolean>>();
                        // Becomes true when this attribute alone settles the sequence: under union
                        // when any mapping is true, under intersection when any mapping is false.
                        Boolean attributePolicySatisfaction = false;
                        // Filled from the single name in the entry. Each entry built by
                        // extractAttributeAndJoinsFromStatement holds exactly one name, so this is
                        // set before the firing check reads it.
                        Dictionary<Dictionary<Dictionary<Agent, Agent>, ListDictionary>, Boolean> attributePolicyMatchDep = null;
                        String attributeName = null;
                        String attributeProcessingJoin = null;
                        // Exactly one name mapped to its join, as built by
                        // extractAttributeAndJoinsFromStatement.
                        ListDictionary attributeMatchResultDep = (ListDictionary)policyAttribute.Value;
                        foreach (DictionaryEntry attributeReferenceResult in attributeMatchResultDep)
                        {
                            attributeName = (String)attributeReferenceResult.Key;
                            attributeProcessingJoin = (String)attributeReferenceResult.Value;
                            // Loads the full attribute by name from MisUseAnObjectsDB for the
                            // cluster in MainWindow.clusterName, including its
                            // aggregation_statements list.
                            Attribute attributeRef = MisUseAnObjectsDB.loadAttributeFull(attributeName, MainWindow.clusterName);

                            // Returns one true/false for each history mapping in which the subject
                            // agent's state or transition carries this attribute. It is empty when
                            // no mapping qualifies.
                            attributePolicyMatchDep = checkAttributePolicySatisfaction(sendAgent, receiveAgent, subjectAgent, tokenisedAggregationThenContent, tokenisedContent, attributeRef, contextInstance);
                            //allocate dependency details for analysis
                            attributeRecord = new Dictionary<Attribute, Dictionary<Dictionary<Dictionary<Agent, Agent>, ListDictionary>, Boolean>>();
                            attributeRecord.Add(attributeRef, attributePolicyMatchDep);
                            // Record keys are fresh dictionaries, so an attribute that appears
                            // twice in a sequence still gets two records.
                            attributeResultsDep.Add(attributeRecord, attributeProcessingJoin);
                            // Statements embedded in the attribute are analysed in full, each into
                            // its own processedAggregationStatements entry, before the next
                            // attribute is handled.
                            List<String> embeddedAggregationStatements = attributeRef.aggregation_statements;
                            // The recursion ends at attributes with no embedded statements; a
                            // chain of embedded statements keeps recursing until it reaches such
                            // attributes.
                            if (embeddedAggregationStatements.Count > 0)
                            {
                                foreach (String aggUsageStatement in embeddedAggregationStatements)
                                {
                                    String aggreg = aggUsageStatement;
                                    // A new analyser for each statement, so its
                                    // tokenisedThenContent holds only this statement's tokens.
                                    PolicyStatementAnalyser psa = new PolicyStatementAnalyser();
                                    // Fills psa.tokenisedThenContent, which the recursive call
                                    // reads as its attribute structure. The outer tokenisedContent
                                    // is reused as the condition.
                                    psa.ifThenUnlessContentTokenisation(aggreg);
                                    //allocate dependency details for analysis
                                    satisfiedAnalysis(sendAgent, receiveAgent, subjectAgent, psa.tokenisedThenContent, tokenisedContent, aggreg, contextInstance);
                                }
                            }
                        }

                        //check if union condition fired
                        foreach (KeyValuePair<Dictionary<Dictionary<Agent, Agent>, ListDictionary>, Boolean> attributeMatchResult in attributePolicyMatchDep)
                        {
                            // Only the first mapping result that fires matters. For example,
                            // results {false, true} under union fire on the second entry, while
                            // under ")" nothing fires and the sequence goes on to its next
                            // attribute.
                            Boolean result = attributeMatchResult.Value;
                            // attributeProcessingJoin is the value set in the loop above, which is
                            // the single join of this attribute.
                            if (result && attributeProcessingJoin.Equals("union"))
                            {
                                attributePolicySatisfaction = true;
                                break;
                            }
                            else if (!result && attributeProcessingJoin.Equals("intersection"))
                            {
                                //intersect condition fired
                                attributePolicySatisfaction = true;
                                break;
                            }
                        }
                        // Leaving here skips the rest of the sequence. This attribute's record was
                        // already added, so the evaluation below still sees it.
                        if (attributePolicySatisfaction)
                        {
                            // the object that generated this must be true - union or intersection
                            break;
                        }
                    }
                    //add to a more detailed dependency
                    policyAttributeResultsDep.Add(attributeResultsDep, policyAttributeSequenceJoin);
                    // Walks every sequence recorded so far, not only the one just added, each with
                    // the join stored with it.
                    foreach (KeyValuePair<Dictionary<Dictionary<Attribute, Dictionary<Dictionary<Dictionary<Agent, Agent>, ListDictionary>, Boolean>>, String>, String> policyAttributeResultPair in policyAttributeResultsDep)
                    {
                        // Attribute records of one sequence, in the order they were added.
                        Dictionary<Dictionary<Attribute, Dictionary<Dictionary<Dictionary<Agent, Agent>, ListDictionary>, Boolean>>, String> attributePolicyResult = policyAttributeResultPair.Key;
                        // Reset for each sequence. Every attribute record with non-empty mapping
                        // results overwrites it, so the sequence takes the result of its last such
                        // record, or false if it has none. For example, record x with union and
                        // {false, true}, then record y with ")" and {false}, gives false, from y.
                        Boolean prevAttributeResult = false;
                        foreach (KeyValuePair<Dictionary<Attribute, Dictionary<Dictionary<Dictionary<Agent, Agent>, ListDictionary>, Boolean>>, String> attributePolicyResultJoinPair in attributePolicyResult)
                        {
                            Dictionary<Attribute, Dictionary<Dictionary<Dictionary<Agent, Agent>, ListDictionary>, Boolean>> attributeResults = attributePolicyResultJoinPair.Key;
                            // The join recorded for this attribute: "union", "intersection" or
                            // ")".
                            String attributeResultJoin = attributePolicyResultJoinPair.Value;
                            foreach (var attributeResultRecord in attributeResults)
                            {
                                Attribute attRef = attributeResultRecord.Key;
                                Dictionary<Dictionary<Dictionary<Agent, Agent>, ListDictionary>, Boolean> attributeStatementResult = attributeResultRecord.Value;
                                // Counts the mapping results seen for the current attribute
                                // record. Zero marks the first result, which seeds the value.
                                int attMat = 0;
                                // The join in force for results after the first. Each record has a
                                // single join, so once set it equals attributeResultJoin.
                                String previousTestCondition = "";
                                foreach (var attributeStatementResultsList in attributeStatementResult)
                                {
                                    // One history mapping's outcome, as returned by
                                    // checkAttributePolicySatisfaction.
                                    Boolean statementMatchResult = attributeStatementResultsList.Value;
                                    // The first result seeds the value. Under union a true settles
                                    // the record at once, and under intersection a false does.
                                    // Under ")" no branch matches, so the value is simply taken
                                    // from this mapping below.
                                    if (attMat == 0)
                                    {
                                        //initial
                                        if (statementMatchResult && attributeResultJoin.Equals("union"))
                                        {
                                            prevAttributeResult = true;
                                            break;
                                        }
                                        else if (!statementMatchResult && attributeResultJoin.Equals("union"))
                                        {
                                            prevAttributeResult = false;
                                        }
                                        else if (!statementMatchResult && attributeResultJoin.Equals("intersection"))
                                        {
                                            prevAttributeResult = false;
                                            break;
                                        }
                                        else if (statementMatchResult && attributeResultJoin.Equals("intersection"))
                                        {
                                            prevAttributeResult = true;
                                        }
                                        // Kept so the results that follow know which rule applies.
                                        previousTestCondition = attributeResultJoin;
                                    }
                                    else
                                    {
                                        //prevResult true, we know the answer, break;
                                        if (prevAttributeResult && previousTestCondition.Equals("union"))
                                        {
                                            break;
                                        }
                                        //conditions not met
                                        else if (!prevAttributeResult && previousTestCondition.Equals("union"))
                                        {
                                            // Under union the first true settles the record as
                                            // true; false results leave it false and the scan goes
                                            // on, so union means that any mapping is true. For
                                            // example, {false, false, true} gives true at the
                                            // third result.
                                            if (statementMatchResult)
                                            {
                                                //policy condition satisfied
                                                prevAttributeResult = true;
                                                break;
                                            }
                                            else if (!statementMatchResult)
                                            {
                                                //keep going, just note that it's false for future evalutation.
                                                prevAttributeResult = false;
                                            }
                                        }
                                        else if (prevAttributeResult && previousTestCondition.Equals("intersection"))
                                        {
                                            //these are all in the unknown tense. we need all the statements match this condition
                                            if (statementMatchResult)
                                            {
                                                //policy condition satisfied
                                                prevAttributeResult = true;
                                            }
                                            else if (!statementMatchResult)
                                            {
                                                //keep going, just note that it's false for future evalutation.
                                                prevAttributeResult = false;
                                            }
                                        }
                                        else if (!prevAttributeResult && previousTestCondition.Equals("intersection"))
                                        {
                                            //intersecting condition, one is false 
                                            break;
                                        }
                                        // After this, the value is replaced below by the current
                                        // mapping's own result. Under intersection a false
                                        // therefore carries into the next iteration, which stops
                                        // the scan: {true, false, true} ends false after the
                                        // second result.
                                        previousTestCondition = attributeResultJoin;
                                    }
                                    // Overwrites whatever the branches set with this mapping's own
                                    // value. The branches matter through their breaks, which leave
                                    // before this line and keep the settled value. Under ")" this
                                    // line alone decides, so the record ends with its last
                                    // mapping's value; for example, {true, false} gives false.
                                    prevAttributeResult = attributeStatementResultsList.Value;
                                    attMat++;
                                }
                            }
                        }
                        //stack result
                        //if dependency result is true stack a trigger
                        if (prevAttributeResult && policyAttributeResultPair.Value.Equals("or"))
                        {
                            // The join is the token that closed this sequence, so in "x or y" x is
                            // stored with "or". A true x settles the whole statement as true, and
                            // later sequences, y included, are never evaluated.
                            jointresult = true;
                            shortCircuit = true;
                            break;
                        }
                        //if we have a false value for the overall result, we've exhausted our testing with the and/ or previously
                        else if (!prevAttributeResult && policyAttributeResultPair.Value.Equals("or"))
                        {
                            // A false "or" sequence leaves the decision to the sequence after it.
                            // Each addition re-walks from the start, so a later "and" sequence
                            // that is true can still turn the result true.
                            jointresult = false;
                        }
                        else if (prevAttributeResult && policyAttributeResultPair.Value.Equals("and"))
                        {
                            // A true "and" sequence keeps the statement true only until a later
                            // sequence is walked and sets jointresult again.
                            jointresult = true;
                        }
                        else if (!prevAttributeResult && policyAttributeResultPair.Value.Equals("and"))
                        {
                            //we return false
                            shortCircuit = true;
                            // A false "and" sequence makes the statement false and stops every
                            // further evaluation in this call.
                            jointresult = false;
                            break;
                        }
                    }
                    // Stops adding sequences once the statement is decided. The sequences after
                    // this point are neither evaluated nor recorded.
                    if (shortCircuit)
                    {
                        break;
                    }
                }
                // Records this bundle's results, including the sequences evaluated before any
                // short-circuit, under the statement text.
                policyAttributeProcessingDep.Add(policyAttributeResultsDep, aggregationStatement);
                if (shortCircuit)
                {
                    break;
                }
            }
            // Each call adds one entry. A recursive call finishes first, so its entry is added
            // before this one. For example, statement A with an attribute that carries statement B
            // adds B's entry, then A's.
            processedAggregationStatements.Add(policyAttributeProcessingDep, jointresult);
        }
        /// <summary>
        /// Splits the tokenised "then" part of an aggregation statement into its attribute
        /// structure. Attribute tokens seen before "entails" are collected by index. After
        /// "entails", each "union", "intersection" or closing bracket records the most recent
        /// attribute name with that join. Each "and" or "or" closes the current sequence into the
        /// bundle, and the end of the tokens closes the last one.
        /// </summary>
        private ListDictionary extractAttributeAndJoinsFromStatement(ListDictionary tokenisedAggregationThenContent, Context contextInstance)
        {
            String contextTemporalConstraintRef = "";
            int numTotalInteractions = HistorySerialisationEngine.totalInteractions();
            //Dictionary<attributeRef, attributeProcessingJoin>, initially empty list
            ListDictionary attributesMultAttributeProcessingJoinsStore = new ListDictionary();
            // Positions for names seen before "entails". It increases only when a name is stored,
            // so positions run from 0 with no gaps.
            int attributeIndex = 0;
            // The current sequence: position mapped to a one-entry ListDictionary of attribute
            // name to join. Each "and" or "or" replaces it with a new instance, so a stored
            // sequence is never changed afterwards.
            ListDictionary attStoreLD = new ListDictionary();
            // Maps each closed sequence to its closing join. Keys are sequence instances compared
            // by reference, so equal-looking sequences don't collide.
            ListDictionary bundleLD = new ListDictionary();
            // Not reset when a sequence closes, so positions keep counting across the whole
            // statement.
            int sequenceIndex = 0;
            // Turns true at "entails" and stays true. From then on attribute tokens only update
            // attributeName for the joins that follow, instead of being collected as names.
            bool attributefound = false;
            // The most recent attribute name. It is never cleared, so a join with no new attribute
            // before it repeats the name; for example, "b union closingBracket" records b twice.
            String attributeName = "";
            String joinRef = "";
            String joinRefSecondary = "";
            // Tokens are taken in the order of the input ListDictionary. Each record may hold
            // several key/value pairs, and these are handled in turn.
            foreach (DictionaryEntry aggForLoop in tokenisedAggregationThenContent)
            {
            	int index = (int)aggForLoop.Key;
                Dictionary<String, String> tokenisedAggregationThenContentRecord = (Dictionary<String, String>)aggForLoop.Value;
                foreach (KeyValuePair<String, String> tokIndividContent in tokenisedAggregationThenContentRecord)
                {
                    // The key names the token kind and the value holds its text.
                    String IndividContent = tokIndividContent.Key;
                    String TokenisedContent = tokIndividContent.Value;
                    if (IndividContent.Equals("temporalconstraint"))
                    {
                        contextTemporalConstraintRef = TokenisedContent;
                    }
                    else if (IndividContent.Equals("attribute"))
                    {
                        // Set by every attribute token, before and after "entails".
                        attributeName = TokenisedContent;
                        //collect attributes indexed to allow for sequential processing of statement
                        if (!attributefound && Enumerable.Count<char>(attributeName) > 0)
                        {
                            attributesMultAttributeProcessingJoinsStore.Add(attributeIndex, TokenisedContent);
                            attributeIndex++;
                        }
                    }
                    else if (IndividContent.Equals("entails"))
                    {
                        // Only switches mode; the text of the "entails" token goes into no result.
                        joinRef = TokenisedContent;
                        attributefound = true;
                    }
                    else if (IndividContent.Equals("union"))
                    {
                        joinRef = TokenisedContent;
                        // After "entails", a union closes the latest attribute name into the
                        // current sequence with the join "union". Before "entails", or while no
                        // name has been seen, nothing is stored.
                        if (attributefound && Enumerable.Count<char>(attributeName) > 0)
                        {
                            ListDictionary att = new ListDictionary();
                            att.Add(attributeName, IndividContent);
                            attStoreLD.Add(sequenceIndex, att);
                            sequenceIndex++;
                        }
                    }
                    else if (IndividContent.Equals("intersection"))
                    {
                        joinRef = TokenisedContent;
                        // Stores the latest name in the same way as union, with the join
                        // "intersection".
                        if (attributefound && Enumerable.Count<char>(attributeName) > 0)
                        {
                            ListDictionary att = new ListDictionary();
                            att.Add(attributeName, IndividContent);
                            attStoreLD.Add(sequenceIndex, att);
                            sequenceIndex++;
                        }
                    }
                    else if (IndividContent.Equals("closingBracket"))
                    {
                        joinRef = TokenisedContent;
                        if (attributefound && Enumerable.Count<char>(attributeName) > 0)
                        {
                            ListDictionary att = new ListDictionary();
                            // Stored as ")" instead of the token kind. satisfiedAnalysis treats
                            // ")" as neither union nor intersection, so such an attribute takes
                            // the value of its last mapping.
                            att.Add(attributeName, ")");
                            attStoreLD.Add(sequenceIndex, att);
                            sequenceIndex++;
                        }
                    }
                    else if (IndividContent.Equals("and"))
                    {
                        // Before "entails" an "and" is ignored. After it, the current sequence is
                        // closed under "and" even when it is empty, and an empty sequence later
                        // evaluates false.
                        joinRefSecondary = TokenisedContent;
                        if (attributefound)
                        {
                            bundleLD.Add(attStoreLD, IndividContent);
                            attStoreLD = new ListDictionary();
                        }
                    }
                    else if (IndividContent.Equals("or"))
                    {
                        joinRefSecondary = TokenisedContent;
                        if (attributefound)
                        {
                            // Closes the current sequence as "and" does, under "or".
                            bundleLD.Add(attStoreLD, IndividContent);
                            attStoreLD = new ListDictionary();
                        }
                    }
                    else if (IndividContent.Equals("openingBracket"))
                    {
                        // Bracket tokens other than closingBracket carry no join and are skipped.
                        // Token kinds not listed here are ignored as well.
                        continue;
                    }
                    else if (IndividContent.Equals("closingsquarebracket"))
                    {
                        continue;
                    }
                }


            }
            // The last sequence is closed by no "and" or "or". It is stored as an "and" sequence,
            // so it decides the statement when the sequences before it have not.
            if (attStoreLD.Count > 0)
            {
                bundleLD.Add(attStoreLD, "and");
            }
            ListDictionary attObjectStore = new ListDictionary();
            // A single entry: the names from before "entails" mapped to the bundle. For example,
            // the tokens attribute a, entails, attribute b, union, attribute c, closingBracket,
            // or, attribute d, intersection give {0:a} mapped to {{0:{b:union}, 1:{c:")"}}:or,
            // {2:{d:intersection}}:and}.
            attObjectStore.Add(attributesMultAttributeProcessingJoinsStore, bundleLD);

            //from here we will have an indexed sequence for processing
            //the statement correctly, possibly down to the second level.
            return attObjectStore;

        }

        #region policyCheckFunctions
        /// <summary>
        /// Tests one attribute against the interaction history. A history mapping qualifies when
        /// its target is the subject agent and its state action or transition event carries an
        /// attribute of this name. For each qualifying mapping, tokenisedContent is evaluated token
        /// by token against that entry's object list and its state or transition. The outcomes are
        /// split into segments at "and"/"or" tokens and folded into one boolean. Results are keyed
        /// by the history entry's mapping dictionary; entries that never qualify are absent.
        /// </summary>
        private static Dictionary<Dictionary<Dictionary<Agent, Agent>, ListDictionary>, Boolean> checkAttributePolicySatisfaction(Agent sendAgent, Agent receiveAgent, Agent subjectAgent, ListDictionary tokenisedAggregationThenContent, ListDictionary tokenisedContent, Attribute attribute, Context contextInstance)
        {
            // Emptied for each matching mapping, so a mapping is judged by its own segments only.
            ListDictionary tokenisedContentWithCaptureResults = new ListDictionary();
            // The current segment: running index mapped to the outcome of one token. Keys come
            // from indexed, which only increases, so keys never repeat within a call.
            ListDictionary historyIndexWithoutResults = new ListDictionary();
            String contextTemporalConstraintRef = "";
            // Starting value for token indexes. Segment keys are never read back, so only their
            // uniqueness matters, not their values.
            int indexed = HistorySerialisationEngine.totalInteractions();
            // Declared once per call, but each evaluated mapping overwrites it in the join loop
            // before it is stored.
            bool policyAttributeResult = false;
            // Keyed by reference to each history entry's whole mapping dictionary.
            Dictionary<Dictionary<Dictionary<Agent, Agent>, ListDictionary>, Boolean> policyAttributeResultWithDependenciesStore = new Dictionary<Dictionary<Dictionary<Agent, Agent>, ListDictionary>, Boolean>();

            // Enumerating a Stack<int> yields items from the top of the stack downward without
            // popping them.
            Stack<int> ints = HistorySerialisationEngine.getStackedInteractionList();
            foreach (int i in ints)
            {
                // Each interaction is deserialised for the source agent chosen in
                // EmulationEnvironmentWindow. Interactions that come back null are skipped.
                HistoryItem hist = HistorySerialisationEngine.deSerialiseInteractionHistory(i, EmulationEnvironmentWindow.sourceAgentName);
                if (hist == null)
                {
                    continue;
                }
                // Each entry pairs a list of captured objects, in which Attributes and
                // GroupFunctions are looked for, with a mapping from agent pairs to each agent's
                // State or Transition.
                ListDictionary histItem = hist.interactionHistoryItem;
                //in an interactionHistoryItem
                foreach (DictionaryEntry histItemDictionaryEntry in histItem)
                {
                    //collect attributes contained in each state and transition (in the state column of the interaction history)
                    // use them to check if the attributes in tokenisedContent
                    List<object> attributeList = (List<object>)histItemDictionaryEntry.Key;
                    //for each interaction we will need to iterate through the attribute list.
                    Dictionary<Dictionary<Agent, Agent>, ListDictionary> event_state_associatedEvent_State_RecvSnd_sendRecv_Mapping = (Dictionary<Dictionary<Agent, Agent>, ListDictionary>)histItemDictionaryEntry.Value;
                    // Declared once per history entry. If a mapping's list holds neither a State
                    // nor a Transition, the State or Transition from the previous mapping of the
                    // same entry stays in force.
                    State s = null;
                    Transition t = null;
                    // recv and snd take the last pair of the swap dictionary; target takes the
                    // agent of the last list entry.
                    Agent recv = null; Agent snd = null; Agent target = null;
                    foreach (KeyValuePair<Dictionary<Agent, Agent>, ListDictionary> event_state_associatedEvent_State_Mapping in event_state_associatedEvent_State_RecvSnd_sendRecv_Mapping)
                    {
                        Dictionary<Agent, Agent> receiveSndAgent_SndReceiveAgentSwap = event_state_associatedEvent_State_Mapping.Key;
                        foreach (KeyValuePair<Agent, Agent> swap in receiveSndAgent_SndReceiveAgentSwap)
                        {
                            recv = swap.Key;
                            snd = swap.Value;
                        }
                        // use state and event to check if attribute actually changed
                        ListDictionary stateAndOptionalEvent_Stateobjects = event_state_associatedEvent_State_Mapping.Value;
                        //find out if there was an equivalence in the state tokenised attribute and the key attribute, ignore otherwise
                        foreach (DictionaryEntry listDictionaryStateEventLoop in stateAndOptionalEvent_Stateobjects)
                        {
                            // Only the last entry survives this loop. A State clears t and a
                            // Transition clears s, so at most one of them is set afterwards.
                            target = (Agent)listDictionaryStateEventLoop.Key;
                            if (listDictionaryStateEventLoop.Value is State)
                            {
                                s = (State)listDictionaryStateEventLoop.Value;
                                t = null;
                            }
                            else if (listDictionaryStateEventLoop.Value is Transition)
                            {
                                t = (Transition)listDictionaryStateEventLoop.Value;
                                s = null;
                            }
                        }
                        //the agents in subject place
                        if (subjectAgent.agentName.Equals(target.agentName))
                        {
                            //we now check to see if the attribute is contained in this agents state
                            Boolean attributeContainedInState = false;
                            // Containment is by attribute name only. A State is checked through
                            // its active action's parameterised attributes, a Transition through
                            // its active event's. A missing action or event counts as not
                            // contained.
                            if (s != null)
                            {
                                Action action = s.activeAction;
                                if (action != null)
                                {
                                    foreach (Attribute vv in action.parameterisedOperationalAttributes)
                                    {
                                        Attribute state_reference_attribute = vv;
                                        //check if the attribute exists in collection, then check if the values match
                                        if (attribute.name.Equals(state_reference_attribute.name))
                                        {
                                            attributeContainedInState = true;
                                            break;
                                        }
                                    }
                                }
                            }
                            else if (t != null)
                            {
                                Transition tran = t;
                                if (tran.activeEvent != null)
                                {
                                    foreach (Attribute vv in tran.activeEvent.parameterisedOperationalAttributes)
                                    {
                                        Attribute state_reference_attribute = vv;
                                        //check if the attribute exists in collection, then check if the values match
                                        if (attribute.name.Equals(state_reference_attribute.name))
                                        {
                                            attributeContainedInState = true;
                                            break;
                                        }
                                    }
                                }
                            }

                            // Only mappings that carry the attribute are evaluated and stored; the
                            // others leave no entry in the result.
                            if (attributeContainedInState)
                            {
                                tokenisedContentWithCaptureResults = new ListDictionary();
                                // Set by a matching functionalAttribute or groupFunction token and
                                // cleared at the next closingBracket.
                                Boolean functionalAttributeMatch = false;
                                Boolean groupFunctionMatch = false;
                                // Name and kind of the last operand that matched; a following
                                // number or string token compares against it. Both persist across
                                // the segments of one mapping and start empty for the next
                                // mapping.
                                String lastAttributeKeyName = "";
                                String lastAttributeName = "";
                                String joinRef = "";
                                // Operator text from the last comparison token, matched against
                                // "=", "≠", "<" and ">". Any other value, or "<" and ">" for
                                // strings, leaves a number or string check recording false.
                                String lastOperatorUsed = "";
                                // Tokens are evaluated left to right. Most kinds record one
                                // outcome each. A number token records nothing unless it parses
                                // and follows a matched attribute, and kinds not listed record
                                // nothing.
                                foreach (DictionaryEntry tokenisedContentDictionaryLoop in tokenisedContent)
                                {
                                    Dictionary<String, String> tokenisedContentRecord = (Dictionary<String, String>)tokenisedContentDictionaryLoop.Value;
                                    foreach (KeyValuePair<String, String> tokenisedContentRecordKVP in tokenisedContentRecord)
                                    {
                                        String tokenisedContentKey = tokenisedContentRecordKVP.Key;
                                        String tokenisedContentValue = tokenisedContentRecordKVP.Value;
                                        if (tokenisedContentKey.Equals("functionalAttribute"))
                                        {
                                            Boolean attribMatched = false;
                                            // For a State the value is compared with the state's
                                            // name, for a Transition with its end state. A match
                                            // also makes this token the operand for the
                                            // comparisons that follow.
                                            if (s != null)
                                            {
                                                //proceed with functional attribute check using Agent Name as operator
                                                if (s.name.Equals(tokenisedContentValue))
                                                {
                                                    functionalAttributeMatch = true;
                                                    historyIndexWithoutResults.Add(indexed, true);
                                                    indexed++;
                                                    attribMatched = true;
                                                    lastAttributeKeyName = tokenisedContentValue;
                                                    lastAttributeName = tokenisedContentKey;
                                                }
                                            }
                                            else if (t != null)
                                            {
                                                //agent name,
                                                String endState = t.endState;
                                                if (endState.Equals(tokenisedContentValue))
                                                {
                                                    functionalAttributeMatch = true;
                                                    attribMatched = true;
                                                    historyIndexWithoutResults.Add(indexed, true);
                                                    indexed++;
                                                    lastAttributeKeyName = tokenisedContentValue;
                                                    lastAttributeName = tokenisedContentKey;
                                                }
                                            }
                                            // A mismatch records false, so the segment that
                                            // contains it fails.
                                            if (!attribMatched)
                                            {
                                                historyIndexWithoutResults.Add(indexed, false);
                                                indexed++;
                                            }
                                        }
                                        else if (tokenisedContentKey.Equals("temporalconstraint"))
                                        {
                                            //Might be useful to see how fresh these results are
                                            historyIndexWithoutResults.Add(indexed, true);
                                            // Recorded as true whatever the value; the constraint
                                            // text is kept but does not affect the outcome.
                                            contextTemporalConstraintRef = tokenisedContentValue;
                                            indexed++;
                                        }
                                        else if (tokenisedContentKey.Equals("attribute"))
                                        {
                                            // True when the history entry's list holds an
                                            // Attribute of that name. That name then becomes the
                                            // operand for a following number or string.
                                            Boolean attributeMatched = false;
                                            foreach (object entry in attributeList)
                                            {
                                                // The as-cast skips entries that are not Attributes,
                                                // such as GroupFunctions.
                                                Attribute attEntry = entry as Attribute;
                                                if (attEntry != null)
                                                {
                                                    if (attEntry.name.Equals(tokenisedContentValue))
                                                    {
                                                        historyIndexWithoutResults.Add(indexed, true);
                                                        indexed++;
                                                        attributeMatched = true;
                                                        lastAttributeKeyName = tokenisedContentValue;
                                                        lastAttributeName = tokenisedContentKey;
                                                        break;
                                                    }
                                                }
                                            }
                                            // An unmatched attribute records false and leaves the
                                            // previous operand in place.
                                            if (!attributeMatched)
                                            {
                                                historyIndexWithoutResults.Add(indexed, false);
                                                indexed++;
                                            }
                                        }
                                        else if (tokenisedContentKey.Equals("number"))
                                        {
                                            double dVal = 0;
                                            // A value that does not parse records nothing for this
                                            // token.
                                            if (double.TryParse(tokenisedContentValue, out dVal))
                                            {
                                                double tokenisedNumber = Convert.ToDouble(tokenisedContentValue);
                                                //last processed keyName is attribute, should check to see if attribute operator number checks out
                                                if (lastAttributeName.Equals("attribute"))
                                                {
                                                    // Compares the operand attribute's activeDomain,
                                                    // parsed as a double, with the number under the last
                                                    // operator. For example, activeDomain "30" with
                                                    // operator "<" and number 40 records true; with ">"
                                                    // no entry satisfies the test and false is recorded.
                                                    // A non-numeric activeDomain never satisfies it.
                                                    Boolean numberProcessed = false;
                                                    foreach (object entry in attributeList)
                                                    {
                                                        Attribute attEntry = entry as Attribute;
                                                        if (attEntry != null)
                                                        {
                                                            if (lastOperatorUsed.Equals("="))
                                                            {
                                                                if (attEntry.name.Equals(lastAttributeKeyName))
                                                                {
                                                                    double dt;
                                                                    if (double.TryParse(attEntry.activeDomain, out dt))
                                                                    {
                                                                        double attValue = Convert.ToDouble(attEntry.activeDomain);
                                                                        // Exact double equality; the ≠ branch below is its
                                                                        // negation.
                                                                        if (attValue == tokenisedNumber)
                                                                        {
                                                                            historyIndexWithoutResults.Add(indexed, true);
                                                                            indexed++;
                                                                            numberProcessed = true;
                                                                            break;
                                                                        }
                                                                    }
                                                                }
                                                            }
                                                            else if (lastOperatorUsed.Equals("≠"))
                                                            {
                                                                if (attEntry.name.Equals(lastAttributeKeyName))
                                                                {
                                                                    double dt;
                                                                    if (double.TryParse(attEntry.activeDomain, out dt))
                                                                    {
                                                                        double attValue = Convert.ToDouble(attEntry.activeDomain);
                                                                        if (!(attValue == tokenisedNumber))
                                                                        {
                                                                            historyIndexWithoutResults.Add(indexed, true);
                                                                            indexed++;
                                                                            numberProcessed = true;
                                                                            break;
                                                                        }
                                                                    }
                                                                }
                                                            }
                                                            else if (lastOperatorUsed.Equals("<"))
                                                            {
                                                                if (attEntry.name.Equals(lastAttributeKeyName))
                                                                {
                                                                    double dt;
                                                                    if (double.TryParse(attEntry.activeDomain, out dt))
                                                                    {
                                                                        double attValue = Convert.ToDouble(attEntry.activeDomain);
                                                                        if (attValue < tokenisedNumber)
                                                                        {
                                                                            historyIndexWithoutResults.Add(indexed, true);
                                                                            indexed++;
                                                                            numberProcessed = true;
                                                                            break;
                                                                        }
                                                                    }
                                                                }
                                                            }
                                                            else if (lastOperatorUsed.Equals(">"))
                                                            {

                                                                if (attEntry.name.Equals(lastAttributeKeyName))
                                                                {
                                                                    double dt;
                                                                    if (double.TryParse(attEntry.activeDomain, out dt))
                                                                    {
                                                                        double attValue = Convert.ToDouble(attEntry.activeDomain);
                                                                        if (attValue > tokenisedNumber)
                                                                        {
                                                                            historyIndexWithoutResults.Add(indexed, true);
                                                                            indexed++;
                                                                            numberProcessed = true;
                                                                            break;
                                                                        }
                                                                    }
                                                                }
                                                            }
                                                        }
                                                    }
                                                    //no policy value found in the state operators and attributes
                                                    if (!numberProcessed)
                                                    {
                                                        historyIndexWithoutResults.Add(indexed, false);
                                                        indexed++;
                                                    }
                                                }
                                            }
                                        }
                                        else if (tokenisedContentKey.Equals("string"))
                                        {
                                            //detected operation of state
                                            Boolean stringProcessed = false;
                                            // After an attribute operand, the attribute's
                                            // activeDomain is compared as a string under = or ≠.
                                            if (lastAttributeName.Equals("attribute"))
                                            {
                                                foreach (object entry in attributeList)
                                                {
                                                    Attribute attEntry = entry as Attribute;
                                                    if (attEntry != null)
                                                    {
                                                        if (lastOperatorUsed.Equals("="))
                                                        {
                                                            if (attEntry.name.Equals(lastAttributeKeyName))
                                                            {
                                                                // string.Equals here is an ordinal, case-sensitive
                                                                // comparison.
                                                                if (attEntry.activeDomain.Equals(tokenisedContentValue))
                                                                {
                                                                    historyIndexWithoutResults.Add(indexed, true);
                                                                    indexed++;
                                                                    stringProcessed = true;
                                                                    break;
                                                                }
                                                            }
                                                        }
                                                        else if (lastOperatorUsed.Equals("≠"))
                                                        {
                                                            if (attEntry.name.Equals(lastAttributeKeyName))
                                                            {
                                                                if (!attEntry.activeDomain.Equals(tokenisedContentValue))
                                                                {
                                                                    historyIndexWithoutResults.Add(indexed, true);
                                                                    indexed++;
                                                                    stringProcessed = true;
                                                                    break;
                                                                }
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                            else if (lastAttributeName.Equals("receiver"))
                                            {
                                                //could be subject or receiver
                                                foreach (object entry in attributeList)
                                                {
                                                    // The comparison with the receiver's name does not
                                                    // depend on the list entry. It runs once when the
                                                    // list has any entry and never when the list is
                                                    // empty, which then records false.
                                                    if (lastOperatorUsed.Equals("="))
                                                    {
                                                        if (receiveAgent.agentName.Equals(tokenisedContentValue))
                                                        {
                                                            historyIndexWithoutResults.Add(indexed, true);
                                                            indexed++;
                                                            stringProcessed = true;
                                                            break;
                                                        }
                                                    }
                                                    else if (lastOperatorUsed.Equals("≠"))
                                                    {
                                                        if (!receiveAgent.agentName.Equals(tokenisedContentValue))
                                                        {
                                                            historyIndexWithoutResults.Add(indexed, true);
                                                            indexed++;
                                                            stringProcessed = true;
                                                            break;
                                                        }
                                                    }
                                                }
                                            }
                                            else if (lastAttributeName.Equals("sender"))
                                            {
                                                //could be subject or receiver
                                                foreach (object entry in attributeList)
                                                {
                                                    if (lastOperatorUsed.Equals("="))
                                                    {
                                                        // Same pattern as the receiver branch, using the
                                                        // sender's name.
                                                        if (sendAgent.agentName.Equals(tokenisedContentValue))
                                                        {
                                                            historyIndexWithoutResults.Add(indexed, true);
                                                            indexed++;
                                                            stringProcessed = true;
                                                            break;
                                                        }
                                                    }
                                                    else if (lastOperatorUsed.Equals("≠"))
                                                    {
                                                        if (!sendAgent.agentName.Equals(tokenisedContentValue))
                                                        {
                                                            historyIndexWithoutResults.Add(indexed, true);
                                                            indexed++;
                                                            stringProcessed = true;
                                                            break;
                                                        }
                                                    }
                                                }
                                            }
                                            else if (lastAttributeName.Equals("subject"))
                                            {
                                                //could be subject or receiver
                                                foreach (object entry in attributeList)
                                                {
                                                    if (lastOperatorUsed.Equals("="))
                                                    {
                                                        // Same pattern again, using the subject agent's
                                                        // name.
                                                        if (subjectAgent.agentName.Equals(tokenisedContentValue))
                                                        {
                                                            historyIndexWithoutResults.Add(indexed, true);
                                                            indexed++;
                                                            stringProcessed = true;
                                                            break;
                                                        }
                                                    }
                                                    else if (lastOperatorUsed.Equals("≠"))
                                                    {
                                                        if (!subjectAgent.agentName.Equals(tokenisedContentValue))
                                                        {
                                                            historyIndexWithoutResults.Add(indexed, true);
                                                            indexed++;
                                                            stringProcessed = true;
                                                            break;
                                                        }
                                                    }
                                                }
                                            }

                                            // A string whose comparison found no match, or one
                                            // that followed a functional attribute or group
                                            // function operand, records false.
                                            if (!stringProcessed)
                                            {
                                                historyIndexWithoutResults.Add(indexed, false);
                                                indexed++;
                                            }
                                        }
                                        else if (tokenisedContentKey.Equals("and"))
                                        {
                                            // The "and" token itself counts as true and ends the
                                            // current segment. The segment is stored with the
                                            // token's value as its join, and the join loop later
                                            // looks for "∧".
                                            historyIndexWithoutResults.Add(indexed, true);
                                            indexed++;
                                            joinRef = tokenisedContentValue;
                                            tokenisedContentWithCaptureResults.Add(historyIndexWithoutResults, tokenisedContentValue);
                                            historyIndexWithoutResults = new ListDictionary();
                                        }
                                        else if (tokenisedContentKey.Equals("or"))
                                        {
                                            // Handled like "and"; for this join the loop below
                                            // looks for "V".
                                            historyIndexWithoutResults.Add(indexed, true);
                                            indexed++;
                                            joinRef = tokenisedContentValue;
                                            tokenisedContentWithCaptureResults.Add(historyIndexWithoutResults, tokenisedContentValue);
                                            historyIndexWithoutResults = new ListDictionary();
                                        }
                                        else if (tokenisedContentKey.Equals("sender"))
                                        {
                                            //collect sender
                                            historyIndexWithoutResults.Add(indexed, true);
                                            // Sender, receiver and subject tokens count as true
                                            // and become the operand, so a following string
                                            // compares that agent's name.
                                            indexed++;
                                            lastAttributeName = tokenisedContentKey;
                                            lastAttributeKeyName = tokenisedContentValue;
                                        }
                                        else if (tokenisedContentKey.Equals("lessthan") || tokenisedContentKey.Equals("greaterthan") || tokenisedContentKey.Equals("equals") || tokenisedContentKey.Equals("notequals"))
                                        {
                                            // The operator token counts as true; its value is what
                                            // the number and string checks compare against.
                                            historyIndexWithoutResults.Add(indexed, true);
                                            indexed++;
                                            lastOperatorUsed = tokenisedContentValue;
                                        }
                                        else if (tokenisedContentKey.Equals("receiver"))
                                        {
                                            historyIndexWithoutResults.Add(indexed, true);
                                            indexed++;
                                            lastAttributeName = tokenisedContentKey;
                                            lastAttributeKeyName = tokenisedContentValue;
                                            //collect receiver
                                        }
                                        else if (tokenisedContentKey.Equals("subject"))
                                        {
                                            historyIndexWithoutResults.Add(indexed, true);
                                            indexed++;
                                            lastAttributeName = tokenisedContentKey;
                                            lastAttributeKeyName = tokenisedContentValue;
                                            //collect subject
                                        }
                                        else if (tokenisedContentKey.Equals("groupFunction"))
                                        {
                                            // True when the list holds a GroupFunction with that
                                            // functionName; such a match also becomes the operand.
                                            Boolean gFunctionProcessed = false;
                                            foreach (object entry in attributeList)
                                            {
                                                GroupFunction gfEntry = entry as GroupFunction;
                                                if (gfEntry != null)
                                                {
                                                    if (gfEntry.functionName.Equals(tokenisedContentValue))
                                                    {
                                                        groupFunctionMatch = true;
                                                        historyIndexWithoutResults.Add(indexed, true);
                                                        indexed++;
                                                        gFunctionProcessed = true;
                                                        lastAttributeName = tokenisedContentKey;
                                                        lastAttributeKeyName = tokenisedContentValue;
                                                        break;
                                                    }
                                                }
                                            }
                                            if (!gFunctionProcessed)
                                            {
                                                historyIndexWithoutResults.Add(indexed, false);
                                                indexed++;
                                            }
                                        }
                                        else if (tokenisedContentKey.Equals("openingBracket"))
                                        {
                                            //ignore for now
                                            historyIndexWithoutResults.Add(indexed, true);
                                            indexed++;
                                        }
                                        else if (tokenisedContentKey.Equals("comma"))
                                        {
                                            //ignore comma for now
                                            historyIndexWithoutResults.Add(indexed, true);
                                            indexed++;
                                        }
                                        else if (tokenisedContentKey.Equals("closingBracket"))
                                        {
                                            // Clears at most one flag per bracket, the functional
                                            // attribute flag first.
                                            if (functionalAttributeMatch)
                                            {
                                                functionalAttributeMatch = false;
                                            }
                                            else if (groupFunctionMatch)
                                            {
                                                groupFunctionMatch = false;
                                            }
                                            // Brackets and commas always record true, so they
                                            // never make a segment false.
                                            historyIndexWithoutResults.Add(indexed, true);
                                            indexed++;
                                        }
                                        else if (tokenisedContentKey.Equals("closingsquarebracket"))
                                        {
                                            historyIndexWithoutResults.Add(indexed, true);
                                            indexed++;
                                        }
                                        else if (tokenisedContentKey.Equals("openingsquarebracket"))
                                        {
                                            historyIndexWithoutResults.Add(indexed, true);
                                            indexed++;
                                        }
                                    }
                                }
                                // Keys compare by reference, since ListDictionary uses the default
                                // equality. The copy gives a distinct key that holds the same
                                // entries.
                                if (tokenisedContentWithCaptureResults.Contains(historyIndexWithoutResults))
                                {
                                    //constrain records that contain the same history
                                    ListDictionary sameEntryCorrectionBuild = new ListDictionary();
                                    foreach (DictionaryEntry wordLoggedEventLoop in historyIndexWithoutResults)
                                    {
                                        sameEntryCorrectionBuild.Add(wordLoggedEventLoop.Key, wordLoggedEventLoop.Value);
                                    }
                                    tokenisedContentWithCaptureResults.Add(sameEntryCorrectionBuild, "NOJOIN");
                                }
                                else
                                {
                                    // The last segment is closed with "NOJOIN", which neither join
                                    // rule below recognises, so its value stands as evaluated.
                                    tokenisedContentWithCaptureResults.Add(historyIndexWithoutResults, "NOJOIN");
                                }
                                // Cleared so that the next qualifying mapping starts with an empty
                                // segment.
                                historyIndexWithoutResults = new ListDictionary();
                                //processing Join here                                       
                                bool skipAndChain = false;
                                // Segments are walked in the order they were closed.
                                foreach (DictionaryEntry tokenisedContentWithCaptureResultsStore in tokenisedContentWithCaptureResults)
                                {
                                    //a/(b:=d)/b:=c, we process this sequence
                                    ListDictionary indexedAndResult = (ListDictionary)tokenisedContentWithCaptureResultsStore.Key;
                                    String joinCondition = (String)tokenisedContentWithCaptureResultsStore.Value;
                                    // Skipping covers the segment after a false "∧" segment and
                                    // goes on while the skipped segments carry "∧". For example,
                                    // with S1 false "∧", S2 "∧", S3 "V" and S4 "NOJOIN", S2 and S3
                                    // are skipped and S4 decides the result.
                                    if (skipAndChain)
                                    {
                                        skipAndChain = joinCondition.Equals("∧");
                                        continue;
                                    }
                                    // An empty segment counts as satisfied.
                                    bool hasFalseEntry = false;
                                    foreach (DictionaryEntry indexResult in indexedAndResult)
                                    {
                                        // Every entry is checked, and a single false makes the
                                        // segment false.
                                        Boolean resultxyz = (Boolean)indexResult.Value;
                                        if (!resultxyz)
                                        {
                                            hasFalseEntry = true;
                                        }
                                    }
                                    if (!hasFalseEntry)
                                    {
                                        policyAttributeResult = true;
                                    }
                                    else
                                    {
                                        policyAttributeResult = false;
                                    }
                                    // Under "∧" a false segment skips the rest of its "∧" chain,
                                    // and under "V" a true one stops the scan. The result of the
                                    // segment that stopped the scan, or else of the last segment
                                    // evaluated, becomes the result for this mapping.
                                    if (joinCondition.Equals("∧"))
                                    {
                                        if (!policyAttributeResult)
                                        {
                                            skipAndChain = true;
                                        }
                                    }
                                    else if (joinCondition.Equals("V"))
                                    {
                                        if (policyAttributeResult)
                                        {
                                            //shortcut
                                            break;
                                        }
                                    }
                                }
                                // Stored under the mapping dictionary of the whole history entry,
                                // not under the single agent pair that qualified.
                                policyAttributeResultWithDependenciesStore.Add(event_state_associatedEvent_State_RecvSnd_sendRecv_Mapping, policyAttributeResult);
                            }
                        }
                    }
                }
            }
            // Empty when no interaction's subject mapping carries the attribute; satisfiedAnalysis
            // then finds no firing result for this attribute.
            return policyAttributeResultWithDependenciesStore;
        }
        #endregion
    }
}
