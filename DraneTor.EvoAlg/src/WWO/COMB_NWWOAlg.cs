/*
 * Water-wave search over discrete vectors where lower Fit is better. InitPop creates and evaluates
 * the population, records best and worst, and starts every wavelength at half the dimension;
 * Calculate rescales wavelengths from fitness. Propagate applies MoveP at a random number of
 * positions, and Break tries MoveB at several positions one at a time, keeping the best trial.
 * With CanFitIncrement set, fitness may be updated by adding the increments the moves return
 * instead of calling Evaluate.
 */
namespace DraneTor.EvoAlg.WWO {
  using System;

  /// <summary>
  /// Neighbourhood Search based Water Wave Optimization Algorithm for combinatorial 0/1 optimization.
  /// </summary>
  public abstract class COMB_NWWOAlg<P, S, R, e> : SimWWOAlg<P, S, R, e>
    where P : IProblem<S, R>
    where S : VecSolution<R, e>, new()
    where R : IVector<e>, ICloneable<R> {

    #region Properties
    public bool CanFitIncrement { get; set; }
    public int UpperIncSteps { get; set; }
    #endregion

    #region Constructors
    public COMB_NWWOAlg(): base() {
      this.Name = "COMB_NWWO";
    }
    public COMB_NWWOAlg(P problem, int seed = 0): base(problem, seed) {
      this.Name = "COMB_NWWO";
    }
    #endregion

    #region Virtual Methods
    public override void InitPop() {
      pop = Factory.CreatePop(this.size);
      Evaluate(pop[0]);
      worst = best = pop[0];
      iBest = iWorst = 0;
      for (int i = 1; i < size; i++) {
        Evaluate(pop[i]);
        if (pop[i].Fit < best.Fit) {
          best = pop[i];
          iBest = i;
        } else if (pop[i].Fit > worst.Fit) {
          worst = pop[i];
          iWorst = i;
        }
      }
      wavelengths = new double[size];
      // Integer division: a dimension of 7 gives 3.
      var hf = Problem.Dimension / 2;
      for (int i = 0; i < size; i++)
        wavelengths[i] = hf;
    }
    public override void SetParameters() {
      base.SetParameters();
      this.UpperIncSteps = 2;
    }

    public override void Calculate() {
      // epsilon keeps rng above zero when all fits are equal. The best gets about Dimension^0,
      // near 1, the worst about Dimension; with Dimension 10, best 2 and worst 6, a fit of 4 gives
      // about 3.16.
      double rng = worst.Fit - best.Fit + epsilon;
      for (int i = 0; i < pop.Length; i++)
        wavelengths[i] = Math.Pow(Problem.Dimension, (pop[i].Fit - best.Fit + epsilon) / rng);
    }

    public virtual bool NoNewEva(S sol, int index) {
      // Increments replace a full evaluation only for solutions whose wavelength is under
      // UpperIncSteps, set to 2 by SetParameters.
      return CanFitIncrement && wavelengths[index] < UpperIncSteps;
    }

    public override S Propagate(S sol, int index) {
      S s = new S();
      s.Content = sol.Content.Clone();
      s.Fit = sol.Fit;
      // Draws a count from 1 to the rounded wavelength inclusive.
      int length = Rand.Next(1, (int)Math.Round(wavelengths[index]) + 1);
      int[] indices = RandomSelectKIndicies(Problem.Dimension, length);
      Array.Sort(indices);
      double incFit = 0.0;
      foreach (var i in indices) {
        incFit += MoveP(s, index, i);
      }
      if (NoNewEva(sol, index)) {
        s.Fit += incFit;
      } else {
        Evaluate(s);
      }
      return s;
    }

    public override S Break(S sol, int index, int times) {
      // Caps the number of trials at half the dimension, rounded down.
      if (times >= Problem.Dimension / 2) times = Problem.Dimension / 2;
      S fsol = sol;
      S s;
      int[] indices = RandomSelectKIndicies(Problem.Dimension, times);
      Array.Sort(indices);
      double incFit;
      // Every trial starts from a fresh copy of sol, so moves do not accumulate; if no trial has a
      // lower Fit, sol itself is returned.
      foreach (var i in indices) {
        s = new S();
        s.Content = sol.Content.Clone();
        s.Fit = sol.Fit;
        incFit = MoveB(s, index, i);
        if (CanFitIncrement) {
          s.Fit += incFit;
        } else {
          Evaluate(s);
        }
        if (s.Fit < fsol.Fit)
          fsol = s;
      }
      return fsol;
    }
    #endregion
  }
}
