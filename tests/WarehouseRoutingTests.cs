using System;
using System.IO;
using System.Linq;
using DraneTor.EvoAlg;
using DraneTor.EvoAlg.MZOProg;
using DraneTor.EvoAlg.Perm;
using WarehouseRouting;
using Xunit;

namespace ScientificComputing.Tests
{
    using Sol = VecSolution<BoolVector, bool>;

    public class WarehouseRoutingTests
    {
        public WarehouseRoutingTests()
        {
            // lib/ is copied beside the program, which reads it from its working directory.
            Environment.CurrentDirectory = AppContext.BaseDirectory;
            Console.SetOut(TextWriter.Null);
        }

        /// <summary>
        /// The algorithms as Window_Loaded builds them.
        /// </summary>
        static EAlg<WarehouseRoutingProblem, Sol, BoolVector, bool>[] Algorithms()
        {
            return new EAlg<WarehouseRoutingProblem, Sol, BoolVector, bool>[] {
                new MZO_GA<WarehouseRoutingProblem, Sol>(),
                new MZO_PSOAlg<WarehouseRoutingProblem, Sol>(),
                new MZO_DEAlg<WarehouseRoutingProblem, Sol>(),
                new MZO_BBOAlg<WarehouseRoutingProblem, Sol>(),
                new MZO_EBOAlg<WarehouseRoutingProblem, Sol>(),
                new MZO_WWOAlg<WarehouseRoutingProblem, Sol>(),
                new MZO_NWWOAlg<WarehouseRoutingProblem, Sol>()
            };
        }

        [Theory]
        [InlineData(3, 0, false)]
        [InlineData(2, 200, true)]
        public void RunReportsEverySelectedAlgorithm(int upper, int interval, bool byNfe)
        {
            var problem = TestProblems.P01;
            foreach (var alg in Algorithms())
            {
                // As btnRun_Click builds the factory and runs the test.
                var factory = new MBoolVectorSolutionFactory<WarehouseRoutingProblem, Sol>(problem, 0);
                var data = AlgTestData<WarehouseRoutingProblem, Sol, BoolVector, bool>.Get(alg, problem, factory, 2,
                    byNfe ? upper * interval : upper, interval, byNfe);
                Report.AssertShape(data.ToString(), alg.Name, 2);
                Assert.InRange(data.Median, double.Epsilon, double.MaxValue);
                Assert.InRange(data.MeanBest, double.Epsilon, double.MaxValue);
                if (interval == 0)
                    Assert.All(Enumerable.Range(1, 2), r => Assert.InRange((double)data.Data[r, 0], double.Epsilon, double.MaxValue));
            }
        }

        [Fact]
        public void BenchmarkSetHoldsP01ToP17()
        {
            var problems = TestProblems.Problems;
            int[] agvs = { 2, 5, 5, 8, 8, 10, 10, 5, 5, 8, 8, 10, 5, 5, 8, 8, 8 };
            int[] shelves = { 15, 50, 30, 80, 60, 100, 120, 30, 50, 60, 80, 150, 50, 30, 60, 80, 100 };
            int[] grids = { 8, 100, 100, 100, 100, 100, 200, 50, 50, 50, 50, 200, 200, 200, 200, 200, 200 };
            Assert.Equal(Enumerable.Range(1, 17).Select(i => "P" + i.ToString("00")), problems.Select(p => p.Name));
            for (int i = 0; i < 17; i++)
            {
                var p = problems[i];
                Assert.Equal((agvs[i], shelves[i], shelves[i], grids[i]), (p.Robot_num, p.Locations.Length, p.Demands.Length, p.Shelve_cols));
                Assert.Equal(p.Robot_num * p.Locations.Length, p.Dimension);
                Assert.All(p.Locations, l => Assert.True(l.X >= 1 && l.X <= p.Shelve_cols && l.Y >= 1 && l.Y <= p.Shelve_rows));
            }
            var split = new MBoolVectorSolutionFactory<WarehouseRoutingProblem, Sol>(TestProblems.P08).CreateRandom();
            Assert.InRange(TestProblems.P08.Evaluate(split.Content), double.Epsilon, double.MaxValue);
        }

        [Fact]
        public void OverloadedAgvIsPenalisedAndInfeasible()
        {
            var p = TestProblems.P01;
            // P01's 15 shelves ask 69 in all: one AGV takes all of them (19 over its capacity of
            // 50), or the first takes shelves 0-7 (35) and the second the rest (34).
            BoolVector alone = Enumerable.Range(0, 30).Select(i => i < 15).ToArray();
            BoolVector shared = Enumerable.Range(0, 30).Select(i => i < 8 || i >= 23).ToArray();
            Assert.False(p.IsFeasible(alone));
            Assert.True(p.IsFeasible(shared));
            Assert.True(p.Evaluate(alone) >= 19.0 * p.PenalWeight);
            Assert.InRange(p.Evaluate(shared), double.Epsilon, p.PenalWeight);
        }

        [Fact]
        public void RectPathEvaluateRejectsAPathOfAnotherDimension()
        {
            var rp = new RectPathProblem(new[] { new LocationD(1, 1), new LocationD(2, 3), new LocationD(4, 2) }, 4, 3, new[] { 0, 1, 2 });
            Assert.Throws<ArgumentException>(() => rp.Evaluate(new PermVector(new[] { 1, 0 })));
        }

        [Fact]
        public void TabuSearchReturnsAShelfOrderAtItsCost()
        {
            var p = TestProblems.P01;
            var rp = new RectPathProblem(p.Locations, p.Shelve_cols, p.Shelve_rows, new[] { 14, 3, 7, 0, 9, 12, 5, 1 });
            var route = new TSAlg(rp, p.Shelve_cols, p.Shelve_rows, new LocationD(0, 0)).Solve();
            Assert.Equal(Enumerable.Range(0, 8), route.Path.OrderBy(i => i));
            Assert.Equal(rp.Evaluate(new PermVector(route.Path)), route.Cost);
        }
    }
}
