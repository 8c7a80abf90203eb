/*
 * An immutable grid slot given by form and position, with value equality and an order by form
 * first, then position.
 */
using System;

namespace SolneDor.Base
{
    public class GridPosition : IComparable
    {
        public readonly long Form;
        public readonly long Position;
        /// <summary>
        /// Both coordinates default to -1.
        /// </summary>
        public GridPosition() : this(-1, -1) { }

        public GridPosition(long form, long position)
        {
            Form = form;
            Position = position;
        }

        public override string ToString()
        {
            return string.Format("Form {0}, Position {1}", Form, Position);
        }

        public override bool Equals(object obj)
        {
            if (obj == null)
                return false;

            GridPosition other = obj as GridPosition;
            if (other == null)
                return false;

            return Form == other.Form && Position == other.Position;
        }

        public override int GetHashCode()
        {
            // Computed in long and truncated to int: form 2, position 5 gives 2 * 2357 + 5 = 4719.
            return (int)((Form * 2357) + Position);
        }

        /// <summary>
        /// Null or a non-GridPosition returns 1, so it sorts before this instance.
        /// </summary>
        public int CompareTo(object obj)
        {
            GridPosition other = obj as GridPosition;
            if (other == null)
                return 1;

            if (Form > other.Form)
            {
                return 1;
            }

            if (Form < other.Form)
            {
                return -1;
            }

            if (Position > other.Position)
            {
                return 1;
            }

            if (Position < other.Position)
            {
                return -1;
            }

            return 0;
        }
        
    }
}
