/*
 * Describes a bounded integer programming problem. Each coordinate has a lower and an upper bound,
 * Ranges holds their per-coordinate differences for solvers that scale steps by them, and fitness
 * comes from the Func delegate. Evaluate(S) writes the value into the solution's Fit as well as
 * returning it.
 */
using System;

namespace DraneTor.EvoAlg.IntProg
{
    /// <summary>
    /// The interger programming problem
    /// </summary>
    public class IntProgProblem<S>:IProblem<S,IntVector>
        where S:ISolution<IntVector>
    {
        public string Name { get; set; }
        /// <summary>
        /// Must be set before either Evaluate overload runs, since both invoke it directly.
        /// </summary>
        public Func<IntVector, double> Func { get; set; }
        protected double? optimum;
        public double? Optimum { get { return optimum; } }

        protected int dimension;
        public int Dimension { get { return dimension; } }

        protected IntVector lowers;
        public IntVector Lowers { get { return lowers; } }

        protected IntVector uppers;
        public IntVector Uppers { get { return uppers; } }

        protected IntVector ranges;
        public IntVector Ranges { get { return ranges; } }

        public IntProgProblem(int dimension, int lower, int upper, string name = null, double? optimum = null)
        {
            this.dimension = dimension;
            lowers = IntVector.Create(dimension, lower);
            uppers = IntVector.Create(dimension, upper);
            // The scalar constructor gives every coordinate the same bounds; for example,
            // dimension 3, lower -2 and upper 5 give ranges [7,7,7].
            ranges = IntVector.Create(dimension, upper - lower);
            Name = name == null ? "Integer programming" : name;
            this.optimum = optimum;
        }
        public IntProgProblem(IntVector lowers,IntVector uppers, string name = null, double? optimum = null)
        {
            // The two bound vectors must match in length, and the dimension is taken from them.
            if (lowers.Length != uppers.Length) throw new ArgumentException("Inequal lengthes");
            this.dimension = lowers.Length;
            this.lowers = lowers;
            this.uppers =uppers;
            this.ranges = uppers - lowers;
            Name = name == null ? "Integer programming" : name;
            this.optimum = optimum;
        }
        public override string ToString()
        {
            return Name;
        }
       
        public virtual double Evaluate(IntVector x)
        {
            return Func(x);
        }
        public virtual double Evaluate(S sol)
        {
            sol.Fit = Func(sol.Content);
            return sol.Fit;
        }
        public bool IsFeasible(IntVector x)
        {
            // Both bounds are inclusive here, so x[i] equal to uppers[i] still counts as feasible.
            for (int i = 0; i < dimension; i++)
                if (x[i] < lowers[i] || x[i] > uppers[i]) return false;
            return true;
        }
    }
}
