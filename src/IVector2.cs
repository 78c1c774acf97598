/*
 * Whole-number grid coordinates that add component by component and widen implicitly to the float
 * Vector2.
 */
using UnityEngine;

namespace Pb.Collections
{
    /// <summary>
    /// Integer grid position, usable as a dictionary key.
    /// </summary>
    [System.Serializable]
    public struct IVector2
    {
        public int x;
        public int y;

        public IVector2(int x, int y)
        {
            this.x = x;
            this.y = y;
        }

        public static IVector2 operator +(IVector2 a, IVector2 b)
        {
            return new IVector2(a.x + b.x, a.y + b.y);
        }

        /// <summary>
        /// Implicit because grid-sized ints convert to float exactly; past 2^24, floats start
        /// rounding.
        /// </summary>
        public static implicit operator Vector2(IVector2 v)
        {
            return new Vector2(v.x, v.y);
        }
    }
}
