using System.Collections;
using System.Collections.Generic;

namespace DraneTor.EvoAlg
{
    // @titile IVector (generic) interface
    /// <summary>
    /// The interface definition of vector.
    /// </summary>
    /// <typeparam name="E">The type of the element.</typeparam>
    /// <seealso cref="System.Collections.Generic.IEnumerable{E}" />
    public interface IVector<E> : IEnumerable<E>
    {
        /// <summary>
        /// Element access by position, valid from 0 to Length - 1.
        /// </summary>
        E this[int index] { get; set; }
        int Length { get; }
    }
}
