using System;

namespace DraneTor.EvoAlg
{
    /// <summary>
    /// Defines a generic cloneable.
    /// </summary>
    /// <typeparam name="T">the type of the instance</typeparam>
    // @titile ICloneable interface
    public interface ICloneable<T>
    {
        /// <summary>
        /// Typed clone, avoiding the object cast of System.ICloneable.
        /// </summary>
        T Clone();
    }
}
