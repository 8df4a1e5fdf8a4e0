/*
 * Runs a timer-driven emulation of interactions between agents and checks each one for misuse that
 * involves a chosen source agent. Play loads the agents and group data once, builds the shared
 * Context and analysers, and raises agentGraphChanged, whose handler starts a two-second
 * DispatcherTimer. Each tick in someEventHandler does the following in order: it generates context
 * attribute instances and an acceptable interaction, then merges the message's operational
 * attributes into the context. It then runs misuse analysis, serialises a history record, lists
 * the exchange, records any adaptation, and adds an edge to the agents graph. Pause only stops the
 * timer, Stop also discards the context, analysers and graph, and the static context and analysers
 * are shared by every open window.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Windows.Controls;
using System.Windows;
using System.Windows.Threading;
using PMisuseAn.io;
using PMisuseAn.behaviour.model;
using Microsoft.Msagl.GraphViewerGdi;
using Microsoft.Msagl.Drawing;

using System.Collections.Generic;
using System.Collections.Specialized;
using System.Windows;
using System.Windows.Threading;
using PMisuseAn.io;
using Microsoft.Msagl.Drawing;
using System.Collections;
using System;

using System.Windows.Controls;
using System.Data.OleDb;

using System.Windows.Forms;
using PMisuseAn.io;
using Microsoft.Msagl.Drawing;
using PMisuseAn.behaviour.adaptation;

namespace PMisuseAn
{
    /// <summary>
    /// Interaction logic for EmulationEnvironmentWindow.xaml
    /// </summary>
    public partial class EmulationEnvironmentWindow : System.Windows.Window
    {
        public GViewer fsm_viewer = new GViewer(); 
        public GViewer agents_viewer = new GViewer();

        /// <summary>
        /// Names of the agents that playCall loads from the database; it must be set before the
        /// first Play, because that first Play enumerates it.
        /// </summary>
        public List<String> agentNames;
        
        bool loadingTriggers = false;
        bool isEventUpdate = false;
        bool isStateUpdate = false;
        bool isStateActionUpdate = false;
        bool isStateActionSelection = false, isStateSelection = false, isEventSelection = false;
        bool isTransitionSelection = false, isTransitionRootSelection = false, isStateRootSelection = false, isEventRootSelection = false;
        /// <summary>
        /// The agent under analysis; the timer is only started when it is set, and it is passed to
        /// interaction generation and to IdentifyMisuse.
        /// </summary>
        public Agent source_agent;
        public String sourceMachineStartState;
        public String sourceMachineEndState;
        /// <summary>
        /// Compared by name with the sender, receiver and subject to decide whether a tick is
        /// analysed and listed in specific_lb_1.
        /// </summary>
        public String source_agent_name;
        public List<String> agentNamesInGroup;

        /// <summary>
        /// Participants of the latest tick; the tick loop sets them, and genAgentsGraph and
        /// updateContextInteractionHistory read them afterwards.
        /// </summary>
        Agent sendAgent = null;
        Agent receiveAgent = null;
        Agent subjectAgent = null;

        /// <summary>
        /// The tick's message: a state or a transition. The tick loop clears the other one whenever
        /// it sets one, so after the loop at most one is non-null.
        /// </summary>
        State message_s = null;
        Transition message_t = null;
        /// <summary>
        /// Loaded once by playCall and cleared by Stop, so the next Play reloads them from the
        /// database.
        /// </summary>
        List<String> groupFunctions = null;
        List<String> groupNames = null;
          /// <summary>
          /// Null until the first agentGraphChanged; Stop sets it back to null, and Stop only
          /// resets when it is non-null.
          /// </summary>
          DispatcherTimer timer = null;
        /// <summary>
        /// Display numbers for the two list boxes; Stop resets them to 1.
        /// </summary>
        int int_seq_no = 1;
        int int_seq_no_specific = 1;
        /// <summary>
        /// Sequence number used as the key of each serialised history record.
        /// </summary>
        int interactionSeqNo = 1;
        /// <summary>
        /// Counts ticks and is passed to the adaptation record; Stop never resets it.
        /// </summary>
        int seqTimeline = 0;

        /// <summary>
        /// Grows by one edge per tick until Stop sets it to null.
        /// </summary>
        public Graph agentsGraph;
        public Graph glee_fsm_graph;
         public event EventHandler agentGraphChanged;

        string stateName_;
         Event newEvent;
         State newState;
        Transition newStateTransition;
        PMisuseAn.behaviour.model.Action newAction ;

        List<Event> allExisitngEvents;
        List<State> allExistingStates;
        List<Transition> allExistingStateTransitions;
        List<PMisuseAn.behaviour.model.Action> allExistingStateActions;

        List<Attribute> agentAttributes;
        List<Attribute> environmentalAttributes;

        private TreeViewItem stateActionSelected_tv;

        /// <summary>
        /// Static, so the context built by the first Play is reused by every window until a Stop
        /// clears it.
        /// </summary>
        static PMisuseAn.behaviour.model.Context contextInstance;

        public static PMisuseAn.behaviour.model.MisuseAnalyser misuseAnalyser;
        public static PMisuseAn.behaviour.model.VulnerabilityAnalyser aggregationMisuseAnalyser;
        /// <summary>
        /// Static name used as the owner of serialised history; it is set separately from
        /// source_agent_name.
        /// </summary>
        public static string sourceAgentName;
        List<Agent> allAgents;
        /// <summary>
        /// True only while Stop redraws, so genAgentsGraph shows an empty graph instead of adding
        /// an edge from the last tick's agents.
        /// </summary>
        bool stopCall = false;
        //View filters
        System.Windows.Controls.CheckBox donillcb;


        bool f_empty_p = false;
        bool f_cont_p = false;

        List<Policy> policy_statements;

        /// <summary>
        /// Positions the window and hides the event, state, transition, attribute and policy
        /// editing controls. It also wires agentGraphChanged to the handler that starts the
        /// emulation timer.
        /// </summary>
        public EmulationEnvironmentWindow()
        {
            // InitializeComponent creates the named controls, so it must run before any of them is
            // touched below.
            InitializeComponent();

            this.Left = 20;
            this.Top = 25;
            agentIntnet_lab.Visibility = Visibility.Hidden;

            loadAllAgents_cb();

            // Without this subscription agentGraphRedraw would raise an event with no handler, and
            // Play would never start the timer.
            this.agentGraphChanged += genAgentsGraphEvent;

            new_ent_name_tb.Visibility = Visibility.Hidden;
            new_ent_Name_l.Visibility = Visibility.Hidden;
            apply_new_event_b.Visibility = Visibility.Hidden;
            new_ent_desc_tb.Visibility = Visibility.Hidden;
            new_event_ppties_gb.Visibility = Visibility.Hidden;
            desc_l.Visibility = Visibility.Hidden;
            update_event_b.Visibility = Visibility.Hidden;
            delete_event_b.Visibility = Visibility.Hidden;

            define_state_b.Visibility = Visibility.Hidden;
            update_state_b.Visibility = Visibility.Hidden;
            delete_state_b.Visibility = Visibility.Hidden;
            operational_atts_gb.Visibility = Visibility.Hidden;
            state_action_apply_b.Visibility = Visibility.Hidden;
            state_action_update_b.Visibility = Visibility.Hidden;
            state_action_delete_b.Visibility = Visibility.Hidden;

            transitionPolicies_gb.Visibility = Visibility.Hidden;
            apply_new_state_transition_b.Visibility = Visibility.Hidden;
            update_new_state_transition_b.Visibility = Visibility.Hidden;
            start_state_l.Visibility = Visibility.Hidden;
            start_state_cb.Visibility = Visibility.Hidden;
            ass_event_l.Visibility = Visibility.Hidden;
            associated_event_cb.Visibility = Visibility.Hidden;
            end_state_l.Visibility = Visibility.Hidden;
            end_state_cb.Visibility = Visibility.Hidden;
            delete_state_transition_b.Visibility = Visibility.Hidden;

            state_machine_tv.Visibility = Visibility.Hidden;

            attributes_lb.Visibility = Visibility.Hidden;
            add_att_b.Visibility = Visibility.Hidden;
            refresh_att_b.Visibility = Visibility.Hidden;
            policies_lb.Visibility = Visibility.Hidden;
            new_policy_b.Visibility = Visibility.Hidden;
            new_aggregationrule_b.Visibility = Visibility.Hidden;
            isCallableState_cb.Visibility = Visibility.Hidden;
            isCallableTransition_cb.Visibility = Visibility.Hidden;
        }

        #region Button control of Simulation events

        /// <summary>
        /// Stops ticking but keeps the timer, context and graph, so the next Play resumes the same
        /// run.
        /// </summary>
        private void pause_sim_b_Click(object sender, RoutedEventArgs e)
        {
            if (timer != null)
                timer.Stop();

            play_sim_b.IsEnabled = true;
        }

        private void play_sim_b_Click(object sender, RoutedEventArgs e)
        {
            playCall();
        }

        /// <summary>
        /// Creates each shared object only if it is still null, so after Pause nothing is reloaded
        /// and the run continues; after Stop everything is rebuilt.
        /// </summary>
        private void playCall()
        {
                if (allAgents == null)
                {
                    allAgents = new List<Agent>();

                    // Each agent is loaded by name from the database for MainWindow.clusterName,
                    // in the order of agentNames.
                    foreach (String agentName in agentNames)
                    {
                        Agent a = MisUseAnObjectsDB.loadAgentDB(agentName, MainWindow.clusterName);
                        allAgents.Add(a);
                    }
                }

                if (groupFunctions == null)
                    groupFunctions = MisUseAnObjectsDB.loadAllGroupFunctions(MainWindow.clusterName);

                if (groupNames == null)
                    groupNames = MisUseAnObjectsDB.loadAllGroupNamesDB(MainWindow.clusterName);

                // The context is built from the agents and group data loaded just above, so those
                // loads must come first.
                if (contextInstance == null)
                    contextInstance = new Context(allAgents, groupFunctions, groupNames );

            if (misuseAnalyser == null)
                misuseAnalyser = new MisuseAnalyser();

            if (aggregationMisuseAnalyser == null)
                aggregationMisuseAnalyser = new VulnerabilityAnalyser();





            // Without a source agent nothing starts; the play button is still disabled below.
            if (source_agent != null)
            {
                agentGraphRedraw();
            }

            play_sim_b.IsEnabled = false;
        }

        /// <summary>
        /// Does the reset only if a timer exists, that is, after a Play that had a source agent;
        /// otherwise it only re-enables Play.
        /// </summary>
        private void stop_sim_b_Click(object sender, RoutedEventArgs e)
        {
            if (timer != null)
            {
                timer.Stop();
                timer = null;
                // Setting the graph to null makes genAgentsGraph start a fresh graph with only
                // agent nodes on the next run.
                agentsGraph = null;

                contextInstance = null;
                misuseAnalyser = null;
                aggregationMisuseAnalyser = null;

                groupFunctions = null;
                groupNames = null;

                allAgents = null;
                // Set before the redraws so genAgentsGraph skips adding an edge, and cleared
                // afterwards so the next tick draws normally.
                stopCall = true;

                // Only the display sequence numbers are reset. interactionSeqNo and seqTimeline keep
                // counting.
                int_seq_no = 1;
                int_seq_no_specific = 1;
                
                // Clears both interaction lists so the renumbered entries start from an empty
                // view.
                specific_lb_1.Items.Clear();
                general_context_lb.Items.Clear();

                ///Reset the graph back to its initial state
                genStateMachineGraph(source_agent_name);
                genAgentsGraph();
                stopCall = false;
            }


            play_sim_b.IsEnabled = true;
        }

        #endregion

        /// <summary>
        /// This represents the event that any agent has changed in the context graph, 
        /// it then updates the context view
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void genAgentsGraphEvent(object sender, EventArgs e)
        {
            // The timer and its Tick handler are created once, so repeated Plays do not attach the
            // handler twice. One interaction is emulated every 2000 ms.
            if (timer == null)
            {
                timer = new DispatcherTimer();
                timer.Interval = TimeSpan.FromMilliseconds(2000);
                timer.Tick += new EventHandler(someEventHandler);

            }
            timer.Start();
        }

        /// <summary>
        /// The events that will represent the changes in the context window
        /// </summary> 
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void someEventHandler(object sender, EventArgs args)
        {
            // Performs one emulation step; the numbered comments inside mark the stages.
            seqTimeline++;
            // The attribute instances are generated once per tick and reused by every retry of the
            // interaction below.
            List<Object> attributesList = contextInstance.generateParamaterisedEnvAttInstances();

            Dictionary<Dictionary<Agent, Agent>, ListDictionary> sendReceiveContextAgent = contextInstance.generateInteractionInstance(attributesList, source_agent);

            bool terminatingCondition = true;
            // Regenerates the interaction until sender and receiver differ by name and the message
            // carries an active action or event with at least one parameterised operational
            // attribute.
            while (terminatingCondition)
            {
                // Cleared before each attempt so that values from a rejected attempt do not
                // survive it.
                sendAgent = null;
                receiveAgent = null;
                subjectAgent = null;

                message_s = null; message_t = null;
                foreach (KeyValuePair<Dictionary<Agent, Agent>, ListDictionary> pairs in sendReceiveContextAgent)
                {
                    Dictionary<Agent, Agent> sr = pairs.Key;

                    // If the key holds several sender/receiver pairs, the last one enumerated
                    // wins.
                    foreach (KeyValuePair<Agent, Agent> p in sr)
                    {
                        sendAgent = p.Key;
                        receiveAgent = p.Value;
                    }

                    ListDictionary content = pairs.Value;

                    // Each entry maps a subject agent to a State or Transition; the last entry
                    // decides the subject and the message, and the subject is time-stamped.
                    foreach (DictionaryEntry dictobj in content)
                    {
                        subjectAgent = (Agent)(dictobj.Key);
                        subjectAgent.timestamp = DateTime.Now;
                        if (dictobj.Value is State)
                        {
                            message_s = (State)(dictobj.Value);
                            message_t = null;
                        }
                        else if (dictobj.Value is Transition)
                        {
                            message_t = (Transition)(dictobj.Value);
                            message_s = null;
                        }
                    }

                }

                // The order of this chain matters: the null checks on activeAction and activeEvent
                // come before the Count reads that would dereference them. For example, a state
                // with no active action is regenerated before its attribute count is read.
                if (sendAgent.agentName.Equals(receiveAgent.agentName))
                {
                    sendReceiveContextAgent = contextInstance.generateInteractionInstance(attributesList, source_agent);
                }
                else
                    if ((message_s != null && message_s.activeAction == null))
                    {
                        sendReceiveContextAgent = contextInstance.generateInteractionInstance(attributesList, source_agent);
                    }
                    else
                        if ((message_s != null && message_s.activeAction.parameterisedOperationalAttributes.Count == 0))
                        {
                            sendReceiveContextAgent = contextInstance.generateInteractionInstance(attributesList, source_agent);
                        }
                        else
                            if (message_t != null && message_t.activeEvent == null)
                            {
                                sendReceiveContextAgent = contextInstance.generateInteractionInstance(attributesList, source_agent);
                            }
                            else
                                if (message_t != null && message_t.activeEvent.parameterisedOperationalAttributes.Count == 0)
                                {
                                    sendReceiveContextAgent = contextInstance.generateInteractionInstance(attributesList, source_agent);
                                }
                                else
                                    terminatingCondition = false;

            }

            //2. Update the current active context with the new context

            if (message_s != null)
            {

                foreach (Attribute c_state in message_s.activeAction.parameterisedOperationalAttributes)
                {

                    Attribute c_state1 = c_state;

                    foreach (Object o in attributesList)
                    {
                        Object o_ = o;
                        Attribute a = o_ as Attribute;

                        if (a != null)
                        {
                            if (c_state1.name.Equals(a.name))
                            {
                                if (c_state1.name.Equals("SubjectName"))
                                {
                                    c_state1.activeDomain = subjectAgent.agentName;
                                }
                                else
                                    if (c_state1.name.Equals("SenderName"))
                                    {
                                        c_state1.activeDomain = sendAgent.agentName;
                                    }
                                    else
                                        if (c_state1.name.Equals("ReceiverName"))
                                        {
                                            c_state1.activeDomain = receiveAgent.agentName;
                                        }

                                contextInstance.setSensitivityObfuscationLevels(c_state1);

                                a.sensitivityLevel = c_state1.sensitivityLevel;
                                a.obfuscationLevel = c_state1.obfuscationLevel;
                                a.activeDomain = c_state1.activeDomain;

                                // Replacing the entry changes attributesList while the foreach is
                                // enumerating it, so the break is needed; continuing would throw
                                // InvalidOperationException.
                                attributesList.Remove(a);
                                attributesList.Add(c_state1);
                                break;
                            }
                        }
                    }

                }
            }
            else if (message_t != null)
            {

                // Same merge as for a state, using the operational attributes of the transition's
                // active event.
                foreach (Attribute c_state in message_t.activeEvent.parameterisedOperationalAttributes)
                {

                    Attribute c_state1 = c_state;

                    foreach (Object o in attributesList)
                    {
                        Object o_ = o;
                        Attribute a = o_ as Attribute;

                        if (a != null)
                        {
                            if (c_state1.name.Equals(a.name))
                            {
                                if (c_state1.name.Equals("SubjectName"))
                                {
                                    c_state1.activeDomain = subjectAgent.agentName;
                                }
                                else
                                    if (c_state1.name.Equals("SenderName"))
                                    {
                                        c_state1.activeDomain = sendAgent.agentName;
                                    }
                                    else
                                        if (c_state1.name.Equals("ReceiverName"))
                                        {
                                            c_state1.activeDomain = receiveAgent.agentName;
                                        }

                                contextInstance.setSensitivityObfuscationLevels(c_state1);

                                a.sensitivityLevel = c_state1.sensitivityLevel;
                                a.obfuscationLevel = c_state1.obfuscationLevel;
                                a.activeDomain = c_state1.activeDomain;

                                // As above, the break must follow the Remove and Add, because they
                                // modify the list being enumerated.
                                attributesList.Remove(a);
                                attributesList.Add(c_state1);
                                break;
                            }
                        }
                    }

                }
            }
            //Analyse the current context for misuse vulnerabilities for the source agent.
            if (sendAgent.agentName.Equals(source_agent_name) || subjectAgent.agentName.Equals(source_agent_name) || receiveAgent.agentName.Equals(source_agent_name))
            {
                misuseAnalyser.IdentifyMisuse(source_agent, sendAgent, receiveAgent, subjectAgent, message_s, message_t, attributesList, sendReceiveContextAgent, contextInstance);
            }

            //3. Record each context record in a context file
            ListDictionary historyContent = new ListDictionary();
            historyContent.Add(attributesList, sendReceiveContextAgent);

            HistoryItem history = new HistoryItem(historyContent);

            String seqN = "" + interactionSeqNo;
            HistorySerialisationEngine.serialise(seqN, sourceAgentName, history);

            interactionSeqNo++;

            // Some main window updates

            contextInstance.currentParameterisedContextInstances = attributesList;
            contextInstance.currentSendReceiveContextAgent = sendReceiveContextAgent;
            updateContextInteractionHistory(attributesList, sendReceiveContextAgent);

            // The adaptation record is written before the graph is redrawn and before the
            // analyser's flags are cleared below.
            if (misuseAnalyser.misuseFound || misuseAnalyser.potentialMisuseFound)
            {
                //Update the threat history with this misuse
                updateAnalysisThreatHistory(attributesList, sendReceiveContextAgent);
            }

            //Draw the relationships
            //update the new context and associated interaction in the sendreceive graph
            genAgentsGraph();


            // A finding ends the run: the timer stops, Play is re-enabled and the flags are reset,
            // so the next tick starts without a stale finding.
            if (misuseAnalyser.misuseFound || misuseAnalyser.potentialMisuseFound)
            {
                if (timer != null)
                    timer.Stop();

                play_sim_b.IsEnabled = true;

                misuseAnalyser.misuseFound = false;
                misuseAnalyser.potentialMisuseFound = false;
            }

            // The aggregation analyser's flags stop the run in the same way.
            if (aggregationMisuseAnalyser.misuseFound || aggregationMisuseAnalyser.potentialMisuseFound)
            {
                if (timer != null)
                    timer.Stop();

                play_sim_b.IsEnabled = true;

                aggregationMisuseAnalyser.misuseFound = false;
                aggregationMisuseAnalyser.potentialMisuseFound = false;
            }
            attributesList = null;
            sendReceiveContextAgent = null;
        }

        /// <summary>
        /// Raises agentGraphChanged. Its handler genAgentsGraphEvent starts the timer whose ticks
        /// drive the emulation.
        /// </summary>
        private void agentGraphRedraw()
        {
            // The check avoids raising the event with no handler; the constructor subscribes one.
            if (agentGraphChanged != null)
                agentGraphChanged(this, EventArgs.Empty);
        }

        /// <summary>
        /// Shows the agents graph in agents_viewer: a node per agent and, for every exchange so
        /// far, an edge from the sender to the receiver labelled with the message. During Stop
        /// agentsGraph is null, so the viewer is cleared and the next run starts a new graph.
        /// </summary>
        private void genAgentsGraph()
        {
            // Edges accumulate across ticks, so the same pair of agents gains a new edge for each
            // message they exchange.
            if (!stopCall)
            {
                if (agentsGraph == null)
                {
                    agentsGraph = new Graph();
                    foreach (Agent agent in allAgents)
                    {
                        agentsGraph.AddNode(new Node(agent.agentName));
                    }
                }
                // A state message is labelled with its name and a transition with its
                // transitionName; only one of them is set after a tick.
                String message = message_s != null ? message_s.name : message_t.transitionName;
                agentsGraph.AddEdge(sendAgent.agentName, message, receiveAgent.agentName);
            }
            // The WinForms viewer is hosted in the agents_wfh host element and fills it.
            this.agents_viewer.Graph = agentsGraph;
            this.agents_viewer.BackColor = System.Drawing.Color.White;
            this.agents_viewer.Dock = System.Windows.Forms.DockStyle.Fill;
            this.agents_wfh.Child = agents_viewer;
        }

        /// <summary>
        /// Lists the tick's exchange as one numbered line in general_context_lb and, when the
        /// source agent sends, receives or is the subject, in specific_lb_1 as well. The line's
        /// tooltip holds the context instances of the exchange.
        /// </summary>
        private void updateContextInteractionHistory(List<Object> ctx, Dictionary<Dictionary<Agent, Agent>, ListDictionary> sendReceive)
        {
            String exchange = exchangeText(sendReceive);
            String context = contextText(ctx);

            // Produces an entry such as "3. A -> B: C.login", whose tooltip lists the attribute
            // values, for example "location=home".
            general_context_lb.Items.Add(new ListBoxItem() { Content = int_seq_no + ". " + exchange, ToolTip = context });
            // Scrolls to the new last item so the latest exchange stays visible.
            general_context_lb.ScrollIntoView(general_context_lb.Items[general_context_lb.Items.Count - 1]);
            int_seq_no++;

            // Uses the same participation test as the analysis step, so specific_lb_1 numbers only
            // the ticks that involve the source agent.
            if (sendAgent.agentName.Equals(source_agent_name) || subjectAgent.agentName.Equals(source_agent_name) || receiveAgent.agentName.Equals(source_agent_name))
            {
                specific_lb_1.Items.Add(new ListBoxItem() { Content = int_seq_no_specific + ". " + exchange, ToolTip = context });
                specific_lb_1.ScrollIntoView(specific_lb_1.Items[specific_lb_1.Items.Count - 1]);
                int_seq_no_specific++;
            }
        }

        /// <summary>
        /// Runs the adaptation strategy on the threats found in this tick and writes the resulting
        /// adaptation description to the source agent's adaptation history, which
        /// ThreatMitigationHistoryWindow lists. The strategy reads the curves and thresholds of the
        /// adaptation settings, so nothing is written until they have been opened.
        /// </summary>
        private void updateAnalysisThreatHistory(List<Object> ctx, Dictionary<Dictionary<Agent, Agent>, ListDictionary> sendReceive)
        {
            if (!AdaptationMgtConfigWindow.isAdaptationConfigured)
                return;

            // A found misuse is the analyser's newest threat list. A potential misuse is cached
            // instead, on the context instances of the tick that found it.
            List<Threat> newestThreats = new List<Threat>();
            // threats is a list of threat lists; its last entry is the newest one, from the
            // analysis of this tick.
            if (misuseAnalyser.misuseFound)
                newestThreats.AddRange(misuseAnalyser.threats[misuseAnalyser.threats.Count - 1]);
            foreach (Threat threat in misuseAnalyser.cachePotentialThreats)
            {
                // The test compares references, so only potential threats cached on this tick's
                // exact context list are taken, not those from earlier ticks.
                if (threat.violatingParameterisedContextInstances == ctx)
                    newestThreats.Add(threat);
            }
            if (newestThreats.Count == 0)
                return;

            // The descriptor is built from AdaptationStratagy's static fields right after this
            // call.
            String adaptationAction = AdaptationStratagy.getAdaptationStratagy(newestThreats);
            AdaptationDescriptor ad = new AdaptationDescriptor(newestThreats,
                                                                AdaptationStratagy.threathenedOperationalAttributes,
                                                                adaptationAction,
                                                                AdaptationStratagy.maxUtilityFunctions,
                                                                AdaptationStratagy.sensitivity_level_utilitys,
                                                                AdaptationStratagy.obf_level_utilitys,
                                                                AdaptationStratagy.sensitivity_level_constant,
                                                                AdaptationStratagy.obf_level_constant,
                                                                AdaptationStratagy.decisions,
                                                                AdaptationStratagy.adaptationRule,
                                                                AdaptationStratagy.metaAdaptationRule,
                                                                AdaptationStratagy.threatFrequencys,
                                                                AdaptationStratagy.h_adaptationActionss);

            List<String> policies = new List<String>();
            List<String> rationales = new List<String>();
            // Collects each distinct violated policy statement and each distinct non-null
            // rationale. For example, two threats that break the same policy yield a single
            // statement.
            foreach (Threat threat in newestThreats)
            {
                if (!policies.Contains(threat.violatedPolicy.statement))
                    policies.Add(threat.violatedPolicy.statement);
                if (threat.rationalle != null && !rationales.Contains(threat.rationalle))
                    rationales.Add(threat.rationalle);
            }

            // The lists are joined with "; ", and the record is stored with the tick's seqTimeline
            // under the source agent's name.
            MisUseAnObjectsDB.writeAdaptationDescription(ad, String.Join("; ", policies), exchangeText(sendReceive), contextText(ctx),
                                                         String.Join("; ", rationales), seqTimeline, source_agent_name);
        }

        /// <summary>
        /// The exchange as text, for example "A -> B: C.login" for sender A, receiver B, subject C
        /// and the message login (a state or a transition).
        /// </summary>
        private String exchangeText(Dictionary<Dictionary<Agent, Agent>, ListDictionary> sendReceive)
        {
            // Produces one entry per sender/receiver pair and message entry, joined with "; ". For
            // example, two entries give "A -> B: C.login; B -> A: C.reply".
            List<String> exchanges = new List<String>();
            foreach (KeyValuePair<Dictionary<Agent, Agent>, ListDictionary> pairs in sendReceive)
            {
                foreach (KeyValuePair<Agent, Agent> p in pairs.Key)
                {
                    foreach (DictionaryEntry content in pairs.Value)
                    {
                        // The message text is the state's name, or the transition's name when the
                        // value is not a State.
                        String message = content.Value is State ? ((State)content.Value).name : ((Transition)content.Value).transitionName;
                        exchanges.Add(p.Key.agentName + " -> " + p.Value.agentName + ": " + ((Agent)content.Key).agentName + "." + message);
                    }
                }
            }
            return String.Join("; ", exchanges);
        }

        /// <summary>
        /// The context instances' attributes as text, for example "location=home, time=night".
        /// </summary>
        private String contextText(List<Object> ctx)
        {
            // Objects that are not Attribute are skipped, and an empty list yields an empty
            // string.
            List<String> attributes = new List<String>();
            foreach (Object o in ctx)
            {
                Attribute a = o as Attribute;
                if (a != null)
                    attributes.Add(a.name + "=" + a.activeDomain);
            }
            return String.Join(", ", attributes);
        }

    }
}
