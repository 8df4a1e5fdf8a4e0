using PMisuseAn.behaviour.model;
using PMisuseAn.util;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using PMisuseAn.io;

namespace PMisuseAn.behaviour.adaptation
{
    /// <summary>
    /// All members are static, so every caller shares one history and one set of result lists.
    /// </summary>
    public class AdaptationStratagy
    {
        static PolicyStatementAnalyser statAnalyser = new PolicyStatementAnalyser();
        private static Stack<int> interactionSeqNos = HistorySerialisationEngine.getStackedInteractionList();
        /// <summary>
        /// Each entry maps one call's threat list to the action returned for it; the list is
        /// created on the first call and only appended to afterwards.
        /// </summary>
        public static List<Dictionary<List<Threat>, string>> threatMitigationActions;//is an threat might be multiple adaptations; and thus a proposed thread wont lead to a new adpatation acc to comp point of view

        /// <summary>
        /// Distinct threatened attributes of the current call, compared by name; the first threat
        /// naming an attribute is scored and later threats on the same name are skipped.
        /// </summary>
        public static List<Attribute> threathenedOperationalAttributes;

        /// <summary>
        /// Action returned by the last call; when a call records none of the known decision strings
        /// it keeps the previous value.
        /// </summary>
        public static String adaptationAction;
        /// <summary>
        /// One normalised utility per distinct attribute, in the same order as
        /// threathenedOperationalAttributes.
        /// </summary>
        public static List<double> maxUtilityFunctions;
        /// <summary>
        /// Interpolated curve values per attribute for sensitivity_level_utilitys and
        /// obf_level_utilitys; an entry is added only when the score falls inside the curve's x
        /// range, so these lists can be shorter than the attribute list.
        /// </summary>
        public static List<double> sensitivity_level_utilitys;
        public static List<double> obf_level_utilitys;
        /// <summary>
        /// Copies of kv and kg taken during the last loop iteration, kept for display.
        /// </summary>
        public static double sensitivity_level_constant;
        public static double obf_level_constant;

        /// <summary>
        /// Per-attribute decision strings: TERMINATE, PREVENT, REACT, IGNORE,
        /// &lt;potentialThreat&gt;, or empty when no threshold range matched.
        /// </summary>
        public static List<String> decisions;
        /// <summary>
        /// Human-readable rule texts, rebuilt from the current thresholds on every call.
        /// </summary>
        public static String adaptationRule;
        public static String metaAdaptationRule;
        /// <summary>
        /// Reset on each call and given at most one value: how often the winning action occurs in
        /// that call's comparison list.
        /// </summary>
        public static List<double> threatFrequencys;
        /// <summary>
        /// Reset on each call and given exactly one list: the first-stage action followed by the
        /// actions of matching earlier batches.
        /// </summary>
        public static List<List<String>> h_adaptationActionss;

        /// <summary>
        /// Returns the chosen action string, possibly with an escalation suffix such as "REACT →
        /// PREVENT", and records it in threatMitigationActions with the threats. The caller's list
        /// object itself is stored as the key, not a copy.
        /// </summary>
        public static String getAdaptationStratagy(List<Threat> threats)
        {
            // Created lazily so the history survives across calls; the other lists are replaced on
            // every call.
            if (threatMitigationActions == null)
            {
                threatMitigationActions = new List<Dictionary<List<Threat>, string>>();
            }
            adaptationRule = getAdaptationRule();
            metaAdaptationRule = getAdaptationMetaRule();

            threatFrequencys = new List<double>();
            h_adaptationActionss = new List<List<String>>();

            decisions = new List<string>();
            maxUtilityFunctions = new List<double>();
            sensitivity_level_utilitys = new List<double>();
            obf_level_utilitys = new List<double>();

            threathenedOperationalAttributes = new List<Attribute>();

            foreach (Threat threat in threats)
            {
                //get a local attribute ofm the message threatened
                Attribute threathenedOperationalAttribute = getThreathenedAttribute(threat);

                // Attributes are deduplicated by name, so with two threats on the same attribute
                // only the first one is scored and the per-attribute lists hold one entry per
                // distinct name.
                bool sttAtrr = false;
                foreach (Attribute item in threathenedOperationalAttributes)
                {
                    if (item.name.Equals(threathenedOperationalAttribute.name))
                    {
                        sttAtrr=true;
                        break;
                    }
                }
                if (sttAtrr)//we do not need multiple attributes, what we are looking for is group attributes
                {
                    continue;
                }

                threathenedOperationalAttributes.Add(threathenedOperationalAttribute);

                //LOCATION PRIVACY
                //Concrete @ yes: 1, precise no = 0.8, Imprecise no = 0.6,=0.4(VERY_LOW) $$ Not Low =0.2(VERY_HIGH)
                //Least = 1(VERY_LOW), Medium = 0.8(LOW), High = 0.6(MEDIUM), High+ = 0.4(HIGH), VERY HIGH = 0.2(VERY_HIGH)

                double obf_val = 0;
                // Scores run from 0.4 for InccurateImprecise up to 1 for AccuratePrecise; any
                // other level leaves obf_val at 0.
                if (threathenedOperationalAttribute.obfuscationLevel == Attribute.Obfuscation.InccurateImprecise)
                {
                    obf_val += 0.4;
                }
                else if (threathenedOperationalAttribute.obfuscationLevel == Attribute.Obfuscation.AccurateImprecise)
                {
                    obf_val += 0.6;
                }
                else if (threathenedOperationalAttribute.obfuscationLevel == Attribute.Obfuscation.InaccuratePrecise)
                {
                    obf_val += 0.8;
                }
                else if (threathenedOperationalAttribute.obfuscationLevel == Attribute.Obfuscation.AccuratePrecise)
                {
                    obf_val += 1;
                }

                double target_generalisation_level_value = 0;
                // Linear interpolation over the configured curve: find the segment whose x ends
                // bracket obf_val and take the proportional y. For x = [0, 0.5, 1], y = [0, 2, 4]
                // and obf_val 0.6, the segment is i = 2 and the value is 2 + 2 × (0.1 / 0.5) =
                // 2.4. The x values must ascend for the bracket test to find a segment; a score
                // outside the x range leaves the value at 0 and adds nothing to
                // obf_level_utilitys.
                for (var i = 1; i < AdaptationMgtConfigWindow.x_attGen.Count(); i++)
                {
                    if (AdaptationMgtConfigWindow.x_attGen[i - 1] <= obf_val && AdaptationMgtConfigWindow.x_attGen[i] >= obf_val)
                    {
                        double y_0 = AdaptationMgtConfigWindow.y_attGen[i - 1];
                        double y_1 = AdaptationMgtConfigWindow.y_attGen[i];
                        target_generalisation_level_value = y_0 + (y_1 - y_0) * ((obf_val - AdaptationMgtConfigWindow.x_attGen[i - 1]) / (AdaptationMgtConfigWindow.x_attGen[i] - AdaptationMgtConfigWindow.x_attGen[i - 1]));
                        target_generalisation_level_value = Math.Round(target_generalisation_level_value, 2);
                        obf_level_utilitys.Add(target_generalisation_level_value);
                        break;
                    }
                }

                //GLOBAL UTILITY FUNCTION : Weight_V*Attrb_Value + Weight_G*Attrb_Generalisation
                //since we see obfuscation while location_sensitivity as a whole we can use this rule,
                //SENSITIVITY: No Traits* =1 (BeingTracked), Low = 0.8, Medium = 0.6
                //high = 0.4, Very High = 0.2
                double sens_val = 0;
                // Sensitivity is scored the opposite way to its level: veryHigh gives 0.2 and
                // veryLow gives 1; an unmatched level leaves 0.
                if (threathenedOperationalAttribute.sensitivityLevel == Attribute.Sensitivity.veryHigh)
                {
                    sens_val += 0.2;
                }
                else if (threathenedOperationalAttribute.sensitivityLevel == Attribute.Sensitivity.high)
                {
                    sens_val += 0.4;
                }
                else if (threathenedOperationalAttribute.sensitivityLevel == Attribute.Sensitivity.medium)
                {
                    sens_val += 0.6;
                }
                else if (threathenedOperationalAttribute.sensitivityLevel == Attribute.Sensitivity.low)
                {
                    sens_val += 0.8;
                }
                else if (threathenedOperationalAttribute.sensitivityLevel == Attribute.Sensitivity.veryLow)
                {
                    sens_val += 1;
                }

                double target_sensitivity = 0;
                // Same interpolation as above, using the sensitivity curve x_AttVal and y_AttVal.
                for (var i = 1; i < AdaptationMgtConfigWindow.x_AttVal.Count(); i++)
                {
                    if (AdaptationMgtConfigWindow.x_AttVal[i - 1] <= sens_val && AdaptationMgtConfigWindow.x_AttVal[i] >= sens_val)
                    {
                        double y_0 = AdaptationMgtConfigWindow.y_AttVal[i - 1];
                        double y_1 = AdaptationMgtConfigWindow.y_AttVal[i];
                        target_sensitivity = y_0 + (y_1 - y_0) * ((sens_val - AdaptationMgtConfigWindow.x_AttVal[i - 1]) / (AdaptationMgtConfigWindow.x_AttVal[i] - AdaptationMgtConfigWindow.x_AttVal[i - 1]));
                        target_sensitivity = Math.Round(target_sensitivity, 2);
                        sensitivity_level_utilitys.Add(target_sensitivity);
                        break;
                    }
                }

                sensitivity_level_constant = AdaptationMgtConfigWindow.kv;
                obf_level_constant = AdaptationMgtConfigWindow.kg;

                // Weighted sum of the two curve values. With kv = 0.6, kg = 0.4,
                // target_sensitivity 3 and target_generalisation_level_value 2, the result is 1.8
                // + 0.8 = 2.6.
                double max_utility = AdaptationMgtConfigWindow.kv * target_sensitivity + AdaptationMgtConfigWindow.kg * target_generalisation_level_value;
                max_utility = Math.Round(max_utility, 2);

                // The normaliser is the largest y value over both curves, starting from 0. In the
                // example above, a largest y of 4 gives 2.6 / 4 = 0.65.
                double max_range = 0;
                foreach (double operand in AdaptationMgtConfigWindow.y_attGen)
                {
                    double oprnd = operand;
                    if (oprnd > max_range)
                    {
                        max_range = oprnd;
                    }
                }

                foreach (double operand in AdaptationMgtConfigWindow.y_AttVal)
                {
                    double oprnd = operand;
                    if (oprnd > max_range)
                    {
                        max_range = oprnd;
                    }
                }

                double expected_utility_Normalised = max_utility / max_range;
                expected_utility_Normalised = Math.Round(expected_utility_Normalised, 2);

                maxUtilityFunctions.Add(expected_utility_Normalised);

                //The utility functions are calculated and stored for each threat
                String decision = "";
                // Future threats are tagged as potential whatever their utility. Otherwise the
                // ranges are checked upward: below ignoreThreshExpectedUtility gives TERMINATE,
                // then PREVENT and REACT, and IGNORE at or above preventThreshExpectedUtility.
                // With ascending thresholds, a higher normalised utility therefore means a milder
                // action. If the thresholds are not ascending, a value can miss every range and an
                // empty decision is stored.
                if (threat.threatType == Threat.ThreatType.futureThreat)
                {
                    decision = "<potentialThreat>";
                }
                else if (expected_utility_Normalised < AdaptationMgtConfigWindow.ignoreThreshExpectedUtility)
                {
                    decision = "TERMINATE";
                }
                else if (expected_utility_Normalised >= AdaptationMgtConfigWindow.ignoreThreshExpectedUtility && expected_utility_Normalised < AdaptationMgtConfigWindow.reactThreshExpectedUtility)
                {
                    decision = "PREVENT";
                }
                else if (expected_utility_Normalised >= AdaptationMgtConfigWindow.reactThreshExpectedUtility && expected_utility_Normalised < AdaptationMgtConfigWindow.preventThreshExpectedUtility)
                {
                    decision = "REACT";
                }
                else if (expected_utility_Normalised >= AdaptationMgtConfigWindow.preventThreshExpectedUtility)
                {
                    decision = "IGNORE";
                }

                decisions.Add(decision);
            }

            // The batch takes its most severe decision: TERMINATE over PREVENT over REACT over
            // IGNORE, and <potential> only when nothing else occurred. Empty decisions match none
            // of these.
            if (decisions.Contains("TERMINATE"))
            {
                adaptationAction = "TERMINATE";
            }
            else if (decisions.Contains("PREVENT"))
            {
                adaptationAction = "PREVENT";
            }
            else if (decisions.Contains("REACT"))
            {
                adaptationAction = "REACT";
            }
            else if (decisions.Contains("IGNORE"))
            {
                adaptationAction = "IGNORE";
            }
            else if (decisions.Contains("<potentialThreat>"))
            {
                adaptationAction = "<potential>";
            }

            //only for plotting purposes 0 first op = utility decision

            List<String> h_adaptationActions = new List<string>();
            h_adaptationActions.Add(adaptationAction);

            //This section compares with history
            foreach (Dictionary<List<Threat>, string> dictItems in threatMitigationActions)
            {
                // Walks every earlier batch; each stored dictionary holds a single entry.
                foreach (KeyValuePair<List<Threat>, string> kvp in dictItems)
                {
                    //it would have been better if was capable of having multiple threats from difference patters as key
                    //to make this my graph plot is one dim, so I reduce to a one
                    List<Threat> threved = kvp.Key;
                    Threat threvThreat = threved.ElementAt(0);//behaviour assumes this to be one at a time
                    Threat currThreat = threats.ElementAt(0);

                    String adap_strat = kvp.Value;

                    // An earlier batch matches when its first threat has the same sender, subject
                    // and receiver agent names as the current first threat, and also the same
                    // state message name. When either threat lacks a state message, the transition
                    // names are compared instead, provided both threats have one.
                    bool messageTestFlag = false;
                    bool transitionTestFlag = false;
                    bool temporalConstraintTest = false;
                    //get messages in a threat
                    if (currThreat.message_s != null && threvThreat.message_s != null)//for state messages
                    {
                        if (currThreat.message_s.name.Equals(threvThreat.message_s.name))//messages to compare with those messages that have already a action in histroy
                        {
                            messageTestFlag = true;
                        }
                    }
                    else if (currThreat.message_t != null && threvThreat.message_t != null)//for transition messages
                    {
                        if (currThreat.message_t.transitionName.Equals(threvThreat.message_t.transitionName))
                        {
                            transitionTestFlag = true;
                        }
                    }

                    if (currThreat.sendAgent.agentName.Equals(threvThreat.sendAgent.agentName) && currThreat.subjectAgent.agentName.Equals(threvThreat.subjectAgent.agentName)
                        && currThreat.recieveAgent.agentName.Equals(threvThreat.recieveAgent.agentName))
                    {
                        temporalConstraintTest = true;
                    }

                    if (temporalConstraintTest)
                        if (messageTestFlag || transitionTestFlag)
                        {
                            // The stored action string is added as it is, so one that carries an
                            // escalation suffix such as "REACT → PREVENT" does not equal any plain
                            // action word in the counts below.
                            h_adaptationActions.Add(adap_strat);
                        }//end if it it {transition, message, template constraint} comparesion with existing
                }
            }
            h_adaptationActionss.Add(h_adaptationActions);

            // The second stage picks the first of <potential>, TERMINATE, PREVENT, REACT and
            // IGNORE present in the comparison list and counts how often it occurs, the
            // first-stage entry included. <potential> is never escalated. For example, the list
            // REACT, REACT, REACT with metaPreventThreshExpectedUtility 1 gives a count of 3, and
            // with REACT as the current action the result is "REACT → PREVENT".
            if (h_adaptationActions.Contains("<potential>"))
            {
                adaptationAction = "<potential>";
                double threatForFreq = 0;
                foreach (String h_a in h_adaptationActions)
                {
                    String h_amsg = (String)h_a;
                    if (h_amsg.Equals("<potential>"))
                    {
                        threatForFreq++;
                    }
                }
                threatFrequencys.Add(threatForFreq);//this is for plotting the freqency of history decisions - seen so far
            }
            else if (h_adaptationActions.Contains("TERMINATE"))
            {
                // A TERMINATE found in the history overrides the first-stage action.
                adaptationAction = "TERMINATE";

                double terminateFreq = 0;
                foreach (String h_a in h_adaptationActions)
                {
                    String h_amsg = (String)h_a;
                    if (h_amsg.Equals("TERMINATE"))
                    {
                        terminateFreq++;
                    }
                }
                if (terminateFreq > AdaptationMgtConfigWindow.metaTerminateThreshExpectedUtility)
                {
                    adaptationAction += " → TERMINATE";
                }
                threatFrequencys.Add(terminateFreq);//this is for plotting the freqency of history decisions - seen so far
            }
            else if (h_adaptationActions.Contains("PREVENT"))
            {
                // This branch and the two below keep adaptationAction as the first stage set it
                // and only append the suffix.
                double preventFreq = 0;
                foreach (String h_a in h_adaptationActions)
                {
                    String h_amsg = (String)h_a;
                    if (h_amsg.Equals("PREVENT"))
                    {
                        preventFreq++;
                    }
                }
                if (preventFreq > AdaptationMgtConfigWindow.metaTerminateThreshExpectedUtility)
                {
                    adaptationAction += " → TERMINATE";
                }
                threatFrequencys.Add(preventFreq);//this is for plotting the freqency of history decisions - seen so far
            }
            else if (h_adaptationActions.Contains("REACT"))
            {
                double reactFreq = 0;
                foreach (String h_a in h_adaptationActions)
                {
                    String h_amsg = (String)h_a;
                    if (h_amsg.Equals("REACT"))
                    {
                        reactFreq++;
                    }
                }
                if (reactFreq > AdaptationMgtConfigWindow.metaPreventThreshExpectedUtility)
                {
                    adaptationAction += " → PREVENT";
                }
                threatFrequencys.Add(reactFreq);//this is for plotting the freqency of history decisions - seen so far
            }
            else if (h_adaptationActions.Contains("IGNORE"))
            {
                double ignoreFreq = 0;
                foreach (String h_a in h_adaptationActions)
                {
                    String h_amsg = (String)h_a;
                    if (h_amsg.Equals("IGNORE"))
                    {
                        ignoreFreq++;
                    }
                }
                if (ignoreFreq > AdaptationMgtConfigWindow.metaReactThreshExpectedUtility)
                {
                    adaptationAction += " → REACT";
                }
                threatFrequencys.Add(ignoreFreq);//this is for plotting the freqency of history decisions - seen so far
            }

            // Each call stores a new single-entry dictionary, so threatMitigationActions grows by
            // one per call.
            Dictionary<List<Threat>, string> threatMitigationAction = new Dictionary<List<Threat>, string>();
            threatMitigationAction.Add(threats, adaptationAction);
            threatMitigationActions.Add(threatMitigationAction);
            return adaptationAction;
        }

        /// <summary>
        /// Builds display text of the four threshold rules from the current
        /// AdaptationMgtConfigWindow values, with CRLF between rules.
        /// </summary>
        public static string getAdaptationRule()
        {
            string rule = "IF U(VaGa) ≤" + AdaptationMgtConfigWindow.ignoreThreshExpectedUtility + " Then TERMINATE" + "\r\n" ;
            rule+="IF "+AdaptationMgtConfigWindow.ignoreThreshExpectedUtility + "< U(VaGa) ≤" + AdaptationMgtConfigWindow.reactThreshExpectedUtility + " Then PREVENT" + "\r\n";
            rule+="IF " + AdaptationMgtConfigWindow.reactThreshExpectedUtility + "< U(VaGa) ≤" + AdaptationMgtConfigWindow.preventThreshExpectedUtility + " Then REACT" + "\r\n";
            rule+="IF U(VaGa) >" + AdaptationMgtConfigWindow.preventThreshExpectedUtility + " Then IGNORE";

            return rule;
        }

        /// <summary>
        /// Builds display text of the three escalation rules from the meta thresholds, one rule per
        /// line.
        /// </summary>
        public static string getAdaptationMetaRule()
        {
            string metaRule = "IF IGNORE and Tf >"+AdaptationMgtConfigWindow.metaReactThreshExpectedUtility+" Then REACT" + "\r\n";
            metaRule+="IF REACT and Tf >"+AdaptationMgtConfigWindow.metaPreventThreshExpectedUtility + " Then PREVENT" + "\r\n";
            metaRule+="IF PREVENT and Tf >"+AdaptationMgtConfigWindow.metaTerminateThreshExpectedUtility + " Then TERMINATE";

            return metaRule;
        }

        /// <summary>
        /// Tokenises the statement of the threat's violated policy with a new local analyser and
        /// returns the attribute from its IF part.
        /// </summary>
        private static Attribute getThreathenedAttribute(Threat threat)
        {
            PolicyStatementAnalyser statAnalyser = new PolicyStatementAnalyser();
            statAnalyser.ifThenUnlessTokenisation(threat.violatedPolicy.statement);
            Attribute threathenedOperationalAttribute = statAnalyser.getIfAttribute();

            return threathenedOperationalAttribute;
        }

        /// <summary>
        /// Rebuilds threathenedOperationalAttributes from the message parameters themselves. For
        /// each threat it takes the state message's action parameters, or the transition message's
        /// event parameters when there is no state message, and keeps those whose name equals the
        /// IF attribute. No deduplication is done, so the same name can be added more than once.
        /// </summary>
        private static void setThreathenedAttributes(List<Threat> threats)
        {
            threathenedOperationalAttributes = new List<Attribute>();
            //get local attribute ofm the mitigated threat
            foreach (Threat threat in threats)
            {
                PolicyStatementAnalyser statAnalyser = new PolicyStatementAnalyser();
                statAnalyser.ifThenUnlessTokenisation(threat.violatedPolicy.statement);
                Attribute threathenedOperationalAttribute = statAnalyser.getIfAttribute();

                List<Attribute> messageAttributes = null;
                if (threat.message_s != null)
                {
                    messageAttributes = threat.message_s.activeAction.parameterisedOperationalAttributes;
                }
                else if (threat.message_t != null)
                {
                    messageAttributes = threat.message_t.activeEvent.parameterisedOperationalAttributes;
                }

                if (messageAttributes != null)
                {
                    foreach (Attribute item in messageAttributes)
                    {
                        if (item.name.Equals(threathenedOperationalAttribute.name))
                        {
                            threathenedOperationalAttributes.Add(item);
                        }
                    }
                }
            }
        }
    }
}
