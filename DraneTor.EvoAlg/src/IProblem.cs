namespace DraneTor.EvoAlg
{
    // @titile IProblem interface
    /// <summary>
    /// Defines the optimization problem that can be solved by DraneTor.EvoAlg.IAlg instance
    /// </summary>
    /// <typeparam name="S">The type of the solution.</typeparam>
    /// <typeparam name="R">The type of the representation.</typeparam>
    public interface IProblem<S, R> where S : ISolution<R>
    {
        // @param name="dimension" Dimension of this problem
        int Dimension { get; }
        /// <summary>
        /// Evaluates a raw representation; no solution object is updated.
        /// </summary>
        double Evaluate(R vector);
        double Evaluate(S solution);
        /// <summary>
        /// Feasibility is checked separately from evaluation.
        /// </summary>
        bool IsFeasible(R vector);
    }
}
