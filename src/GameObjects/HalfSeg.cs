using System;
using Microsoft.Xna.Framework;

namespace Hackwork.GameObjects
{
    [Serializable]
    public class HalfSeg : IComparable<HalfSeg>
    {
        /// <summary>
        /// Only Coords takes part in CompareTo. Heading is added as a tie-break only in
        /// CompareExact.
        /// </summary>
        private Vector2 mCoords, mHeading;
        private float mCost, mCostColor;
        /// <summary>
        /// Intensity of BioTanks shield - cut of shield area.
        /// If the player owns the HalfSeg, this is always 1, same for an
        /// Ai.
        /// If no one owns the HalfSeg, it can have an intensity between
        /// greater than 0 and smaller than 1.
        /// </summary>
        private float mIntensity = 1;
        /// <summary>
        /// When the BioTank shield doesn't reach either of the Nodes it connects,
        /// but the Nodes are owned by a player, this provides the owner
        /// of Node1
        /// </summary>
        private Node mOwner1;
        /// <summary>
        /// When the BioTank shield doesn't reach either of the Nodes it connects,
        /// but the Nodes are owned by a player, this provides the owner
        /// of Node2
        /// </summary>
        private Node mOwner2;

        public HalfSeg(Vector2 coords, Vector2 heading, float cost,
            Node owner1, Node owner2)
        {
            mCoords = coords;
            mHeading = heading;
            mCost = cost;
            // CostColor starts equal to Cost but is set separately through its own property
            // afterward.
            mCostColor = cost;
            mOwner1 = owner1;
            mOwner2 = owner2;
        }

        public Vector2 Coords
        {
            get { return mCoords; }
            set { mCoords = value; }
        }

        public Vector2 Heading
        {
            get { return mHeading; }
            set { mHeading = value; }
        }

        public float Cost
        {
            get { return mCost; }
            set { mCost = value; }
        }

        public float Intensity
        {
            get { return mIntensity; }
            set { mIntensity = value; }
        }

        public float CostColor
        {
            get { return mCostColor; }
            set { mCostColor = value; }
        }

        public Node Owner1
        {
            get { return mOwner1; }
        }
        public Node Owner2
        {
            get { return mOwner2; }
        }

        #region IComparable<HalfSeg> Members

        /// <summary>
        /// Orders by X, then by Y. Segments at the same coordinates compare equal even when their
        /// headings differ.
        /// </summary>
        public int CompareTo(HalfSeg rhs)
        {
            if (rhs == null)
            {
                // A null rhs compares equal rather than ordering before or after.
                return 0;
            }

            // A NaN coordinate fails both the < test and Equals, so it falls through to 1 either
            // way round.
            if (Coords.X < rhs.Coords.X)
            {
                return -1;
            }
            else if (Coords.X.Equals(rhs.Coords.X))
            {
                if (Coords.Y < rhs.Coords.Y)
                {
                    return -1;
                }
                else if (Coords.Y.Equals(rhs.Coords.Y))
                {
                    return 0;
                }
            }

            return 1;
        }

        /// <summary>
        /// Full ordering for segments that share coordinates: position first, then Heading.X, then
        /// Heading.Y.
        /// </summary>
        public static int CompareExact(HalfSeg lhs, HalfSeg rhs)
        {
            // If either side is null the result is 0, no matter which side it is.
            if (rhs == null || lhs == null)
            {
                return 0;
            }

            int val = lhs.CompareTo(rhs);
            if (val != 0)
            {
                return val;
            }

            // Exact vector equality lets identical headings return 0 before the component checks
            // run.
            if (lhs.Heading == rhs.Heading)
            {
                return 0;
            }

            if (lhs.Heading.X < rhs.Heading.X)
            {
                return -1;
            }
            if (lhs.Heading.X > rhs.Heading.X)
            {
                return 1;
            }
            if (lhs.Heading.Y < rhs.Heading.Y)
            {
                return -1;
            }
            if (lhs.Heading.Y > rhs.Heading.Y)
            {
                return 1;
            }

            return 0;
        }

        #endregion
    }
}
