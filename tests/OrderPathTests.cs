/*
 * Checks the order-path library. It runs the seven zero-one algorithms on a benchmark, confirms
 * the benchmark sizes, and scores small hand-built instances. The constructor runs before each
 * test: it moves the working directory to the folder named in the assembly metadata, so OPLib can
 * find its files, and it discards console output. The hand-built instances pin down the rules
 * being tested: a selection with no legal move still returns, deliveries made late earn tiered
 * profit, sixteen orders delivered within an hour double the profit, and the tabu-search route
 * starts at the depot and picks up each order before delivering it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using DraneTor.EvoAlg;
using DraneTor.EvoAlg.ZOProg;
using OrderPathTest;
using Xunit;

namespace ScientificComputing.Tests
{
    using Sol = VecSolution<BoolVector, bool>;

    public class OrderPathTests
    {
        public OrderPathTests()
        {
            // The program runs in its output folder, from which OPLib reads ../../TestProblems.
            Environment.CurrentDirectory = typeof(OrderPathTests).Assembly.GetCustomAttributes<AssemblyMetadataAttribute>()
                .Single(a => a.Key == "OrderPathOutput").Value;
            // Console output from the algorithms is discarded so that it does not flood the test
            // output.
            Console.SetOut(TextWriter.Null);
        }

        [Theory]
        [InlineData(2, 0)]
        [InlineData(4, 2)]
        public void RunReportsEverySelectedAlgorithm(int upper, int interval)
        {
            var problem = OPLib.P12O25;
            // The algorithms as Window_Loaded builds them.
            var algs = new EAlg<OrderSelection, Sol, BoolVector, bool>[] {
                new ZO_GAL<OrderSelection, Sol>(),
                new ZO_BBOLAlg<OrderSelection, Sol>(),
                new ZO_WWOLAlg<OrderSelection, Sol>(),
                new ZO_NWWOLAlg<OrderSelection, Sol>(),
                new ZO_DELAlg<OrderSelection, Sol>(),
                new ZO_EBOLAlg<OrderSelection, Sol>(),
                new ZO_PSOLAlg<OrderSelection, Sol>(),
            };
            foreach (var alg in algs)
            {
                // As btnRun_Click builds the factory and runs the test.
                var factory = new BoolVectorSolutionFactory<OrderSelection, Sol>(problem, 0);
                var data = AlgTestData<OrderSelection, Sol, BoolVector, bool>.Get(alg, problem, factory, 2, upper, interval);
                // With 2 runs the report must have 5 lines: the name, the header, two run rows and
                // the summary.
                Report.AssertShape(data.ToString(), alg.Name, 2);
                Assert.True(double.IsFinite(data.Median) && double.IsFinite(data.MeanBest), alg.Name);
            }
        }

        [Fact]
        public void BenchmarkSetLoads()
        {
            var problems = new[] { OPLib.P12O25, OPLib.P24O25, OPLib.P24O50, OPLib.P36O25, OPLib.P36O50, OPLib.P48O50, OPLib.P128O100, OPLib.P80O100 };
            // Each benchmark name ends in its order count, and the dimension must match it: one
            // bit per order.
            Assert.Equal(new[] { 25, 25, 50, 25, 50, 50, 100, 100 }, problems.Select(p => p.Dimension));
            Assert.All(problems, p => Assert.Equal(p.Orders.Length, p.Dimension));
        }

        [Fact]
        public async Task SelectionWithNoLegalMoveIsEvaluated()
        {
            // Both orders go from point 1 to point 2, each with Point objects of its own, as OPLib
            // loads them: one of them, or both, is the route depot, pick-up, delivery.
            var matrix = new double[,] { { 0, 3, 5 }, { 3, 0, 4 }, { 5, 4, 0 } };
            var orders = new[] { new Order(new Point(1), new Point(2), 30, 10, 0), new Order(new Point(1), new Point(2), 30, 8, 0) };
            var selection = new OrderSelection(matrix, new[] { new Point(0), new Point(1), new Point(2) }, orders);
            foreach (BoolVector x in new[] { new[] { true, false }, new[] { true, true } })
                Assert.True(await Task.Run(() => selection.Evaluate(x)).WaitAsync(TimeSpan.FromSeconds(30)) < 0);
        }

        /// <summary>
        /// Route depot (0), pick-up (1), delivery (2), with 0-1 and 1-2 taking the given minutes;
        /// every order is ready at 0 and picked up at 1.
        /// </summary>
        static double[] Deliver(double toPick, double toSend, params Order[] orders)
        {
            // The pick-up point carries the orders themselves, and PickPoints lists it, so the
            // fixed route depot, pick-up, delivery covers every order.
            var pick = new Point(1, orders.ToList());
            var problem = new OrderPathTest.OrderPathProblem(new double[,] { { 0, toPick, 0 }, { toPick, 0, toSend }, { 0, toSend, 0 } },
                new[] { new Point(0), pick, new Point(2) }, orders) { PickPoints = new List<Point> { pick } };
            // As the assertions below read it, the result is profit per minute, then profit, then
            // total minutes.
            return problem.Evaluate(new[] { new Point(0), pick, new Point(2) });
        }

        [Theory]
        [InlineData(35, 10)]
        [InlineData(30, 7)]
        [InlineData(20, 5)]
        [InlineData(10, 3)]
        public void LateDeliveryEarnsLessByTier(int deadline, double profit)
        {
            // Delivered at minute 35.
            var result = Deliver(20, 15, new Order(null, new Point(2), deadline, 10, 0));
            // The route takes 20 + 15 = 35 minutes. A deadline of 35 pays the full 10, while
            // deadlines of 30, 20 and 10 pay 7, 5 and 3. The first entry of the result is profit
            // divided by 35.
            Assert.Equal(new[] { profit / 35, profit, 35 }, result);
        }

        [Theory]
        [InlineData(16, 60, 32)]
        [InlineData(15, 60, 15)]
        [InlineData(16, 61, 16)]
        public void SixteenOrdersWithinAnHourEarnABonus(int count, double time, double profit)
        {
            var orders = Enumerable.Range(0, count).Select(i => new Order(null, new Point(2), 100, 1, 0)).ToArray();
            // The route takes (time − 10) + 10 = time minutes, and each order pays 1. Sixteen
            // orders within 60 minutes pay double, 32. Fifteen orders pay 15, and sixteen orders
            // at 61 minutes pay 16.
            Assert.Equal(profit, Deliver(time - 10, 10, orders)[1]);
        }

        [Fact]
        public void TabuSearchRouteStartsAtTheDepotAndPicksUpBeforeDelivering()
        {
            var lib = OPLib.P12O25;
            var selection = new OrderSelection(lib.Matrix, lib.Points, lib.Orders);
            // Every order with an even index is selected, and the odd ones are left out.
            BoolVector x = Enumerable.Range(0, lib.Dimension).Select(i => i % 2 == 0).ToArray();
            selection.Evaluate(x);
            // bestPath holds the route found by the last Evaluate call.
            var route = selection.bestPath.Select(p => p.ID).ToList();
            Assert.Equal(0, route[0]);
            for (int i = 0; i < lib.Dimension; i += 2)
                Assert.True(route.IndexOf(lib.Orders[i].PickPoint.ID) < route.LastIndexOf(lib.Orders[i].SendPoint.ID));
        }
    }
}
