// Stand-in for MSAGL's GViewer (a graph renderer, not served by the package registry here): a plain
// WinForms control that holds the graph it is given and lists its node labels, without any layout.
using System.Drawing;
using System.Windows.Forms;
using Microsoft.Msagl.Drawing;

namespace Microsoft.Msagl.GraphViewerGdi
{
    public class GViewer : Control
    {
        private Graph graph;

        public Graph Graph
        {
            get { return graph; }
            set { graph = value; Invalidate(); }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            if (graph == null) return;
            float y = 4;
            foreach (Node node in graph.NodeMap.Values)
            {
                e.Graphics.DrawString(node.LabelText, Font, Brushes.Black, 4, y);
                y += Font.Height + 2;
            }
        }
    }
}
