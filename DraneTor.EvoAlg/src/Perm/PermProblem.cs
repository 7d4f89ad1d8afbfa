/*
 * Base class for permutation problems. A subclass supplies Evaluate(PermVector), and Evaluate(S)
 * writes that value into sol.Fit. IsFeasible accepts a vector only if its values hold each of 0 to
 * n-1 exactly once.
 */
namespace DraneTor.EvoAlg.Perm
{
    public abstract class PermProblem<S> : IProblem<S, PermVector>
        where S : ISolution<PermVector>
    {
        protected int dimension;
        public int Dimension { get { return dimension; } }
        public PermProblem(int n)
        {
            this.dimension = n;
        }
        public abstract double Evaluate(PermVector p);
        public virtual double Evaluate(S sol)
        {
            sol.Fit = Evaluate(sol.Content);
            return sol.Fit;
        }
        public virtual bool IsFeasible(PermVector p)
        {
            return PermVector.IsPerm(p.values);
        }
    }
}
