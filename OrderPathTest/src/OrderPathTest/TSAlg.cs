/*
 * Finds a route over an OrderPathProblem's start, pick and send points by tabu search and returns
 * the best one found. Solve builds a first route with GreedyPath, which steps to whichever open
 * pick point or pending drop-off can be reached earliest, then calls Search for Iters rounds. Each
 * Search samples NbSize single moves of the current route, each swapping a point with a neighbour
 * or with another drop-off of its run, and scores them with problem.Evaluate. It applies the
 * highest-scoring move unless that route is tabu and scores below the current one, then updates
 * best. Higher Fit counts as better throughout.
 */
using DraneTor.EvoAlg.ZOProg;
using System;
using System.Collections.Generic;
using System.Linq;

namespace OrderPathTest
{
    class TSAlg
    {
        #region 欄位
        OrderPathProblem problem;        
        /// <summary>
        /// Solve resets it to 1 before the first round.
        /// </summary>
        int iter;
        /// <summary>
        /// ID sequences of recently accepted routes, oldest first; Search appends one per accepted
        /// move and removes the oldest once the count passes TabuLen.
        /// </summary>
        List<List<int>> tabu;
        Random rand;
        /// <summary>
        /// Best route found: seeded from the greedy route in Solve and replaced in Search whenever
        /// an accepted route scores at least as high.
        /// </summary>
        OrderPathSolution best;
        #endregion
        #region 獲取
        public OrderPathProblem Problem { get { return this.problem; } }        
        public int Iters { get; set; }
        public int NbSize { get; set; }
        public int TabuLen { get; set; }
        private OrderPathSolution Best { get { return this.best; } }
        #endregion
        #region 建構式
        public TSAlg(OrderPathProblem problem, int iters, int nbsize, int tabulen)
        {
            this.problem = problem;
            Iters = iters;
            NbSize = nbsize;
            TabuLen = tabulen;
            // tabulen only sets the initial capacity; Search enforces the length limit.
            tabu = new List<List<int>>(tabulen);
            // Seeded from the clock's tick count truncated to int, so runs started at different
            // ticks sample different moves.
            rand = new Random((int)DateTime.Now.Ticks);
        }
        #endregion
        #region 方法
        #region 計算準備時間
        /// <summary>
        /// A point is treated as unavailable before the largest ReadyTime among its orders; with no
        /// orders the result is 0. GreedyPath takes the later of this time and the arrival time as
        /// the time a pick point is reached, e.g. ready time 12 and arrival 7 give 12.
        /// </summary>
        public double CalReadyTime(Point p)
        {
            double result = 0;
            foreach(Order order in p.Orders)
            {
                result = Math.Max(result, order.ReadyTime);
            }
            return result;
        }

        #endregion
        #region 貪婪算法

        /// <summary>
        /// Builds the first route by always moving to the point reachable earliest. C holds the
        /// current time: a drop-off of an on-board order is reached at C plus the travel cost, and
        /// a pick point at the later of that and its ready time. Picking up puts all of the point's
        /// orders on board; dropping off removes the on-board orders of that send point. The loop
        /// ends when nothing is on board and no pick point is left.
        /// </summary>
        public OrderPathSolution GreedyPath()
        {
            List<Point> path = new List<Point>();
            List<Order> pickedOrders = new List<Order>();
            List<Point> unpickPoints = new List<Point>(problem.PickPoints.Count);
            path.Add(problem.Points[0]);            
            int minPickIndex = 0;
            double C = 0;
            // With no pick points the route is the start point alone; Fit is set to 0 and Win and
            // Cost keep their defaults, without calling problem.Evaluate.
            if (problem.PickPoints.Count == 0)
            {
                OrderPathSolution sol = new OrderPathSolution(path);
                sol.Fit = 0;
                return sol;
            }
            // The first stop is the pick point with the smallest max(ready time, cost from row 0);
            // ties keep the lower index. E.g. ready 5 with cost 3 scores 5, and ready 0 with cost
            // 4 scores 4, so the second is chosen and C starts at 4.
            for (int i = 1; i < problem.PickPoints.Count; i++)
            {
                if (Math.Max(CalReadyTime(problem.PickPoints[i]), problem.CostMatrix[0, problem.PickPoints[i].ID]) < Math.Max(CalReadyTime(problem.PickPoints[minPickIndex]), problem.CostMatrix[0, problem.PickPoints[minPickIndex].ID]))
                    minPickIndex = i; //minPickIndex是最近的上車點
            }
            path.Add(problem.PickPoints[minPickIndex]);
            C = Math.Max(CalReadyTime(problem.PickPoints[minPickIndex]), problem.CostMatrix[0, problem.PickPoints[minPickIndex].ID]);//C是目前的花費
            //把其他上車點加入到unpickPoints
            for (int i = 0; i < problem.PickPoints.Count; i++)
                if (i != minPickIndex) unpickPoints.Add(problem.PickPoints[i]);
            //把上車點的訂單加入到pickedOrders
            for (int i = 0; i < problem.PickPoints[minPickIndex].Orders.Count; i++) pickedOrders.Add(problem.PickPoints[minPickIndex].Orders[i]);
            Point currentPoint = problem.PickPoints[minPickIndex];
            while (currentPoint != null)
            {                                
                Point nextPoint = null;
                double mins = double.PositiveInfinity;
                for (int j = 0; j < pickedOrders.Count; j++) //查目前乘客的終點
                    if (C + problem.CostMatrix[currentPoint.ID, pickedOrders[j].SendPoint.ID] < mins)
                    {
                        // A fresh Point with the send ID carries only the orders both on board and
                        // listed at that send point, so orders with that send ID not yet picked up
                        // stay pending.
                        nextPoint = new Point(pickedOrders[j].SendPoint.ID);                        
                        nextPoint.Orders = pickedOrders.Intersect(pickedOrders[j].SendPoint.Orders).ToList();
                        mins = C + problem.CostMatrix[currentPoint.ID, pickedOrders[j].SendPoint.ID]; ;
                    }
                // Pick points are compared with strict <, so a drop-off wins a tie. E.g. with C 5,
                // a drop-off at cost 4 scores 9, and a pick point at cost 2 but ready time 12
                // scores 12, so the drop-off comes next.
                for (int j = 0; j < unpickPoints.Count; j++) //查看最近的上車點
                {
                    if (Math.Max(CalReadyTime(unpickPoints[j]), C + problem.CostMatrix[currentPoint.ID, unpickPoints[j].ID]) < mins)
                    {
                        nextPoint = unpickPoints[j];
                        mins = Math.Max(CalReadyTime(unpickPoints[j]), C + problem.CostMatrix[currentPoint.ID, unpickPoints[j].ID]);
                    }
                }


                // nextPoint stays null only when nothing is on board and every pick point is used;
                // that null is appended, ends the loop and is removed after it.
                path.Add(nextPoint);
                C = mins;
                
                if (unpickPoints.Contains(nextPoint))
                {
                    unpickPoints.Remove(nextPoint);
                    foreach(Order order in nextPoint.Orders) pickedOrders.Add(order); //乘客上車之後更新pickedOrders，不會有兩個同樣地方遊客但不同訂單
                }   
                else if(nextPoint != null)
                {
                    foreach(Order order in nextPoint.Orders)
                    {
                        if (pickedOrders.Contains(order)) { pickedOrders.Remove(order); } //訂單有超過兩個，這裡需要刪掉的
                    }
                }
                currentPoint = nextPoint;
            }
            // List.Remove drops the first null, which is the single one appended when the loop
            // ended.
            path.Remove(null);
            OrderPathSolution sol1 = new OrderPathSolution(path);
            // The result array is read as Fit, Win and Cost at indices 0, 1 and 2, as in Search.
            double[] prop = problem.Evaluate(sol1.Path);
            sol1.Fit = prop[0];
            sol1.Win = prop[1];
            sol1.Cost = prop[2];
            return sol1;
        }

        /// <summary>
        /// Same walk as GreedyPath, but ready times play no part and each step compares only the
        /// travel cost from the current point, with no running time; the first pick point is simply
        /// the one with the lowest cost from row 0. Solve uses GreedyPath.
        /// </summary>
        public OrderPathSolution GreedyPath1()
        {
            List<Point> path = new List<Point>();
            List<Order> pickedOrders = new List<Order>();
            List<Point> unpickPoints = new List<Point>(problem.PickPoints.Count);
            path.Add(problem.Points[0]);
            int minPickIndex = 0;
            if (problem.PickPoints.Count == 0)
            {
                OrderPathSolution sol = new OrderPathSolution(path);
                sol.Fit = 0;
                return sol;
            }
            //第一個上車點是最近的上車點
            for (int i = 1; i < problem.PickPoints.Count; i++)
                if (problem.CostMatrix[0, problem.PickPoints[i].ID] < problem.CostMatrix[0, problem.PickPoints[minPickIndex].ID])
                    minPickIndex = i;
            path.Add(problem.PickPoints[minPickIndex]);
            //把其他上車點加入到unpickPoints
            for (int i = 0; i < problem.PickPoints.Count; i++)
                if (i != minPickIndex) unpickPoints.Add(problem.PickPoints[i]);
            //把上車點的訂單加入到pickedOrders

            for (int i = 0; i < problem.PickPoints[minPickIndex].Orders.Count; i++) pickedOrders.Add(problem.PickPoints[minPickIndex].Orders[i]);
            //現在迭代尋找最近的點
            Point currentPoint = problem.PickPoints[minPickIndex];
            while (currentPoint != null)
            {                
                Point nextPoint = null;
                double minc = double.PositiveInfinity;
                for (int j = 0; j < pickedOrders.Count; j++) //查目前乘客的終點
                    if (problem.CostMatrix[currentPoint.ID, pickedOrders[j].SendPoint.ID] < minc)
                    {
                        nextPoint = new Point(pickedOrders[j].SendPoint.ID);
                        nextPoint.Orders = pickedOrders.Intersect(pickedOrders[j].SendPoint.Orders).ToList();
                        minc = problem.CostMatrix[currentPoint.ID, pickedOrders[j].SendPoint.ID];
                    }
                for (int j = 0; j < unpickPoints.Count; j++) //查看最近的上車點
                    if (problem.CostMatrix[currentPoint.ID, unpickPoints[j].ID] < minc)
                    {
                        nextPoint = unpickPoints[j];
                        minc = problem.CostMatrix[currentPoint.ID, unpickPoints[j].ID];
                    }
                path.Add(nextPoint);

                if (unpickPoints.Contains(nextPoint))
                {
                    unpickPoints.Remove(nextPoint);
                    foreach (Order order in nextPoint.Orders) pickedOrders.Add(order); //乘客上車之後更新pickedOrders，不會有兩個同樣地方遊客但不同訂單
                }
                else if (nextPoint != null)
                {
                    foreach (Order order in nextPoint.Orders)
                    {
                        if (pickedOrders.Contains(order)) { pickedOrders.Remove(order); } //訂單有超過兩個，這裡需要刪掉的
                    }
                }
                currentPoint = nextPoint;
            }
            path.Remove(null);
            OrderPathSolution sol1= new OrderPathSolution(path);
            double[] prop = problem.Evaluate(sol1.Path);            
            sol1.Fit = prop[0];
            sol1.Win = prop[1];
            sol1.Cost = prop[2];
            return sol1;
        }
        #endregion 
        #region 解決
        /// <summary>
        /// Runs Iters rounds of Search from the greedy route; Search increments iter, so this loop
        /// depends on it to stop. A route of three points or fewer has no legal move, so it is not
        /// searched.
        /// </summary>
        public OrderPathSolution Solve()
        {
            OrderPathSolution sol = GreedyPath();
            // best starts from the greedy route, taken through problem.Clone of its path rather
            // than sol itself, as Search does when it records a new best.
            Point[] p = problem.Clone(sol.Path);
            best = sol.Clone(p);
            Console.Write("greedy:");
            foreach (Point item in sol.Path)
            {
                Console.Write(item.ID+" ");
            }
            Console.WriteLine("Fit=" + sol.Fit);
            iter = 1;
            while (true)
            {
                
                    if (iter > Iters || sol.Path.Length <= 3) break;               
                sol = Search(sol);
                // Search has already advanced iter, so iter-1 numbers the round just run: 1 to
                // Iters, e.g. 1 to 10 with the values OrderSelection passes.
                Console.Write(iter-1 + ":best:");
                foreach (Point item in best.Path)
                {
                    Console.Write(item.ID + " ");
                }
                Console.WriteLine("Fit=" + best.Fit);

            }
            return best;
        }
        #endregion
        #region 鄰域搜索
        /// <summary>
        /// Performs one tabu-search step on sol. It samples NbSize moves, each one swap away from
        /// sol, keeps the highest-scoring, then applies it to sol when it scores at least the
        /// current fit or its route is not tabu. Accepted routes join the tabu list and may replace
        /// best. sol gets the new scores in place and is returned.
        /// </summary>
        public OrderPathSolution Search(OrderPathSolution sol)
        {
            Point[] q = problem.Clone(sol.Path);
            // bestOfNeighbor is never reassigned below, so every sampled move starts from the
            // current route, not from the best neighbour so far.
            OrderPathSolution bestOfNeighbor = sol.Clone(q);
            var solScores = problem.Evaluate(sol.Path);
            // fit keeps the current route's score for the acceptance test after the loop; win and
            // cost are overwritten by each neighbour's scores.
            var fit = solScores[0];
            var win = solScores[1];
            var cost = solScores[2];
            double newfit = double.NegativeInfinity;
            double bestNeighborFit = double.NegativeInfinity;
            double bestNeighborWin = 0;
            double bestNeighborCost = 0;
            int point1 = 0;
            int point2 = 0;
            int bestSwapType = 0;
            List<int> bestNeighborIds = new List<int>();
            // The inner loop keeps drawing until a move is built, so every pass yields one scored
            // neighbour.
            for (int i = 0; i < NbSize; i++)
            {
                //1.product neighbor  
                if (bestOfNeighbor.Path.Length > 1)
                {
                    int firstIndex;
                    int secondIndex;
                    int swapType;
                    List<int> neighborIds;
                    while (true)
                    {
                        // Index 0, the start point, is never drawn as firstIndex.
                        firstIndex = rand.Next(1, bestOfNeighbor.Path.Length);
                      
                        secondIndex = -1;
                        swapType = 0;
                        neighborIds = new List<int>();
                        //swap
                        if (problem.PickPoints.Contains(bestOfNeighbor.Path[firstIndex]))
                        {
                            // Solve calls Search only on a route longer than three points, so
                            // Path[2] exists here.
                            if (firstIndex == 1) {
                                // With firstIndex 1 only a swap with the next pick point is tried;
                                // otherwise a new index is drawn.
                                if (!problem.PickPoints.Contains(bestOfNeighbor.Path[2])) { continue; }
                                else
                                {
                                    OrderPathSolution neighbor = bestOfNeighbor.Clone();
                                    
                                    neighbor.SwapPickPoints(firstIndex, firstIndex + 1);
                                    var neighborScores = problem.Evaluate(neighbor.Path);
                                    newfit = neighborScores[0];
                                    win = neighborScores[1];
                                    cost = neighborScores[2];
                                    neighborIds = PathToIndex(neighbor.Path);
                                    secondIndex = firstIndex + 1;
                                    swapType = 1;
                                    break;
                                } 
                            }
                            else
                            {
                                // sorts always gets exactly one of 1 and 2, and one of 3 and 4
                                // unless firstIndex is the last index, so it is never empty.
                                // Options 1 and 3 swap with a neighbouring pick point, 2 with the
                                // drop-off before it, 4 with the drop-off after it.
                                List<int> sorts = new List<int>();
                                if (problem.PickPoints.Contains(bestOfNeighbor.Path[firstIndex-1]))
                                {                                    
                                    sorts.Add(1);
                                }
                                if (!problem.PickPoints.Contains(bestOfNeighbor.Path[firstIndex- 1]))
                                {                                    
                                    sorts.Add(2);
                                }
                                if (firstIndex != bestOfNeighbor.Path.Length-1 && problem.PickPoints.Contains(bestOfNeighbor.Path[firstIndex + 1]))
                                {                                    
                                    sorts.Add(3);
                                }
                                
                                if (firstIndex != bestOfNeighbor.Path.Length - 1 && !problem.PickPoints.Contains(bestOfNeighbor.Path[firstIndex + 1]))
                                {                                    
                                    sorts.Add(4);
                                }
                                if (sorts.Count > 0)
                                {
                                    int a = sorts[rand.Next(sorts.Count)];
                                    if (a == 1)
                                    {
                                        OrderPathSolution neighbor = bestOfNeighbor.Clone();
                                        neighbor.SwapPickPoints(firstIndex - 1, firstIndex);
                                        var neighborScores = problem.Evaluate(neighbor.Path);
                                        newfit = neighborScores[0];
                                        win = neighborScores[1];
                                        cost = neighborScores[2];
                                        neighborIds = PathToIndex(neighbor.Path);
                                        secondIndex = firstIndex;
                                        // The pair is stored lower index first, and point1 and
                                        // point2 carry it to the reapplication after the loop.
                                        firstIndex--;
                                        swapType = 1;
                                        break;
                                    }
                                    if (a == 2)
                                    {
                                        q = problem.Clone(bestOfNeighbor.Path);
                                        OrderPathSolution neighbor = bestOfNeighbor.Clone(q);
                                        // Swaps this pick point with the drop-off before it;
                                        // recorded as type 2, matching the SwapSendPickPoints call
                                        // reapplied to sol.
                                        neighbor.SwapSendPickPoints(firstIndex - 1, firstIndex);
                                        var neighborScores = problem.Evaluate(neighbor.Path);
                                        newfit = neighborScores[0];
                                        win = neighborScores[1];
                                        cost = neighborScores[2];
                                        neighborIds = PathToIndex(neighbor.Path);
                                        secondIndex = firstIndex;
                                        firstIndex--;
                                        swapType = 2;
                                        break;
                                    }
                                    if (a == 3)
                                    {
                                        OrderPathSolution neighbor = bestOfNeighbor.Clone();
                                        neighbor.SwapPickPoints(firstIndex, firstIndex + 1);
                                        var neighborScores = problem.Evaluate(neighbor.Path);
                                        newfit = neighborScores[0];
                                        win = neighborScores[1];
                                        cost = neighborScores[2];
                                        neighborIds = PathToIndex(neighbor.Path);
                                        secondIndex = firstIndex + 1;
                                        swapType = 1;
                                        break;
                                    }
                                    if (a == 4)
                                    {
                                        OrderPathSolution neighbor = bestOfNeighbor.Clone();
                                        neighbor.Path = problem.Clone(bestOfNeighbor.Path);
                                        // When SwapPickSendPoints returns false no break is
                                        // reached and a new firstIndex is drawn; the same holds
                                        // for every branch that builds no move.
                                        if (neighbor.SwapPickSendPoints(firstIndex, firstIndex + 1))
                                        {
                                            var neighborScores = problem.Evaluate(neighbor.Path);
                                            newfit = neighborScores[0];
                                            win = neighborScores[1];
                                            cost = neighborScores[2];
                                            neighborIds = PathToIndex(neighbor.Path);
                                            secondIndex = firstIndex + 1;
                                            swapType = 3;
                                            break;
                                        }                                        
                                    }
                                }
                            }
                            
                        }
                        //swap send
                        else
                        {
                            // A drop-off at the end can only trade places with another drop-off of
                            // its run.
                            if(firstIndex == bestOfNeighbor.Path.Length - 1)
                            {
                                OrderPathSolution neighbor = bestOfNeighbor.Clone();
                                // Scans back to the nearest pick point; the run starts just after
                                // it. E.g. for a route 0, P1, P2, D1, D2, D3 with firstIndex 5,
                                // the scan stops at P2, runStart is 3 and secondIndex is 3 or 4.
                                // If the point before is a pick point, runStart stays at
                                // firstIndex and a new index is drawn.
                                int runStart = firstIndex;
                                for (int k = firstIndex-1; k > 0; k--)
                                {
                                    if (problem.PickPoints.Contains(bestOfNeighbor.Path[k])) { runStart = k + 1; break; }
                                }
                                if (runStart != firstIndex)
                                {
                                    // rand.Next excludes the upper bound, so secondIndex never
                                    // equals firstIndex.
                                    secondIndex = rand.Next(runStart, firstIndex);
                                    neighbor.SwapInterSendPoints(firstIndex, secondIndex);
                                    var neighborScores = problem.Evaluate(neighbor.Path);
                                    newfit = neighborScores[0];
                                    win = neighborScores[1];
                                    cost = neighborScores[2];
                                    neighborIds = PathToIndex(neighbor.Path);
                                    swapType = 1;
                                    break;
                                }
                            }
                            else
                            {
                                List<int> sorts = new List<int>();
                                // Not the last index, so Path[firstIndex + 1] exists. Option 3, a
                                // swap within the run of drop-offs, is always offered.
                                if (problem.PickPoints.Contains(bestOfNeighbor.Path[firstIndex - 1]))
                                {
                                    sorts.Add(1);
                                }                               
                                if (problem.PickPoints.Contains(bestOfNeighbor.Path[firstIndex + 1]))
                                {
                                    sorts.Add(2);
                                }
                                sorts.Add(3);

                                int a = sorts[rand.Next(sorts.Count)];
                                if(a == 1)
                                {
                                    OrderPathSolution neighbor = bestOfNeighbor.Clone();
                                    neighbor.Path = problem.Clone(bestOfNeighbor.Path);
                                    // Tries swapping this drop-off with the pick point before it;
                                    // a false result draws again.
                                    if(neighbor.SwapPickSendPoints(firstIndex - 1, firstIndex))
                                    {
                                        var neighborScores = problem.Evaluate(neighbor.Path);
                                        newfit = neighborScores[0];
                                        win = neighborScores[1];
                                        cost = neighborScores[2];
                                        neighborIds = PathToIndex(neighbor.Path);
                                        secondIndex = firstIndex;
                                        firstIndex--;
                                        swapType = 3;
                                        break;
                                    }
                                }
                                if(a == 2)
                                {
                                    OrderPathSolution neighbor = bestOfNeighbor.Clone();
                                    neighbor.Path = problem.Clone(bestOfNeighbor.Path);
                                    // Swaps this drop-off with the pick point after it; recorded
                                    // as type 2, like the pick-side option 2.
                                    neighbor.SwapSendPickPoints(firstIndex, firstIndex + 1);
                                    var neighborScores = problem.Evaluate(neighbor.Path);
                                    newfit = neighborScores[0];
                                    win = neighborScores[1];
                                    cost = neighborScores[2];
                                    neighborIds = PathToIndex(neighbor.Path);
                                    secondIndex = firstIndex + 1;
                                    swapType = 2;
                                    break;
                                }
                                if(a == 3)
                                {
                                    OrderPathSolution neighbor = bestOfNeighbor.Clone();
                                    // Unlike the last-index case, the run here extends both ways
                                    // around firstIndex.
                                    int runStart = firstIndex;
                                    int runEnd = firstIndex;
                                    for (int k = firstIndex-1; k > 0; k--)
                                    {
                                        if (problem.PickPoints.Contains(bestOfNeighbor.Path[k])) { runStart = k + 1; break; }
                                    }                                    
                                    for (int k = firstIndex + 1;k<bestOfNeighbor.Path.Length; k++)
                                    {
                                        // Extends the run of drop-offs past firstIndex up to the
                                        // next pick point.
                                        if (!problem.PickPoints.Contains(bestOfNeighbor.Path[k])) runEnd = k;
                                        else break;
                                    }
                                    if(runStart < runEnd)
                                    {
                                        // runStart < runEnd means the run holds at least two
                                        // points, so this loop ends.
                                        do
                                        {
                                            secondIndex = rand.Next(runStart, runEnd + 1);
                                        } while (secondIndex == firstIndex);
                                        neighbor.SwapInterSendPoints(firstIndex, secondIndex);
                                        var neighborScores = problem.Evaluate(neighbor.Path);
                                        newfit = neighborScores[0];
                                        win = neighborScores[1];
                                        cost = neighborScores[2];
                                        neighborIds = PathToIndex(neighbor.Path);
                                        swapType = 1;
                                        break;
                                    }
                                }
                            }
                        }
                    }                    
                    // Every neighbour is scored again by problem.Evaluate, so swapType records the
                    // swap type needed to reapply the move to sol.
                    if (newfit > bestNeighborFit)
                    {
                        // Only a strictly higher score replaces the kept neighbour, so among equal
                        // scores the first sampled wins.
                        bestNeighborFit = newfit;
                        bestNeighborWin = win;
                        bestNeighborCost = cost;
                        point1 = firstIndex;
                        point2 = secondIndex;
                        bestSwapType = swapType;
                        bestNeighborIds = neighborIds;
                    }
                }                                           
            }
            //之前是否有到過這個狀態
            bool isTabu = false;
            
            
            // Routes are compared as ID sequences, so a route counts as visited if the same IDs
            // appear in the same order, whatever Point objects carry them.
            foreach (List<int> item in tabu)
            {
                if (IsEqual(bestNeighborIds, item))
                {
                    isTabu = true;
                    break;
                }
            } 
            // Aspiration rule: a tabu route is still accepted when it scores at least the current
            // route, and a route that is not tabu is accepted even if it scores lower, which lets
            // the search leave a local optimum.
            if (bestNeighborFit >= fit || isTabu == false)
            {
                if (bestSwapType == 1)
                   sol.Swap(point1, point2);
                else if (bestSwapType == 2)
                    sol.SwapSendPickPoints(point1, point2);
                else if(bestSwapType == 3)
                    sol.SwapPickSendPoints(point1, point2);
                sol.Fit = bestNeighborFit;
                sol.Win = bestNeighborWin;
                sol.Cost = bestNeighborCost;                
                // Only accepted routes enter the tabu list; it works first in, first out, so with
                // TabuLen 7 the eighth entry pushes out the oldest.
                tabu.Add(bestNeighborIds);             
                if (tabu.Count > TabuLen) tabu.RemoveAt(0);                
                // >= means a later route with an equal score replaces best.
                if (bestNeighborFit >= best.Fit)
                {
                    Point[] q2 = problem.Clone(sol.Path);
                    best = sol.Clone(q2);                    
                }

            }
            iter++;            
            return sol;
        }

        /// <summary>
        /// Element-wise comparison; lists of different lengths are unequal and two empty lists are
        /// equal.
        /// </summary>
        public bool IsEqual(List<int> li1,List<int> li2)
        {
            if (li1.Count != li2.Count) { return false; }
            for (int i = 0; i < li1.Count; i++)
            {
                if (li1[i] != li2[i]) { return false; }
            }
            return true;
        }

        /// <summary>
        /// Maps a route to its point IDs in order, the key the tabu list stores.
        /// </summary>
        public List<int> PathToIndex(Point[] path)
        {
            List<int> newlist = new List<int>(path.Length);
            foreach (Point item in path)
            {
                newlist.Add(item.ID);
            }
            return newlist;
        }
        #endregion
        #endregion
    }
    
}
