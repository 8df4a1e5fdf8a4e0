/*
 * Shows a prebuilt MSAGL graph in its own window. The constructor stores the graph and renders it
 * at once: it enlarges edge label fonts, arrowheads and node label fonts, then hands the graph to
 * a WinForms GViewer hosted in fsm_wfh_expanded.
 */
using System.Windows;
using Microsoft.Msagl.Drawing;
using Microsoft.Msagl.GraphViewerGdi;

namespace PMisuseAn
{    
    public partial class ExpandedGraphWindow : Window
    {
        Graph glee_fsm_graph;

        public ExpandedGraphWindow(Graph glee_fsm_graph_)
        {
            // Must run before displayExpandedGraph, because it creates fsm_wfh_expanded, which
            // receives the viewer.
            InitializeComponent();
            this.glee_fsm_graph = glee_fsm_graph_;
            this.displayExpandedGraph();            
            
        }
        
        private void displayExpandedGraph()
        {           
            GViewer viewer = new GViewer();
            System.Collections.Hashtable temp = glee_fsm_graph.NodeMap;
            // The styling changes the caller's own edge and node objects, so the larger sizes stay
            // on the graph after this window closes.
            foreach (Microsoft.Msagl.Drawing.Edge edge in glee_fsm_graph.Edges)
            {
                edge.Label.FontSize = 16;
                edge.Attr.ArrowheadLength = 20;
            }
            for (int i = 0; i <= (glee_fsm_graph.NodeMap.Count + 1); i++)
            {
                foreach (System.Collections.DictionaryEntry d in temp)
                {
                    Node n1 = (Node)d.Value;
                    n1.Label.FontSize = 16;
                }
            }

            viewer.Graph = glee_fsm_graph;
            viewer.BackColor = System.Drawing.Color.White;
            viewer.Dock = System.Windows.Forms.DockStyle.Fill;
            fsm_wfh_expanded.Child = viewer;
        }
    }
}
