/*
 * Checks each transmission of a message, either a state or a transition, against the stored
 * privacy policies and records current and potential threats. IdentifyMisuse picks the policies
 * whose if-attribute matches the attributes of the events behind the message and runs the
 * applicable-if test on each. For each policy that passes, it evaluates the then clause by its
 * temporal constraint, and the unless clause when the then clause fails. Definite violations
 * become threats at once. ALL-TIME/HENCEFORTH checks that hold, and EVENTUALLY/NEXT-TIME
 * obligations, go into two caches that the prune methods re-test on later matching transmissions.
 * One PolicyStatementAnalyser is shared, so each step tokenises its statement before reading it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Documents;
using System.Collections;
using System.Windows;
using PMisuseAn.util;
using PMisuseAn.io;
using System.Collections.Specialized;
using PMisuseAn.behaviour;
using System.Windows.Controls;

namespace PMisuseAn.behaviour.model
{
    /// <summary>
    /// Holds the policy list and the state kept between calls: the threat history, the two caches
    /// and the result flags. Cached checks from earlier calls are resolved by later calls on the
    /// same instance, so findings depend on the order in which transmissions are passed in.
    /// </summary>
    public class MisuseAnalyser
    {
        /// <summary>
        /// Every policy of the cluster named by MainWindow.clusterName; assigned only in the
        /// constructor, and both checklist builders draw from it.
        /// </summary>
        private List<Policy> allPolicies;
        /// <summary>
        /// Policies selected for the transmission being analysed; a new list is created at the
        /// start of each analysed call, so selections never carry over.
        /// </summary>
        private List<Policy> policyChecklist;
        /// <summary>
        /// Shared by every method here and handed to the aggregation check; each method tokenises
        /// the statement it needs just before reading the then or unless content from it.
        /// </summary>
        private PolicyStatementAnalyser statAnalyser;
        private PolicyStatementAnalyser aggStatAnalyser;

        /// <summary>
        /// Set true whenever a current threat is recorded, in IdentifyMisuse or either prune pass;
        /// this class only ever sets it to true, never back to false.
        /// </summary>
        public bool misuseFound = false;
        /// <summary>
        /// Set true when an EVENTUALLY or NEXT-TIME obligation is cached; like misuseFound, this
        /// class only sets it to true.
        /// </summary>
        public bool potentialMisuseFound = false;

        /// <summary>
        /// One inner list per analysed transmission that produced at least one finding, in call
        /// order; transmissions with no findings add nothing.
        /// </summary>
        public List< List<Threat> > threats;
        /// <summary>
        /// Pending EVENTUALLY and NEXT-TIME obligations, stored as UNFULFILLED-OBLIGATION future
        /// threats until pruneThroughCachePotentialThreats removes them on a later matching
        /// transmission.
        /// </summary>
        public List<Threat> cachePotentialThreats;
        /// <summary>
        /// ALL-TIME and HENCEFORTH checks that held when first seen. Entries are added at most once
        /// per policy statement, agent triple and message name, and nothing here removes them, so
        /// every later matching transmission re-tests them.
        /// </summary>
        private List<Threat> allTimeCacheThreatCheckList;
       
        /// <summary>
        /// Cleared at the start of each analysed call and set once the ALL-TIME/HENCEFORTH pruning
        /// pass has run.
        /// </summary>
        private bool allTimeCall = false;

	      public MisuseAnalyser()
	      {
            // All three lists start empty; the history and caches fill only as transmissions are
            // analysed.
            threats = new List<List<Threat>>();
            cachePotentialThreats = new List<Threat>();
            allTimeCacheThreatCheckList = new List<Threat>();

            allPolicies = MisUseAnObjectsDB.loadAllPolicyStatementsFull(MainWindow.clusterName);
            statAnalyser = new PolicyStatementAnalyser();
            aggStatAnalyser = new PolicyStatementAnalyser();
	      }

        /// <summary>
        /// Identify informational misuse routine for incoming message (state/transition).
        /// A misuse entails that the current condition of events taken place 
        /// violating some privacy policies of the application (through one the six PTs).
        /// It also indicates if no direct informational misuse has been identified, but 
        /// highlights a potential misuse in the future if some policies hold true in the future.
        /// </summary>
        public void IdentifyMisuse(Agent sourceAgent, Agent sendAgent, Agent receiveAgent, Agent subjectAgent, State message_s, Transition message_t, List<object> parameterisedContextInstances_x, Dictionary<Dictionary<Agent, Agent>, ListDictionary> sendReceiveContextAgent, Context contextInstance)
        {
            bool violationFlag;

            // Only transmissions whose subject is also the source agent are analysed, compared by
            // agentName; otherwise the call returns without touching any list, cache or flag.
            if (subjectAgent.agentName.Equals(sourceAgent.agentName))
            {
                // Collects this call's findings: AUTHORISATION-FAILURE threats from the loop,
                // OBLIGATION-FAILURE threats from both prune passes, and whatever the aggregation
                // check adds.
                List<Threat> analysisResults = new List<Threat>();
                allTimeCall = false;

                //generate a a subset of policies from the policy repository that the transmission will be check against
                policyChecklist = new List<Policy>();
                // The checklist can hold a policy more than once, for example when two callable
                // transitions end in the message state and their events name the same attribute;
                // each copy is then evaluated separately.
                genPolicyChecklist(message_s, message_t, subjectAgent, policyChecklist);

                foreach (Policy policy in policyChecklist)
                {
                    // DO[NILL] statements are skipped here; they also make the temporal getters
                    // return null.
                    if (!policy.statement.Equals("DO[NILL]"))
                    {
                        //generate a tokenised model of the policy statement
                        statAnalyser.ifThenUnlessContentTokenisation(policy.statement);

                        //run the applicable-if test of the policy statement on the context instance
                        violationFlag = ApplicableIfTest.applicableIfAnalysis(sendAgent, receiveAgent, subjectAgent, message_s, message_t, parameterisedContextInstances_x, statAnalyser, contextInstance);
                        // Only policies whose applicable-if test returns true reach the
                        // then/unless evaluation; the rest contribute nothing to this call.
                        if (violationFlag)
                        {
                            // The getter tokenises the same statement again, so statAnalyser still
                            // describes this policy when its then content is read below.
                            string thenTemporalType = getThenTemporalType(policy);

                            // thenResult stays false when the then clause is EVENTUALLY or
                            // NEXT-TIME, because those branches run no test; such policies are
                            // only cached further down.
                            bool thenResult = false, unlessResult = false;
                            //Last-Time
                            if(thenTemporalType.Equals("LAST-TIME"))
                            {
                                // LAST-TIME and PREVIOUSLY are judged from the agents, the
                                // tokenised clause and the context instance; the message and the
                                // parameterised instances are not passed to these tests.
                                thenResult = SatisfiedLastTimeTest.satisfiedAnalysis(sendAgent, receiveAgent, subjectAgent, statAnalyser.tokenisedThenContent, contextInstance);
                            }
                            //Previously
                            else if (thenTemporalType.Equals("PREVIOUSLY"))
                            {
                                thenResult = SatisfiedPreviouslyTest.satisfiedAnalysis(sendAgent, receiveAgent, subjectAgent, statAnalyser.tokenisedThenContent, contextInstance);
                            }
                            //Eventually
                            else if (thenTemporalType.Equals("EVENTUALLY"))
                            {
                            }
                            //Henceforth
                            else if (thenTemporalType.Equals("HENCEFORTH"))
                            {
                                // HENCEFORTH is tested through the next-satisfaction test, which
                                // also receives the current message and parameterised instances.
                                thenResult = NextSatisfactionTest.nextSatisfactionAnalysis(sendAgent, receiveAgent, subjectAgent, message_s, message_t, parameterisedContextInstances_x, statAnalyser.tokenisedThenContent, contextInstance);
                            }
                            //Next-Time
                            else if (thenTemporalType.Equals("NEXT-TIME"))
                            {
                            }
                            //All-Time
                            else if (thenTemporalType.Equals("ALL-TIME"))
                            {
                                // ALL-TIME uses its own satisfied test on first sight; once
                                // cached, later re-tests of the same check use the
                                // next-satisfaction test instead.
                                thenResult = SatisfiedAllTimeTest.satisfiedAnalysis(sendAgent, receiveAgent, subjectAgent, statAnalyser.tokenisedThenContent, contextInstance);
                            }

                            //If the result is false, then run a test for the 'unless' clause
                            if (!thenResult)
                            {
                                // The unless clause runs only after a failed then clause, so a
                                // satisfied then clause leaves unlessResult false. A missing
                                // unless constraint gives null, which becomes an empty string,
                                // matches no branch and leaves unlessResult false.
                                string unlessTemporalType = getUnlessTemporalType(policy) ?? "";

                                //Last-Time
                                if (unlessTemporalType.Equals("LAST-TIME"))
                                {
                                    unlessResult = SatisfiedLastTimeTest.satisfiedAnalysis(sendAgent, receiveAgent, subjectAgent, statAnalyser.tokenisedUnlessContent, contextInstance);
                                }
                                //Previously
                                else if (unlessTemporalType.Equals("PREVIOUSLY"))
                                {
                                    unlessResult = SatisfiedPreviouslyTest.satisfiedAnalysis(sendAgent, receiveAgent, subjectAgent, statAnalyser.tokenisedUnlessContent, contextInstance);
                                }
                                //Eventually
                                else if (unlessTemporalType.Equals("EVENTUALLY"))
                                {
                                }
                                //Henceforth
                                else if (unlessTemporalType.Equals("HENCEFORTH"))
                                {
                                    unlessResult = NextSatisfactionTest.nextSatisfactionAnalysis(sendAgent, receiveAgent, subjectAgent, message_s, message_t, parameterisedContextInstances_x, statAnalyser.tokenisedUnlessContent, contextInstance);
                                }
                                //Next-Time
                                else if (unlessTemporalType.Equals("NEXT-TIME"))
                                {
                                }
                                //All-Time
                                else if (unlessTemporalType.Equals("ALL-TIME"))
                                {
                                    unlessResult = SatisfiedAllTimeTest.satisfiedAnalysis(sendAgent, receiveAgent, subjectAgent, statAnalyser.tokenisedUnlessContent, contextInstance);
                                }
                            }

                            //based on the temporal constraint, determine if a policy is "definitely" or "possibly" being
                            //violated
                            //if the policy being violated is in a 'last-time', 'previously', 'all-time' or 'henceforth' construction and the 'thenResult' and 'unlessResult' is negative,
                            //then assume the policy is "definitely" being violated
                            if (thenTemporalType.Equals("LAST-TIME") || thenTemporalType.Equals("PREVIOUSLY") || thenTemporalType.Equals("ALL-TIME") || thenTemporalType.Equals("HENCEFORTH"))
                            {
                                // Example: an ALL-TIME policy whose then test returns false and
                                // whose PREVIOUSLY unless test also returns false yields an
                                // AUTHORISATION-FAILURE current threat; if either result were
                                // true, no threat is made here.
                                if (!thenResult && !unlessResult)
                                {
                                    Threat threat = new Threat();
                                    threat.comments = "AUTHORISATION-FAILURE";
                                    threat.subjectAgent = subjectAgent;
                                    threat.sendAgent = sendAgent;
                                    threat.recieveAgent = receiveAgent;
                                    threat.violatingParameterisedContextInstances = parameterisedContextInstances_x;
                                    threat.violatedPolicy = policy;
                                    threat.timestamp = DateTime.Now;
                                    // Only one message field is filled, with the state taking
                                    // precedence; the cache lookups decide between comparing state
                                    // names and transition names by which field is set.
                                    if (message_s != null)
                                        threat.message_s = message_s;
                                    else if(message_t != null)
                                        threat.message_t = message_t;

                                    threat.rationalle = "[Transmission policy will be violated by this context]";
                                    threat.threatType = PMisuseAn.behaviour.model.Threat.ThreatType.currentThreat;
                                    analysisResults.Add(threat);
                                    misuseFound = true;
                                }
                            }
                            
                            //if the policy is being violated in an 'all-time' or a 'henceforth' construction, then add the Policy violation check
                            //to the cache if either the thenResult or unlessResult yields a positive result, and the same check is not cached yet
                            if ((thenTemporalType.Equals("ALL-TIME") || thenTemporalType.Equals("HENCEFORTH")) && (thenResult || unlessResult)
                                && !allTimeCacheThreatCheckList.Exists(c => c.violatedPolicy.statement.Equals(policy.statement) && c.sendAgent.agentName.Equals(sendAgent.agentName) && c.recieveAgent.agentName.Equals(receiveAgent.agentName) && c.subjectAgent.agentName.Equals(subjectAgent.agentName)
                                    && (message_s != null ? c.message_s != null && c.message_s.name.Equals(message_s.name) : c.message_t != null && message_t != null && c.message_t.transitionName.Equals(message_t.transitionName))))
                            {
                                // This entry gets no comments, rationale or threat type; it is a
                                // record for re-testing, not a reported threat.
                                Threat threat = new Threat();
                                threat.subjectAgent = subjectAgent;
                                threat.sendAgent = sendAgent;
                                threat.recieveAgent = receiveAgent;
                                threat.violatingParameterisedContextInstances = parameterisedContextInstances_x;
                                threat.timestamp = DateTime.Now;
                                threat.violatedPolicy = policy;
                                if (message_s != null)
                                    threat.message_s = message_s;
                                else if (message_t != null)
                                    threat.message_t = message_t;

                                allTimeCacheThreatCheckList.Add(threat);
                            }

                            // EVENTUALLY and NEXT-TIME policies are cached whatever the then and
                            // unless results were, since their obligation can only be judged on a
                            // later transmission.
                            if (thenTemporalType.Equals("EVENTUALLY") || thenTemporalType.Equals("NEXT-TIME"))
                            {
                                Threat threat = new Threat();
                                threat.comments = "UNFULFILLED-OBLIGATION";
                                threat.subjectAgent = subjectAgent;
                                threat.sendAgent = sendAgent;
                                threat.recieveAgent = receiveAgent;
                                threat.violatingParameterisedContextInstances = parameterisedContextInstances_x;
                                threat.timestamp = DateTime.Now;
                                threat.violatedPolicy = policy;
                                if (message_s != null)
                                    threat.message_s = message_s;
                                else if(message_t != null)
                                    threat.message_t = message_t;

                                threat.rationalle = "[Transmission policy not yet satisfied]";
                                threat.threatType = PMisuseAn.behaviour.model.Threat.ThreatType.futureThreat;
                                // Not added to analysisResults; it stays a future threat in the
                                // cache until pruneThroughCachePotentialThreats resolves it.
                                cachePotentialThreats.Add(threat);
                                potentialMisuseFound = true;
                            }
                        }
                    }
                }

                //prune potential misuses that exists already in the current cache
                pruneThroughAllTimeHenceforthCacheThreat(parameterisedContextInstances_x, contextInstance, analysisResults, sendAgent, receiveAgent, subjectAgent, message_s, message_t);
                // The all-time pass just before this one also re-tests entries cached earlier in
                // this same call, while this pass skips those. Both append failures to
                // analysisResults before the aggregation check receives that list along with this
                // analyser.
                pruneThroughCachePotentialThreats(parameterisedContextInstances_x, contextInstance, analysisResults, sendAgent, receiveAgent, subjectAgent, message_s, message_t);
                
                //run an agregation misuse test for the transmission
                EmulationEnvironmentWindow.aggregationMisuseAnalyser.checkAggregationMisuse(sourceAgent, sendAgent, receiveAgent, subjectAgent, message_s, message_t, parameterisedContextInstances_x, 
                    statAnalyser, sendReceiveContextAgent, contextInstance, this, analysisResults);
    
                // Empty results are dropped, so threats grows only when this transmission produced
                // a finding, including findings added by the aggregation check.
                if (analysisResults.Count > 0)
                    threats.Add(analysisResults);
            }
        }


        /// <summary>
        /// prunes through the 'allTimeCacheThreatCheckList' list
        /// </summary>
        private void pruneThroughAllTimeHenceforthCacheThreat(List<object> parameterisedContextInstances_z, Context contextInstance, List<Threat> newThreats, Agent sendAgent, Agent receiveAgent, Agent subjectAgent, State message_s, Transition message_t)
        {
            // Re-tests each cached ALL-TIME/HENCEFORTH check that concerns the same three agents
            // and the same state or transition as the current transmission, using the current
            // parameterised instances and context. Failures become OBLIGATION-FAILURE current
            // threats in newThreats. Matching entries stay cached, so one check can fail again on
            // every later matching transmission.
            bool messageMatch, transitionMatch, entityMatch;

            //iterate through the cache and verify the current transmission taking place
            //to check if any of five pillars of privacy are violated, with regard to 
            //one or more of the pending policies already identified in the earlier time
            foreach (Threat threat in allTimeCacheThreatCheckList)
            {
                // Reset for each entry, so a match on one cache entry never carries over to the
                // next.
                messageMatch = false; 
                transitionMatch = false; 
                entityMatch = false;


                //if match against the cache element for a state 'threatened' message only
                //registered for all-time/henceforth policy verification
                if (threat.message_s != null && message_s != null)
                {
                    // State names are compared only when both sides carry a state; otherwise
                    // transition names are compared only when both carry a transition. An entry
                    // recorded for a state therefore never matches a transition message, and the
                    // reverse also holds.
                    if (threat.message_s.name.Equals(message_s.name))
                        messageMatch = true;
                }
                else if (threat.message_t != null && message_t != null)
                {
                    if (threat.message_t.transitionName.Equals(message_t.transitionName))
                        transitionMatch = true;
                }

                // Agent identity is by agentName alone, so distinct Agent objects with equal names
                // count as the same agent.
                if (threat.sendAgent.agentName.Equals(sendAgent.agentName) && threat.subjectAgent.agentName.Equals(subjectAgent.agentName) && threat.recieveAgent.agentName.Equals(receiveAgent.agentName))
                {
                    entityMatch = true;
                }

                //if the cached message matches a pending violation in the cache, then re-attempt the context test again
                //(considers only upgoing, downgoing and horizontal information flows)
                if (entityMatch && (messageMatch || transitionMatch))
                {
                    //generate a tokenised model of the policy statement
                    statAnalyser.ifThenUnlessContentTokenisation(threat.violatedPolicy.statement);

                    bool conductContextTest = true;
                    if (conductContextTest)
                    {
                        // The getter tokenises the same statement again, so the then content read
                        // next still belongs to this entry's policy.
                        string thenTemporalType = getThenTemporalType(threat.violatedPolicy);

                        string unlessTemporalType;
                        // Both start false; only ALL-TIME and HENCEFORTH then clauses are tested,
                        // and only those policies are ever added to this cache.
                        bool thenResult_ = false, unlessResult_ = false;
                        //All-Time
                        if (thenTemporalType.Equals("ALL-TIME"))
                        {
                            // The re-test uses the agents and message stored in the entry, but the
                            // parameterised instances and context of the current transmission.
                            thenResult_ = NextSatisfactionTest.nextSatisfactionAnalysis(threat.sendAgent, threat.recieveAgent, threat.subjectAgent, threat.message_s, threat.message_t, parameterisedContextInstances_z, statAnalyser.tokenisedThenContent, contextInstance);
                        }
                        //Henceforth
                        else if (thenTemporalType.Equals("HENCEFORTH"))
                        {
                            thenResult_ = NextSatisfactionTest.nextSatisfactionAnalysis(threat.sendAgent, threat.recieveAgent, threat.subjectAgent, threat.message_s, threat.message_t, parameterisedContextInstances_z, statAnalyser.tokenisedThenContent, contextInstance);
                        }
                            
                        //If the result is false, then run a test for the 'unless' clause
                        if (!thenResult_)
                        {
                            // Unlike the first check in IdentifyMisuse, an ALL-TIME unless clause
                            // is re-tested here with the next-satisfaction test rather than the
                            // satisfied-all-time test.
                            unlessTemporalType = getUnlessTemporalType(threat.violatedPolicy) ?? "";

                            //Last-Time
                            if (unlessTemporalType.Equals("LAST-TIME"))
                            {
                                unlessResult_ = SatisfiedLastTimeTest.satisfiedAnalysis(threat.sendAgent, threat.recieveAgent, threat.subjectAgent, statAnalyser.tokenisedUnlessContent, contextInstance);
                            }
                            //Previously
                            else if (unlessTemporalType.Equals("PREVIOUSLY"))
                            {
                                unlessResult_ = SatisfiedPreviouslyTest.satisfiedAnalysis(threat.sendAgent, threat.recieveAgent, threat.subjectAgent, statAnalyser.tokenisedUnlessContent, contextInstance);
                            }
                            //Eventually
                            else if (unlessTemporalType.Equals("EVENTUALLY"))
                            {
                            }
                            //Henceforth
                            else if (unlessTemporalType.Equals("HENCEFORTH"))
                            {
                                unlessResult_ = NextSatisfactionTest.nextSatisfactionAnalysis(threat.sendAgent, threat.recieveAgent, threat.subjectAgent, threat.message_s, threat.message_t, parameterisedContextInstances_z, statAnalyser.tokenisedUnlessContent, contextInstance);
                            }
                            //Next-Time
                            else if (unlessTemporalType.Equals("NEXT-TIME"))
                            {
                            }
                            //All-Time
                            else if (unlessTemporalType.Equals("ALL-TIME"))
                            {
                                unlessResult_ = NextSatisfactionTest.nextSatisfactionAnalysis(threat.sendAgent, threat.recieveAgent, threat.subjectAgent, threat.message_s, threat.message_t, parameterisedContextInstances_z, statAnalyser.tokenisedUnlessContent, contextInstance);
                            }
                        }

                        //if the result of the 'all-time' test yields negative, then cross check the results against the ignorance property of the 'unless' clause
                        if (thenTemporalType.Equals("ALL-TIME") || thenTemporalType.Equals("HENCEFORTH"))
                        {
                            // Example: an entry cached when its HENCEFORTH then clause held is
                            // matched by a later transmission whose context fails both clauses; a
                            // new threat is built from the entry's agents, policy and message plus
                            // the current instances.
                            if (!thenResult_ && !unlessResult_)
                            {
                                Threat threat_ = new Threat();
                                threat_.comments = "OBLIGATION-FAILURE";
                                threat_.subjectAgent = threat.subjectAgent;
                                threat_.sendAgent = threat.sendAgent;
                                threat_.recieveAgent = threat.recieveAgent;
                                threat.violatingParameterisedContextInstances = parameterisedContextInstances_z;
                                threat.timestamp = DateTime.Now;
                                threat_.violatingParameterisedContextInstances = parameterisedContextInstances_z;
                                threat_.timestamp = DateTime.Now;
                                threat_.violatedPolicy = threat.violatedPolicy;
                                if (threat.message_s != null)
                                    threat_.message_s = threat.message_s;
                                else if (threat.message_t != null)
                                    threat_.message_t = threat.message_t;

                                threat.rationalle = "[This context invalidates an ALL-TIME/HENCEFORTH transmission policy]";
                                threat.threatType = PMisuseAn.behaviour.model.Threat.ThreatType.currentThreat;

                                threat_.rationalle = "[This context invalidates an ALL-TIME/HENCEFORTH transmission policy]";
                                threat_.threatType = PMisuseAn.behaviour.model.Threat.ThreatType.currentThreat;

                                // Only the newly built threat is reported; the cache entry itself
                                // is not added to newThreats and remains cached.
                                newThreats.Add(threat_);
                                misuseFound = true;
                            }
                        }
                    }
                }
            }

            // Set whether or not any cache entry matched this transmission.
            allTimeCall = true;
        }

        /// <summary>
        /// prunes through the 'cachePotentialThreats' list
        /// </summary>
        private void pruneThroughCachePotentialThreats(List<object> parameterisedContextInstances_k, Context contextInstance, List<Threat> newThreats, Agent sendAgent, Agent receiveAgent, Agent subjectAgent, State message_s, Transition message_t)
        {
            // Re-tests cached EVENTUALLY/NEXT-TIME obligations that concern the current agents and
            // message. An EVENTUALLY entry is dropped once either clause is satisfied and
            // otherwise kept. A NEXT-TIME entry is dropped after its first re-test, producing an
            // OBLIGATION-FAILURE threat if both clauses failed. Removals are gathered in
            // safeDelete and applied after the loop, because removing from the list during the
            // foreach would throw InvalidOperationException.
            List<Threat> safeDelete = new List<Threat>();

            bool messageMatch , transitionMatch, entityMatch;

            bool thenResult, unlessResult;

            //iterate through the cache and verify the current transmission taking place
            //to check if any of five pillars of privacy are violated, with regard to 
            //one or more of the pending policies already identified in the earlier time
            foreach (Threat cachePotentialThreat in cachePotentialThreats)
            {
                // Threat is a class, so this is the cached object itself; fields set through it
                // below change the cache entry.
                Threat threatFailureElement = cachePotentialThreat;
                messageMatch = false; transitionMatch = false; entityMatch = false;

                //if match against the cache element for a state 'threatened' message only
                //registered for next-time/eventually policy verification
                if (threatFailureElement.message_s != null && message_s != null)
                {
                    if (threatFailureElement.message_s.name.Equals(message_s.name))
                        messageMatch = true;
                }
                else if (threatFailureElement.message_t != null && message_t != null)
                {
                    if (threatFailureElement.message_t.transitionName.Equals(message_t.transitionName))
                        transitionMatch = true;
                }

                if (threatFailureElement.sendAgent.agentName.Equals(sendAgent.agentName) && threatFailureElement.subjectAgent.agentName.Equals(subjectAgent.agentName) && threatFailureElement.recieveAgent.agentName.Equals(receiveAgent.agentName))
                {
                    entityMatch = true;
                }

                //if the cached message matches a pending violation in the cache, then re-attempt the context test again
                //(considers only upgoing, downgoing and horizontal information flows); an entry cached by this
                //transmission waits for a later one
                if (entityMatch && (messageMatch || transitionMatch) && threatFailureElement.violatingParameterisedContextInstances != parameterisedContextInstances_k)
                {
                    //generate a tokenised model of the policy statement
                    statAnalyser.ifThenUnlessContentTokenisation(threatFailureElement.violatedPolicy.statement);

                    bool conductContextTest = true;
                    if (conductContextTest)
                    {
                        string thenTemporalType = getThenTemporalType(threatFailureElement.violatedPolicy);

                        thenResult = false;
                        //Eventually
                        if (thenTemporalType.Equals("EVENTUALLY"))
                        {
                            // EVENTUALLY and NEXT-TIME are both re-tested with the
                            // next-satisfaction test, using the entry's stored agents and message
                            // and the current instances and context.
                            thenResult = NextSatisfactionTest.nextSatisfactionAnalysis(threatFailureElement.sendAgent, threatFailureElement.recieveAgent, threatFailureElement.subjectAgent, threatFailureElement.message_s, threatFailureElement.message_t, parameterisedContextInstances_k, statAnalyser.tokenisedThenContent, contextInstance);
                        }
                        //Next-Time
                        else if (thenTemporalType.Equals("NEXT-TIME"))
                        {
                            thenResult = NextSatisfactionTest.nextSatisfactionAnalysis(threatFailureElement.sendAgent, threatFailureElement.recieveAgent, threatFailureElement.subjectAgent, threatFailureElement.message_s, threatFailureElement.message_t, parameterisedContextInstances_k, statAnalyser.tokenisedThenContent, contextInstance);
                        }
                            
                        // Reset for each entry because these locals are declared outside the loop
                        // and would otherwise keep the previous entry's result.
                        unlessResult = false;

                        //If the result is false, then run a test for the 'unless' clause
                        if (!thenResult)
                        {
                            // Every known unless type gets a test here, including EVENTUALLY and
                            // NEXT-TIME, which IdentifyMisuse leaves untested; a missing
                            // constraint still gives an empty string and no test.
                            string unlessTemporalType = getUnlessTemporalType(threatFailureElement.violatedPolicy) ?? "";

                            //Last-Time
                            if (unlessTemporalType.Equals("LAST-TIME"))
                            {
                                unlessResult = SatisfiedLastTimeTest.satisfiedAnalysis(threatFailureElement.sendAgent, threatFailureElement.recieveAgent, threatFailureElement.subjectAgent, statAnalyser.tokenisedUnlessContent, contextInstance);
                            }
                            //Previously
                            else if (unlessTemporalType.Equals("PREVIOUSLY"))
                            {
                                unlessResult = SatisfiedPreviouslyTest.satisfiedAnalysis(threatFailureElement.sendAgent, threatFailureElement.recieveAgent, threatFailureElement.subjectAgent, statAnalyser.tokenisedUnlessContent, contextInstance);
                            }
                            //Eventually
                            else if (unlessTemporalType.Equals("EVENTUALLY"))
                            {
                                unlessResult = NextSatisfactionTest.nextSatisfactionAnalysis(threatFailureElement.sendAgent, threatFailureElement.recieveAgent, threatFailureElement.subjectAgent, threatFailureElement.message_s, threatFailureElement.message_t, parameterisedContextInstances_k, statAnalyser.tokenisedUnlessContent, contextInstance);
                            }
                            //Next-Time
                            else if (unlessTemporalType.Equals("NEXT-TIME"))
                            {
                                unlessResult = NextSatisfactionTest.nextSatisfactionAnalysis(threatFailureElement.sendAgent, threatFailureElement.recieveAgent, threatFailureElement.subjectAgent, threatFailureElement.message_s, threatFailureElement.message_t, parameterisedContextInstances_k, statAnalyser.tokenisedUnlessContent, contextInstance);
                            }
                            //Henceforth
                            else if (unlessTemporalType.Equals("HENCEFORTH"))
                            {
                                unlessResult = NextSatisfactionTest.nextSatisfactionAnalysis(threatFailureElement.sendAgent, threatFailureElement.recieveAgent, threatFailureElement.subjectAgent, threatFailureElement.message_s, threatFailureElement.message_t, parameterisedContextInstances_k, statAnalyser.tokenisedUnlessContent, contextInstance);
                            }
                            //All-Time
                            else if (unlessTemporalType.Equals("ALL-TIME"))
                            {
                                unlessResult = NextSatisfactionTest.nextSatisfactionAnalysis(threatFailureElement.sendAgent, threatFailureElement.recieveAgent, threatFailureElement.subjectAgent, threatFailureElement.message_s, threatFailureElement.message_t, parameterisedContextInstances_k, statAnalyser.tokenisedUnlessContent, contextInstance);
                            }
                        }

                        //based on the temporal constraint, determine if a policy is "definitely" or "potentially" being
                        //violated
                        //if 'eventual' or 'next-time' is met, then delete search element from cache
                        //(simply ignore it from being added into the threat list)
                        if (thenTemporalType.Equals("EVENTUALLY"))
                        {
                            // An unmet EVENTUALLY obligation is neither reported nor removed, so
                            // it is re-tested on each later matching transmission for as long as
                            // it stays unmet.
                            if (thenResult || unlessResult)
                            {
                                //delete threat from the cache
                                safeDelete.Add(threatFailureElement);
                            }
                        }
                        //if "next-time" has failed, then delete from cache element and record that a new threat identified
                        if (thenTemporalType.Equals("NEXT-TIME"))
                        {
                            // Example: a NEXT-TIME entry cached in one call is matched in a later
                            // call; if both clauses fail, an OBLIGATION-FAILURE threat is reported
                            // and the entry removed, and if either holds, the entry is removed
                            // without a report.
                            if (!thenResult && !unlessResult)
                            {
                                //create a new current threat message
                                Threat threat_ = new Threat();
                                threat_.comments = "OBLIGATION-FAILURE";
                                threat_.subjectAgent = threatFailureElement.subjectAgent;
                                threat_.sendAgent = threatFailureElement.sendAgent;
                                threat_.recieveAgent = threatFailureElement.recieveAgent;
                                threat_.violatingParameterisedContextInstances = parameterisedContextInstances_k;
                                threat_.timestamp = DateTime.Now;
                                threat_.violatedPolicy = threatFailureElement.violatedPolicy;
                                // The entry's timestamp is replaced here, and the deletion loop
                                // finds entries by timestamp, so it searches with this new value,
                                // which the cached object itself now carries.
                                threatFailureElement.timestamp = DateTime.Now;
                                threatFailureElement.violatingParameterisedContextInstances = parameterisedContextInstances_k;
                                if (threatFailureElement.message_s != null)
                                    threat_.message_s = threatFailureElement.message_s;
                                else if (threatFailureElement.message_t != null)
                                    threat_.message_t = threatFailureElement.message_t;

                                threatFailureElement.rationalle = "[This context invalidates an ALL-TIME/HENCEFORTH transmission policy]";
                                threatFailureElement.threatType = PMisuseAn.behaviour.model.Threat.ThreatType.currentThreat;

                                threat_.rationalle = "[This context fails a NEXT-TIME transmission policy]";
                                threat_.threatType = PMisuseAn.behaviour.model.Threat.ThreatType.currentThreat;
                                
                                newThreats.Add(threat_);
                                misuseFound = true;
                                safeDelete.Add(threatFailureElement);
                            }
                            else
                            {
                                safeDelete.Add(threatFailureElement);
                            }
                        }

                    }
                }
            }

            //delete earlier unsuccessful attempts no longer needed for analysis
            foreach (Threat failureElement in safeDelete)
            {
                // Each element removes the first cache entry whose timestamp equals its own. The
                // break stops the inner enumeration right after Remove, so the modified list is
                // not enumerated again.
                Threat _failureElement = failureElement;
                foreach (Threat _cachePotentialThreat in cachePotentialThreats)
                {
                    if (_failureElement.timestamp == _cachePotentialThreat.timestamp)
                    {
                        cachePotentialThreats.Remove(_cachePotentialThreat);
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// returns the temporal type pillar construct of the policy statement under analysis for the 'unless' clause
        /// </summary>
        /// <param name="policy"></param>
        /// <returns></returns>
        public string getUnlessTemporalType(Policy policy)
        {
            // Tokenises the policy and scans every entry of the tokenised unless content for a
            // temporalconstraint unit. The break leaves only the inner dictionary, so when several
            // entries carry one, the value from the last entry scanned is returned. Returns null
            // for DO[NILL] or when no constraint exists; the callers here turn that into an empty
            // string.
            string temporalType = null;

            if (!policy.statement.Equals("DO[NILL]"))
            {
                //generate a tokenised model of the policy statement
                statAnalyser.ifThenUnlessContentTokenisation(policy.statement);

                foreach (DictionaryEntry x in statAnalyser.tokenisedUnlessContent)
                {
                    int index = (int)x.Key;
                    Dictionary<string, string> forms = (Dictionary<string, string>)x.Value;
                    foreach (KeyValuePair<string, string> tokenisedEntry in forms)
                    {
                        string unit = tokenisedEntry.Key;
                        string instantiation = tokenisedEntry.Value;
                        if (unit.Equals("temporalconstraint"))
                        {
                            temporalType = instantiation;
                            break;
                        }
                    }
                }
            }

            return temporalType;
        }

        /// <summary>
        /// returns the temporal type pillar construct of the policy statement under analysis for the 'then' clause
        /// </summary>
        /// <param name="policy"></param>
        /// <returns></returns>
        public string getThenTemporalType(Policy policy)
        {
            // Same scan as getUnlessTemporalType but over the tokenised then content, with the
            // same last-entry-wins rule and null result. It also leaves statAnalyser tokenised
            // with this policy's statement, which callers rely on when they read the then content
            // next.
            string temporalType = null;

            if (!policy.statement.Equals("DO[NILL]"))
            {
                //generate a tokenised model of the policy statement
                statAnalyser.ifThenUnlessContentTokenisation(policy.statement);

                foreach (DictionaryEntry x in statAnalyser.tokenisedThenContent)
                {
                    int index = (int)x.Key;
                    Dictionary<string, string> forms = (Dictionary<string, string>)x.Value;
                    foreach (KeyValuePair<string, string> tokenisedEntry in forms)
                    {
                        string unit = tokenisedEntry.Key;
                        string instantiation = tokenisedEntry.Value;
                        if (unit.Equals("temporalconstraint"))
                        {
                            temporalType = instantiation;
                            break;
                        }
                    }
                }
            }

            return temporalType;
        }

        /// <summary>
        /// returns the temporal type pillar construct of the aggregated statement under analysis for the 'then' clause
        /// </summary>
        /// <param name="aggStatement"></param>
        /// <returns></returns>
        public string getThenTemporalType(string aggStatement)
        {
            // Takes the statement text directly instead of a Policy, with the same scan,
            // last-entry-wins rule and null result, and likewise leaves statAnalyser tokenised
            // with that text.
            string temporalType = null;

            if (!aggStatement.Equals("DO[NILL]"))
            {
                //generate a tokenised model of the policy statement
                statAnalyser.ifThenUnlessContentTokenisation(aggStatement);

                foreach (DictionaryEntry x in statAnalyser.tokenisedThenContent)
                {
                    int index = (int)x.Key;
                    Dictionary<string, string> forms = (Dictionary<string, string>)x.Value;
                    foreach (KeyValuePair<string, string> tokenisedEntry in forms)
                    {
                        string unit = tokenisedEntry.Key;
                        string instantiation = tokenisedEntry.Value;
                        if (unit.Equals("temporalconstraint"))
                        {
                            temporalType = instantiation;
                            break;
                        }
                    }
                }
            }

            return temporalType;
        }

        /// <summary>
        /// Appends, in allPolicies order, each policy whose if-clause attribute has the same name
        /// as the given attribute; policies with no if attribute are skipped. It uses its own
        /// analyser rather than statAnalyser, and an existing list keeps its contents and may gain
        /// duplicates.
        /// </summary>
        public void genPolicyChecklist(Attribute attribute, List<Policy> policyChecklist)
        {
            PolicyStatementAnalyser policyStatementAnalyser = new PolicyStatementAnalyser();
            foreach (Policy policy in allPolicies)
            {
                policyStatementAnalyser.ifThenUnlessTokenisation(policy.statement);
                Attribute _attribute = policyStatementAnalyser.getIfAttribute();
                if (_attribute != null)
                {
                    if (_attribute.name.Equals(attribute.name))
                    {
                        policyChecklist.Add(policy);
                    }
                }
            }
        }

        ///<summary>
        /// Generates a checklist of policies to verify 
        /// </summary>
        public void genPolicyChecklist(State message_s, Transition message_t, Agent sourceAgent, List<Policy> policyChecklist)
        {
            // For a state message, takes the events of the source agent's callable transitions
            // that end in that state; for a transition message, takes that transition's event if
            // it is callable. Each operational attribute of those events is matched by name
            // against every policy's if attribute, and matches are appended. With both messages
            // null nothing is added, and a state wins when both are given.
            if (message_s != null)
            {
                foreach (Transition transitions in sourceAgent.assignedMachine.transitions)
                {
                    if (!transitions.isCallable)
                        continue;

                    if (transitions.endState.Equals(message_s.name))
                    {
                        Event _event = transitions.activeEvent;

                        // One analyser serves every attribute and policy of this event,
                        // re-tokenising each statement before reading its if attribute.
                        PolicyStatementAnalyser policyStatementAnalyser = new PolicyStatementAnalyser();
                        foreach (string sourceAttribute in _event.operationalAttributes_)
                        {
                            string attributeName_ = sourceAttribute;
                            foreach (Policy policy in allPolicies)
                            {
                                policyStatementAnalyser.ifThenUnlessTokenisation(policy.statement);
                                Attribute _attribute = policyStatementAnalyser.getIfAttribute();
                                if (_attribute != null)
                                {
                                    if (_attribute.name.Equals(attributeName_))
                                    {
                                        policyChecklist.Add(policy);
                                    }
                                }
                            }
                        }
                    }
                }
            }
            else if (message_t != null)
            {
                // A non-callable transition leaves the checklist empty, so IdentifyMisuse then
                // only runs the prune passes and the aggregation check for it.
                if (message_t.isCallable)
                {
                    Event _event = message_t.activeEvent;

                    PolicyStatementAnalyser policyStatementAnalyser = new PolicyStatementAnalyser();
                    foreach (string sourceAttribute in _event.operationalAttributes_)
                    {
                        string attributeName_ = sourceAttribute;
                        foreach (Policy policy in allPolicies)
                        {
                            policyStatementAnalyser.ifThenUnlessTokenisation(policy.statement);
                            Attribute _attribute = policyStatementAnalyser.getIfAttribute();
                            if (_attribute != null)
                            {
                                if (_attribute.name.Equals(attributeName_))
                                {
                                    policyChecklist.Add(policy);
                                }
                            }
                        }
                    }
                }
            }
        }
    }
}
