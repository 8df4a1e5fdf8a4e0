/*
 * Builds a drawable MSAGL graph of a stored state machine for the current cluster and lets the
 * user open it in a larger dialog. CreateFSMGraph reloads the machine and its start and end state
 * names into the window's fields, then turns each state into a node and each transition into a
 * labelled edge. The expand handler only works from the separate glee_fsm_graph field, not from a
 * fresh CreateFSMGraph call.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Shapes;
using PMisuseAn.behaviour.model;
using PMisuseAn.io;
using Microsoft.Msagl.Drawing;
using System.Windows.Forms.Integration;
using Microsoft.Msagl.GraphViewerGdi;
namespace PMisuseAn
{
    /// <summary>
    /// Interaction logic for AddStateMachineWindow.xaml
    /// </summary>
    public partial class AddStateMachineWindow : Window
    {
        #region methods

        /// <summary>
        /// The machine, start state and end state fields are overwritten on every call, so other
        /// code reading them afterwards sees the reloaded values.
        /// </summary>
        private Graph CreateFSMGraph()
        {
            this.machine_ = MisUseAnObjectsDB.loadStateMachineDB(this.machineName_, MainWindow.clusterName);

            startState = MisUseAnObjectsDB.getStartState(machineName_, MainWindow.clusterName);
            endState = MisUseAnObjectsDB.getEndState(machineName_, MainWindow.clusterName);
            
            Graph graph = new Graph();

            Node glee_n;
            foreach (State s in machine_.states)
            {
                glee_n = new Node(s.name);
                // Start styling is checked first, so a state named as both start and end is drawn
                // as a start state. When either name is null, only the other one is matched, and
                // unmatched states get a plain circle.
                if(startState != null)
                    if (s.name.Equals(startState))
                    {
                        glee_n.Attr.Shape = Microsoft.Msagl.Drawing.Shape.DoubleCircle;
                        glee_n.Attr.AddStyle(Microsoft.Msagl.Drawing.Style.Rounded);
                       
                    }
                    else
                        if (endState != null)
                            if (s.name.Equals(endState))
                            {
                                glee_n.Attr.Shape = Microsoft.Msagl.Drawing.Shape.Circle;
                                glee_n.Attr.AddStyle(Microsoft.Msagl.Drawing.Style.Bold);
                                glee_n.Attr.AddStyle(Microsoft.Msagl.Drawing.Style.Dashed);
                            }
                            else
                            {
                                glee_n.Attr.Shape = Microsoft.Msagl.Drawing.Shape.Circle;
                            }
                            else
                            {
                                glee_n.Attr.Shape = Microsoft.Msagl.Drawing.Shape.Circle;
                            }
                else
                    if (endState != null)
                        if (s.name.Equals(endState))
                        {
                            glee_n.Attr.Shape = Microsoft.Msagl.Drawing.Shape.Circle;
                            glee_n.Attr.AddStyle(Microsoft.Msagl.Drawing.Style.Bold);
                            glee_n.Attr.AddStyle(Microsoft.Msagl.Drawing.Style.Dashed);
                        }
                        else
                        {
                            glee_n.Attr.Shape = Microsoft.Msagl.Drawing.Shape.Circle;
                        }
                    else
                    {
                        glee_n.Attr.Shape = Microsoft.Msagl.Drawing.Shape.Circle;
                    }

                // Node ids are the state names, and the edges below refer to states by those same
                // strings.
                graph.AddNode(glee_n);
            }

            string label;
            foreach (Transition t in machine_.transitions)
            {
                // For example, a transition named "t1" on event "e1" gets the label "t1(e1)".
                label = t.transitionName + "(" + t.associatedEevent + ")";
                graph.AddEdge(t.startState, label, t.endState);
            }
                
        
            return graph;
        }

        #endregion
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
        }

        private void expand_graph_b_Click(object sender, RoutedEventArgs e)
        {
            // Clicking before glee_fsm_graph has been set does nothing.
            if (glee_fsm_graph != null)
            {
                ExpandedGraphWindow expandedWin = new ExpandedGraphWindow(glee_fsm_graph);
                expandedWin.Owner = (Window)this.Parent;
                // ShowDialog keeps this window blocked until the expanded view is closed.
                expandedWin.ShowDialog();
            }
           
        }

    }
}
