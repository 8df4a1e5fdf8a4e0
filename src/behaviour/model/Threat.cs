/*
 * Holds one detected policy threat: the agents and message involved, the violated policy, the
 * context instances that violated it, explanatory text, a timestamp and a threat type.
 * generateMitigationOptions turns these into a list of mitigation choices as display strings. The
 * fields are public, so callers fill them directly before asking for options.
 */
using System;
using System.Collections.Generic;
using PMisuseAn.behaviour.model;
using System.Collections.Specialized;
using System.Runtime.Serialization.Formatters.Binary;
using PMisuseAn.io;
using System.Windows.Forms;
using PMisuseAn.util;

namespace PMisuseAn.behaviour.model
{
    /// <summary>
    /// Because the class is marked serializable, each field's type, such as Agent, State or Policy,
    /// must also be serializable for the whole object graph to serialize.
    /// </summary>
    [Serializable]
    public class Threat
    {

        /// <summary>
        /// threatType_ starts as futureThreat, because the default enum value is 0.
        /// </summary>
        public enum ThreatType { futureThreat = 0, currentThreat = 1 };

        public Agent subjectAgent;
        public Agent sendAgent;
        public Agent recieveAgent;
        public State message_s;
        public Transition message_t;
        public Policy violatedPolicy;
        public List<object> violatingParameterisedContextInstances;
        public string rationalle;
        public string comments;
        public ListDictionary rationales;
        public DateTime timestamp;
        public VulnerableAggTransmission vulnTrans;
        private Threat.ThreatType threatType_;
        public List<string> mitigationOptions;
        
        
        /// <summary>
        /// Only the two collections are created here. Every other reference stays null until a
        /// caller sets it.
        /// </summary>
        public Threat()
        {
            this.mitigationOptions = new List<string>();
            this.rationales = new ListDictionary();
        }

        public Threat.ThreatType threatType
        {
            get { return this.threatType_; }
            set { this.threatType_ = value; }
        }



        /// <summary>
        /// Options are appended rather than replaced, so a second call duplicates them. The list is
        /// "IGNORE", then the message-specific options, then five policy-level options. This gives
        /// 19 entries with a state, 18 with only a transition, and 6 with neither.
        /// </summary>
        public void generateMitigationOptions()
        {
            this.mitigationOptions.Add("IGNORE");

            // message_s takes precedence over message_t. sendAgent must be non-null in either
            // branch, because its agentName is read.
            if (this.message_s != null)
            {
                this.mitigationOptions.Add("ISOLATE " + this.message_s.name + " HENCEFORTH WHILE INTERACTING WITH " + this.sendAgent.agentName);
                this.mitigationOptions.Add("ISOLATE " + this.message_s.name + " EVENTUALLY WHILE INTERACTING WITH " + this.sendAgent.agentName);
                this.mitigationOptions.Add("ISOLATE " + this.message_s.name + " NEXT-TIME WHILE INTERACTING WITH " + this.sendAgent.agentName);

                this.mitigationOptions.Add("TODO: ISOLATE " + this.message_s.name + " HENCEFORTH WHILE INTERACTING WITH " + this.sendAgent.agentName + " AND x");
                this.mitigationOptions.Add("TODO: ISOLATE " + this.message_s.name + " EVENTUALLY WHILE INTERACTING WITH " + this.sendAgent.agentName + " AND x");
                this.mitigationOptions.Add("TODO: ISOLATE " + this.message_s.name + " NEXT-TIME WHILE INTERACTING WITH " + this.sendAgent.agentName + " AND x");

                this.mitigationOptions.Add("TODO: ISOLATE " + this.message_s.name + " HENCEFORTH WHILE INTERACTING WITH " + this.sendAgent.agentName + " OR x");
                this.mitigationOptions.Add("TODO: ISOLATE " + this.message_s.name + " EVENTUALLY WHILE INTERACTING WITH " + this.sendAgent.agentName + " OR x");
                this.mitigationOptions.Add("TODO: ISOLATE " + this.message_s.name + " NEXT-TIME WHILE INTERACTING WITH " + this.sendAgent.agentName + " OR x");


                // These three appear in the order HENCEFORTH, NEXT-TIME, EVENTUALLY, unlike the
                // earlier triples. Anything that picks an option by position must allow for this.
                this.mitigationOptions.Add("ISOLATE " + this.message_s.name + " HENCEFORTH FOR ALL AGENTS");
                this.mitigationOptions.Add("ISOLATE " + this.message_s.name + " NEXT-TIME FOR ALL AGENTS");
                this.mitigationOptions.Add("ISOLATE " + this.message_s.name + " EVENTUALLY FOR ALL AGENTS");
                // This single-space entry is added only in the state branch, which makes that list
                // one entry longer than the transition list.
                this.mitigationOptions.Add(" ");
            }
            else if (this.message_t != null)
            {
                this.mitigationOptions.Add("ISOLATE " + this.message_t.transitionName + " HENCEFORTH WHILE INTERACTING WITH " + this.sendAgent.agentName);
                this.mitigationOptions.Add("ISOLATE " + this.message_t.transitionName + " EVENTUALLY WHILE INTERACTING WITH " + this.sendAgent.agentName);
                this.mitigationOptions.Add("ISOLATE " + this.message_t.transitionName + " NEXT-TIME WHILE INTERACTING WITH " + this.sendAgent.agentName);


                this.mitigationOptions.Add("TODO: ISOLATE " + this.message_t.transitionName + " HENCEFORTH WHILE INTERACTING WITH " + this.sendAgent.agentName + " AND x");
                this.mitigationOptions.Add("TODO: ISOLATE " + this.message_t.transitionName + " EVENTUALLY WHILE INTERACTING WITH " + this.sendAgent.agentName + " AND x");
                this.mitigationOptions.Add("TODO: ISOLATE " + this.message_t.transitionName + " NEXT-TIME WHILE INTERACTING WITH " + this.sendAgent.agentName + " AND x");

                this.mitigationOptions.Add("TODO: ISOLATE " + this.message_t.transitionName + " HENCEFORTH WHILE INTERACTING WITH " + this.sendAgent.agentName + " OR x");
                this.mitigationOptions.Add("TODO: ISOLATE " + this.message_t.transitionName + " EVENTUALLY WHILE INTERACTING WITH " + this.sendAgent.agentName + " OR x");
                this.mitigationOptions.Add("TODO: ISOLATE " + this.message_t.transitionName + " NEXT-TIME WHILE INTERACTING WITH " + this.sendAgent.agentName + " OR x");

                this.mitigationOptions.Add("ISOLATE " + this.message_t.transitionName + " HENCEFORTH FOR ALL AGENTS");
                this.mitigationOptions.Add("ISOLATE " + this.message_t.transitionName + " NEXT-TIME FOR ALL AGENTS");
                this.mitigationOptions.Add("ISOLATE " + this.message_t.transitionName + " EVENTUALLY FOR ALL AGENTS");
            }

            // violatedPolicy must be set. A fresh analyser tokenises its statement so that
            // then_content can be placed into the "FORCE REQUIRED CONTEXT" text.
            PolicyStatementAnalyser statAnalyser = new PolicyStatementAnalyser();
            statAnalyser.ifThenUnlessTokenisation(this.violatedPolicy.statement);
            this.mitigationOptions.Add("FORCE REQUIRED CONTEXT: " + statAnalyser.then_content);
            this.mitigationOptions.Add("FORFEIT POLICY FOR CURRENT TRANSMISSION");
            this.mitigationOptions.Add("FORFEIT POLICY FOR ALL TRANSMISSIONS");

            this.mitigationOptions.Add("[TODO] ADD STATE");
            this.mitigationOptions.Add("[TODO] REDIRECT VIA TRANSITION X");
            
                
        }

        
    }

}
