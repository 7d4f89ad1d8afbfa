using System.Linq;
using Xunit;

namespace ScientificComputing.Tests
{
    static class Report
    {
        /// <summary>
        /// AlgTestData.ToString as the result box shows it: the name, the header row, a row per run
        /// ending in ms, then the summary.
        /// </summary>
        public static void AssertShape(string report, string name, int runs)
        {
            var lines = report.TrimEnd().Split('\n').Select(l => l.TrimEnd('\r')).ToArray();
            Assert.Equal(name, lines[0]);
            Assert.Equal(runs + 3, lines.Length);
            Assert.All(lines.Skip(2).Take(runs), l => Assert.EndsWith("ms", l));
            Assert.StartsWith("Median:", lines[runs + 2]);
        }
    }
}
