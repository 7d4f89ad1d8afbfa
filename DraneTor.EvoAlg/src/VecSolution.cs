/*
 * Pairs a content vector with its fitness. Ordering uses Fit alone, while Equals and GetHashCode
 * use Content alone, so two solutions with equal content but different Fit are equal yet do not
 * compare as equal. Clone copies the content through its own Clone and carries Fit over.
 */
namespace DraneTor.EvoAlg {
	using System;
  using System.Text;

  public class VecSolution<R, e> : ISolution<R>, IComparable<ISolution<R>>, ICloneable<VecSolution<R,e>>
    where R: IVector<e>, ICloneable<R> {

    #region Properties
    public double Fit { get; set; }
    public R Content { get; set; }
    #endregion

    #region Constructors
    public VecSolution() { }
    public VecSolution(R content) { this.Content = content; }
    #endregion

    #region ICloneable<C> Methods
    public virtual VecSolution<R, e> Clone() {
      var child = new VecSolution<R, e>(this.Content.Clone());
      child.Fit = this.Fit;
      return child;
    }
    #endregion

    #region IComparable<C> Methods
    public int CompareTo(VecSolution<R, e> sol) {
      return this.Fit.CompareTo(sol.Fit);
    }
    int IComparable<ISolution<R>>.CompareTo(ISolution<R> sol) {
      return this.Fit.CompareTo(sol.Fit);
    }
    #endregion

    public override bool Equals(object obj) {
      // Both sides are object here, so this is a reference check.
      if (this == obj) return true;
      var v = obj as VecSolution<R, e>;
      if (v == null) return false;
      return Content.Equals(v.Content);
    }
    public override int GetHashCode() {
      return Content.GetHashCode();
    }

    public override string ToString() {
      StringBuilder s = new StringBuilder(Content.ToString());
      // Relies on Content.ToString ending in ']': [0.10,0.20] with Fit 1.5 becomes
      // [0.10,0.20(1.500).
      s[s.Length - 1] = '('; // replace the tailing ] with ( for indicating the fit value.
      s.Append(string.Format("{0:F3}", Fit));
      s.Append(')');
      return s.ToString();
    }
  }
}
