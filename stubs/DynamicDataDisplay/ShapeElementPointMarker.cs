// Stand-in for DynamicDataDisplay's ShapeElementPointMarker (the chart library is not served by the
// package registry here): the base of a marker drawn at each point of an ElementMarkerPointsGraph.
using System;
using System.Windows;
using System.Windows.Media;

namespace Microsoft.Research.DynamicDataDisplay.PointMarkers
{
    public abstract class ShapeElementPointMarker
    {
        public double Size { get; set; } = 5;

        public Brush Brush { get; set; } = Brushes.Red;

        public string ToolTipText { get; set; } = String.Empty;

        public abstract UIElement CreateMarker();

        public abstract void SetPosition(UIElement marker, Point screenPoint);
    }
}
