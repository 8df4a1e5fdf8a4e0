// Stand-in for DynamicDataDisplay's point data sources (the chart library is not served by the package
// registry here): a sequence of items mapped to points.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace Microsoft.Research.DynamicDataDisplay.Common
{
    public interface IPointDataSource
    {
        IEnumerable<Point> GetPoints();
    }

    public class EnumerableDataSource<T> : IPointDataSource
    {
        private readonly IEnumerable<T> data;
        private Func<T, Point> mapping;

        public EnumerableDataSource(IEnumerable<T> data) { this.data = data; }

        public void SetXYMapping(Func<T, Point> mapping) { this.mapping = mapping; }

        public IEnumerable<Point> GetPoints() { return data.Select(mapping); }
    }
}
