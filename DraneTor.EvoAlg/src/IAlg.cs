using System;
using System.Collections.Generic;

namespace DraneTor.EvoAlg
{
    /// <summary>
    /// Operator that also receives the individual's index in the population.
    /// </summary>
    public delegate S SingleSolutionOperatorWithInd<S>(S sol, int index);
    public delegate S SingleSolutionOperator<S>(S sol);
    public delegate S DoubleSolutionOperator<S>(S sol1, S sol2);
    /// <summary>
    /// Operator producing two offspring from two parents.
    /// </summary>
    public delegate Tuple<S, S> DoubleToDoubleSolutionOperator<S>(S sol1, S sol2);
    /// <summary>
    /// Defines an evolutionary algorithm.
    /// </summary>
    /// <typeparam name="P">The type of the problem.</typeparam>
    /// <typeparam name="S">The type of the solution.</typeparam>
    /// <typeparam name="R">The type of the representation.</typeparam>
    /// <seealso cref="DraneTor.EvoAlg.IAlg{P, S, R}" />
    public interface IAlg<P, S, R> where P : IProblem<S, R> where S : ISolution<R>
    {
        /// <summary>
        /// Label used to tell algorithms apart in results.
        /// </summary>
        string Name { get; set; }
        /// <summary>
        /// Gets or sets the problem.
        /// </summary>
        /// <value>
        /// The problem.
        /// </value>
        P Problem { get; set; }
        /// <summary>
        /// Gets the nfe.
        /// </summary>
        /// <value>
        /// The nfe.
        /// </value>
        int Nfe { get; }
        /// <summary>
        /// Gets the iteration.
        /// </summary>
        /// <value>
        /// The current iteration.
        /// </value>
        int Iter { get; }
        /// <summary>
        /// Gets or sets the size of the population.
        /// </summary>
        /// <value>
        /// The size of the population.
        /// </value>
        int Size { get; set; }
        /// <summary>
        /// Gets the population.
        /// </summary>
        /// <value>
        /// The population.
        /// </value>
        IEnumerable<S> Pop { get; }
        /// <summary>
        /// Gets the best.
        /// </summary>
        /// <value>
        /// The best solution of the population.
        /// </value>
        S Best { get; }

        /// <summary>
        /// Inits the population.
        /// </summary>
        void InitPop();
        /// <summary>
        /// Evolves this instance.
        /// </summary>
        void Evolve();

        /// <summary>
        /// Resets this instance.
        /// </summary>
        void Reset();

        /// <summary>
        /// Solves the problem with specific iterations.
        /// </summary>
        /// <param name="iters">The number of iteration of evolution.</param>
        /// <returns>the best solution found</returns>
        S Solve(int iters);


        /// <summary>
        /// Solves the problem with specific iterations.
        /// </summary>
        /// <param name="iters">The number of iteration of evolution.</param>
        /// <param name="time">The consumed time.</param>
        /// <returns>the best solution found</returns>
        S Solve(int iters, out long time);

        /// <summary>
        /// Solves the problem with specific function evaluations.
        /// </summary>
        /// <param name="nfes">The number of function evaluations.</param>
        /// <returns>the best solution found</returns>
        S SolveF(int nfes);


        /// <summary>
        /// Solves the problem with specific function evaluations.
        /// </summary>
        /// <param name="nfes">The number of function evaluations.</param>
        /// <param name="time">The consumed time.</param>
        /// <returns>the best solution found</returns>
        S SolveF(int nfes, out long time);
    }
}
