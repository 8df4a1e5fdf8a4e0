// Stand-in for DynamicDataDisplay's ChartPlotter and its graphs (a chart renderer, not served by the
// package registry here): a plain WPF control that holds its children and draws their points as
// straight lines and small squares scaled to its size, without axes, legend or navigation.
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Media;
using Microsoft.Research.DynamicDataDisplay.Common;
using Microsoft.Research.DynamicDataDisplay.PointMarkers;

[assembly: XmlnsDefinition("http://research.microsoft.com/DynamicDataDisplay/1.0", "Microsoft.Research.DynamicDataDisplay")]
[assembly: XmlnsDefinition("http://research.microsoft.com/DynamicDataDisplay/1.0", "Microsoft.Research.DynamicDataDisplay.Common")]
[assembly: XmlnsDefinition("http://research.microsoft.com/DynamicDataDisplay/1.0", "Microsoft.Research.DynamicDataDisplay.PointMarkers")]

namespace Microsoft.Research.DynamicDataDisplay
{
    public interface IPlotterElement { }

    public class LineGraph : IPlotterElement
    {
        public LineGraph(IPointDataSource dataSource) { DataSource = dataSource; }

        public IPointDataSource DataSource { get; private set; }
    }

    public class ElementMarkerPointsGraph : IPlotterElement
    {
        public ElementMarkerPointsGraph(IPointDataSource dataSource) { DataSource = dataSource; }

        public IPointDataSource DataSource { get; private set; }

        public ShapeElementPointMarker Marker { get; set; }
    }

    public class ChartPlotter : Control
    {
        public ChartPlotter()
        {
            Children = new ObservableCollection<IPlotterElement>();
            Children.CollectionChanged += (s, e) => InvalidateVisual();
        }

        public ObservableCollection<IPlotterElement> Children { get; private set; }

        protected override void OnRender(DrawingContext dc)
        {
            List<Point> all = Children.SelectMany(points).ToList();
            if (all.Count == 0 || ActualWidth == 0 || ActualHeight == 0) return;
            double minX = all.Min(p => p.X), maxX = all.Max(p => p.X);
            double minY = all.Min(p => p.Y), maxY = all.Max(p => p.Y);
            double w = maxX > minX ? maxX - minX : 1, h = maxY > minY ? maxY - minY : 1;
            Pen pen = new Pen(Brushes.Blue, 1);
            foreach (IPlotterElement child in Children)
            {
                Point[] screen = points(child).Select(p => new Point((p.X - minX) / w * ActualWidth,
                    ActualHeight - (p.Y - minY) / h * ActualHeight)).ToArray();
                ElementMarkerPointsGraph markers = child as ElementMarkerPointsGraph;
                // The library's ElementMarkerPointsGraph places the element from the marker's
                // CreateMarker at each point; this stub ignores CreateMarker, SetPosition and
                // ToolTipText and draws a filled square of side Marker.Size / 2.
                if (markers != null)
                {
                    double size = markers.Marker != null ? markers.Marker.Size / 2 : 3;
                    Brush brush = markers.Marker != null ? markers.Marker.Brush : Brushes.Red;
                    foreach (Point p in screen)
                        dc.DrawRectangle(brush, null, new Rect(p.X - size / 2, p.Y - size / 2, size, size));
                }
                else
                {
                    for (int i = 1; i < screen.Length; i++)
                        dc.DrawLine(pen, screen[i - 1], screen[i]);
                }
            }
        }

        private static IEnumerable<Point> points(IPlotterElement child)
        {
            IPointDataSource source = child is LineGraph ? ((LineGraph)child).DataSource
                : child is ElementMarkerPointsGraph ? ((ElementMarkerPointsGraph)child).DataSource : null;
            return source != null ? source.GetPoints() : Enumerable.Empty<Point>();
        }
    }
}
