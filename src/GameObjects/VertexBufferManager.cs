using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Hackwork.Screens;
using Wintellect.PowerCollections;

namespace Hackwork.GameObjects
{
    /// <summary>
    /// This class is used to store the contents of a game-world in vertex-buffers. The goal is to render the complete
    /// world in as fast and light-weighted a manner as possible.
    /// </summary>
    [Serializable]
    class VertexBufferManager
    {
        /// <summary>
        /// Amounts of vertices that are stored in one single vertex-buffer.
        /// </summary>
        private const int VBufferSize = 65000;

        /// <summary>
        /// The network in which all the geometry is stored.
        /// </summary>
        private OrderedBag<HalfSeg> mSegments;

        /// <summary>
        /// A special list of arrays used to store the vertices of all geometry in format which can later be transferred
        /// to VertexBuffers.
        /// </summary>
        private List<VertexPositionColor[]> mVertices;

        /// <summary>
        /// A list of VertexBuffers in which all the geometry is stored. These can be quite big and there aren't many of them
        /// but the whole game-world is rendered just from these.
        /// </summary>
        [NonSerialized]
        private List<VertexBuffer> mVertexBuffers;

        /// <summary>
        /// A convenient reference to the Game-object.
        /// </summary>
        [NonSerialized]
        private Hackwork mHackwork;

        /// <summary>
        /// A convenient reference to the GameScreen-object.
        /// </summary>
        private GameScreen mScreen;

        /// <summary>
        /// Whether a batch of color-changes is currently running, i.e. whether transfers to the GPU are delayed.
        /// </summary>
        private bool mInColorChangeBatch;

        /// <summary>
        /// The segs whose color has changed since the last update.
        /// </summary>
        private OrderedSet<HalfSeg> mChangeColorNodes;

        /// <summary>
        /// The segs that have been inserted since the last update.
        /// </summary>
        private OrderedSet<HalfSeg> mInsertedNodes;

        /// <summary>
        /// We store a basic effect for drawing our vertex-buffers, this is more performant than setting the render-
        /// parameters anew for every single vertex-buffer.
        /// </summary>
        [NonSerialized]
        private BasicEffect mBasicEffect;

        /// <summary>
        /// This is a list of vertex-buffers that are "dirty", that is they have been changed and need to be transmitted
        /// from RAM to GPU in order to update their visuals.
        /// </summary>
        private readonly OrderedSet<int> mDirtyBuffers = new OrderedSet<int>();

        /// <summary>
        /// Shared effect for every buffer. Vertex colours are turned on so each segment is drawn in
        /// the colour written into its vertices.
        /// </summary>
        public VertexBufferManager(OrderedBag<HalfSeg> segments, Hackwork h, GameScreen s)
        {
            mSegments = segments;
            mBasicEffect = new BasicEffect(h.GraphicsDevice);
            mVertexBuffers = new List<VertexBuffer>();
            mVertices = new List<VertexPositionColor[]>();
            mChangeColorNodes = new OrderedSet<HalfSeg>(HalfSeg.CompareExact);
            mInsertedNodes = new OrderedSet<HalfSeg>(HalfSeg.CompareExact);

            mHackwork = h;
            mScreen = s;

            mBasicEffect.VertexColorEnabled = true;
        }

        /// <summary>
        /// Tell that a color of a seg has been changed.
        /// </summary>
        /// <param name="n">The seg that just changed.</param>
        /// <param name="reverse">The reverse version of said seg.</param>
        public void SegmentChangedColor(HalfSeg n, HalfSeg reverse)
        {
            // Only n is checked because n and its reverse are always added together. If n is
            // already queued, the reverse is too.
            if (mChangeColorNodes.IndexOf(n) != -1)
                return;

            mChangeColorNodes.Add(n);
            mChangeColorNodes.Add(reverse);
        }

        /// <summary>
        /// Tell that a color of a seg has been changed.
        /// </summary>
        /// <param name="n">The seg that just changed.</param>
        public void SingleSegmentChangedColor(HalfSeg n)
        {
            if (mChangeColorNodes.IndexOf(n) != -1)
                return;

            mChangeColorNodes.Add(n);
        }

        /// <summary>
        /// Tell that a new seg has been inserted to our network.
        /// </summary>
        /// <param name="n">The seg that was inserted.</param>
        /// <param name="reverse">The reverse version of said seg.</param>
        public void SegmentInserted(HalfSeg n, HalfSeg reverse)
        {
            // Same pairing as for colour changes: a seg and its reverse are queued together, so
            // checking n alone is enough.
            if (mInsertedNodes.IndexOf(n) != -1)
                return;

            mInsertedNodes.Add(n);
            mInsertedNodes.Add(reverse);
        }

        /// <summary>
        /// Calculates the color of an HalfSeg from its cost and intensity.
        /// </summary>
        /// <param name="node">The seg the get the color from.</param>
        /// <returns>A Color.</returns>
        #region GetNodeColor--------------------------
        private Color GetNodeColor(HalfSeg node)
        {
            // Determine mutation factor
            int r = (int)(node.CostColor - 2.0f) * 50;
            // Example: CostColor 3.0 and Intensity 1.0 give R = (3-2)*50 = 50, G = 127-30 = 97, B
            // = 255-90 = 165. The casts to int happen before multiplying, so fractional costs are
            // truncated.
            int g = 127 - (int)node.CostColor * 10;
            int b = 255 - (int)node.CostColor * 30;

            // Vary on intensity
            r = (int)(r * node.Intensity);
            g = (int)(g * node.Intensity);
            b = (int)(b * node.Intensity);

            // Alpha is always 0. The line colour comes only from RGB.
            int a = 0;

            return new Color(r, g, b, a);
        }
        #endregion

        /// <summary>
        /// Copies the geometry to the array-type used for storing the vertices. This needs to be done as a first step.
        /// </summary>
        #region CopyToArrays--------------------------
        private void CopyToArrays()
        {
            mVertices.Clear();
            // Each segment becomes one line of two vertices. Example: 70000 segments give 140000
            // vertices, stored as two full arrays of 65000 plus one array of 10000.
            int size = mSegments.Count * 2;

            // VBufferSize is even, so a segment's two vertices never fall across two arrays.
            while (mVertices.Count < (size / VBufferSize))
                mVertices.Add(new VertexPositionColor[VBufferSize]);

            // The last array is sized to the remainder only. With no segments, no array is added
            // at all.
            if (size % VBufferSize != 0)
                mVertices.Add(new VertexPositionColor[size % VBufferSize]);

            int iOffset = 0;
            foreach (var node in mSegments)
            {
                // i picks the array and j the slot inside it. A segment always occupies slots j
                // and j+1.
                int i = iOffset / VBufferSize;
                int j = iOffset % VBufferSize;

                Color color = GetNodeColor(node);

                // All geometry lies on the plane y = -0.1. Coords is the start point and Heading
                // the end point of the line.
                mVertices[i][j] = new VertexPositionColor(
                    new Vector3(node.Coords.X, -1f / 10f, node.Coords.Y),
                    color);
                mVertices[i][j + 1] = new VertexPositionColor(
                    new Vector3(node.Heading.X, -1f / 10f, node.Heading.Y),
                    color);

                iOffset += 2;
            }
        }
        #endregion

        /// <summary>
        /// Copies the geometry from our array-type to the final vertex-buffers. This should be done only for the
        /// complete network when the structure has changed, else copying of individual vertex buffers is sufficient.
        /// </summary>
        #region CopyToVertexBuffers-------------------
        private void CopyToVertexBuffers()
        {
            foreach (VertexBuffer b in mVertexBuffers)
                b.Dispose();
            mVertexBuffers.Clear();

            foreach (VertexPositionColor[] a in mVertices)
            {
                // Iterate through the list of arrays that hold the vertices ...
                for (int i = 0; i < a.Length; i = i + VBufferSize)
                {
                    // ... and sort them into buffers of an optimal size.
                    int size = i + VBufferSize < mVertices.Count ? VBufferSize : a.Length - i;
                    // Full rebuild: every buffer is recreated from the arrays. WriteOnly buffers
                    // are only ever written with SetData, never read back.
                    mVertexBuffers.Add(new VertexBuffer(mHackwork.GraphicsDevice, typeof(VertexPositionColor), size, BufferUsage.WriteOnly));
                    mVertexBuffers[mVertexBuffers.Count - 1].SetData(a, i, size);
                }
            }
        }
        #endregion

        /// <summary>
        /// Copies a change of a specific vertex-buffer to the GPU.
        /// </summary>
        /// <param name="i">The index of the buffer which has to be transferred.</param>
        #region CopyToVertexBuffer--------------------
        private void CopyToVertexBuffer(int i)
        {
            // One GPU buffer per array. All but the last are created at full size, and the last
            // matches the length of the final array.
            int size = mVertices.Count;

            // If there aren't enough vertex-buffers yet, create them.
            while (mVertexBuffers.Count < size - 1)
                mVertexBuffers.Add(new VertexBuffer(mHackwork.GraphicsDevice, typeof(VertexPositionColor), VBufferSize, BufferUsage.None));

            if (mVertexBuffers.Count < size)
                mVertexBuffers.Add(new VertexBuffer(mHackwork.GraphicsDevice, typeof(VertexPositionColor), mVertices[mVertices.Count - 1].Length, BufferUsage.None));

            // Write to the vertex-buffer
            mVertexBuffers[i].SetData(mVertices[i]);
        }

        #endregion

        /// <summary>
        /// Gets the index of any node of which there exist multiple instances with equal heading and coords. 
        /// This is mainly used to retrieve a secondary instance of a seg fast. (Just like PseudoErase did.)
        /// </summary>
        /// <param name="n">The node to get the index of.</param>
        /// <returns>The index of the wanted node. -1 if node isn't contained at all.</returns>
        #region GetArc--------------------------------
        private int GetArc(HalfSeg n)
        {
            // The forward scan assumes mSegments keeps segments with equal Coords next to each
            // other. It stops at the first one whose Heading also matches.
            int it = mSegments.IndexOf(n);

            if (it == -1)
                return -1;

            while (it < mSegments.Count && mSegments[it].Coords == n.Coords)
            {
                if (mSegments[it].Coords == n.Coords && mSegments[it].Heading == n.Heading)
                    return it;

                ++it;
            }

            return -1;
        }
        #endregion

        /// <summary>
        /// Start a batch of color-change-events.
        /// This means that the graphics-updates are delayed until the batch is flushed with EndColorChangeBatch().
        /// </summary>
        public void StartColorChangeBatch()
        {
            mInColorChangeBatch = true;
        }

        /// <summary>
        /// End a batch of color-change-events.
        /// This flushes the graphics-rate, i.e. the buffers are being updated.
        /// </summary>
        public void EndColorChangeBatch()
        {
            mInColorChangeBatch = false;
        }


        /// <summary>
        /// Updates the vertex-buffers according to the data stored in mChangeColorNodes and mInsertedNodes.
        /// This need to be called every frame after inserting nodes or changing their colors.
        /// </summary>
        public void Update()
        {
            // An insert shifts vertex positions, so everything is rebuilt from the current
            // colours. Queued colour changes are then already applied and get dropped.
            if (mInsertedNodes.Count > 0)
            {
                mInsertedNodes.Clear();
                mChangeColorNodes.Clear();
                CopyToArrays();                                         // Copy everything to vertex-arrays.
                CopyToVertexBuffers();                                  // Put that stuff in buffers.
            }

            foreach (HalfSeg n in mChangeColorNodes)
            {
                // Index from GetArc times 2 gives the first vertex of the segment. Example: index
                // 40000 gives vertex 80000, which is buffer 1, slot 15000.
                int i = GetArc(n) * 2;                                  // Position of vertex in the array.
                int buffer = i / VBufferSize;                           // Index of the VertexBuffer the vertex resides in.
                int slot = i % VBufferSize;                             // Index of the vertex in its VertexBuffer.
                Color color = GetNodeColor(n);                          // Color of the seg

                mVertices[buffer][slot].Color = color;                  // Change color in vertex arrays.
                // Whichever end slot holds, j holds the other, so both ends of the line get the same
                // colour.
                int j = slot % 2 == 0 ? slot + 1 : slot - 1;            // There are always two vertices belonging to the same seg and they occupy consecutive
                mVertices[buffer][j].Color = color;                     // indices in the array.

                // Each buffer is uploaded at most once per flush, however many of its segments
                // changed.
                if (mDirtyBuffers.IndexOf(buffer) == -1) mDirtyBuffers.Add(buffer);
            }

            mChangeColorNodes.Clear();

            // During a batch the dirty buffers keep piling up. They are uploaded on the first
            // Update after EndColorChangeBatch.
            if (!mInColorChangeBatch)
            {
                foreach (int d in mDirtyBuffers)
                    CopyToVertexBuffer(d);                              // Change VertexBuffers

                mDirtyBuffers.Clear();
            }
        }

        /// <summary>
        /// Draws the geometry contained inside the vertex-buffers with the current transformation-matrices.
        /// This is pretty fast. : )
        /// </summary>
        public void Draw()
        {
            mBasicEffect.View = mScreen.Camera.ViewMatrix;
            mBasicEffect.Projection = mScreen.Camera.ProjectionMatrix;

            foreach (var buf in mVertexBuffers)
            {
                mHackwork.GraphicsDevice.SetVertexBuffer(buf);

                // Both matrices are set once per frame, before any buffer is drawn.
                foreach (var pass in mBasicEffect.CurrentTechnique.Passes)
                {
                    pass.Apply();
                    // LineList uses two vertices per primitive, so the line count is half the
                    // vertex count.
                    mHackwork.GraphicsDevice.DrawPrimitives(PrimitiveType.LineList, 0, buf.VertexCount / 2);
                }
            }
        }

        /// <summary>
        /// Recreates all objects that are no unserialized by the BF.
        /// </summary>
        /// <param name="h">A reference to the game-object.</param>
        #region Unserialized--------------------------
        public void Unserialized(Hackwork h)
        {
            // Only the non-serialized GPU objects are rebuilt. mVertices was serialized, so the
            // buffers are filled from it without calling CopyToArrays.
            mHackwork = h;
            mBasicEffect = new BasicEffect(h.GraphicsDevice);
            mVertexBuffers = new List<VertexBuffer>();

            mBasicEffect.VertexColorEnabled = true;

            CopyToVertexBuffers();
        }
        #endregion
    }
}
