// Stand-in for MSAGL's Microsoft.Msagl.Drawing graph model (not served by the package registry here):
// only the members PMisuseAn calls. It is a working model: nodes by id in NodeMap, edges that
// resolve their nodes by id, and in/out/self edges computed from the edge list.
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Microsoft.Msagl.Drawing
{
    /// <summary>
    /// Graph model that keeps nodes by id in a Hashtable, which stamps each Node stored in it with
    /// its owning Graph, and edges in a list whose ICollection Add first creates any missing end
    /// nodes; a node's in, out and self edges and an edge's end nodes are looked up by id on each
    /// read, giving an empty list or null while no graph owns them.
    /// </summary>
    public enum LayerDirection { None, TB, LR, BT, RL }

    public enum Shape { Box, Ellipse, Circle, DoubleCircle, Diamond }

    public enum Style { None, Dashed, Solid, Invis, Bold, Filled, Diagonals, Dotted, Rounded }

    public struct Color
    {
        public byte R, G, B;

        public Color(byte r, byte g, byte b) { R = r; G = g; B = b; }

        public static Color Black { get { return new Color(0, 0, 0); } }
        public static Color White { get { return new Color(255, 255, 255); } }
        public static Color Green { get { return new Color(0, 128, 0); } }
        public static Color LightGreen { get { return new Color(144, 238, 144); } }
        public static Color YellowGreen { get { return new Color(154, 205, 50); } }
        public static Color GreenYellow { get { return new Color(173, 255, 47); } }
        public static Color OrangeRed { get { return new Color(255, 69, 0); } }
        public static Color DarkRed { get { return new Color(139, 0, 0); } }
        public static Color LightYellow { get { return new Color(255, 255, 224); } }
    }

    public class Label
    {
        public double FontSize = 12;
        public Color FontColor = Color.Black;
    }

    public class GraphAttr
    {
        public LayerDirection LayerDirection = LayerDirection.TB;
        public double AspectRatio;
    }

    public class NodeAttr
    {
        public Shape Shape = Shape.Box;
        public Color FillColor = Color.White;
        public Color Color = Color.Black;
        public double LineWidth = 1;
        public List<Style> Styles = new List<Style>();

        public void AddStyle(Style style) { Styles.Add(style); }
    }

    public class EdgeAttr
    {
        public Color Color = Color.Black;
        public double ArrowheadLength = 10;
    }

    public class Node
    {
        internal Graph owner;
        private string labelText;

        public Node(string id) { Id = id; }

        public string Id { get; private set; }
        public string LabelText { get { return labelText ?? Id; } set { labelText = value; } }
        public Label Label = new Label();
        public NodeAttr Attr = new NodeAttr();

        // A fresh sequence on each get, so callers may remove edges while they loop over it.
        public IEnumerable<Edge> InEdges { get { return EdgesWhere(e => e.Target == Id && e.Source != Id); } }
        public IEnumerable<Edge> OutEdges { get { return EdgesWhere(e => e.Source == Id && e.Target != Id); } }
        public IEnumerable<Edge> SelfEdges { get { return EdgesWhere(e => e.Source == Id && e.Target == Id); } }

        private IEnumerable<Edge> EdgesWhere(System.Func<Edge, bool> test)
        {
            return owner == null ? new List<Edge>() : owner.Edges.Where(test).ToList();
        }
    }

    public class Edge
    {
        internal Graph owner;

        public Edge(string source, string labelText, string target)
        {
            Source = source;
            LabelText = labelText;
            Target = target;
        }

        public string Source { get; private set; }
        public string Target { get; private set; }
        public string LabelText { get; set; }
        public Label Label = new Label();
        public EdgeAttr Attr = new EdgeAttr();

        public Node SourceNode { get { return owner == null ? null : owner.FindNode(Source); } }
        public Node TargetNode { get { return owner == null ? null : owner.FindNode(Target); } }
    }

    public class Graph
    {
        public Graph()
        {
            NodeMap = new NodeTable(this);
            Edges = new EdgeList(this);
        }

        public GraphAttr Attr = new GraphAttr();

        /// <summary>Node id to Node.</summary>
        public Hashtable NodeMap { get; private set; }

        public ICollection<Edge> Edges { get; private set; }

        public void AddNode(Node node) { NodeMap[node.Id] = node; }

        public Node FindNode(string id) { return id == null ? null : NodeMap[id] as Node; }

        /// <summary>Adds an edge, creating the nodes it names that are missing.</summary>
        public Edge AddEdge(string source, string edgeLabel, string target)
        {
            Edge edge = new Edge(source, edgeLabel, target);
            Edges.Add(edge);
            return edge;
        }

        private Node FindOrAddNode(string id)
        {
            Node node = FindNode(id);
            if (node == null) AddNode(node = new Node(id));
            return node;
        }

        private class NodeTable : Hashtable
        {
            private readonly Graph graph;

            public NodeTable(Graph graph) { this.graph = graph; }

            public override void Add(object key, object value) { base.Add(key, Own(value)); }

            public override object this[object key] { get { return base[key]; } set { base[key] = Own(value); } }

            private object Own(object value)
            {
                Node node = value as Node;
                if (node != null) node.owner = graph;
                return value;
            }
        }

        private class EdgeList : List<Edge>, ICollection<Edge>
        {
            private readonly Graph graph;

            public EdgeList(Graph graph) { this.graph = graph; }

            void ICollection<Edge>.Add(Edge edge)
            {
                graph.FindOrAddNode(edge.Source);
                graph.FindOrAddNode(edge.Target);
                edge.owner = graph;
                Add(edge);
            }
        }
    }
}
