/*
 * Redraws a state machine's graph so that every misuse point shows whether it has been mitigated.
 * Three passes visit misuse transitions, misuse states and misuse actions inside states. Each
 * point has its mitigation references loaded by name, machine and cluster. With no references the
 * point is coloured orange-red; otherwise green edges, and sometimes new nodes, lay a detour
 * through the mitigating transitions, states and actions. A cleanup pass then drops nodes left
 * with no edges, unless some mitigation reference still names their state, and only after that is
 * the graph handed to the viewer.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Forms;
using Microsoft.Msagl.Drawing;
using PMisuseAn.behaviour.model;
using PMisuseAn.io;

namespace PMisuseAn
{
  public partial class AddStateMachineWindow : Window
  {
    /// <summary>
    /// The viewer gets the graph only at the very end, after every pass and the cleanup, so it is
    /// never given a partly built graph by this method.
    /// </summary>
    private void genStateMachineGraph()
    {
      // Runs the window's generated component setup before the graph work starts.
      InitializeComponent();
      // The graph returned here is the base that every later step recolours, extends or prunes.
      glee_fsm_graph = CreateFSMGraph();
      // Layout settings: no fixed layering direction, and a target width-to-height ratio of 1.7.
      glee_fsm_graph.Attr.LayerDirection = LayerDirection.None;
      glee_fsm_graph.Attr.AspectRatio = 1.7;

      // Every label-to-ID search below scans this map and compares each node's LabelText with a
      // state name. Searches without a break keep the last match; those with a break keep the
      // first.
      Hashtable nodeMap = glee_fsm_graph.NodeMap;
      ICollection<Edge> edges = glee_fsm_graph.Edges;
      // First pass: each transition flagged as a misuse point is either coloured as unmitigated or
      // replaced by a green detour through its mitigations.
      foreach (Transition transition_ in machine_.transitions)
      {
        if (transition_.isMisusePoint)
        {
          // References are keyed by transition name, this machine and the current cluster; isEmpty
          // chooses between colouring and rerouting.
          MitigationReferences t_refs = MisUseAnObjectsDB.loadTransitionMitigationReferencesDB(transition_.transitionName,machineName_,MainWindow.clusterName);
          if (t_refs.isEmpty)
          {
            // seq counts the edges visited so far, so the current edge can be fetched again by its
            // position.
            int seq = 0;
            foreach (Edge edge in edges)
            {
              // Only the text before the first '(' is compared, so a label such as
              // "Login(submit)[3]" matches the transition "Login". A label with no '(' is compared
              // whole.
              string[] s_s = edge.LabelText.Split('(');
              string tname = s_s[0];
              if (tname.Equals(transition_.transitionName))
              {
                // Takes the edge at position seq and gives its outline the orange-red mark; every
                // matching edge is coloured, not just the first.
                Edge edge_ = glee_fsm_graph.Edges.ElementAt<Edge>(seq);
                if (edge_ != null)
                { edge_.Attr.Color = Microsoft.Msagl.Drawing.Color.OrangeRed; }
              }
              seq++;
            }
          }
          else
          {
            // source and target take the node IDs of the misused transition's start and end
            // states. target_ keeps the end ID because target can be overwritten while the chain
            // is built.
            string source = null;
            string target = null;
            string target_ = null;
            foreach (DictionaryEntry de in nodeMap)
            {
              Node node = (Node)de.Value;
              // Because of the else-if, a transition whose start and end state are the same only
              // sets source, so target stays null and the reroute below is skipped.
              if (node.LabelText.Equals(transition_.startState))
              { source = (string)de.Key; }
              else if (node.LabelText.Equals(transition_.endState))
              {
                target = (string)de.Key;
                target_ = (string)de.Key;
              }
            }
            if ((source != null) && (target != null))
            {
              { 
                // Only the first edge running from source to target is taken out; the green detour
                // drawn below stands in for it.
                Edge edge_rm1 = null;
                foreach (Edge edge in edges)
                {
                  if ((edge.Source == source) && (edge.Target == target))
                  { 
                    edge_rm1 = edge;
                    break;
                  }
                }
                glee_fsm_graph.Edges.Remove(edge_rm1);
              }
              // Dictionary.Add throws if the same transition appears twice as a key. The stored
              // ints are never read; the ordering below uses the property on each key.
              Dictionary<Transition, int> mitigation_trans = new Dictionary<Transition, int>();
              foreach (Transition transition in t_refs.transitions)
              { mitigation_trans.Add(transition, transition.mitigationSeqRefIndex); }

              // The query is deferred, so each Count() and ElementAt() call below re-runs the
              // sort. OrderBy is stable, so equal indices keep their stored order.
              var mitigation_trans_ = from entry in mitigation_trans.Keys orderby entry.mitigationSeqRefIndex ascending select entry;

              Edge latest_edge = null;
              string latest_label = null;
              // D_seq numbers the drawn edges. Each mitigation transition uses two numbers, so two
              // transitions give [1],[2],[3],[4], and the closing edge then gets [5].
              int D_seq = 1;
              string latest_target = null;
              string oldNodeTarget = null;
              // With no mitigation transitions, the chain end starts at the misused transition's
              // start node, so the state and action edges below leave from there.
              if (t_refs.transitions.Count() == 0)
              { oldNodeTarget = source; }
              // Each step draws two green edges. The first runs from the chain head (source) to
              // the mitigation's start node; the second runs from that start node to the
              // mitigation's end node.
              for (int i = 0; i < mitigation_trans_.Count(); i++)
              {
                Transition transition = mitigation_trans_.ElementAt<Transition>(i);
                // latest_target becomes the ID of the mitigation's start node and oldNodeTarget
                // the ID of its end node, both matched by label.
                foreach (DictionaryEntry de in nodeMap)
                {
                  Node node = (Node)de.Value;
                  if (node.LabelText.Equals(transition.startState))
                  { latest_target = (string)de.Key; }
                  else if (node.LabelText.Equals(transition.endState))
                  { oldNodeTarget = (string)de.Key; }
                }
                if (latest_target == null)
                {
                  // A state not yet in the graph gets a new node with a generated ID and the state
                  // name as its label.
                  latest_target = genNodeID(glee_fsm_graph);
                  glee_fsm_graph.NodeMap.Add(latest_target, new Node(latest_target) { LabelText = transition.startState });
                }
                if (oldNodeTarget == null)
                {
                  oldNodeTarget = genNodeID(glee_fsm_graph);
                  glee_fsm_graph.NodeMap.Add(oldNodeTarget, new Node(oldNodeTarget) { LabelText = transition.endState });
                }

                // Labels the first edge with the misused transition plus its number, e.g.
                // "Login[MITIGATED][1]".
                string edgeLabel0 = transition_.transitionName + "[MITIGATED]" + "[" + D_seq + "]";
                D_seq++;
                Edge edge0 = null;
                edge0 = new Edge(source, edgeLabel0, latest_target);
                edge0.Attr.Color = Microsoft.Msagl.Drawing.Color.Green;
                glee_fsm_graph.Edges.Add(edge0);

                // Labels the second edge with the mitigation transition, its event and the next
                // number, e.g. "Verify(code)[2]".
                string edgeLabel = transition.transitionName  + "(" + transition.associatedEevent + ")" + "[" + D_seq + "]";
                D_seq++;


                Edge edge2 = null;
                edge2 = new Edge(latest_target, edgeLabel, oldNodeTarget);
                edge2.Attr.Color = Microsoft.Msagl.Drawing.Color.Green;
                glee_fsm_graph.Edges.Add(edge2);


                // When another mitigation follows, source moves to this mitigation's end node, so
                // the next pair of edges continues from there.
                if ((mitigation_trans_.Count() > i + 1))
                {
                  Transition transitionNeighbour = mitigation_trans_.ElementAt(i + 1);
                  foreach (DictionaryEntry de in nodeMap)
                  {
                    Node node = (Node)de.Value;
                    if (node.LabelText.Equals(transition.startState))
                    { latest_target = (string)de.Key; }
                    else if (node.LabelText.Equals(transition.endState))
                    { oldNodeTarget = (string)de.Key; }
                    if(node.Equals(transitionNeighbour.startState))
                    { target = (string)de.Key; }
                  }
                  source = oldNodeTarget;
                }
                else 
                {
                  latest_label = transition_.transitionName + "(" + transition_.associatedEevent + ")" + "[" + D_seq + "]";
                }
              }
              // Mitigation states are appended in index order. Each state found in the graph is
              // filled light green and linked from the current chain end, which then moves to it.
              // A state with no node is skipped and leaves the chain end where it was.
              Dictionary<State, int> mitigation_states = new Dictionary<State, int>();
              foreach (State state in t_refs.states)
              { mitigation_states.Add(state, state.mitigationSeqRefIndex); }

              var mitigation_states_ = from entry in mitigation_states.Keys orderby entry.mitigationSeqRefIndex ascending select entry;
              for (int i = 0; i < mitigation_states_.Count(); i++)
              {
                State state = mitigation_states_.ElementAt<State>(i);
                string node_source = null;
                foreach (DictionaryEntry de in nodeMap)
                {
                  Node node = (Node)de.Value;
                  if (node.LabelText.Equals(state.name))
                  {
                    node_source = (string)de.Key;
                    break;
                  }
                }
                Node node_ = null;
                if (node_source != null)
                {
                  node_ = glee_fsm_graph.FindNode(node_source);
                  node_.Attr.FillColor = Microsoft.Msagl.Drawing.Color.LightGreen;
                  // The edge label is "[M:" plus the state name, e.g. "[M:Locked]".
                  Edge edge_ = new Microsoft.Msagl.Drawing.Edge(oldNodeTarget, "[M:" + state.name + "]", node_source);
                  edge_.Attr.Color = Microsoft.Msagl.Drawing.Color.Green;
                  glee_fsm_graph.Edges.Add(edge_);
                  oldNodeTarget = node_source;
                } 
              }
              // Closes the detour from wherever the chain ended back to the original end state. It
              // uses target_, so a changed target cannot redirect it; example label
              // "M:Login(submit)[5]".
              string edgeLabel2 = "M:" + transition_.transitionName + "(" + transition_.associatedEevent + ")" + "[" + D_seq + "]";
              Edge edge2_ = new Microsoft.Msagl.Drawing.Edge(oldNodeTarget, edgeLabel2, target_);
              edge2_.Attr.Color = Microsoft.Msagl.Drawing.Color.Green;
              glee_fsm_graph.Edges.Add(edge2_);

              // Actions are taken in stored order, not sorted. Each one adds an edge to the node
              // of the state it belongs to, continuing from the chain end reached so far.
              for (int i = 0; i < t_refs.actions.Count(); i++)
              {
                Action action = t_refs.actions.ElementAt(i);
                string actionStateName = action.stateName;
                string node_source = null;
                foreach (DictionaryEntry de in nodeMap)
                {
                  Node node = (Node)de.Value;
                  if (node.LabelText.Equals(actionStateName))
                  {
                    node_source = (string)de.Key;
                    break;
                  }
                }
                Node node_ = null;
                if (node_source != null)
                {
                  node_ = glee_fsm_graph.FindNode(node_source);
                  node_.Attr.FillColor = Microsoft.Msagl.Drawing.Color.LightGreen;
                  // Example label for an action in state "Locked": "ACT-[M:Locked]ACT".
                  Edge edge_ = new Microsoft.Msagl.Drawing.Edge(oldNodeTarget, "ACT-[M:" + action.stateName + "]ACT", node_source);
                  edge_.Attr.Color = Microsoft.Msagl.Drawing.Color.Green;
                  glee_fsm_graph.Edges.Add(edge_);
                  oldNodeTarget = node_source;
                } 
              }
            }
          }
        }
      }
      // Second pass: misuse states. The state's own node is the anchor. Without references it is
      // filled orange-red; otherwise the mitigations are threaded in as described below.
      foreach (State state in machine_.states)
      {
        if(state.isMisusePoint)
        {
          // Loads references by state name, machine and cluster.
          MitigationReferences t_refs = MisUseAnObjectsDB.loadStateMitigationReferencesDB(state.name,machineName_,MainWindow.clusterName);
          string state_source = null;
          string target = null;
          string target_ = null;
          // Stops at the first node whose label equals the state name; target_ keeps that ID for
          // the closing edges.
          foreach (DictionaryEntry de in nodeMap)
          {
            Node node = (Node)de.Value;
            if (node.LabelText.Equals(state.name))
            {
              target = (string)de.Key;
              target_ = (string)de.Key;
              break;
            }
          }

          Node stateNode = glee_fsm_graph.FindNode(target);
          // An empty reference set marks the state node itself with an orange-red fill.
          if ((stateNode != null) && (t_refs.isEmpty))
          {
            stateNode.Attr.FillColor = Microsoft.Msagl.Drawing.Color.OrangeRed;
          }
          else if ((stateNode != null) && (!t_refs.isEmpty))
          {
            Dictionary<Transition, int> mitigation_trans = new Dictionary<Transition, int>();
            foreach (Transition transition in t_refs.transitions)
            { mitigation_trans.Add(transition, transition.mitigationSeqRefIndex); }

            var mitigation_trans_ = from entry in mitigation_trans.Keys orderby entry.mitigationSeqRefIndex ascending select entry;

            Edge latest_edge = null;
            string latest_label = null;
            int D_seq = 1;
            string latest_target = null;
            string oldNodeTarget = null;
            // The layout depends on whether anything enters the node. With no incoming or self
            // edges there is no edge to split, so a separate chain is drawn that ends at the
            // state.
            IEnumerable<Edge> edges_to_ = stateNode.InEdges as IEnumerable<Edge>;
            IEnumerable<Edge> edges_self = stateNode.SelfEdges as IEnumerable<Edge>;

            if ((edges_to_.Count() == 0) && (edges_self.Count() == 0))
            {
              // Chains the mitigation transitions. From the second one on, a "T[MIT-LINK]" edge
              // joins the previous end node to the next start node, and then a "[MITIGATED]" edge
              // runs from start to end.
              for (int i = 0; i < mitigation_trans_.Count(); i++)
              {
                Transition transition = mitigation_trans_.ElementAt<Transition>(i);
                foreach (DictionaryEntry de in nodeMap)
                {
                  Node node = (Node)de.Value;
                  if (node.LabelText.Equals(transition.startState))
                  { state_source = (string)de.Key; }
                  else if (node.LabelText.Equals(transition.endState))
                  { latest_target = (string)de.Key; }
                }
                // Missing start or end states get new nodes, as in the transition pass.
                if (state_source == null)
                {
                  state_source = genNodeID(glee_fsm_graph);
                  glee_fsm_graph.NodeMap.Add(state_source, new Node(state_source) { LabelText = transition.startState });
                }
                if (latest_target == null)
                {
                  latest_target = genNodeID(glee_fsm_graph);
                  glee_fsm_graph.NodeMap.Add(latest_target, new Node(latest_target) { LabelText = transition.endState });
                }
                if (oldNodeTarget != null)
                {
                  string edgeLabelO = "T[MIT-LINK]";
                  Edge edgeO = null;
                  edgeO = new Edge(oldNodeTarget, edgeLabelO, state_source);
                  edgeO.Attr.Color = Microsoft.Msagl.Drawing.Color.Green;
                  glee_fsm_graph.Edges.Add(edgeO);
                }

                string edgeLabel0 = transition.transitionName + "[MITIGATED]" + "[" + D_seq + "]";
                D_seq++;
                Edge edge0 = null;
                edge0 = new Edge(state_source, edgeLabel0, latest_target);
                edge0.Attr.Color = Microsoft.Msagl.Drawing.Color.Green;
                glee_fsm_graph.Edges.Add(edge0);
                // The end node of this mitigation becomes the point the next link leaves from.
                oldNodeTarget = latest_target;
              }

              // When the only mitigations are transitions, a "T[MIT-LINK-F]" edge returns from the
              // last end node to the misuse state.
              if((t_refs.states.Count()==0)&&(t_refs.actions.Count()==0))          
              {
                string edgeLabel = "T[MIT-LINK-F]";
                D_seq++;
                Edge edge_ = null;
                edge_ = new Microsoft.Msagl.Drawing.Edge(oldNodeTarget, edgeLabel, target_);
                edge_.Attr.Color = Microsoft.Msagl.Drawing.Color.Green;
                glee_fsm_graph.Edges.Add(edge_);
              }
              Dictionary<State, int> mitigation_states = new Dictionary<State, int>();
              foreach (State state_ in t_refs.states)
              { mitigation_states.Add(state_, state_.mitigationSeqRefIndex); }

              var mitigation_states_ = from entry in mitigation_states.Keys orderby entry.mitigationSeqRefIndex ascending select entry;
              // Each state found is filled light green. When a chain end exists, the state is
              // linked from it; either way the state becomes the new chain end.
              for (int i = 0; i < mitigation_states_.Count(); i++)
              {
                State _state = mitigation_states_.ElementAt<State>(i);
                string node_source = null;
                foreach (DictionaryEntry de in nodeMap)
                {
                  Node node = (Node)de.Value;
                  if (node.LabelText.Equals(_state.name))
                  {
                    node_source = (string)de.Key;
                    break;
                  }
                }
                Node node_ = null;
                if (node_source != null)
                {
                  node_ = glee_fsm_graph.FindNode(node_source);
                  node_.Attr.FillColor = Microsoft.Msagl.Drawing.Color.LightGreen;
                  Edge edge_ = null;
                  if ((t_refs.states.Count() > 0) && (latest_target!=null))
                  {
                     edge_ = new Microsoft.Msagl.Drawing.Edge(latest_target, "[M:" + _state.name + "]", node_source);
                     edge_.Attr.Color = Microsoft.Msagl.Drawing.Color.Green;
                     glee_fsm_graph.Edges.Add(edge_);
                  }
                  else if (latest_target != null)
                  {
                    edge_ = new Microsoft.Msagl.Drawing.Edge(node_source, "[M:" + _state.name + "]", target_);
                    edge_.Attr.Color = Microsoft.Msagl.Drawing.Color.Green;
                    glee_fsm_graph.Edges.Add(edge_);
                  }
                   latest_target = node_source;
                }
              }
              // With states but no actions, the chain is closed with "M:[T-S]" back to the misuse
              // state. When actions exist, the closing edge comes after them instead.
              if ((t_refs.states.Count() > 0) && (t_refs.actions.Count() == 0))
              {
                string edgeLabel2 = "M:[T-S]";
                Edge edge2 = new Microsoft.Msagl.Drawing.Edge(latest_target, edgeLabel2, target_);
                edge2.Attr.Color = Microsoft.Msagl.Drawing.Color.Green;
                glee_fsm_graph.Edges.Add(edge2);
              }

              // Actions add further nodes after the chain end, in stored order, and each one moves
              // latest_target forward.
              for (int i = 0; i < t_refs.actions.Count(); i++)
              {
                Action action = t_refs.actions.ElementAt(i);
                string actionStateName = action.stateName;
                string node_source = null;
                foreach (DictionaryEntry de in nodeMap)
                {
                  Node node = (Node)de.Value;
                  if (node.LabelText.Equals(actionStateName))
                  {
                    node_source = (string)de.Key;
                    break;
                  }
                }
                Node node_ = null;
                if (node_source != null)
                {
                  node_ = glee_fsm_graph.FindNode(node_source);
                  node_.Attr.FillColor = Microsoft.Msagl.Drawing.Color.LightGreen;
                  Edge edge_ = new Microsoft.Msagl.Drawing.Edge(latest_target, "ACT-[M:" + action.stateName + "]ACT", node_source);
                  edge_.Attr.Color = Microsoft.Msagl.Drawing.Color.Green;
                  glee_fsm_graph.Edges.Add(edge_);
                  latest_target = node_source;
                }
              }
              // A closing edge after the actions is drawn only when mitigation states exist as
              // well.
              if ((t_refs.states.Count() > 0)&&(t_refs.actions.Count()>0))
              {
                string edgeLabel2 = "ACT-M:[T-S]ACT";
                Edge edge2 = new Microsoft.Msagl.Drawing.Edge(latest_target, edgeLabel2, target_);
                edge2.Attr.Color = Microsoft.Msagl.Drawing.Color.Green;
                glee_fsm_graph.Edges.Add(edge2);
              }
            }
            else
            {
              // Each incoming edge is removed and replaced by a detour from its source through the
              // mitigations. D_seq is not reset here, so numbering continues across incoming edges
              // instead of restarting at 1.
              foreach (Edge edge_ in edges_to_)
              {
                Dictionary<State, int> mitigation_states = new Dictionary<State, int>();
                foreach (State _state in t_refs.states)
                { mitigation_states.Add(_state, _state.mitigationSeqRefIndex); }
                glee_fsm_graph.Edges.Remove(edge_);

                // The endpoints and label are read from the removed edge object itself.
                string source_ = edge_.SourceNode.Id;
                string target__ = edge_.TargetNode.Id;
                string edge_label = edge_.LabelText;

                var mitigation_states_ = from entry in mitigation_states.Keys orderby entry.mitigationSeqRefIndex ascending select entry;

                latest_edge = null;
                // oldNodeTarget is cleared for each edge, so the first link of every detour leaves
                // from that edge's source_.
                oldNodeTarget = null;

                for (int i = 0; i < mitigation_trans_.Count(); i++)
                {
                  Transition transition = mitigation_trans_.ElementAt<Transition>(i);
                  foreach (DictionaryEntry de in nodeMap)
                  {
                    Node node = (Node)de.Value;
                    if (node.LabelText.Equals(transition.startState))
                    { state_source = (string)de.Key; }
                    else if (node.LabelText.Equals(transition.endState))
                    { latest_target = (string)de.Key; }
                  }
                  if (state_source == null)
                  {
                    state_source = genNodeID(glee_fsm_graph);
                    glee_fsm_graph.NodeMap.Add(state_source, new Node(state_source) { LabelText = transition.startState });
                  }
                  if (latest_target == null)
                  {
                    latest_target = genNodeID(glee_fsm_graph);
                    glee_fsm_graph.NodeMap.Add(latest_target, new Node(latest_target) { LabelText = transition.endState });
                  }
                  // The first mitigation transition is linked from the removed edge's source;
                  // later ones are linked from the previous transition's end node.
                  if (oldNodeTarget != null)
                  {
                    string edgeLabelO = "T[MIT-LINK]";
                    Edge edgeO = null;
                    edgeO = new Edge(oldNodeTarget, edgeLabelO, state_source);
                    edgeO.Attr.Color = Microsoft.Msagl.Drawing.Color.Green;
                    glee_fsm_graph.Edges.Add(edgeO);
                  }
                  else
                  {
                    string edgeLabelO = "T[MIT-LINK]";
                    Edge edgeO = null;
                    edgeO = new Edge(source_, edgeLabelO, state_source);
                    edgeO.Attr.Color = Microsoft.Msagl.Drawing.Color.Green;
                    glee_fsm_graph.Edges.Add(edgeO);
                  }

                  // One number per transition in this branch, e.g. "Verify[MITIGATED][1]" and then
                  // "Reset[MITIGATED][2]".
                  string edgeLabel0 = transition.transitionName + "[MITIGATED]" + "[" + D_seq + "]";
                  D_seq++;
                  Edge edge0 = null;
                  edge0 = new Edge(state_source, edgeLabel0, latest_target);
                  edge0.Attr.Color = Microsoft.Msagl.Drawing.Color.Green;
                  glee_fsm_graph.Edges.Add(edge0);
                  oldNodeTarget = latest_target;
                }

                // With transitions only, the detour closes to the node the removed edge pointed at
                // and reuses its label, so "Go(ev)" becomes "M:Go(ev)]".
                if ((t_refs.states.Count() == 0) && (t_refs.actions.Count() == 0))
                {
                  string edgeLabel = "M:" + edge_label +"]";
                  D_seq++;
                  Edge edge_1 = null;
                  edge_1 = new Microsoft.Msagl.Drawing.Edge(oldNodeTarget, edgeLabel, target__);
                  edge_1.Attr.Color = Microsoft.Msagl.Drawing.Color.Green;
                  glee_fsm_graph.Edges.Add(edge_1);
                }
                for (int i = 0; i < mitigation_states_.Count(); i++)
                {
                  State _state = mitigation_states_.ElementAt<State>(i);
                  string node_source = null;
                  foreach (DictionaryEntry de in nodeMap)
                  {
                    Node node = (Node)de.Value;
                    if (node.LabelText.Equals(_state.name))
                    {
                      node_source = (string)de.Key;
                      break;
                    }
                  }
                  Node node_ = null;
                  if (node_source != null)
                  {
                    // A found state is filled green and linked from the chain end if there is one;
                    // otherwise an edge runs from it to the misuse state.
                    node_ = glee_fsm_graph.FindNode(node_source);
                    node_.Attr.FillColor = Microsoft.Msagl.Drawing.Color.LightGreen;
                    Edge stateEdge = null;
                    if ((t_refs.states.Count() > 0) && (latest_target != null))
                    {
                      stateEdge = new Microsoft.Msagl.Drawing.Edge(latest_target, "[M:" + _state.name + "]", node_source);
                      stateEdge.Attr.Color = Microsoft.Msagl.Drawing.Color.Green;
                      glee_fsm_graph.Edges.Add(stateEdge);
                    }
                    else
                    {
                      stateEdge = new Microsoft.Msagl.Drawing.Edge(node_source, "[M:" + _state.name + "]", target_);
                      stateEdge.Attr.Color = Microsoft.Msagl.Drawing.Color.Green;
                      glee_fsm_graph.Edges.Add(stateEdge);
                    }
                    latest_target = node_source;
                  }
                }

                // Closing depends on which kinds of mitigation exist. States with transitions
                // close from the last state node to the misuse state. States alone get one edge
                // from the removed edge's source to the last state node.
                if ((t_refs.states.Count() > 0) && (t_refs.transitions.Count() > 0) && (t_refs.actions.Count() == 0))
                {
                  string edgeLabel = "M:" + edge_label + "]";
                  Edge edge = new Microsoft.Msagl.Drawing.Edge(latest_target, edgeLabel, target_);
                  edge.Attr.Color = Microsoft.Msagl.Drawing.Color.Green;
                  glee_fsm_graph.Edges.Add(edge);
                }
                else if ((t_refs.states.Count() > 0) && (t_refs.transitions.Count() == 0) && (t_refs.actions.Count() == 0))
                {
                  string edgeLabel = "M:" + edge_label + "]";
                  Edge edge = new Microsoft.Msagl.Drawing.Edge(source_, edgeLabel, latest_target);
                  edge.Attr.Color = Microsoft.Msagl.Drawing.Color.Green;
                  glee_fsm_graph.Edges.Add(edge);
                } 

                // Actions continue the chain from latest_target in stored order.
                for (int i = 0; i < t_refs.actions.Count(); i++)
                {
                  Action action = t_refs.actions.ElementAt(i);
                  string actionStateName = action.stateName;
                  string node_source = null;
                  foreach (DictionaryEntry de in nodeMap)
                  {
                    Node node = (Node)de.Value;
                    if (node.LabelText.Equals(actionStateName))
                    {
                      node_source = (string)de.Key;
                      break;
                    }
                  }
                  Node node_ = null;
                  if (node_source != null)
                  {
                    node_ = glee_fsm_graph.FindNode(node_source);
                    node_.Attr.FillColor = Microsoft.Msagl.Drawing.Color.LightGreen;
                    Edge actionEdge = new Microsoft.Msagl.Drawing.Edge(latest_target, "ACT-[M:" + action.stateName + "]ACT", node_source);
                    actionEdge.Attr.Color = Microsoft.Msagl.Drawing.Color.Green;
                    glee_fsm_graph.Edges.Add(actionEdge);
                    latest_target = node_source;
                  }
                }
                // Only with states, transitions and actions all present is the detour closed after
                // the actions; other mixes that include actions get no closing edge here.
                if ((t_refs.states.Count() > 0) && (t_refs.actions.Count() > 0) && (t_refs.transitions.Count() > 0))
                {
                  string edgeLabel2 = "ACT-M:[T-S]ACT";
                  Edge edge2 = new Microsoft.Msagl.Drawing.Edge(latest_target, edgeLabel2, target_);
                  edge2.Attr.Color = Microsoft.Msagl.Drawing.Color.Green;
                  glee_fsm_graph.Edges.Add(edge2);
                }
              }
            }
          }
        }
      }
      // Third pass: misuse actions inside each state. It follows the state pass, anchored on the
      // owning state's node, with labels tagged ACT.
      foreach (State state in machine_.states)
      {
          foreach (Action action in state.actions)
          {
            if (action.isMisusePoint)
            {
              // Loads references by action name together with the owning state's name, machine and
              // cluster.
              MitigationReferences t_refs = MisUseAnObjectsDB.loadStateActionMitigationReferencesDB(action.name, state.name,machineName_,MainWindow.clusterName);
              string state_source = null;
              string target = null;
              string target_ = null;
              foreach (DictionaryEntry de in nodeMap)
              {
                Node node = (Node)de.Value;
                if (node.LabelText.Equals(state.name))
                {
                  target = (string)de.Key;
                  target_ = (string)de.Key;
                  break;
                }
              }

              // target holds the owning state's node ID, found by label.
              Node actionNode = glee_fsm_graph.FindNode(target);
              if ((actionNode != null) && (t_refs.isEmpty))
              {
                // Here only the node's outline turns orange-red; the state pass changes the fill.
                actionNode.Attr.Color = Microsoft.Msagl.Drawing.Color.OrangeRed;
              }
              else if ((actionNode != null) && (!t_refs.isEmpty))
              {
                Dictionary<Transition, int> mitigation_trans = new Dictionary<Transition, int>();
                foreach (Transition transition in t_refs.transitions)
                { mitigation_trans.Add(transition, transition.mitigationSeqRefIndex); }

                var mitigation_trans_ = from entry in mitigation_trans.Keys orderby entry.mitigationSeqRefIndex ascending select entry;

                Edge latest_edge = null;
                string latest_label = null;
                int D_seq = 1;
                string latest_target = null;
                string oldNodeTarget = null;
                IEnumerable<Edge> edges_to_ = actionNode.InEdges as IEnumerable<Edge>;
                IEnumerable<Edge> edges_self = actionNode.SelfEdges as IEnumerable<Edge>;

                // A free-standing chain is drawn when the owning state has no incoming or self
                // edges.
                if ((edges_to_.Count() == 0) && (edges_self.Count() == 0))
                {
                  for (int i = 0; i < mitigation_trans_.Count(); i++)
                  {
                    Transition transition = mitigation_trans_.ElementAt<Transition>(i);
                    foreach (DictionaryEntry de in nodeMap)
                    {
                      Node node = (Node)de.Value;
                      if (node.LabelText.Equals(transition.startState))
                      { state_source = (string)de.Key; }
                      else if (node.LabelText.Equals(transition.endState))
                      { latest_target = (string)de.Key; }
                    }
                    if (state_source == null)
                    {
                      state_source = genNodeID(glee_fsm_graph);
                      glee_fsm_graph.NodeMap.Add(state_source, new Node(state_source) { LabelText = transition.startState });
                    }
                    if (latest_target == null)
                    {
                      latest_target = genNodeID(glee_fsm_graph);
                      glee_fsm_graph.NodeMap.Add(latest_target, new Node(latest_target) { LabelText = transition.endState });
                    }
                    // From the second transition on, a "T[ACT-MIT-LINK]" edge joins the previous
                    // end node to the next start node.
                    if (oldNodeTarget != null)
                    {
                      string edgeLabelO = "T[ACT-MIT-LINK]";
                      Edge edgeO = null;
                      edgeO = new Edge(oldNodeTarget, edgeLabelO, state_source);
                      edgeO.Attr.Color = Microsoft.Msagl.Drawing.Color.Green;
                      glee_fsm_graph.Edges.Add(edgeO);
                    }

                    // Example label: "Reset[ACT-MITIGATED][1]".
                    string edgeLabel0 = transition.transitionName + "[ACT-MITIGATED]" + "[" + D_seq + "]";
                    D_seq++;
                    Edge edge0 = null;
                    edge0 = new Edge(state_source, edgeLabel0, latest_target);
                    edge0.Attr.Color = Microsoft.Msagl.Drawing.Color.Green;
                    glee_fsm_graph.Edges.Add(edge0);
                    oldNodeTarget = latest_target;
                  }

                  // With transitions only, "T[ACT-MIT-LINK-F]" leads back to the owning state.
                  if ((t_refs.states.Count() == 0) && (t_refs.actions.Count() == 0))
                  {
                    string edgeLabel = "T[ACT-MIT-LINK-F]";
                    D_seq++;
                    Edge edge_ = null;
                    edge_ = new Microsoft.Msagl.Drawing.Edge(oldNodeTarget, edgeLabel, target_);
                    edge_.Attr.Color = Microsoft.Msagl.Drawing.Color.Green;
                    glee_fsm_graph.Edges.Add(edge_);
                  }
                  Dictionary<State, int> mitigation_states = new Dictionary<State, int>();
                  foreach (State state_ in t_refs.states)
                  { mitigation_states.Add(state_, state_.mitigationSeqRefIndex); }

                  var mitigation_states_ = from entry in mitigation_states.Keys orderby entry.mitigationSeqRefIndex ascending select entry;
                  // Mitigation states are visited in index order, filled green, and chained from
                  // latest_target when it is set.
                  for (int i = 0; i < mitigation_states_.Count(); i++)
                  {
                    State _state = mitigation_states_.ElementAt<State>(i);
                    string node_source = null;
                    foreach (DictionaryEntry de in nodeMap)
                    {
                      Node node = (Node)de.Value;
                      if (node.LabelText.Equals(_state.name))
                      {
                        node_source = (string)de.Key;
                        break;
                      }
                    }
                    Node node_ = null;
                    if (node_source != null)
                    {
                      node_ = glee_fsm_graph.FindNode(node_source);
                      node_.Attr.FillColor = Microsoft.Msagl.Drawing.Color.LightGreen;
                      Edge edge_ = null;
                      if ((t_refs.states.Count() > 0) && (latest_target != null))
                      {
                        edge_ = new Microsoft.Msagl.Drawing.Edge(latest_target, "[ACT-M:" + _state.name + "]", node_source);
                        edge_.Attr.Color = Microsoft.Msagl.Drawing.Color.Green;
                        glee_fsm_graph.Edges.Add(edge_);
                      }
                      else if (latest_target != null)
                      {
                        edge_ = new Microsoft.Msagl.Drawing.Edge(node_source, "[ACT-M:" + _state.name + "]", target_);
                        edge_.Attr.Color = Microsoft.Msagl.Drawing.Color.Green;
                        glee_fsm_graph.Edges.Add(edge_);
                      }
                      latest_target = node_source;
                    }
                  }
                  // With states but no actions, the chain closes with "ACT-M:[T-S]" to the owning
                  // state.
                  if ((t_refs.states.Count() > 0) && (t_refs.actions.Count() == 0))
                  {
                    string edgeLabel2 = "ACT-M:[T-S]";
                    Edge edge2 = new Microsoft.Msagl.Drawing.Edge(latest_target, edgeLabel2, target_);
                    edge2.Attr.Color = Microsoft.Msagl.Drawing.Color.Green;
                    glee_fsm_graph.Edges.Add(edge2);
                  }

                  // Action mitigations are appended in stored order after the chain end.
                  for (int i = 0; i < t_refs.actions.Count(); i++)
                  {
                    Action action_ = t_refs.actions.ElementAt(i);
                    string actionStateName = action_.stateName;
                    string node_source = null;
                    foreach (DictionaryEntry de in nodeMap)
                    {
                      Node node = (Node)de.Value;
                      if (node.LabelText.Equals(actionStateName))
                      {
                        node_source = (string)de.Key;
                        break;
                      }
                    }
                    Node node_ = null;
                    if (node_source != null)
                    {
                      node_ = glee_fsm_graph.FindNode(node_source);
                      node_.Attr.FillColor = Microsoft.Msagl.Drawing.Color.LightGreen;
                      Edge edge_ = new Microsoft.Msagl.Drawing.Edge(latest_target, "ACT-[M:" + action_.stateName + "]ACT", node_source);
                      edge_.Attr.Color = Microsoft.Msagl.Drawing.Color.Green;
                      glee_fsm_graph.Edges.Add(edge_);
                      latest_target = node_source;
                    }
                  }
                  // After the actions, the closing edge is drawn only if mitigation states exist
                  // too.
                  if ((t_refs.states.Count() > 0) && (t_refs.actions.Count() > 0))
                  {
                    string edgeLabel2 = "ACT-M:[T-S]ACT";
                    Edge edge2 = new Microsoft.Msagl.Drawing.Edge(latest_target, edgeLabel2, target_);
                    edge2.Attr.Color = Microsoft.Msagl.Drawing.Color.Green;
                    glee_fsm_graph.Edges.Add(edge2);
                  }
                }
                else
                {
                  // For each incoming edge of the owning state, the edge is removed and the
                  // mitigations are routed from its source.
                  foreach (Edge edge_ in edges_to_)
                  {
                    Dictionary<State, int> mitigation_states = new Dictionary<State, int>();
                    foreach (State _state in t_refs.states)
                    { mitigation_states.Add(_state, _state.mitigationSeqRefIndex); }
                    // Removal comes first; the edge's endpoints are still read from the removed
                    // object afterwards.
                    glee_fsm_graph.Edges.Remove(edge_);

                    string source_ = edge_.SourceNode.Id;
                    string target__ = edge_.TargetNode.Id;

                    var mitigation_states_ = from entry in mitigation_states.Keys orderby entry.mitigationSeqRefIndex ascending select entry;

                    latest_edge = null;
                    oldNodeTarget = null;

                    for (int i = 0; i < mitigation_trans_.Count(); i++)
                    {
                      Transition transition = mitigation_trans_.ElementAt<Transition>(i);
                      foreach (DictionaryEntry de in nodeMap)
                      {
                        Node node = (Node)de.Value;
                        if (node.LabelText.Equals(transition.startState))
                        { state_source = (string)de.Key; }
                        else if (node.LabelText.Equals(transition.endState))
                        { latest_target = (string)de.Key; }
                      }
                      if (state_source == null)
                      {
                        state_source = genNodeID(glee_fsm_graph);
                        glee_fsm_graph.NodeMap.Add(state_source, new Node(state_source) { LabelText = transition.startState });
                      }
                      if (latest_target == null)
                      {
                        latest_target = genNodeID(glee_fsm_graph);
                        glee_fsm_graph.NodeMap.Add(latest_target, new Node(latest_target) { LabelText = transition.endState });
                      }
                      // The first link leaves from the removed edge's source; later links leave
                      // from the previous transition's end node.
                      if (oldNodeTarget != null)
                      {
                        string edgeLabelO = "ACT-T[MIT-LINK]";
                        Edge edgeO = null;
                        edgeO = new Edge(oldNodeTarget, edgeLabelO, state_source);
                        edgeO.Attr.Color = Microsoft.Msagl.Drawing.Color.Green;
                        glee_fsm_graph.Edges.Add(edgeO);
                      }
                      else
                      {
                        string edgeLabelO = "ACT-T[MIT-LINK]";
                        Edge edgeO = null;
                        edgeO = new Edge(source_, edgeLabelO, state_source);
                        edgeO.Attr.Color = Microsoft.Msagl.Drawing.Color.Green;
                        glee_fsm_graph.Edges.Add(edgeO);
                      }

                      // The tag has no separator here, so transition "Reset" with D_seq 1 gives
                      // "ResetACT-[MITIGATED][1]".
                      string edgeLabel0 = transition.transitionName + "ACT-[MITIGATED]" + "[" + D_seq + "]";
                      D_seq++;
                      Edge edge0 = null;
                      edge0 = new Edge(state_source, edgeLabel0, latest_target);
                      edge0.Attr.Color = Microsoft.Msagl.Drawing.Color.Green;
                      glee_fsm_graph.Edges.Add(edge0);
                      oldNodeTarget = latest_target;
                    }

                    // With transitions only, the detour closes to target__, the removed edge's
                    // target.
                    if ((t_refs.states.Count() == 0) && (t_refs.actions.Count() == 0))
                    {
                      string edgeLabel = "ACT-T[MIT-LINK-F]";
                      D_seq++;
                      Edge edge_1 = null;
                      edge_1 = new Microsoft.Msagl.Drawing.Edge(oldNodeTarget, edgeLabel, target__);
                      edge_1.Attr.Color = Microsoft.Msagl.Drawing.Color.Green;
                      glee_fsm_graph.Edges.Add(edge_1);
                    }
                    for (int i = 0; i < mitigation_states_.Count(); i++)
                    {
                      State _state = mitigation_states_.ElementAt<State>(i);
                      string node_source = null;
                      foreach (DictionaryEntry de in nodeMap)
                      {
                        Node node = (Node)de.Value;
                        if (node.LabelText.Equals(_state.name))
                        {
                          node_source = (string)de.Key;
                          break;
                        }
                      }
                      Node node_ = null;
                      if (node_source != null)
                      {
                        node_ = glee_fsm_graph.FindNode(node_source);
                        node_.Attr.FillColor = Microsoft.Msagl.Drawing.Color.LightGreen;
                        // In this branch every state edge leaves from latest_target; there is no
                        // fallback edge towards the owning state.
                        Edge stateEdge = new Microsoft.Msagl.Drawing.Edge(latest_target, "ACT-[M:" + _state.name + "]", node_source);

                        stateEdge.Attr.Color = Microsoft.Msagl.Drawing.Color.Green;
                        glee_fsm_graph.Edges.Add(stateEdge);
                        latest_target = node_source;
                      }
                    }

                    // With states but no actions, the detour closes to the owning state.
                    if ((t_refs.states.Count() > 0) && (t_refs.actions.Count() == 0))
                    {
                      string edgeLabel2 = "ACT-M:[T-S]";
                      Edge edge2 = new Microsoft.Msagl.Drawing.Edge(latest_target, edgeLabel2, target_);
                      edge2.Attr.Color = Microsoft.Msagl.Drawing.Color.Green;
                      glee_fsm_graph.Edges.Add(edge2);
                    }


                    // Action mitigations continue the chain in stored order.
                    for (int i = 0; i < t_refs.actions.Count(); i++)
                    {
                      Action action_ = t_refs.actions.ElementAt(i);
                      string actionStateName = action_.stateName;
                      string node_source = null;
                      foreach (DictionaryEntry de in nodeMap)
                      {
                        Node node = (Node)de.Value;
                        if (node.LabelText.Equals(actionStateName))
                        {
                          node_source = (string)de.Key;
                          break;
                        }
                      }
                      Node node_ = null;
                      if (node_source != null)
                      {
                        node_ = glee_fsm_graph.FindNode(node_source);
                        node_.Attr.FillColor = Microsoft.Msagl.Drawing.Color.LightGreen;
                        Edge actionEdge = new Microsoft.Msagl.Drawing.Edge(latest_target, "ACT-[M:" + action_.stateName + "]ACT", node_source);
                        actionEdge.Attr.Color = Microsoft.Msagl.Drawing.Color.Green;
                        glee_fsm_graph.Edges.Add(actionEdge);
                        latest_target = node_source;
                      }
                    }
                    // With states and actions, the closing edge follows the last action node.
                    if ((t_refs.states.Count() > 0) && (t_refs.actions.Count() > 0))
                    {
                      string edgeLabel2 = "ACT-M:[T-S]ACT";
                      Edge edge2 = new Microsoft.Msagl.Drawing.Edge(latest_target, edgeLabel2, target_);
                      edge2.Attr.Color = Microsoft.Msagl.Drawing.Color.Green;
                      glee_fsm_graph.Edges.Add(edge2);
                    }
                  }
                }
              }
            }
          }
      }

      //Cleaning
      string stateId = "";
      // The machine's start state, matched by label, gets a border width of 5 so it stands out.
      if (startState != null)
      {
        foreach (DictionaryEntry de in nodeMap)
        {
          Node node = (Node)de.Value;
          if (node.LabelText.Equals(startState))
          {
            stateId = (string)de.Key;
            break;
          }
        }
        Node stateNode = glee_fsm_graph.FindNode(stateId);
        if (stateNode != null)
        {
          stateNode.Attr.LineWidth = 5;
        }
      }

      // Cleanup removes nodes that have no in, out or self edges, unless a mitigation reference
      // still names their state. markedDone makes each node ID be examined only once across all
      // passes.
      List<string> markedDone = new List<string>();
      // An enumeration stops right after it meets an isolated node (the break below), so at most
      // one isolated node is handled per pass. The outer loop restarts the enumeration, re-reading
      // NodeMap.Count each time, to reach the rest.
      for (int i = 0; i <= glee_fsm_graph.NodeMap.Count + 1; i++)
      {
          foreach (DictionaryEntry de in nodeMap)
          {
            Node node = (Node)de.Value;
            bool done = false;
            foreach (string s in markedDone)
            { if (s.Equals(node.Id) == true) { done = true; } }
            if (done == false)
            {
              markedDone.Add(node.Id);
              // A node with no edges at all is a candidate for removal.
              if ((node.InEdges.Count() == 0) && (node.OutEdges.Count() == 0) && (node.SelfEdges.Count() == 0))
              {
                bool delNode = true;
                bool searchEND = true;
                // The node's label is looked up as a state of the machine; if that state has its
                // own mitigation references, the node stays.
                State state = machine_.getState(node.LabelText);
                MitigationReferences t_refs = MisUseAnObjectsDB.loadStateMitigationReferencesDB(state.name,machineName_,MainWindow.clusterName);
                if (!t_refs.isEmpty)
                { delNode = false; }
                else
                {
                  // Runs only once, since the body ends with break. The inner breaks leave only
                  // the innermost loop, and later matches just set the same flags again.
                  while (searchEND)
                  {
                    foreach (Transition transition_ in machine_.transitions)
                    {
                      if (transition_.isMisusePoint)
                      {
                        // Keeps the node if any misuse transition lists its state among its
                        // mitigation states.
                        MitigationReferences t_refs_ = MisUseAnObjectsDB.loadTransitionMitigationReferencesDB(transition_.transitionName,machineName_,MainWindow.clusterName);
                        foreach (State state_ in t_refs_.states)
                        {
                          if (state_.name.Equals(node.LabelText))
                          {
                            delNode = false;
                            searchEND = false;
                            break;
                          }
                        }
                      }
                    }
                    // Keeps the node if any misuse state, or any misuse action of a state not
                    // flagged as a misuse point, lists it among its mitigation states.
                    foreach (State state_ in machine_.states)
                    {
                      if (state_.isMisusePoint)
                      {
                        MitigationReferences t_refs__ = MisUseAnObjectsDB.loadStateMitigationReferencesDB(state_.name,machineName_,MainWindow.clusterName);
                        foreach (State state__ in t_refs__.states)
                        {
                          if (state__.name.Equals(node.LabelText))
                          {
                            delNode = false;
                            searchEND = false;
                            break;
                          }
                        }
                      }
                      else
                      {
                        foreach (Action action in state_.actions)
                        {
                          if (action.isMisusePoint)
                          {
                            MitigationReferences t_refs_ = MisUseAnObjectsDB.loadStateActionMitigationReferencesDB(action.name, state_.name,machineName_,MainWindow.clusterName);
                            foreach (State state_ref in t_refs_.states)
                            {
                              if (state_ref.name.Equals(node.LabelText))
                              {
                                delNode = false;
                                searchEND = false;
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

                // Removal is by node ID from the graph's map; the break that follows ends this
                // enumeration so the next pass starts afresh.
                if (delNode == true) { glee_fsm_graph.NodeMap.Remove(node.Id); }
                break;
              }
            }
          }
      }
      // Only now is the finished graph handed to the viewer, which gets a white background, fills
      // its host, and is placed as fsm_wfh's child.
      viewer.Graph = glee_fsm_graph;
      viewer.BackColor = System.Drawing.Color.White; 
      viewer.Dock = DockStyle.Fill;
      fsm_wfh.Child = viewer;
    }
  }
}
