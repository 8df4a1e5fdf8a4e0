/*
 * Builds the source agent's state-machine graph, overlays each misuse point with its mitigation,
 * and shows the result in the window's viewer. CreateFSMGraph reloads the agent's machine from the
 * cluster database and draws one node per state and one edge per transition. genStateMachineGraph
 * then makes three passes over that graph, for misuse transitions, misuse states and misuse state
 * actions. Each pass loads the point's MitigationReferences and either colours the point OrangeRed
 * when nothing mitigates it, or splices in green chains of mitigation transitions, states and
 * actions ordered by mitigationSeqRefIndex. A final pass widens the start node's border and drops
 * nodes left without edges unless some mitigation still names them; when stopCall is set, an empty
 * graph is shown instead.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Xml.Linq;
using PMisuseAn.behaviour.model;
using PMisuseAn.io;
using Microsoft.Msagl.GraphViewerGdi;
using Microsoft.Msagl.Drawing;
using System.Linq;
using System.Collections.Generic;
using System.Windows.Threading;
using System.Windows.Markup;
using System.Xaml;
using System.Collections;
using System.Windows.Documents;
using System.Windows.Forms;
using System.Windows.Forms.Integration;
using PMisuseAn.behaviour;
using System.Windows.Media.Effects;
using System.Xml.Serialization;
using System.Windows.Input;
using Action = PMisuseAn.behaviour.model.Action;

namespace PMisuseAn
{
    /// <summary>
    /// Interaction logic for EmulationEnvironmentWindow.xaml
    /// </summary>
    public partial class EmulationEnvironmentWindow : Window
    {
        /// <summary>
        /// Builds an MSAGL graph from the source agent's machine, reloaded from the current cluster
        /// so that misuse points and start and end states set since the agent was loaded are seen.
        /// Each state becomes a node keyed by its name, and each transition an edge between two
        /// named states.
        /// </summary>
        private Microsoft.Msagl.Drawing.Graph CreateFSMGraph()
        {
            // The machine is reloaded by name rather than taken from the copy loaded with the
            // agent, so the graph reflects the cluster database as it is now. Every later pass in
            // genStateMachineGraph reads states, transitions, actions and their misuse flags from
            // this reloaded object, so this call must come before any of them.
            this.source_agent.assignedMachine = MisUseAnObjectsDB.loadStateMachineDB(this.source_agent.assignedMachine.machineName, MainWindow.clusterName);

            // Start and end state names are kept in fields because two places compare node labels
            // with them: the styling below and the start-node highlight near the end of
            // genStateMachineGraph. Either may be null, and each comparison checks for that before
            // calling Equals.
            sourceMachineStartState = MisUseAnObjectsDB.getStartState(this.source_agent.assignedMachine.machineName, MainWindow.clusterName);
            sourceMachineEndState = MisUseAnObjectsDB.getEndState(this.source_agent.assignedMachine.machineName, MainWindow.clusterName);

            Microsoft.Msagl.Drawing.Graph graph = new Microsoft.Msagl.Drawing.Graph();

            Microsoft.Msagl.Drawing.Node glee_n;
            // Each state becomes one node whose id is the state name. The edges added below name
            // their endpoints by the same state names, which is how they attach to these nodes.
            foreach (State s in this.source_agent.assignedMachine.states)
            {
                glee_n = new Microsoft.Msagl.Drawing.Node(s.name);
                // A state that is both start and end is drawn only as the start state.
                if (sourceMachineStartState != null && s.name.Equals(sourceMachineStartState))
                {
                    // The start state is drawn as a rounded double circle. A state that is also
                    // the end state takes only this style, because the end-state test sits in the
                    // else branch.
                    glee_n.Attr.Shape = Microsoft.Msagl.Drawing.Shape.DoubleCircle;
                    glee_n.Attr.AddStyle(Microsoft.Msagl.Drawing.Style.Rounded);
                }
                else if (sourceMachineEndState != null && s.name.Equals(sourceMachineEndState))
                {
                    // The end state is drawn as a circle with a bold, dashed outline.
                    glee_n.Attr.Shape = Microsoft.Msagl.Drawing.Shape.Circle;
                    glee_n.Attr.AddStyle(Microsoft.Msagl.Drawing.Style.Bold);
                    glee_n.Attr.AddStyle(Microsoft.Msagl.Drawing.Style.Dashed);
                }
                else
                {
                    // Every other state is drawn as a plain circle.
                    glee_n.Attr.Shape = Microsoft.Msagl.Drawing.Shape.Circle;
                }

                graph.AddNode(glee_n);
            }

            string label;
            foreach (Transition t in this.source_agent.assignedMachine.transitions)
            {
                // Edge labels join the transition name and its event, for example "t1(e)"; the
                // misuse colouring splits them at '(' to find the transition.
                label = t.transitionName + "(" + t.associatedEevent + ")";
                // The edge endpoints are state names, which equal the node ids given above, so
                // each edge joins the nodes of its start and end states. Two transitions between
                // the same pair of states give two separate edges, each with its own label.
                graph.AddEdge(t.startState, label, t.endState);
            }

            return graph;
        }

        /// <summary>
        /// Node ids are made as in the state-machine editor.
        /// </summary>
        private string genNodeID(Microsoft.Msagl.Drawing.Graph graph)
        {
            // Whatever id the editor's generator returns is used unchanged as the id of each
            // mitigation node that genStateMachineGraph adds to glee_fsm_graph.
            return AddStateMachineWindow.genNodeID(graph);
        }


        /// <summary>
        /// Builds glee_fsm_graph for the named source agent and hands it to the viewer. The steps
        /// run in a fixed order: base graph, misuse transitions, misuse states, misuse state
        /// actions, start-node highlight, removal of edgeless nodes, then display. Each step works
        /// on the graph as the step before it left it, so a later pass looks up nodes and edges
        /// that earlier passes may have added or removed.
        /// </summary>
        public void genStateMachineGraph(string sourceAgentName)
        {
            
            // Components are initialised in both branches, before any graph is built or shown.
            InitializeComponent();
            // With stopCall set, no agent is loaded and an empty graph is displayed.
            if (this.stopCall)
            {
                this.glee_fsm_graph = new Microsoft.Msagl.Drawing.Graph();
            }
            else
            {
                // The agent is loaded by name from the current cluster, and CreateFSMGraph then
                // reloads its machine in turn. The start and end state fields are therefore set
                // only on this branch.
                this.source_agent = MisUseAnObjectsDB.loadAgentDB(sourceAgentName, MainWindow.clusterName);
                this.glee_fsm_graph = this.CreateFSMGraph();
                // These are layout settings for the viewer: no preferred layer direction, and an
                // aspect ratio of 1.7.
                this.glee_fsm_graph.Attr.LayerDirection = Microsoft.Msagl.Drawing.LayerDirection.None;
                glee_fsm_graph.Attr.AspectRatio = 1.7;
                // nodeMap and graphEdges are read once and used throughout all passes. To find a
                // state's node id, every lookup below walks the whole node table, compares each
                // node's LabelText with a state name, and takes the id from the entry's key.
                Hashtable nodeMap = glee_fsm_graph.NodeMap;
                ICollection<Microsoft.Msagl.Drawing.Edge> graphEdges = this.glee_fsm_graph.Edges;

                // First pass, over misuse transitions. A transition with no mitigation has its
                // edge coloured OrangeRed. A transition with a mitigation has its direct edge
                // replaced by a green detour. The detour runs through the ordered mitigation
                // transitions, then the mitigation states, and closes at the transition's original
                // end state; action edges branch off after that.
                foreach (Transition transition in this.source_agent.assignedMachine.transitions)
                {
                    // identify mitigation subgraph to be added if required
                    if (transition.isMisusePoint)
                    {
                        // Mitigation data is looked up by transition name, machine name and
                        // cluster.
                        MitigationReferences misuseTransitionMitigation = MisUseAnObjectsDB.loadTransitionMitigationReferencesDB(transition.transitionName, this.source_agent.assignedMachine.machineName, MainWindow.clusterName);

                        if (misuseTransitionMitigation.isEmpty)
                        {
                            // pos counts edges in enumeration order so that the matching edge can
                            // be fetched again by index. Every edge whose name prefix equals the
                            // transition name is coloured, so two parallel edges carrying the same
                            // transition both turn OrangeRed.
                            int pos = 0;
                            foreach (Microsoft.Msagl.Drawing.Edge edge in graphEdges)
                            {
                                // Labels made in CreateFSMGraph look like "t1(e)", and splitting
                                // at '(' gives "t1" as the first element. A label with no '('
                                // yields the whole label as the name.
                                string[] splitter = edge.LabelText.Split('(');
                                string transName = splitter[0];

                                if (transName.Equals(transition.transitionName))
                                {
                                    Microsoft.Msagl.Drawing.Edge transEdge = this.glee_fsm_graph.Edges.ElementAt(pos);
                                    if (transEdge != null)
                                    {
                                        transEdge.Attr.Color = Microsoft.Msagl.Drawing.Color.OrangeRed;
                                    }
                                }
                                pos++;
                            }
                        }
                        else
                        {
                            // startNodeID and endNodeID are the ids of the transition's two
                            // states. sEndNodeID keeps the original end id for the closing edge of
                            // the detour.
                            String startNodeID = null;
                            String endNodeID = null;
                            String sEndNodeID = null;

                            // Because of the else-if, a node matched as the start state is never
                            // also taken as the end state. For a transition from a state to
                            // itself, endNodeID therefore stays null when only one node carries
                            // that name, and no subgraph is built.
                            foreach (DictionaryEntry node in nodeMap)
                            {
                                Microsoft.Msagl.Drawing.Node traceNode = (Microsoft.Msagl.Drawing.Node)node.Value;

                                if (traceNode.LabelText.Equals(transition.startState))
                                {
                                    startNodeID = (String)node.Key;
                                }
                                else if (traceNode.LabelText.Equals(transition.endState))
                                {
                                    endNodeID = (String)node.Key;
                                    sEndNodeID = (String)node.Key;
                                }
                            }

                            if (startNodeID != null && endNodeID != null) // sub graph needs to be added!  
                            {

                                Microsoft.Msagl.Drawing.Edge sourceTransedge = null;
                                // The loop takes the first edge running from the start node to the
                                // end node. If several transitions join the same two states, the
                                // edge removed is whichever comes first in the collection.
                                foreach (Microsoft.Msagl.Drawing.Edge graphEdge in graphEdges)
                                {
                                    if (graphEdge.Source == startNodeID && graphEdge.Target == endNodeID)
                                    {
                                        sourceTransedge = graphEdge;
                                        break;
                                    }
                                }


                                // add mitigation subgraph
                                // 1. first remove source transition edge, and adapt the mitigation subgraph
                                this.glee_fsm_graph.Edges.Remove(sourceTransedge); // remove source transition

                                // 2. Sort mitigation behaviour data structures for task ordering
                                Dictionary<Transition, int> mitigation_trans = new Dictionary<Transition, int>();
                                // Keys are the mitigation transitions and values are their
                                // sequence indexes. Dictionary.Add throws if a key equal to an
                                // earlier one turns up again.
                                foreach (Transition mtransition in misuseTransitionMitigation.transitions)
                                {

                                    mitigation_trans.Add(mtransition, mtransition.mitigationSeqRefIndex);
                                }

                                // The query orders the mitigation transitions by
                                // mitigationSeqRefIndex, so indexes 2, 0 and 1 are walked as 0, 1,
                                // 2. The query is deferred: each Count() and ElementAt() call
                                // below runs the sort again.
                                IOrderedEnumerable<Transition> mitigation_trans_ordering = from obj in mitigation_trans.Keys
                                                                                           orderby obj.mitigationSeqRefIndex
                                                                                           select obj;

                                // 3. adapt graph to display the mitigation behaviour for misuse transitionns

                                Microsoft.Msagl.Drawing.Edge mTransEdge = null;
                                String mTransLabel = null;

                                // label_counter numbers this detour's green edges in the order
                                // they are added, starting at 1. Example: a misuse transition
                                // t1(e) mitigated by m1(a) and then m2(b) gets t1[MITIGATED][1],
                                // m1(a)[2], t1[MITIGATED][3] and m2(b)[4], and its closing edge
                                // becomes M:t1(e)[5].
                                int label_counter = 1;
                                // These two ids carry over from one mitigation transition to the
                                // next. A new node is generated only while an id is still null
                                // after its lookup, that is, when no lookup so far has found a
                                // node for it.
                                String currSourceNodeID = null;
                                String currTargetNodeID = null;

                                // With no mitigation transitions, the state edges, the closing
                                // edge and the action edges all start from the misuse transition's
                                // start node.
                                if (misuseTransitionMitigation.transitions.Count() == 0)
                                {
                                    currTargetNodeID = startNodeID;

                                }

                                for (int transCount = 0; (transCount < mitigation_trans_ordering.Count()); transCount++)
                                {
                                    Transition mtrans = mitigation_trans_ordering.ElementAt(transCount);
                                    // The loop finds the nodes for the mitigation transition's
                                    // start and end states by label. As in the lookup above, a
                                    // node matched as the start state is not also taken as the end
                                    // state.
                                    foreach (DictionaryEntry node in nodeMap)
                                    {
                                        Microsoft.Msagl.Drawing.Node traceNode = (Microsoft.Msagl.Drawing.Node)node.Value;

                                        if (traceNode.LabelText.Equals(mtrans.startState))
                                        {
                                            currSourceNodeID = (String)node.Key;
                                        }
                                        else if (traceNode.LabelText.Equals(mtrans.endState))
                                        {
                                            currTargetNodeID = (String)node.Key;
                                        }
                                    }

                                    // A mitigation state with no node gets a new node with a
                                    // generated id and the state's name as its label, so later
                                    // lookups can show it.
                                    if (currSourceNodeID == null)
                                    {
                                        currSourceNodeID = this.genNodeID(this.glee_fsm_graph);
                                        this.glee_fsm_graph.AddNode(new Microsoft.Msagl.Drawing.Node(currSourceNodeID) { LabelText = mtrans.startState });
                                    }

                                    if (currTargetNodeID == null)
                                    {
                                        currTargetNodeID = this.genNodeID(this.glee_fsm_graph);
                                        this.glee_fsm_graph.AddNode(new Microsoft.Msagl.Drawing.Node(currTargetNodeID) { LabelText = mtrans.endState });
                                    }

                                    // A green link runs from the current chain position, first the
                                    // misuse transition's start node, to the mitigation
                                    // transition's start node. Its label is the misuse
                                    // transition's name, [MITIGATED] and the step number, for
                                    // example t1[MITIGATED][1].
                                    String traceLabel = transition.transitionName + "[MITIGATED]" + "[" + label_counter + "]";
                                    label_counter++;


                                    Microsoft.Msagl.Drawing.Edge pEdge = null;
                                    pEdge = new Microsoft.Msagl.Drawing.Edge(startNodeID, traceLabel, currSourceNodeID);
                                    pEdge.Attr.Color = Microsoft.Msagl.Drawing.Color.Green;
                                    this.glee_fsm_graph.Edges.Add(pEdge);

                                    // The mitigation transition itself is drawn with a base-style
                                    // label plus the step number, for example m1(a)[2], and the
                                    // counter moves on for the next link.
                                    traceLabel = mtrans.transitionName + "(" + mtrans.associatedEevent + ")" + "[" + label_counter + "]";
                                    label_counter++;

                                    Microsoft.Msagl.Drawing.Edge pEdge1 = null;
                                    pEdge1 = new Microsoft.Msagl.Drawing.Edge(currSourceNodeID, traceLabel, currTargetNodeID);
                                    pEdge1.Attr.Color = Microsoft.Msagl.Drawing.Color.Green;
                                    this.glee_fsm_graph.Edges.Add(pEdge1);

                                    // When another mitigation transition follows, the node ids are
                                    // looked up again and the chain position moves on. After the
                                    // last one, the else branch builds the original transition's
                                    // label with the next number, for example t1(e)[5].
                                    if (misuseTransitionMitigation.transitions.Count > (transCount + 1))
                                    {
                                        Transition ntrans = mitigation_trans_ordering.ElementAt(transCount + 1);

                                        foreach (DictionaryEntry node in nodeMap)
                                        {
                                            Microsoft.Msagl.Drawing.Node traceNode = (Microsoft.Msagl.Drawing.Node)node.Value;

                                            if (traceNode.LabelText.Equals(mtrans.startState))
                                            {
                                                currSourceNodeID = (String)node.Key;
                                            }
                                            else if (traceNode.LabelText.Equals(mtrans.endState))
                                            {
                                                currTargetNodeID = (String)node.Key;
                                            }

                                            if (traceNode.Equals(ntrans.startState))
                                            {
                                                endNodeID = (String)node.Key;
                                            }

                                        }
                                        // The next iteration's link edge leaves from this
                                        // mitigation transition's end node, which chains the
                                        // transitions one after another.
                                        startNodeID = currTargetNodeID;
                                    }
                                    else
                                    {
                                        traceLabel = transition.transitionName + "(" + transition.associatedEevent + ")" + "[" + label_counter + "]";
                                        mTransLabel = traceLabel;
                                    }

                                }

                                // The mitigation states are sorted the same way, by
                                // mitigationSeqRefIndex. Each state is then joined from the
                                // current chain end by an edge labelled [M:name].
                                Dictionary<State, int> mitigation_states = new Dictionary<State, int>();


                                foreach (State mitigateState in misuseTransitionMitigation.states)
                                {
                                    mitigation_states.Add(mitigateState, mitigateState.mitigationSeqRefIndex);
                                }

                                IOrderedEnumerable<State> mitigation_states_ordering = from obj in mitigation_states.Keys
                                                                                       orderby obj.mitigationSeqRefIndex
                                                                                       select obj;
                                for (int stateCount = 0; (stateCount < mitigation_states_ordering.Count()); stateCount++)
                                {
                                    State mitState = mitigation_states_ordering.ElementAt(stateCount);

                                    String stateNodeID = null;
                                    foreach (DictionaryEntry node in nodeMap)
                                    {
                                        Microsoft.Msagl.Drawing.Node traceNode = (Microsoft.Msagl.Drawing.Node)node.Value;

                                        // The first node whose label equals the state name is
                                        // taken. A state with no node is skipped, adds no edge,
                                        // and leaves the chain end where it was.
                                        if (traceNode.LabelText.Equals(mitState.name))
                                        {
                                            stateNodeID = (String)node.Key;
                                            break;
                                        }

                                    }

                                    Microsoft.Msagl.Drawing.Node endNode = null;
                                    if (stateNodeID != null)
                                    {
                                        endNode = this.glee_fsm_graph.FindNode(stateNodeID);
                                        // The existing state node is filled LightGreen to mark it
                                        // as part of a mitigation.
                                        endNode.Attr.FillColor = Microsoft.Msagl.Drawing.Color.LightGreen;

                                        // add transition to source node
                                        Microsoft.Msagl.Drawing.Edge pEdge = new Microsoft.Msagl.Drawing.Edge(currTargetNodeID, "[M:" + mitState.name + "]", stateNodeID);
                                        pEdge.Attr.Color = Microsoft.Msagl.Drawing.Color.Green;
                                        this.glee_fsm_graph.Edges.Add(pEdge);

                                        // The state becomes the chain end, so the next state or
                                        // the closing edge leaves from it.
                                        currTargetNodeID = stateNodeID;
                                    }
                                }

                                // The closing edge runs from the chain end back to the misuse
                                // transition's original end state. Its label is "M:", the
                                // transition's own label and the current counter, for example
                                // M:t1(e)[5]. It is added whether or not any mitigation state was
                                // found.
                                String traceLabel0 = "M:" + transition.transitionName + "(" + transition.associatedEevent + ")" + "[" + label_counter + "]";

                                Microsoft.Msagl.Drawing.Edge pEdge2 = null;
                                pEdge2 = new Microsoft.Msagl.Drawing.Edge(currTargetNodeID, traceLabel0, sEndNodeID);
                                pEdge2.Attr.Color = Microsoft.Msagl.Drawing.Color.Green;
                                this.glee_fsm_graph.Edges.Add(pEdge2);
                                // Last thing to add is the modified misuse behaviour (i.e. original transition design for misuse case)

                                // Now add possible ACTION mitigation at the end of the mitigation behaviour

                                for (int statecount = 0; (statecount < misuseTransitionMitigation.actions.Count()); statecount++)
                                {
                                    // Actions are walked in list order, not by sequence index.
                                    // Each action names the state it runs in; the first node with
                                    // that label is filled LightGreen and joined from the chain
                                    // end by an ACT-[M:state]ACT edge. The first action edge
                                    // leaves from the node the closing edge left from, and later
                                    // ones follow the chain.
                                    Action misuseAction = misuseTransitionMitigation.actions.ElementAt(statecount);
                                    String stateName = misuseAction.stateName;
                                    String transActionStateID = null;
                                    foreach (DictionaryEntry node in nodeMap)
                                    {
                                        Microsoft.Msagl.Drawing.Node traceNode = (Microsoft.Msagl.Drawing.Node)node.Value;

                                        if (traceNode.LabelText.Equals(stateName))
                                        {
                                            transActionStateID = (String)node.Key;
                                            break;
                                        }

                                    }

                                    Microsoft.Msagl.Drawing.Node transActionState = null;
                                    if (transActionStateID != null)
                                    {
                                        transActionState = this.glee_fsm_graph.FindNode(transActionStateID);
                                        transActionState.Attr.FillColor = Microsoft.Msagl.Drawing.Color.LightGreen;

                                        // add transition to source node

                                        Microsoft.Msagl.Drawing.Edge pEdge = new Microsoft.Msagl.Drawing.Edge(currTargetNodeID, "ACT-" + "[M:" + stateName + "]ACT", transActionStateID);
                                        pEdge.Attr.Color = Microsoft.Msagl.Drawing.Color.Green;
                                        this.glee_fsm_graph.Edges.Add(pEdge);

                                        currTargetNodeID = transActionStateID;
                                    }
                                }
                            }
                        }
                    }
                }

                // Second pass, over misuse states. With no mitigation references, the state node
                // is filled OrangeRed. Otherwise a green chain of mitigation transitions, states
                // and actions is built. The chain stands alone and ends at the state when no edge
                // enters the state; otherwise it is spliced into every edge that enters the state.
                foreach (State state in this.source_agent.assignedMachine.states)
                {
                    if (state.isMisusePoint)
                    {

                        // Mitigation data is looked up by state name, machine name and cluster.
                        MitigationReferences misuseMitigation = MisUseAnObjectsDB.loadStateMitigationReferencesDB(state.name, this.source_agent.assignedMachine.machineName, MainWindow.clusterName);

                        // stateNodeID and sourceNodeID both hold the misuse state's node id, and
                        // sourceNodeID is where the chains return to. startNodeID is the moving
                        // chain end and starts null, which means no lead-in edge yet.
                        String stateNodeID = null;
                        String sourceNodeID = null;
                        String startNodeID = null;

                        foreach (DictionaryEntry node in nodeMap)
                        {
                            Microsoft.Msagl.Drawing.Node traceNode = (Microsoft.Msagl.Drawing.Node)node.Value;

                            if (traceNode.LabelText.Equals(state.name))
                            {
                                stateNodeID = (String)node.Key;
                                sourceNodeID = (String)node.Key;
                                break;
                            }
                        }

                        Microsoft.Msagl.Drawing.Node stateNode = this.glee_fsm_graph.FindNode(stateNodeID);
                        // A misuse state without mitigation is filled OrangeRed. A misuse action
                        // without mitigation, in the third pass, colours only the node's outline
                        // instead.
                        if (stateNode != null && misuseMitigation.isEmpty)
                        {
                            stateNode.Attr.FillColor = Microsoft.Msagl.Drawing.Color.OrangeRed;
                        }
                        else if (stateNode != null && !misuseMitigation.isEmpty)
                        {
                            // Mitigation transitions are keyed and ordered by
                            // mitigationSeqRefIndex, as in the transition pass.
                            Dictionary<Transition, int> mitigation_trans = new Dictionary<Transition, int>();
                            foreach (Transition mtransition in misuseMitigation.transitions)
                            {
                                mitigation_trans.Add(mtransition, mtransition.mitigationSeqRefIndex);
                            }

                            IOrderedEnumerable<Transition> mitigation_trans_ordering = from obj in mitigation_trans.Keys
                                                                                       orderby obj.mitigationSeqRefIndex
                                                                                       select obj;

                            int label_counter = 1;
                            String currSourceNodeID = null;
                            String currTargetNodeID = null;
                            // Incoming and self edges decide which branch runs. A state with
                            // neither gets a standalone chain that ends at it. A state with self
                            // edges but no incoming edges takes the second branch, where the loop
                            // over incoming edges has nothing to iterate.
                            IEnumerable<Microsoft.Msagl.Drawing.Edge> inEdges = stateNode.InEdges;
                            IEnumerable<Microsoft.Msagl.Drawing.Edge> selfEdges = stateNode.SelfEdges;

                            if (inEdges.Count() == 0 && selfEdges.Count() == 0)
                            {
                                for (int transCount = 0; (transCount < mitigation_trans_ordering.Count()); transCount++)
                                {
                                    Transition mtrans = mitigation_trans_ordering.ElementAt(transCount);
                                    foreach (DictionaryEntry node in nodeMap)
                                    {
                                        Microsoft.Msagl.Drawing.Node traceNode = (Microsoft.Msagl.Drawing.Node)node.Value;

                                        if (traceNode.LabelText.Equals(mtrans.startState))
                                        {
                                            currSourceNodeID = (String)node.Key;
                                        }
                                        else if (traceNode.LabelText.Equals(mtrans.endState))
                                        {
                                            currTargetNodeID = (String)node.Key;
                                        }
                                    }

                                    if (currSourceNodeID == null)
                                    {
                                        currSourceNodeID = this.genNodeID(this.glee_fsm_graph);
                                        this.glee_fsm_graph.AddNode(new Microsoft.Msagl.Drawing.Node(currSourceNodeID) { LabelText = mtrans.startState });
                                    }

                                    if (currTargetNodeID == null)
                                    {
                                        currTargetNodeID = this.genNodeID(this.glee_fsm_graph);
                                        this.glee_fsm_graph.AddNode(new Microsoft.Msagl.Drawing.Node(currTargetNodeID) { LabelText = mtrans.endState });
                                    }

                                    // The first mitigation transition gets no lead-in because
                                    // startNodeID is still null. Each later one gets a T[MIT-LINK]
                                    // edge from the previous transition's end node.
                                    if (startNodeID != null)
                                    {
                                        String traceLabel0 = "T[MIT-LINK]";

                                        Microsoft.Msagl.Drawing.Edge pEdge0 = null;
                                        pEdge0 = new Microsoft.Msagl.Drawing.Edge(startNodeID, traceLabel0, currSourceNodeID);
                                        pEdge0.Attr.Color = Microsoft.Msagl.Drawing.Color.Green;
                                        this.glee_fsm_graph.Edges.Add(pEdge0);
                                    }

                                    // Here the label uses the mitigation transition's own name,
                                    // for example m1[MITIGATED][1]. The transition pass used the
                                    // misuse transition's name in this position instead.
                                    String traceLabel = mtrans.transitionName + "[MITIGATED]" + "[" + label_counter + "]";
                                    label_counter++;

                                    Microsoft.Msagl.Drawing.Edge pEdge = null;
                                    pEdge = new Microsoft.Msagl.Drawing.Edge(currSourceNodeID, traceLabel, currTargetNodeID);
                                    pEdge.Attr.Color = Microsoft.Msagl.Drawing.Color.Green;
                                    this.glee_fsm_graph.Edges.Add(pEdge);

                                    // The end of this mitigation transition becomes the chain end
                                    // for the next link.
                                    startNodeID = currTargetNodeID;
                                }


                                // With only mitigation transitions, the last transition's end is
                                // linked back to the misuse state by a T[MIT-LINK-F] edge.
                                if (misuseMitigation.states.Count() == 0 && misuseMitigation.actions.Count() == 0)
                                {
                                    String traceLabel1 = "T[MIT-LINK-F]";
                                    label_counter++;

                                    Microsoft.Msagl.Drawing.Edge pEdge = null;
                                    pEdge = new Microsoft.Msagl.Drawing.Edge(startNodeID, traceLabel1, sourceNodeID);
                                    pEdge.Attr.Color = Microsoft.Msagl.Drawing.Color.Green;
                                    this.glee_fsm_graph.Edges.Add(pEdge);

                                }

                                // Mitigation states are ordered by mitigationSeqRefIndex before
                                // being chained.
                                Dictionary<State, int> mitigation_states = new Dictionary<State, int>();
                                foreach (State mitigateState in misuseMitigation.states)
                                {
                                    mitigation_states.Add(mitigateState, mitigateState.mitigationSeqRefIndex);
                                }

                                IOrderedEnumerable<State> mitigation_states_ordering = from obj in mitigation_states.Keys
                                                                                       orderby obj.mitigationSeqRefIndex
                                                                                       select obj;
                                for (int statecount = 0; (statecount < mitigation_states_ordering.Count()); statecount++)
                                {
                                    State mitState = mitigation_states_ordering.ElementAt(statecount);
                                    String midstateNodeID = null;
                                    foreach (DictionaryEntry node in nodeMap)
                                    {
                                        Microsoft.Msagl.Drawing.Node traceNode = (Microsoft.Msagl.Drawing.Node)node.Value;

                                        // The first node whose label equals the mitigation state's
                                        // name is taken; states without a node are skipped.
                                        if (traceNode.LabelText.Equals(mitState.name))
                                        {
                                            midstateNodeID = (String)node.Key;
                                            break;
                                        }

                                    }

                                    Microsoft.Msagl.Drawing.Node midNode = null;
                                    if (midstateNodeID != null)
                                    {
                                        midNode = this.glee_fsm_graph.FindNode(midstateNodeID);
                                        midNode.Attr.FillColor = Microsoft.Msagl.Drawing.Color.LightGreen;

                                        // add transition to source node

                                        if (misuseMitigation.states.Count() > 0 && startNodeID != null)
                                        {
                                            Microsoft.Msagl.Drawing.Edge pEdge = new Microsoft.Msagl.Drawing.Edge(startNodeID, "[M:" + mitState.name + "]", midstateNodeID);
                                            pEdge.Attr.Color = Microsoft.Msagl.Drawing.Color.Green;
                                            this.glee_fsm_graph.Edges.Add(pEdge);

                                        }
                                        else if (startNodeID != null)
                                        {
                                            Microsoft.Msagl.Drawing.Edge pEdge = new Microsoft.Msagl.Drawing.Edge(midstateNodeID, "[M:" + mitState.name + "]", sourceNodeID);
                                            pEdge.Attr.Color = Microsoft.Msagl.Drawing.Color.Green;
                                            this.glee_fsm_graph.Edges.Add(pEdge);
                                        }

                                        startNodeID = midstateNodeID;
                                    }
                                }

                                // With states but no actions, the chain end is joined back to the
                                // misuse state by an M:[T-S] edge.
                                if ((misuseMitigation.states.Count() > 0) && misuseMitigation.actions.Count() == 0)
                                {

                                    String traceLabel0 = "M:[T-S]";

                                    Microsoft.Msagl.Drawing.Edge pEdge2 = null;
                                    pEdge2 = new Microsoft.Msagl.Drawing.Edge(startNodeID, traceLabel0, sourceNodeID);
                                    pEdge2.Attr.Color = Microsoft.Msagl.Drawing.Color.Green;
                                    this.glee_fsm_graph.Edges.Add(pEdge2);
                                }

                                // Actions are taken in list order. Each action's state node is
                                // filled LightGreen, joined from the chain end, and becomes the
                                // new chain end.
                                for (int actcount = 0; (actcount < misuseMitigation.actions.Count()); actcount++)
                                {
                                    Action misuseAction = misuseMitigation.actions.ElementAt(actcount);
                                    String stateName = misuseAction.stateName;
                                    String transActionStateID = null;
                                    foreach (DictionaryEntry node in nodeMap)
                                    {
                                        Microsoft.Msagl.Drawing.Node traceNode = (Microsoft.Msagl.Drawing.Node)node.Value;

                                        if (traceNode.LabelText.Equals(stateName))
                                        {
                                            transActionStateID = (String)node.Key;
                                            break;
                                        }

                                    }

                                    Microsoft.Msagl.Drawing.Node transActionState = null;
                                    if (transActionStateID != null)
                                    {
                                        transActionState = this.glee_fsm_graph.FindNode(transActionStateID);
                                        transActionState.Attr.FillColor = Microsoft.Msagl.Drawing.Color.LightGreen;

                                        // add transition to source node
                                        Microsoft.Msagl.Drawing.Edge pEdge = new Microsoft.Msagl.Drawing.Edge(startNodeID, "ACT-" + "[M:" + stateName + "]ACT", transActionStateID);
                                        pEdge.Attr.Color = Microsoft.Msagl.Drawing.Color.Green;
                                        this.glee_fsm_graph.Edges.Add(pEdge);

                                        startNodeID = transActionStateID;
                                    }
                                }

                                // With states and actions, a single ACT-M:[T-S]ACT edge closes the
                                // chain at the misuse state. With actions but no states, no
                                // closing edge is added.
                                if ((misuseMitigation.states.Count() > 0) && misuseMitigation.actions.Count() > 0)
                                {

                                    String traceLabel0 = "ACT-M:[T-S]ACT";

                                    Microsoft.Msagl.Drawing.Edge pEdge2 = null;
                                    pEdge2 = new Microsoft.Msagl.Drawing.Edge(startNodeID, traceLabel0, sourceNodeID);
                                    pEdge2.Attr.Color = Microsoft.Msagl.Drawing.Color.Green;
                                    this.glee_fsm_graph.Edges.Add(pEdge2);
                                }
                            }
                            else
                            {

                                // Each edge entering the misuse state is removed and rebuilt as a
                                // detour. The detour starts at the edge's source node, passes
                                // through the mitigation chain, and returns to the state. The
                                // source id, target id and label are read from the edge object
                                // after it has been removed from the collection.
                                foreach (Microsoft.Msagl.Drawing.Edge edge in inEdges)
                                {
                                    this.glee_fsm_graph.Edges.Remove(edge);

                                    String edgeID = edge.SourceNode.Id;
                                    String targetID = edge.TargetNode.Id;
                                    String label = edge.LabelText;

                                    // startNodeID is reset for each incoming edge, so each detour
                                    // starts at that edge's own source. label_counter,
                                    // currSourceNodeID and currTargetNodeID are not reset and
                                    // carry over from one incoming edge to the next.
                                    startNodeID = null;

                                    for (int transCount = 0; (transCount < mitigation_trans_ordering.Count()); transCount++)
                                    {
                                        Transition mtrans = mitigation_trans_ordering.ElementAt(transCount);
                                        foreach (DictionaryEntry node in nodeMap)
                                        {
                                            Microsoft.Msagl.Drawing.Node traceNode = (Microsoft.Msagl.Drawing.Node)node.Value;

                                            if (traceNode.LabelText.Equals(mtrans.startState))
                                            {
                                                currSourceNodeID = (String)node.Key;
                                            }
                                            else if (traceNode.LabelText.Equals(mtrans.endState))
                                            {
                                                currTargetNodeID = (String)node.Key;
                                            }
                                        }

                                        if (currSourceNodeID == null)
                                        {
                                            currSourceNodeID = this.genNodeID(this.glee_fsm_graph);
                                            this.glee_fsm_graph.AddNode(new Microsoft.Msagl.Drawing.Node(currSourceNodeID) { LabelText = mtrans.startState });
                                        }

                                        if (currTargetNodeID == null)
                                        {
                                            currTargetNodeID = this.genNodeID(this.glee_fsm_graph);
                                            this.glee_fsm_graph.AddNode(new Microsoft.Msagl.Drawing.Node(currTargetNodeID) { LabelText = mtrans.endState });
                                        }

                                        // Later mitigation transitions link from the previous
                                        // transition's end node. The first one links from the
                                        // removed edge's source node, the else branch below. Both
                                        // links carry the T[MIT-LINK] label.
                                        if (startNodeID != null)
                                        {
                                            String traceLabel0 = "T[MIT-LINK]";

                                            Microsoft.Msagl.Drawing.Edge pEdge0 = null;
                                            pEdge0 = new Microsoft.Msagl.Drawing.Edge(startNodeID, traceLabel0, currSourceNodeID);
                                            pEdge0.Attr.Color = Microsoft.Msagl.Drawing.Color.Green;
                                            this.glee_fsm_graph.Edges.Add(pEdge0);
                                        }
                                        else
                                        {
                                            String traceLabel0 = "T[MIT-LINK]";

                                            Microsoft.Msagl.Drawing.Edge pEdge0 = null;
                                            pEdge0 = new Microsoft.Msagl.Drawing.Edge(edgeID, traceLabel0, currSourceNodeID);
                                            pEdge0.Attr.Color = Microsoft.Msagl.Drawing.Color.Green;
                                            this.glee_fsm_graph.Edges.Add(pEdge0);
                                        }

                                        // The counter runs on across all incoming edges, so with
                                        // two incoming edges and one mitigation transition the
                                        // labels are m1[MITIGATED][1] and m1[MITIGATED][2].
                                        String traceLabel = mtrans.transitionName + "[MITIGATED]" + "[" + label_counter + "]";
                                        label_counter++;

                                        Microsoft.Msagl.Drawing.Edge pEdge = null;
                                        pEdge = new Microsoft.Msagl.Drawing.Edge(currSourceNodeID, traceLabel, currTargetNodeID);
                                        pEdge.Attr.Color = Microsoft.Msagl.Drawing.Color.Green;
                                        this.glee_fsm_graph.Edges.Add(pEdge);

                                        startNodeID = currTargetNodeID;
                                    }

                                    // With only transitions, the last end links to the removed
                                    // edge's target. The label wraps the original edge label, so
                                    // t1(e) becomes M:t1(e)].
                                    if (misuseMitigation.states.Count() == 0 && misuseMitigation.actions.Count() == 0)
                                    {
                                        String traceLabel1 = "M:" + label + "]";
                                        label_counter++;

                                        Microsoft.Msagl.Drawing.Edge pEdge = null;
                                        pEdge = new Microsoft.Msagl.Drawing.Edge(startNodeID, traceLabel1, targetID);
                                        pEdge.Attr.Color = Microsoft.Msagl.Drawing.Color.Green;
                                        this.glee_fsm_graph.Edges.Add(pEdge);

                                    }

                                    // Mitigation states are ordered by mitigationSeqRefIndex for
                                    // this detour.
                                    Dictionary<State, int> mitigation_states = new Dictionary<State, int>();
                                    foreach (State mitigateState in misuseMitigation.states)
                                    {
                                        mitigation_states.Add(mitigateState, mitigateState.mitigationSeqRefIndex);
                                    }

                                    IOrderedEnumerable<State> mitigation_states_ordering = from obj in mitigation_states.Keys
                                                                                           orderby obj.mitigationSeqRefIndex
                                                                                           select obj;
                                    for (int statecount = 0; (statecount < mitigation_states_ordering.Count()); statecount++)
                                    {
                                        State mitState = mitigation_states_ordering.ElementAt(statecount);
                                        String midstateNodeID = null;
                                        foreach (DictionaryEntry node in nodeMap)
                                        {
                                            Microsoft.Msagl.Drawing.Node traceNode = (Microsoft.Msagl.Drawing.Node)node.Value;

                                            if (traceNode.LabelText.Equals(mitState.name))
                                            {
                                                midstateNodeID = (String)node.Key;
                                                break;
                                            }

                                        }

                                        Microsoft.Msagl.Drawing.Node midNode = null;
                                        if (midstateNodeID != null)
                                        {
                                            midNode = this.glee_fsm_graph.FindNode(midstateNodeID);
                                            midNode.Attr.FillColor = Microsoft.Msagl.Drawing.Color.LightGreen;

                                            Microsoft.Msagl.Drawing.Edge pEdge = null;
                                            // When currTargetNodeID is set, the state is joined
                                            // from it. While it is still null, the edge runs the
                                            // other way, from the mitigation state into the misuse
                                            // state.
                                            if (misuseMitigation.states.Count() > 0 && currTargetNodeID != null)
                                            {
                                                pEdge = new Microsoft.Msagl.Drawing.Edge(currTargetNodeID, "[M:" + mitState.name + "]", midstateNodeID);
                                                pEdge.Attr.Color = Microsoft.Msagl.Drawing.Color.Green;
                                                this.glee_fsm_graph.Edges.Add(pEdge);
                                            }
                                            else
                                            {
                                                pEdge = new Microsoft.Msagl.Drawing.Edge(midstateNodeID, "[M:" + mitState.name + "]", sourceNodeID);
                                                pEdge.Attr.Color = Microsoft.Msagl.Drawing.Color.Green;
                                                this.glee_fsm_graph.Edges.Add(pEdge);
                                            }

                                            // The mitigation state becomes the chain end for the
                                            // next state, the closing edge or the first action.
                                            currTargetNodeID = midstateNodeID;
                                        }
                                    }
                                    // States, transitions and no actions: the last state is joined
                                    // back to the misuse state, labelled with the original edge
                                    // label as M:label].
                                    if ((misuseMitigation.states.Count() > 0) && misuseMitigation.transitions.Count() > 0 && misuseMitigation.actions.Count() == 0)
                                    {
                                        String traceLabel0 = "M:" + label + "]";

                                        Microsoft.Msagl.Drawing.Edge pEdge2 = null;
                                        pEdge2 = new Microsoft.Msagl.Drawing.Edge(currTargetNodeID, traceLabel0, sourceNodeID);
                                        pEdge2.Attr.Color = Microsoft.Msagl.Drawing.Color.Green;
                                        this.glee_fsm_graph.Edges.Add(pEdge2);
                                    }
                                    else if ((misuseMitigation.states.Count() > 0) && misuseMitigation.transitions.Count() == 0 && misuseMitigation.actions.Count() == 0)
                                    {
                                        String traceLabel0 = "M:" + label + "]";

                                        Microsoft.Msagl.Drawing.Edge pEdge2 = null;
                                        pEdge2 = new Microsoft.Msagl.Drawing.Edge(edgeID, traceLabel0, currTargetNodeID);
                                        pEdge2.Attr.Color = Microsoft.Msagl.Drawing.Color.Green;
                                        this.glee_fsm_graph.Edges.Add(pEdge2);
                                    }


                                    // Actions are chained from the current chain end in list
                                    // order, each to its state's node, which is filled LightGreen.
                                    for (int actcount = 0; (actcount < misuseMitigation.actions.Count()); actcount++)
                                    {
                                        Action misuseAction = misuseMitigation.actions.ElementAt(actcount);
                                        String stateName = misuseAction.stateName;
                                        String transActionStateID = null;
                                        foreach (DictionaryEntry node in nodeMap)
                                        {
                                            Microsoft.Msagl.Drawing.Node traceNode = (Microsoft.Msagl.Drawing.Node)node.Value;

                                            if (traceNode.LabelText.Equals(stateName))
                                            {
                                                transActionStateID = (String)node.Key;
                                                break;
                                            }

                                        }

                                        Microsoft.Msagl.Drawing.Node transActionState = null;
                                        if (transActionStateID != null)
                                        {
                                            transActionState = this.glee_fsm_graph.FindNode(transActionStateID);
                                            transActionState.Attr.FillColor = Microsoft.Msagl.Drawing.Color.LightGreen;

                                            // add transition to source node
                                            Microsoft.Msagl.Drawing.Edge pEdge = new Microsoft.Msagl.Drawing.Edge(currTargetNodeID, "ACT-" + "[M:" + stateName + "]ACT", transActionStateID);
                                            pEdge.Attr.Color = Microsoft.Msagl.Drawing.Color.Green;
                                            this.glee_fsm_graph.Edges.Add(pEdge);

                                            currTargetNodeID = transActionStateID;
                                        }
                                    }

                                    // The ACT-M:[T-S]ACT closing edge is added only when
                                    // transitions, states and actions are all present. In this
                                    // branch, states with actions but no transitions get no
                                    // closing edge.
                                    if ((misuseMitigation.states.Count() > 0) && misuseMitigation.actions.Count() > 0 && misuseMitigation.transitions.Count() > 0)
                                    {

                                        String traceLabel0 = "ACT-M:[T-S]ACT";

                                        Microsoft.Msagl.Drawing.Edge pEdge2 = null;
                                        pEdge2 = new Microsoft.Msagl.Drawing.Edge(currTargetNodeID, traceLabel0, sourceNodeID);
                                        pEdge2.Attr.Color = Microsoft.Msagl.Drawing.Color.Green;
                                        this.glee_fsm_graph.Edges.Add(pEdge2);
                                    }
                                }
                            }
                        }
                    }
                }

                // Third pass, over misuse actions inside states, with mitigation loaded by action
                // name, state name, machine and cluster. The structure mirrors the state pass,
                // with ACT in the labels. It runs once per misuse action, so a state holding two
                // misuse actions is processed twice.
                foreach (State state in this.source_agent.assignedMachine.states)
                {

                    foreach (Action action in state.actions)
                    {
                        if (action.isMisusePoint)
                        {

                            MitigationReferences misuseMitigation = MisUseAnObjectsDB.loadStateActionMitigationReferencesDB(action.name, state.name, this.source_agent.assignedMachine.machineName, MainWindow.clusterName);

                            // As in the state pass, sourceNodeID is the node of the state holding
                            // the action, and the chains return to it.
                            String stateNodeID = null;
                            String sourceNodeID = null;
                            String startNodeID = null;

                            foreach (DictionaryEntry node in nodeMap)
                            {
                                Microsoft.Msagl.Drawing.Node traceNode = (Microsoft.Msagl.Drawing.Node)node.Value;

                                if (traceNode.LabelText.Equals(state.name))
                                {
                                    stateNodeID = (String)node.Key;
                                    sourceNodeID = (String)node.Key;
                                    break;
                                }
                            }

                            Microsoft.Msagl.Drawing.Node stateNode = this.glee_fsm_graph.FindNode(stateNodeID);
                            if (stateNode != null && misuseMitigation.isEmpty)
                            {
                                // An unmitigated misuse action colours the state's outline
                                // OrangeRed, while an unmitigated misuse state fills the node, so
                                // both marks can show on one node.
                                stateNode.Attr.Color = Microsoft.Msagl.Drawing.Color.OrangeRed;
                            }
                            else if (stateNode != null && !misuseMitigation.isEmpty)
                            {
                                Dictionary<Transition, int> mitigation_trans = new Dictionary<Transition, int>();
                                foreach (Transition mtransition in misuseMitigation.transitions)
                                {
                                    mitigation_trans.Add(mtransition, mtransition.mitigationSeqRefIndex);
                                }

                                IOrderedEnumerable<Transition> mitigation_trans_ordering = from obj in mitigation_trans.Keys
                                                                                           orderby obj.mitigationSeqRefIndex
                                                                                           select obj;

                                int label_counter = 1;
                                String currSourceNodeID = null;
                                String currTargetNodeID = null;
                                IEnumerable<Microsoft.Msagl.Drawing.Edge> inEdges = stateNode.InEdges;
                                IEnumerable<Microsoft.Msagl.Drawing.Edge> selfEdges = stateNode.SelfEdges;

                                // A state that no edge enters gets a standalone chain ending at
                                // it. Otherwise the else branch rebuilds each incoming edge as a
                                // detour.
                                if (inEdges.Count() == 0 && selfEdges.Count() == 0)
                                {
                                    for (int transCount = 0; (transCount < mitigation_trans_ordering.Count()); transCount++)
                                    {
                                        Transition mtrans = mitigation_trans_ordering.ElementAt(transCount);
                                        foreach (DictionaryEntry node in nodeMap)
                                        {
                                            Microsoft.Msagl.Drawing.Node traceNode = (Microsoft.Msagl.Drawing.Node)node.Value;

                                            if (traceNode.LabelText.Equals(mtrans.startState))
                                            {
                                                currSourceNodeID = (String)node.Key;
                                            }
                                            else if (traceNode.LabelText.Equals(mtrans.endState))
                                            {
                                                currTargetNodeID = (String)node.Key;
                                            }
                                        }

                                        if (currSourceNodeID == null)
                                        {
                                            currSourceNodeID = this.genNodeID(this.glee_fsm_graph);
                                            this.glee_fsm_graph.AddNode(new Microsoft.Msagl.Drawing.Node(currSourceNodeID) { LabelText = mtrans.startState });
                                        }

                                        if (currTargetNodeID == null)
                                        {
                                            currTargetNodeID = this.genNodeID(this.glee_fsm_graph);
                                            this.glee_fsm_graph.AddNode(new Microsoft.Msagl.Drawing.Node(currTargetNodeID) { LabelText = mtrans.endState });
                                        }

                                        // The first mitigation transition gets no lead-in, and
                                        // later ones link from the previous end with
                                        // T[ACT-MIT-LINK].
                                        if (startNodeID != null)
                                        {
                                            String traceLabel0 = "T[ACT-MIT-LINK]";

                                            Microsoft.Msagl.Drawing.Edge pEdge0 = null;
                                            pEdge0 = new Microsoft.Msagl.Drawing.Edge(startNodeID, traceLabel0, currSourceNodeID);
                                            pEdge0.Attr.Color = Microsoft.Msagl.Drawing.Color.Green;
                                            this.glee_fsm_graph.Edges.Add(pEdge0);
                                        }

                                        String traceLabel = mtrans.transitionName + "[ACT-MITIGATED]" + "[" + label_counter + "]";
                                        label_counter++;

                                        Microsoft.Msagl.Drawing.Edge pEdge = null;
                                        pEdge = new Microsoft.Msagl.Drawing.Edge(currSourceNodeID, traceLabel, currTargetNodeID);
                                        pEdge.Attr.Color = Microsoft.Msagl.Drawing.Color.Green;
                                        this.glee_fsm_graph.Edges.Add(pEdge);

                                        startNodeID = currTargetNodeID;
                                    }


                                    // With only mitigation transitions, the chain closes at the
                                    // state through T[ACT-MIT-LINK-F].
                                    if (misuseMitigation.states.Count() == 0 && misuseMitigation.actions.Count() == 0)
                                    {
                                        String traceLabel1 = "T[ACT-MIT-LINK-F]";
                                        label_counter++;

                                        Microsoft.Msagl.Drawing.Edge pEdge = null;
                                        pEdge = new Microsoft.Msagl.Drawing.Edge(startNodeID, traceLabel1, sourceNodeID);
                                        pEdge.Attr.Color = Microsoft.Msagl.Drawing.Color.Green;
                                        this.glee_fsm_graph.Edges.Add(pEdge);

                                    }

                                    Dictionary<State, int> mitigation_states = new Dictionary<State, int>();
                                    foreach (State mitigateState in misuseMitigation.states)
                                    {
                                        mitigation_states.Add(mitigateState, mitigateState.mitigationSeqRefIndex);
                                    }

                                    IOrderedEnumerable<State> mitigation_states_ordering = from obj in mitigation_states.Keys
                                                                                           orderby obj.mitigationSeqRefIndex
                                                                                           select obj;
                                    for (int statecount = 0; (statecount < mitigation_states_ordering.Count()); statecount++)
                                    {
                                        State mitState = mitigation_states_ordering.ElementAt(statecount);
                                        String midstateNodeID = null;
                                        foreach (DictionaryEntry node in nodeMap)
                                        {
                                            Microsoft.Msagl.Drawing.Node traceNode = (Microsoft.Msagl.Drawing.Node)node.Value;

                                            if (traceNode.LabelText.Equals(mitState.name))
                                            {
                                                midstateNodeID = (String)node.Key;
                                                break;
                                            }

                                        }

                                        Microsoft.Msagl.Drawing.Node midNode = null;
                                        if (midstateNodeID != null)
                                        {
                                            midNode = this.glee_fsm_graph.FindNode(midstateNodeID);
                                            midNode.Attr.FillColor = Microsoft.Msagl.Drawing.Color.LightGreen;

                                            Microsoft.Msagl.Drawing.Edge pEdge = null;
                                            // States are joined from the chain end by
                                            // [ACT-M:name]. While startNodeID is null, no edge is
                                            // added, but the state still becomes the chain end.
                                            if (misuseMitigation.states.Count() > 0 && startNodeID != null)
                                            {
                                                pEdge = new Microsoft.Msagl.Drawing.Edge(startNodeID, "[ACT-M:" + mitState.name + "]", midstateNodeID);
                                                pEdge.Attr.Color = Microsoft.Msagl.Drawing.Color.Green;
                                                this.glee_fsm_graph.Edges.Add(pEdge);

                                            }
                                            else if (startNodeID != null)
                                            {
                                                pEdge = new Microsoft.Msagl.Drawing.Edge(midstateNodeID, "[ACT-M:" + mitState.name + "]", sourceNodeID);
                                                pEdge.Attr.Color = Microsoft.Msagl.Drawing.Color.Green;
                                                this.glee_fsm_graph.Edges.Add(pEdge);
                                            }

                                            startNodeID = midstateNodeID;
                                        }
                                    }

                                    // With states but no actions, the closing edge ACT-M:[T-S]
                                    // returns to the action's state.
                                    if ((misuseMitigation.states.Count() > 0) && misuseMitigation.actions.Count() == 0)
                                    {

                                        String traceLabel0 = "ACT-M:[T-S]";

                                        Microsoft.Msagl.Drawing.Edge pEdge2 = null;
                                        pEdge2 = new Microsoft.Msagl.Drawing.Edge(startNodeID, traceLabel0, sourceNodeID);
                                        pEdge2.Attr.Color = Microsoft.Msagl.Drawing.Color.Green;
                                        this.glee_fsm_graph.Edges.Add(pEdge2);
                                    }

                                    // Mitigation actions are chained in list order, each filling
                                    // its state's node LightGreen.
                                    for (int actcount = 0; (actcount < misuseMitigation.actions.Count()); actcount++)
                                    {
                                        Action misuseAction = misuseMitigation.actions.ElementAt(actcount);
                                        String stateName = misuseAction.stateName;
                                        String transActionStateID = null;
                                        foreach (DictionaryEntry node in nodeMap)
                                        {
                                            Microsoft.Msagl.Drawing.Node traceNode = (Microsoft.Msagl.Drawing.Node)node.Value;

                                            if (traceNode.LabelText.Equals(stateName))
                                            {
                                                transActionStateID = (String)node.Key;
                                                break;
                                            }

                                        }

                                        Microsoft.Msagl.Drawing.Node transActionState = null;
                                        if (transActionStateID != null)
                                        {
                                            transActionState = this.glee_fsm_graph.FindNode(transActionStateID);
                                            transActionState.Attr.FillColor = Microsoft.Msagl.Drawing.Color.LightGreen;

                                            // add transition to source node
                                            Microsoft.Msagl.Drawing.Edge pEdge = new Microsoft.Msagl.Drawing.Edge(startNodeID, "ACT-" + "[M:" + stateName + "]ACT", transActionStateID);
                                            pEdge.Attr.Color = Microsoft.Msagl.Drawing.Color.Green;
                                            this.glee_fsm_graph.Edges.Add(pEdge);

                                            startNodeID = transActionStateID;
                                        }
                                    }

                                    // With states and actions, ACT-M:[T-S]ACT closes the chain at
                                    // the action's state.
                                    if ((misuseMitigation.states.Count() > 0) && misuseMitigation.actions.Count() > 0)
                                    {

                                        String traceLabel0 = "ACT-M:[T-S]ACT";

                                        Microsoft.Msagl.Drawing.Edge pEdge2 = null;
                                        pEdge2 = new Microsoft.Msagl.Drawing.Edge(startNodeID, traceLabel0, sourceNodeID);
                                        pEdge2.Attr.Color = Microsoft.Msagl.Drawing.Color.Green;
                                        this.glee_fsm_graph.Edges.Add(pEdge2);
                                    }
                                }
                                else
                                {

                                    // Each incoming edge is removed and replaced by a detour from
                                    // its source, as in the state pass, with ACT labels. Here the
                                    // original edge label is not kept.
                                    foreach (Microsoft.Msagl.Drawing.Edge edge in inEdges)
                                    {
                                        this.glee_fsm_graph.Edges.Remove(edge);

                                        String edgeID = edge.SourceNode.Id;
                                        String targetID = edge.TargetNode.Id;

                                        // The detour start is reset for each incoming edge, while
                                        // the counter and the current ids carry over.
                                        startNodeID = null;

                                        for (int transCount = 0; (transCount < mitigation_trans_ordering.Count()); transCount++)
                                        {
                                            Transition mtrans = mitigation_trans_ordering.ElementAt(transCount);
                                            foreach (DictionaryEntry node in nodeMap)
                                            {
                                                Microsoft.Msagl.Drawing.Node traceNode = (Microsoft.Msagl.Drawing.Node)node.Value;

                                                if (traceNode.LabelText.Equals(mtrans.startState))
                                                {
                                                    currSourceNodeID = (String)node.Key;
                                                }
                                                else if (traceNode.LabelText.Equals(mtrans.endState))
                                                {
                                                    currTargetNodeID = (String)node.Key;
                                                }
                                            }

                                            if (currSourceNodeID == null)
                                            {
                                                currSourceNodeID = this.genNodeID(this.glee_fsm_graph);
                                                this.glee_fsm_graph.AddNode(new Microsoft.Msagl.Drawing.Node(currSourceNodeID) { LabelText = mtrans.startState });
                                            }

                                            if (currTargetNodeID == null)
                                            {
                                                currTargetNodeID = this.genNodeID(this.glee_fsm_graph);
                                                this.glee_fsm_graph.AddNode(new Microsoft.Msagl.Drawing.Node(currTargetNodeID) { LabelText = mtrans.endState });
                                            }

                                            // Each link into a mitigation transition is labelled
                                            // ACT-T[MIT-LINK]. It comes from the previous
                                            // transition's end, or for the first transition from
                                            // the removed edge's source.
                                            if (startNodeID != null)
                                            {
                                                String traceLabel0 = "ACT-T[MIT-LINK]";

                                                Microsoft.Msagl.Drawing.Edge pEdge0 = null;
                                                pEdge0 = new Microsoft.Msagl.Drawing.Edge(startNodeID, traceLabel0, currSourceNodeID);
                                                pEdge0.Attr.Color = Microsoft.Msagl.Drawing.Color.Green;
                                                this.glee_fsm_graph.Edges.Add(pEdge0);
                                            }
                                            else
                                            {
                                                String traceLabel0 = "ACT-T[MIT-LINK]";

                                                Microsoft.Msagl.Drawing.Edge pEdge0 = null;
                                                pEdge0 = new Microsoft.Msagl.Drawing.Edge(edgeID, traceLabel0, currSourceNodeID);
                                                pEdge0.Attr.Color = Microsoft.Msagl.Drawing.Color.Green;
                                                this.glee_fsm_graph.Edges.Add(pEdge0);
                                            }

                                            // The label places ACT- after the mitigation
                                            // transition's name, for example m1ACT-[MITIGATED][1].
                                            String traceLabel = mtrans.transitionName + "ACT-" + "[MITIGATED]" + "[" + label_counter + "]";
                                            label_counter++;

                                            Microsoft.Msagl.Drawing.Edge pEdge = null;
                                            pEdge = new Microsoft.Msagl.Drawing.Edge(currSourceNodeID, traceLabel, currTargetNodeID);
                                            pEdge.Attr.Color = Microsoft.Msagl.Drawing.Color.Green;
                                            this.glee_fsm_graph.Edges.Add(pEdge);

                                            startNodeID = currTargetNodeID;
                                        }

                                        // With only transitions, the chain ends at the removed
                                        // edge's target through ACT-T[MIT-LINK-F].
                                        if (misuseMitigation.states.Count() == 0 && misuseMitigation.actions.Count() == 0)
                                        {
                                            String traceLabel1 = "ACT-T[MIT-LINK-F]";
                                            label_counter++;

                                            Microsoft.Msagl.Drawing.Edge pEdge = null;
                                            pEdge = new Microsoft.Msagl.Drawing.Edge(startNodeID, traceLabel1, targetID);
                                            pEdge.Attr.Color = Microsoft.Msagl.Drawing.Color.Green;
                                            this.glee_fsm_graph.Edges.Add(pEdge);

                                        }

                                        Dictionary<State, int> mitigation_states = new Dictionary<State, int>();
                                        foreach (State mitigateState in misuseMitigation.states)
                                        {
                                            mitigation_states.Add(mitigateState, mitigateState.mitigationSeqRefIndex);
                                        }

                                        IOrderedEnumerable<State> mitigation_states_ordering = from obj in mitigation_states.Keys
                                                                                               orderby obj.mitigationSeqRefIndex
                                                                                               select obj;
                                        for (int statecount = 0; (statecount < mitigation_states_ordering.Count()); statecount++)
                                        {
                                            State mitState = mitigation_states_ordering.ElementAt(statecount);
                                            String midstateNodeID = null;
                                            foreach (DictionaryEntry node in nodeMap)
                                            {
                                                Microsoft.Msagl.Drawing.Node traceNode = (Microsoft.Msagl.Drawing.Node)node.Value;

                                                if (traceNode.LabelText.Equals(mitState.name))
                                                {
                                                    midstateNodeID = (String)node.Key;
                                                    break;
                                                }

                                            }

                                            Microsoft.Msagl.Drawing.Node midNode = null;
                                            if (midstateNodeID != null)
                                            {
                                                midNode = this.glee_fsm_graph.FindNode(midstateNodeID);
                                                midNode.Attr.FillColor = Microsoft.Msagl.Drawing.Color.LightGreen;

                                                // In this branch every found state is joined from
                                                // currTargetNodeID, whatever the counts, and becomes
                                                // the new chain end.
                                                Microsoft.Msagl.Drawing.Edge pEdge = new Microsoft.Msagl.Drawing.Edge(currTargetNodeID, "ACT-" + "[M:" + mitState.name + "]", midstateNodeID);
                                                pEdge.Attr.Color = Microsoft.Msagl.Drawing.Color.Green;
                                                this.glee_fsm_graph.Edges.Add(pEdge);

                                                currTargetNodeID = midstateNodeID;
                                            }
                                        }

                                        // With states but no actions, the chain returns to the
                                        // action's state through ACT-M:[T-S].
                                        if ((misuseMitigation.states.Count() > 0) && misuseMitigation.actions.Count() == 0)
                                        {

                                            String traceLabel0 = "ACT-M:[T-S]";

                                            Microsoft.Msagl.Drawing.Edge pEdge2 = null;
                                            pEdge2 = new Microsoft.Msagl.Drawing.Edge(currTargetNodeID, traceLabel0, sourceNodeID);
                                            pEdge2.Attr.Color = Microsoft.Msagl.Drawing.Color.Green;
                                            this.glee_fsm_graph.Edges.Add(pEdge2);
                                        }

                                        // Mitigation actions are chained from the current end in
                                        // list order.
                                        for (int actcount = 0; (actcount < misuseMitigation.actions.Count()); actcount++)
                                        {
                                            Action misuseAction = misuseMitigation.actions.ElementAt(actcount);
                                            String stateName = misuseAction.stateName;
                                            String transActionStateID = null;
                                            foreach (DictionaryEntry node in nodeMap)
                                            {
                                                Microsoft.Msagl.Drawing.Node traceNode = (Microsoft.Msagl.Drawing.Node)node.Value;

                                                if (traceNode.LabelText.Equals(stateName))
                                                {
                                                    transActionStateID = (String)node.Key;
                                                    break;
                                                }

                                            }

                                            Microsoft.Msagl.Drawing.Node transActionState = null;
                                            if (transActionStateID != null)
                                            {
                                                transActionState = this.glee_fsm_graph.FindNode(transActionStateID);
                                                transActionState.Attr.FillColor = Microsoft.Msagl.Drawing.Color.LightGreen;

                                                // add transition to source node
                                                Microsoft.Msagl.Drawing.Edge pEdge = new Microsoft.Msagl.Drawing.Edge(currTargetNodeID, "ACT-" + "[M:" + stateName + "]ACT", transActionStateID);
                                                pEdge.Attr.Color = Microsoft.Msagl.Drawing.Color.Green;
                                                this.glee_fsm_graph.Edges.Add(pEdge);

                                                currTargetNodeID = transActionStateID;
                                            }
                                        }

                                        // With states and actions, ACT-M:[T-S]ACT closes the
                                        // detour at the action's state. Unlike the state pass,
                                        // this does not also require mitigation transitions.
                                        if ((misuseMitigation.states.Count() > 0) && misuseMitigation.actions.Count() > 0)
                                        {

                                            String traceLabel0 = "ACT-M:[T-S]ACT";

                                            Microsoft.Msagl.Drawing.Edge pEdge2 = null;
                                            pEdge2 = new Microsoft.Msagl.Drawing.Edge(currTargetNodeID, traceLabel0, sourceNodeID);
                                            pEdge2.Attr.Color = Microsoft.Msagl.Drawing.Color.Green;
                                            this.glee_fsm_graph.Edges.Add(pEdge2);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }

                String sourceNode = "";
                // The start state's node is found by label and, when found, given a border of
                // width 5 so it stands out on top of its double-circle shape.
                if (this.sourceMachineStartState != null)
                {
                    foreach (DictionaryEntry node in nodeMap)
                    {
                        Microsoft.Msagl.Drawing.Node traceNode = (Microsoft.Msagl.Drawing.Node)node.Value;

                        if (traceNode.LabelText.Equals(sourceMachineStartState))
                        {
                            sourceNode = (String)node.Key;
                            break;
                        }
                    }
                    Microsoft.Msagl.Drawing.Node startNode = this.glee_fsm_graph.FindNode(sourceNode);
                    if (startNode != null)
                    {
                        startNode.Attr.LineWidth = 5;
                    }
                }

                // nodes holds the ids already inspected, so no node is examined twice across
                // passes.
                List<String> nodes = new List<String>();

                // The scan is repeated NodeMap.Count + 2 times, with the count re-read on each
                // pass; a graph of 4 nodes allows up to 6 passes. Each pass inspects unseen nodes
                // until it reaches one with no edges, handles that node, and stops, so every pass
                // deals with at most one edgeless node.
                for (int i = 0; i <= (glee_fsm_graph.NodeMap.Count + 1); i++)
                {
                    foreach (DictionaryEntry node in nodeMap)
                    {
                        Microsoft.Msagl.Drawing.Node traceNode = (Microsoft.Msagl.Drawing.Node)node.Value;

                        Boolean matched = false;
                        foreach (String nodeid in nodes)
                        {
                            if (nodeid.Equals(traceNode.Id))
                            {
                                matched = true;
                            }
                        }

                        if (!matched)
                        {
                            nodes.Add(traceNode.Id);

                            // A node with no incoming, outgoing or self edges is a candidate for
                            // removal; nodes with any edge are only marked as seen.
                            if (traceNode.InEdges.Count() == 0 && traceNode.OutEdges.Count() == 0 && traceNode.SelfEdges.Count() == 0)
                            {
                                Boolean removeOriginalTransitionNode = true;
                                Boolean searchSourceMisusePoint = true;
                                State state = this.source_agent.assignedMachine.getState(traceNode.LabelText);
                                // The node is kept if its state has its own mitigation references.
                                MitigationReferences reps = MisUseAnObjectsDB.loadStateMitigationReferencesDB(state.name, this.source_agent.assignedMachine.machineName, MainWindow.clusterName);
                                if (!reps.isEmpty)
                                {
                                    removeOriginalTransitionNode = false;
                                }
                                else
                                {
                                    // The while body ends with break, so the search runs once. The
                                    // breaks inside it leave only the innermost loop over
                                    // mitigation states, and the remaining misuse points are still
                                    // checked.
                                    while (searchSourceMisusePoint)
                                    {
                                        // The node is kept if any misuse transition's mitigation
                                        // lists a state with this node's label.
                                        foreach (Transition transition in this.source_agent.assignedMachine.transitions)
                                        {
                                            if (transition.isMisusePoint)
                                            {
                                                // check each misuse transition for misuse subgraph
                                                MitigationReferences rep = MisUseAnObjectsDB.loadTransitionMitigationReferencesDB(transition.transitionName, this.source_agent.assignedMachine.machineName, MainWindow.clusterName);

                                                foreach (State mstate in rep.states)
                                                {
                                                    if (mstate.name.Equals(traceNode.LabelText))
                                                    {
                                                        removeOriginalTransitionNode = false;
                                                        searchSourceMisusePoint = false;
                                                        break;
                                                    }
                                                }
                                            }
                                        }

                                        // Misuse states are checked the same way. For states that
                                        // are not misuse points, their misuse actions' mitigations
                                        // are checked instead.
                                        foreach (State mstate in this.source_agent.assignedMachine.states)
                                        {
                                            if (mstate.isMisusePoint)
                                            {
                                                MitigationReferences means = MisUseAnObjectsDB.loadStateMitigationReferencesDB(mstate.name, this.source_agent.assignedMachine.machineName, MainWindow.clusterName);
                                                foreach (State mmstate in means.states)
                                                {
                                                    if (mmstate.name.Equals(traceNode.LabelText))
                                                    {
                                                        removeOriginalTransitionNode = false;
                                                        searchSourceMisusePoint = false;
                                                        break;
                                                    }
                                                }
                                            }
                                            else
                                            {
                                                foreach (Action action in mstate.actions)
                                                {
                                                    if (action.isMisusePoint)
                                                    {
                                                        MitigationReferences meas = MisUseAnObjectsDB.loadStateActionMitigationReferencesDB(action.name, mstate.name, this.source_agent.assignedMachine.machineName, MainWindow.clusterName);
                                                        foreach (State mmstate in meas.states)
                                                        {
                                                            if (mmstate.name.Equals(traceNode.LabelText))
                                                            {
                                                                removeOriginalTransitionNode = false;
                                                                searchSourceMisusePoint = false;
                                                                break;
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                        }

                                        break;
                                    }
                                }
                                // A node that no mitigation refers to is dropped from the node
                                // table, removing states the detours left without any edges.
                                if (removeOriginalTransitionNode)
                                {
                                    this.glee_fsm_graph.NodeMap.Remove(traceNode.Id);
                                }
                                // The scan stops after each edgeless node, whether or not it was
                                // removed. The next pass starts over and skips the ids already in
                                // nodes.
                                break;
                            }
                        }
                    }
                }
            }
            // The viewer receives whichever graph was built, the mitigated graph or the empty one
            // when stopCall is set. It gets a white background and is docked to fill its host
            // before the host shows it.
            this.fsm_viewer.Graph = this.glee_fsm_graph;
            this.fsm_viewer.BackColor = System.Drawing.Color.White;
            this.fsm_viewer.Dock = System.Windows.Forms.DockStyle.Fill;
            this.fsm_wfh.Child = fsm_viewer;

        }

    }
}
