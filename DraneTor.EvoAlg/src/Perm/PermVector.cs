/*
 * Stores a permutation of 0 to n-1 in an int array and offers the edit operations the permutation
 * algorithms use: Swap, segment Reverse and order-keeping Move, plus IndexOf lookup. Equality and
 * hashing compare contents element by element. Static helpers check whether an array is a
 * permutation and draw a random one. The edit operations do no bounds checks beyond those of array
 * indexing.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace DraneTor.EvoAlg.Perm
{
    public class PermVector : IVector<int>, IEnumerable<int>, ICloneable<PermVector>
    {
        protected int n;
        /// <summary>
        /// Internal, so code in this assembly can assign the array directly. Such code must keep
        /// its length equal to n, which Length, Clone and == all read.
        /// </summary>
        internal int[] values;
        public int Length { get { return n; } }
        public int this[int index]
        {
            get { return values[index]; }
            set { values[index] = value; }
        }
        private PermVector() { }
        /// <summary>
        /// With bInit, the vector is the identity 0, 1, ..., n-1; without it, every entry is 0.
        /// </summary>
        public PermVector(int n, bool bInit = true)
        {
            this.n = n;
            values = new int[n];
            if (bInit)
                for (int i = 0; i < n; i++) values[i] = i;
        }
        public PermVector(int[] array)
        {
            this.n = array.Length;
            // ToArray copies the array, so later changes to array do not reach this vector.
            this.values = array.ToArray(); 
        }
        public override string ToString()
        {
            var sb = new StringBuilder("{");
            for (int i = 0; i < values.Length; i++)
            {
                sb.Append(values[i]);
                sb.Append(',');
            }
            // Replaces the trailing comma with a brace, giving for example {3,1,2}; an empty
            // vector yields {}.
            if (sb.Length > 1) sb[sb.Length - 1] = '}';
            else sb.Append('}');
            return sb.ToString();
        }
        public override bool Equals(object obj)
        {
            var v2 = obj as PermVector;
            if (ReferenceEquals(v2, null)) return false;
            return this == v2;
        }
        public override int GetHashCode()
        {
            // Hashes the array contents, so equal vectors hash alike, matching Equals.
            return StructuralComparisons.StructuralEqualityComparer.GetHashCode(values);
        }
        public IEnumerator<int> GetEnumerator()
        {
            for (int i = 0; i < values.Length; i++)
                yield return values[i];
        }
        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
        public PermVector Clone()
        {
            // The copy gets its own array, so edits to either vector stay separate.
            var p1 = new PermVector(n, false);
            values.CopyTo(p1.values, 0);
            return p1;
        }
        #region Permutation operator
        public int IndexOf(int v)
        {
            for (int i = 0; i < values.Length; i++)
                if (values[i] == v) return i;
            // Linear scan that returns -1 when v is absent.
            return -1;
        }
        // swap two elements
        public void Swap(int i, int j)
        {
            var tmp = values[i]; values[i] = values[j]; values[j] = tmp;
        }
        // reverse part of the vector, the part is from i to j, inclusive
        public void Reverse(int i, int j)
        {
            // Swaps mirrored pairs up to the midpoint; for example, Reverse(1, 4) swaps 1 with 4
            // and 2 with 3. When i > j, the loop does not run and nothing changes.
            for (int t = i; t <= (i + j) / 2; t++)
                Swap(t, i + j - t);
        }
        // move the element from index i to index j
        // the order of elements is kept the same
        public void Move(int i, int j)
        {
            // Shifts the elements between i and j one step toward i to close the gap, then places
            // the saved element at j. For example, Move(0, 2) on [a, b, c, d] gives [b, c, a, d].
            int tmp = values[i];
            if (j > i)
            {
                for (int m = i; m < j; m++)
                    values[m] = values[m + 1];
            }
            else if (j < i)
            {
                for (int m = i; m > j; m--)
                    values[m] = values[m - 1];
            }
            values[j] = tmp;
        }
        #region operator overiding
        public static bool operator ==(PermVector p1, PermVector p2)
        {
            // Two nulls compare equal, while a single null compares unequal.
            if (ReferenceEquals(p1, null) || ReferenceEquals(p2, null)) return ReferenceEquals(p1, p2);
            if (p1.n != p2.n) return false;
            for (int i = 0; i < p1.n; i++)
                if (p1.values[i] != p2.values[i]) return false;
            return true;
        }
        public static bool operator !=(PermVector p1, PermVector p2)
        {
            return !(p1 == p2);
        }
        #endregion
        #endregion permutation operator

        #region static methods
        public static bool IsPerm(int[] x)
        {
            int count = x.Length;
            var lst = new List<int>(x);
            while (lst.Count > 0)
            {
                // Looks for n-1, n-2, ..., 0 in turn and removes each match. A missing value,
                // which any duplicate or out-of-range entry causes, returns false. For example,
                // [2, 0, 1] passes, and [0, 0, 2] fails when 1 is not found. An empty array
                // passes.
                int index = lst.IndexOf(--count);
                if (index < 0) return false;
                else lst.RemoveAt(index);
            }
            return true;
        }
        public static PermVector CreateRandom(Random rand, int n)
        {
            var p1 = new PermVector(n, false);
            var lst1 = new List<int>(n);
            for (int i = 0; i < n; i++)
                lst1.Add(i);
            int index = 0;
            while (lst1.Count > 0)
            {
                // Draws without replacement from the remaining values, so each ordering is equally
                // likely if rand.Next is uniform. RemoveAt makes this O(n squared).
                int d = rand.Next(0, lst1.Count);
                p1.values[index++] = lst1[d];
                lst1.RemoveAt(d);
            }
            return p1;
        }
        #endregion
    }
}
