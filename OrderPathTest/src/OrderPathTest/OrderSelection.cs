/*
 * Scores a 0/1 choice of orders by routing just the chosen orders with tabu search. The
 * constructor sets one dimension per order and wires Evaluate in as the problem function. Evaluate
 * gathers the start point and the chosen orders' distinct pick and send points, fills each point's
 * Orders list, builds an OrderPathProblem, runs TSAlg and returns the negated route Fit. Across
 * calls it keeps the best choice in the public best fields and prints it.
 */
using DraneTor.EvoAlg;
using DraneTor.EvoAlg.ZOProg;
using System;
using System.Collections.Generic;
using System.Linq;

namespace OrderPathTest
{
    public class OrderSelection : ZeroOneProgProblem<VecSolution<BoolVector, bool>>
    {
        protected double[,] matrix;
        protected Order[] orders;
        protected Point[] points;
        /// <summary>
        /// Record of the best selection across all Evaluate calls; best stays null until the first
        /// call, and bestFit holds the negated value Evaluate returns, so lower is better.
        /// </summary>
        public BoolVector best;
        public double bestFit;
        public Point[] bestPath;
        public double bestWin;
        public double bestCost;
        #region 獲取
        public double[,] Matrix { get { return this.matrix; } }
        public Order[] Orders { get { return this.orders; } }
        public Point[] Points { get { return this.points; } }
        #endregion
        #region 建構式
        public OrderSelection(double[,] matrix,Point[] points,Order[] orders)
        {
            this.Name = "Order";
            // One bit per order: bit i of the vector passed to Evaluate selects orders[i].
            this.dimension = orders.Length;
            this.matrix = matrix;
            this.orders = orders;
            this.points = points;            
            this.Func = this.Evaluate;
        }
        #endregion
        #region 方法
        public override double Evaluate(BoolVector x)
        {
            //根據此訂單分配創立Point和OrderPathProblem
            //根據OrderPathProblem構造TSAlg並求解，獲取fit作為訂單分配的fit
            List<Order> OSorders = new List<Order>();
            // Chosen orders keep vector order. An all-false vector leaves the list empty;
            // GreedyPath then finds no pick point and gives a route of the start point alone with
            // Fit 0.
            for (int i = 0; i < x.Length; i++)
            {
                if (x[i])
                {

                    OSorders.Add(orders[i]);
                }
            }
            Order[] OSorderArr = OSorders.ToArray();
            List<Point> PsForOSAndPOP = new List<Point>();
            PsForOSAndPOP.Add(points[0]);          
            //對OSorders分配點
            foreach (Order item in OSorders)
            {
                if (!PsForOSAndPOP.Contains(item.PickPoint))
                {
                    PsForOSAndPOP.Add(item.PickPoint);
                }
                if (!PsForOSAndPOP.Contains(item.SendPoint))
                {
                    PsForOSAndPOP.Add(item.SendPoint);
                }

            }
            //點分配訂單
            foreach (Point item in PsForOSAndPOP)
            {
                item.Orders = new List<Order>();
                foreach (Order order in OSorders)
                {
                    // Matching is by ID, so a point gets every chosen order that picks up or drops
                    // off at its ID, whichever Point object that order holds.
                    if (order.PickPoint.ID == item.ID || order.SendPoint.ID == item.ID)
                    {
                        item.Orders.Add(order);
                    }
                }               
            }
            Point[] PointsOfOSAndPOP = PsForOSAndPOP.ToArray();
            var POP = new OrderPathProblem(matrix, PointsOfOSAndPOP,OSorderArr); //根據此訂單分配創立Point和OrderPathProblem

            // PickPoints and SendPoints keep one point per ID, the object of the first chosen
            // order with that ID.
            POP.SendPoints = new List<Point>();
            POP.PickPoints = new List<Point>();
            bool isNew = true;            
            foreach (Order item in OSorders)
            {
                isNew = true;
                foreach (Point point in POP.SendPoints)
                {
                    if(point.ID == item.SendPoint.ID) { isNew = false; }
                }
                if (isNew) POP.SendPoints.Add(item.SendPoint);
            }

            isNew = true;
            foreach (Order item in OSorders)
            {
                isNew = true;
                foreach (Point point in POP.PickPoints)
                {
                    if (point.ID == item.PickPoint.ID) { isNew = false; }
                }
                if (isNew) POP.PickPoints.Add(item.PickPoint);
            }

            // Gives pick points only the orders picked up at their ID, and the next loop does the
            // same for drop-offs, replacing the mixed lists set above on any object in both lists.
            // TSAlg relies on this split: CalReadyTime reads a pick point's list, and a drop-off
            // takes its send point's list.
            foreach (Point item in POP.PickPoints)
            {
                item.Orders = new List<Order>();
                foreach (Order order in OSorders)
                {
                    if (order.PickPoint.ID == item.ID)
                    {
                        item.Orders.Add(order);
                    }
                }
            }

            foreach (Point item in POP.SendPoints)
            {
                item.Orders = new List<Order>();
                foreach (Order order in OSorders)
                {
                    if (order.SendPoint.ID == item.ID)
                    {
                        item.Orders.Add(order);
                    }
                }
            }

            // Ten search rounds, 30 sampled neighbours per round and at most 7 routes in the tabu
            // list.
            TSAlg ins = new TSAlg(POP, 10, 30, 7); //根據OrderPathProblem構造TSAlg并求解
            OrderPathSolution sol = ins.Solve();
            // Negating makes a higher route Fit a lower value: Fit 120 returns -120, and a later
            // Fit 150 returns -150, which displaces the -120 record below, while an equal value
            // keeps the earlier one. The cast to object makes the null test a reference check that
            // no == overload can change.
            double fit = -sol.Fit;
            //best   
            if ((object)best == null || bestFit > fit)
            {
                best = x;
                bestFit = fit;
                bestPath = sol.Path;
                bestWin = sol.Win;
                bestCost = sol.Cost;
            }
            // Prints the record on every call, not only on improvement; bestPath is set by then
            // because the first call always takes the branch above.
            Console.WriteLine(best);
            foreach (Point point in bestPath)
            {
                Console.Write(point.ID + " ");
            }
            Console.WriteLine("Fit:" + bestFit + " Win:" + bestWin + " Cost:" + bestCost);
            return fit;//獲取fit作為訂單分配的fit            
        }
        #endregion
    }
}
