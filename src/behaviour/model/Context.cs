using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using PMisuseAn.io;

/**
 * Context class generates context for each conversation.  
 * Contexts generated immediate before the start of conversation.  
 */
namespace PMisuseAn.behaviour.model
{
    //Describes a group function assigned to an agent within a group.
    [Serializable]
    class GroupFunction
    {
        /// <summary>
        /// Instances count as duplicates only when function, agent and group names all match. The
        /// agent name alone does not make two entries equal.
        /// </summary>
        public string functionName;
        public string agentName;
        public string groupName;
    }
    /// <summary>
    /// Every task-environment field below is static. Each new Context therefore replaces the
    /// agents, attribute lists and group data seen by all other Context objects, which also share
    /// the same random generators and message counter.
    /// </summary>
    public class Context
    {

        //task environment
        static List<Agent> agents = null;//people in the collaborative setting
        static List<Attribute> environmentalAttributes = null;//variables in the environment
        static List<Attribute> agentAttributes = null;//agents will have some attributes (minimal)
        static List<Attribute> regulatoryAttributes = null;//regulations on the system will have attributes and their own functions
        static List<string> groupFunctions=null;
        static List<string> groupNames = null;
        static Random r_env_vars = new Random();//for envioronment variables and their domains; affects guards et al
        static Random r_agent_vars = new Random();//for agent's variables and their domains; affects guards et al
        static Random r_sm_vars = new Random();//for events, actions, state?
        static Random r_his_var = new Random();

        //incremental mechanism for alternating sending primary and secondary messages
        int intCount = 0;

        //task environment instance
        public static bool isStateMessage = false;
        public static bool isTransitionMessage = false;
        /// <summary>
        /// Set by generateParamaterisedEnvAttInstances and read by generateInteractionInstance. If
        /// the latter is called first, this stays 0, which takes the even-seed branch and uses the
        /// group index of a Random seeded with 0.
        /// </summary>
        int defaultSeed = 0;//default seed for generative process
        public List<object> currentParameterisedContextInstances;
        Random ra_gf = new Random();
        Random ra_g = new Random();
        public Dictionary<Dictionary<Agent, Agent>, ListDictionary> currentSendReceiveContextAgent = null;

        //constructor
        public Context(List<Agent> _agents, List<string> _groupFunctions,List<string> _groupNames)
        {
            agents = _agents;
            // The three attribute lists are read once here for MainWindow.clusterName. Later
            // changes to the cluster are not seen until a new Context is built.
            environmentalAttributes = MisUseAnObjectsDB.loadEnvironmentAttributes(MainWindow.clusterName);
            agentAttributes = MisUseAnObjectsDB.loadAgentAttributes(MainWindow.clusterName);
            regulatoryAttributes = MisUseAnObjectsDB.loadRegulatoryAttributes(MainWindow.clusterName);
            groupFunctions = _groupFunctions;
            groupNames = _groupNames;
        }
        
       //generate parameterized context instances for the interaction
        public List<object> generateParamaterisedEnvAttInstances()
        {
            // Holds Attribute and GroupFunction objects mixed together. Readers tell them apart
            // with "as" casts, so any other type added here is ignored by the name matching below
            // and by history analysis.
            List<object> parameterisedInstances = new List<object>();
            //determine the number of instances to generate for each object of interest
            //first environmental attributes
            //generate environmentalInstancesSeed

            int environmentalInstancesSeed = r_env_vars.Next(environmentalAttributes.Count);
            // The seed lies in 0..Count-1, or is 0 when there are no environmental attributes,
            // because Random.Next(0) returns 0. It later drives message type and group choice.
            // With 5 attributes only seeds 0 to 4 occur, and only 0, 2 and 4 allow secondary
            // messages.
            this.defaultSeed = environmentalInstancesSeed;

            int var_env_seed = environmentalInstancesSeed;
            // Seeding from this small value makes the active-domain picks repeatable. Two calls
            // that draw the same seed choose the same value for every attribute, as long as the
            // lists and domains are unchanged.
            System.Random r_var_ra = new System.Random(var_env_seed);
            

            //Build an active domain for all the environmental attributes
            foreach (Attribute enVar in environmentalAttributes)
            {
                Attribute attribute = enVar;
                if (attribute.domain.Count > 0)
                {
                    // The draw happens before the duplicate check, so every attribute with a
                    // non-empty domain consumes one value from the generator whether or not it is
                    // added. Reordering this changes every later pick. Attributes with an empty
                    // domain are skipped and keep their previous activeDomain.
                    attribute.activeDomain = attribute.domain[r_var_ra.Next(attribute.domain.Count)];
                    bool avail = false;
                    foreach (object obj in parameterisedInstances)
                    {
                        object i = obj;
                        Attribute obj_t = i as Attribute;
                        if (obj_t != null)
                        {
                            if (obj_t.name.Equals(attribute.name))
                            {
                                avail = true;
                                break;
                            }
                        }
                    }
                    if (!avail)
                    {
                        // The object added is the same instance held in the static list. The next
                        // call therefore reassigns activeDomain on objects that earlier returned
                        // lists still hold. When a name repeats across lists, the first list's
                        // object is the one kept.
                        parameterisedInstances.Add(attribute);     
                    }
                }
            }
            //next agent attributes
            foreach (Attribute agentVar in agentAttributes)
            {
                Attribute attribute = agentVar;
                if (attribute.domain.Count > 0)
                {
                    attribute.activeDomain = attribute.domain[r_var_ra.Next(attribute.domain.Count)];
                    bool avail = false;
                    foreach (object obj in parameterisedInstances)
                    {
                        object i = obj;
                        Attribute obj_t = i as Attribute;
                        if (obj_t != null)
                        {
                            if (obj_t.name.Equals(attribute.name))
                            {
                                avail = true;
                                break;
                            }
                        }
                    }
                    if (!avail)
                    {
                        parameterisedInstances.Add(attribute);     
                    }
                }
            }
            //next regulatory attributes        
            foreach (Attribute regVar in regulatoryAttributes)
            {
                Attribute attribute = regVar;
                if (attribute.domain.Count > 0)
                {
                    attribute.activeDomain = attribute.domain[r_var_ra.Next(attribute.domain.Count)];
                    bool avail = false;
                    foreach (object obj in parameterisedInstances)
                    {
                        object i = obj;
                        Attribute obj_t = i as Attribute;
                        if (obj_t != null)
                        {
                            if (obj_t.name.Equals(attribute.name))
                            {
                                avail = true;
                                break;
                            }
                        }
                    }
                    if (!avail)
                    {
                        parameterisedInstances.Add(attribute);     
                    }
                }
            }
            // Group functions are generated only when both lists are non-empty. Otherwise the
            // instances carry attributes alone, and groupFunction tokens in history analysis find
            // no match.
            if (groupNames.Count > 0 && groupFunctions.Count > 0)
            {
                foreach (Agent agent in agents)
                {
                    // Function and group are drawn independently for each agent from the global
                    // lists, regardless of the agent's associatedGroups.
                    GroupFunction g = new GroupFunction();
                    string groupFunctionName = groupFunctions[ra_gf.Next(groupFunctions.Count)];
                    string groupName = groupNames[ra_g.Next(groupNames.Count)];
                    g.agentName = agent.agentName;
                    g.functionName = groupFunctionName;
                    g.groupName = groupName;
                    bool avail = false;
                    foreach (object obj in parameterisedInstances)
                    {
                        object i = obj;
                        GroupFunction obj_t = i as GroupFunction;
                       
                        if (obj_t != null)
                        {
                            if (obj_t.functionName.Equals(g.functionName) && obj_t.agentName.Equals(g.agentName) && obj_t.groupName.Equals(g.groupName))
                            {
                                avail = true;
                                break;
                            }
                        }
                    }
                    if (!avail)
                    {
                        parameterisedInstances.Add(g);
                    }
                }
            }

            return parameterisedInstances;
        }
        /// <summary>
        /// parameterisedInstances should come from generateParamaterisedEnvAttInstances on this
        /// same object, so that defaultSeed matches them. The result always holds exactly one
        /// entry: a one-pair sender-to-receiver dictionary mapped to the message, which is null
        /// when no message could be built.
        /// </summary>
        public Dictionary<Dictionary<Agent, Agent>, ListDictionary> generateInteractionInstance(List<object> parameterisedInstances, Agent sourceAgent)
        {
            Dictionary<Dictionary<Agent, Agent>, ListDictionary> sendReceiveContextAgent = new Dictionary<Dictionary<Agent, Agent>, ListDictionary>();
            Agent sendAgent = null;
            Agent receiveAgent = null;
            ListDictionary stateTransitionInteraction = null;
            Dictionary<Agent, Agent> senderReceiver = null;

            //Generate the activedomains for all the attributes of the sender and receiver agents
            //first of all agents can have one or more attributes. Since there may be ONLY 1 agent, so generate a random seed 
            //to select one agent regardless they are sender or receiver.

            //set the sending agent
            int agentRandomSeed1 = r_agent_vars.Next(agents.Count);
            // Throws when agents is empty. Without two agents of different names, the sender is
            // also used as the receiver.
            sendAgent = agents[agentRandomSeed1];//select the sender agent

            // Both group draws and the message type depend on this seed, so repeated exchanges
            // from one set of instances share them.
            int seed = this.defaultSeed;
            //assign the attributes to send from the parameterised instances to SENDER agent
            foreach (Attribute attribute1 in sendAgent.actorType.attributes)
            {
                Attribute attribute = attribute1;
                foreach(object o in parameterisedInstances)
                {
                    Attribute attributePI=o as Attribute;
                    if(attributePI != null)
                    {
                        if(attribute.name.Equals(attributePI.name))
                        {
                            // Attribute instances are unique by name, so at most one entry matches
                            // here. Sender attributes without a match keep their earlier
                            // activeDomain.
                            attribute.activeDomain = attributePI.activeDomain;
                        }
                    }
                }
            }
            //set the group the agent sender belongs to
            int r2 = seed / 2;
            // Integer division pairs seeds: 4 and 5 both give 2, so they pick the same group index
            // when the group counts are equal. For an agent with no associated groups, Next(0)
            // returns 0 and the index then throws.
            Random r_g = new Random(r2);
            sendAgent.activeGroupName=sendAgent.associatedGroups[r_g.Next(sendAgent.associatedGroups.Count)];
            //determine the type of message to send (state change message or transition message)
            //Messages can contain events or state based actions, choose which one by ODD/EVEN seeding
            if (seed % 2 == 0)
            {
                // Secondary messages need an even seed and at least one recorded interaction. Odd
                // seeds, or an empty history, always produce a primary message.
                if (HistorySerialisationEngine.getStackedInteractionList(EmulationEnvironmentWindow.sourceAgentName).Count > 0)
                {
                    //send secondary message
                    stateTransitionInteraction = genSecondaryMessage(sendAgent, seed, seed, parameterisedInstances, sourceAgent);
                }
                else
                {
                    //send primary message                
                    stateTransitionInteraction = genPrimaryMessage(sendAgent, seed, parameterisedInstances, sourceAgent);
                }
            }
            else
            {
                //send primary message                
                stateTransitionInteraction = genPrimaryMessage(sendAgent, seed, parameterisedInstances, sourceAgent);            
            }
             //set the receiving agent
            int agentRandomSeed2 = r_agent_vars.Next(agents.Count);
            // The receiver is redrawn until its name differs from the sender's, so agents are
            // compared by name, not by reference. With one agent, or with all agents sharing one
            // name, the drawn agent is kept as receiver.
            receiveAgent = agents[agentRandomSeed2];
            String agentName2 = receiveAgent.agentName;
            //while sender and receiver are same, keep generating new instance
            while (agentName2.Equals(sendAgent.agentName) && agents.Any(a => !a.agentName.Equals(sendAgent.agentName)))
            {
                agentRandomSeed2 = r_agent_vars.Next(agents.Count);
                receiveAgent = agents[agentRandomSeed2];
                agentName2 = receiveAgent.agentName;
            }


            //assign the attributes to send from the parameterised instances to RECEIVER agent
            foreach (Attribute attribute2 in receiveAgent.actorType.attributes)
            {
                Attribute attribute = attribute2;
                foreach (object o in parameterisedInstances)
                {
                    Attribute attributePI = o as Attribute;
                    if (attributePI != null)
                    {
                        if (attribute.name.Equals(attributePI.name))
                        {
                            attribute.activeDomain = attributePI.activeDomain;
                            break;
                        }
                    }
                }
            }
            //set the group the agent receiver belongs to
            int r1i = this.defaultSeed / 2;
            Random gr_r = new Random(r1i);            
            // Seeded with the same value as the sender's group draw. A sender and receiver with
            // equal group counts therefore always get the same group index.
            receiveAgent.activeGroupName=receiveAgent.associatedGroups[gr_r.Next(receiveAgent.associatedGroups.Count)];


            senderReceiver = new Dictionary<Agent, Agent>();
            senderReceiver.Add(sendAgent, receiveAgent);

            // The outer dictionary is keyed by this new pair instance, so the returned map holds
            // one entry.
            sendReceiveContextAgent.Add(senderReceiver, stateTransitionInteraction);

            return sendReceiveContextAgent;
        }
        //secondary message from already serialised interaction history
        private ListDictionary genSecondaryMessage(Agent sendAgent, int seed_x, int seed, List<object> parameterisedInstances, Agent sourceAgent)
        {
            // A secondary message is one taken from history that was received by the current
            // sender. The returned ListDictionary is the recorded one, with its recorded subject
            // agent.
            ListDictionary interaction = null;
            List<object> paramInstances = null;
            List<Dictionary<Dictionary<Agent,Agent>,ListDictionary>> interactionCandidate=new List<Dictionary<Dictionary<Agent,Agent>,ListDictionary>>();
            //load the interaction history for all the interactions
            Stack<int> allInteractions = HistorySerialisationEngine.getStackedInteractionList(EmulationEnvironmentWindow.sourceAgentName);
            foreach (int historyKey in allInteractions)
            {
                // Each history item is read up to 11 times, the first read plus 10 retries, before
                // it is skipped.
                HistoryItem hi_at_i = HistorySerialisationEngine.deSerialiseInteractionHistory(historyKey, EmulationEnvironmentWindow.sourceAgentName);
                int loop1 = 0;
                while(hi_at_i==null && loop1<10)
                {
                    hi_at_i = HistorySerialisationEngine.deSerialiseInteractionHistory(historyKey, EmulationEnvironmentWindow.sourceAgentName);
                    loop1++;
                }
                //if still cannot get the data then skip this history item
                 if (hi_at_i == null)
                    {
                        continue;
                    }
                //load all the interaction of the interaction history unit
                 ListDictionary his_i_at_i = hi_at_i.interactionHistoryItem;
                //load the current interaction to check for availability
                foreach (System.Collections.DictionaryEntry hisEntry in his_i_at_i)
                {
                    // A history entry maps its parameterised instances, held as the key, to the
                    // exchange built from them, held as the value.
                    Dictionary<Dictionary<Agent, Agent>, ListDictionary> interactionHistoryX = (Dictionary<Dictionary<Agent, Agent>, ListDictionary>)hisEntry.Value;
                    paramInstances = (List<object>)hisEntry.Key;

                    //for each of the previous interaction iterate 
                    foreach (KeyValuePair<Dictionary<Agent, Agent>, ListDictionary> interactionHistory in interactionHistoryX)
                    {
                        Dictionary<Agent, Agent> interactionHistoryKey = interactionHistory.Key;
                        foreach (KeyValuePair<Agent, Agent> item in interactionHistoryKey)
                        {
                            Agent rAgent = item.Value;
                            // Candidates are past exchanges whose receiver is the current sender.
                            // A dictionary is added once per matching pair, so one with several
                            // matches is more likely to be chosen.
                            if (rAgent.agentName.Equals(sendAgent.agentName))
                            {
                                interactionCandidate.Add(interactionHistoryX);
                            }
                        }
                    }
                }
            }
            //if no instance of secondary options found then send back primary option
            if (interactionCandidate.Count > 0)
            {
                int sndRandom = r_his_var.Next(interactionCandidate.Count);
                Dictionary<Dictionary<Agent, Agent>, ListDictionary> random_interaction = interactionCandidate[sndRandom];
                //returned one of the secondary interaction


                foreach (KeyValuePair<Dictionary<Agent, Agent>, ListDictionary> interactionHistory in random_interaction)
                {
                    // When the chosen dictionary has several pairs, the last pair's message wins.
                    interaction = interactionHistory.Value;

                }
            }
            else
            {
                // When no history matched, this falls back to a primary message, which may itself
                // be null.
                interaction = genPrimaryMessage(sendAgent, seed, parameterisedInstances, sourceAgent);
            }
            return interaction;
        }

        //first time interactions
        private ListDictionary genPrimaryMessage(Agent sendAgent, int seed1, List<object> parameterisedInstances, Agent sourceAgent)
        {
             Agent transitionAgent = null;
            State stateMessage = null;
            Transition transitionMessage = null;
            
            ListDictionary interaction = null;

            //change the default MA to Source Agent
            if (intCount % 3 == 0)
            {
                // intCount counts the primary messages of this Context. Calls 0, 3 and 6 use the
                // source agent as subject; calls 1, 2, 4 and 5 use the sender. It advances even
                // when no message is built.
                transitionAgent = sourceAgent;
            }
            else
            {
                transitionAgent = sendAgent;
            }

            intCount++;

            List<State> stateCandidate = new List<State>();
            foreach (State s in  sendAgent.assignedMachine.states)
            {
                if (s.isCallable)
                {
                    stateCandidate.Add(s);
                }
            }
           
            List<Transition> nextTransitionCandidate = new List<Transition>();

            foreach (Transition t in  sendAgent.assignedMachine.transitions)
            {
                if (t.isCallable == true)
                {
                    nextTransitionCandidate.Add(t);
                }
            }
            // Transitions take precedence: if any callable transition exists, no state message is
            // built. States are used only when there are none and seed1 is even.
            if (nextTransitionCandidate.Count > 0)
            { //random the selection of candidate transition in the case where the sendAgent supports multiple state machines
                int nextr = r_sm_vars.Next(nextTransitionCandidate.Count);
                Transition nextTransition = nextTransitionCandidate[nextr];
                //parameterise the event/action/state attributes
                //transition

               //actions and events via transitions now. actions and states are just removed.
                this.parameterisedTransitionEventAtts(nextTransition, sendAgent.assignedMachine.machineName, parameterisedInstances);
                transitionMessage = nextTransition;

            }//current state 
            else if (stateCandidate.Count > 0)
            {

                //generate the parameterised attribute instances for each event/guard/action/transition
                int seedSM = seed1 % 2;//random seed number sm
                // seed1 is defaultSeed, so an odd environmental seed combined with no callable
                // transitions yields no message.
                if (seedSM == 0)
                {
                    int r = -1;
                    r = r_sm_vars.Next(stateCandidate.Count);
                    State startState = stateCandidate[r];
                    if (startState.isCallable)
                    {
                        if (startState.actions.Count > 0)
                        {
                            string sname = startState.name;
                            List<Action> candidateActionsList = new List<Action>();
                            foreach (Action action in startState.actions)
                            {
                                string aname = action.name;
                                Action actionObj = MisUseAnObjectsDB.loadStateActionDB(aname, sname, sendAgent.assignedMachine.machineName, MainWindow.clusterName);
                                if (actionObj != null)
                                {
                                    if (actionObj.operationalAttributes_.Count > 0)
                                    {                                        
                                        parameteriseStateActionAtts(actionObj, parameterisedInstances);
                                        // Set for every qualifying action, then replaced by the
                                        // random pick below. If no action qualifies, activeAction
                                        // keeps whatever it held before.
                                        startState.activeAction = actionObj;
                                        candidateActionsList.Add(actionObj);
                                    }
                                }
                            }
                            if (candidateActionsList.Count > 0)
                            {
                                // Only actions found in the database with at least one operational
                                // attribute are candidates.
                                int action_r = r_sm_vars.Next(candidateActionsList.Count);
                                Action actionCandidate = candidateActionsList[action_r];
                                //randomise action (effect on state) 
                                startState.activeAction = actionCandidate;
                            }

                        }
                    }
                    stateMessage = startState;
                }
            }

            if (stateMessage != null)
            {
                interaction = new ListDictionary();
                interaction.Add(transitionAgent, stateMessage);
            }
            else if (transitionMessage != null)
            {
                interaction = new ListDictionary();
                interaction.Add(transitionAgent, transitionMessage);
            }



            // Null when the sender has neither a callable transition nor, with an even seed, a
            // callable state. Callers store it unchanged.
            return interaction;
        }

        /// <summary>
        /// Appends to parameterisedOperationalAttributes without clearing it, so calling this twice
        /// on the same action object leaves both sets in the list.
        /// </summary>
        private void parameteriseStateActionAtts(Action action, List<object> parameterisedInstances)
        {
            foreach (string actionOp in action.operationalAttributes_)
            {
                // Names that do not load are skipped. Loaded attributes with no matching instance
                // are still added and keep the activeDomain they were loaded with.
                Attribute actionOPAtt = MisUseAnObjectsDB.loadAttributeFull(actionOp, MainWindow.clusterName);
                if (actionOPAtt == null)
                {
                    continue;
                }
                else
                {
                    foreach (object obj in parameterisedInstances)
                    {
                        Attribute obj_t = obj as Attribute;
                        if (obj_t != null)
                        {
                            if (actionOPAtt.name.Equals(obj_t.name))
                            {
                                actionOPAtt.activeDomain = obj_t.activeDomain;
                                break;
                            }
                        }
                    }
                    action.parameterisedOperationalAttributes.Add(actionOPAtt);
                }

            }
        }//end

        //events associated with transitions
        private void parameterisedTransitionEventAtts(Transition transition, string machineName, List<object> parameterisedInstances)
        {
            string eventName = transition.associatedEevent;
            // The event must exist for this machine and cluster, because the loop below reads it
            // without a null check.
            Event evnt = MisUseAnObjectsDB.loadEventDB(eventName, machineName, MainWindow.clusterName);

            foreach (string eventOp in evnt.operationalAttributes_)
            {
                Attribute eventOPAtt = MisUseAnObjectsDB.loadAttributeFull(eventOp, MainWindow.clusterName);
                if (eventOPAtt == null)
                {
                    continue;
                }
                else
                {
                    foreach (object obj in parameterisedInstances)
                    {
                        Attribute obj_t = obj as Attribute;
                        if (obj_t != null)
                        {
                            if (eventOPAtt.name.Equals(obj_t.name))
                            {
                                eventOPAtt.activeDomain = obj_t.activeDomain;
                                break;
                            }
                        }
                    }
                    // Appended without clearing, as for state actions.
                    evnt.parameterisedOperationalAttributes.Add(eventOPAtt);
                }
            }
            // Replaces any event attached to this transition object by an earlier message.
            transition.activeEvent = evnt;

        }


        // Draws the attribute's sensitivity and obfuscation levels from the agent generator.
        public void setSensitivityObfuscationLevels(Attribute attribute)
        {
            int seed = r_agent_vars.Next(3);
            int seed1 = r_agent_vars.Next(4);
            attribute.sensitivityLevel = (Attribute.Sensitivity)seed;
            attribute.obfuscationLevel = (Attribute.Obfuscation)seed1;
        }

    }
}
