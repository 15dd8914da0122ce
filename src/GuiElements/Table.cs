using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Hackwork.Screens;

namespace Hackwork.GuiElements
{
    /// <summary>
    /// Lays gui elements out in a grid of columns and rows. Each column is as wide as its widest
    /// cell and each row as high as its highest cell, with cell spacing between them. The table's
    /// own Origin + Position is handed down to the cells when they are drawn, so an element in a
    /// cell is drawn and hit by the mouse at the same place.
    /// </summary>
    [Serializable]
    internal sealed class Table : GuiElement
    {
        /// <summary>
        /// Cells by column, then row; empty cells are null.
        /// </summary>
        private List<List<GuiElement>> mCells;
        private float mXCellspacing;
        private float mYCellspacing;

        public Table(Hackwork h, Screen s)
            : base(h, s)
        {
            mCells = new List<List<GuiElement>>();
            mXCellspacing = 10;
            mYCellspacing = 10;
            CellAlignment = TableAlign.Center;
        }

        /// <summary>
        /// Horizontal place of each cell within its column; rows are always centred vertically.
        /// </summary>
        public TableAlign CellAlignment { get; set; }

        public float XCellspacing
        {
            get { return mXCellspacing; }
            set
            {
                mXCellspacing = value;
                ComputeDimensions();
            }
        }

        public float YCellspacing
        {
            get { return mYCellspacing; }
            set
            {
                mYCellspacing = value;
                ComputeDimensions();
            }
        }

        /// <summary>
        /// Puts a white Fonts/Jura label with the text into the cell.
        /// </summary>
        public void SetValueAt(int column, int row, string text)
        {
            SetValueAt(column, row, new Label(Hackwork, Screen, text, "Fonts/Jura", Color.White, 1f));
        }

        /// <summary>
        /// Puts the element into the cell, replacing what was there, and resizes the table.
        /// </summary>
        public void SetValueAt(int column, int row, GuiElement e)
        {
            while (mCells.Count <= column)
            {
                mCells.Add(new List<GuiElement>());
            }
            while (mCells[column].Count <= row)
            {
                mCells[column].Add(null);
            }
            mCells[column][row] = e;
            ComputeDimensions();
        }

        /// <summary>
        /// The element in the cell, or null when the cell is empty.
        /// </summary>
        public GuiElement GetValueAt(int column, int row)
        {
            if (column >= mCells.Count || row >= mCells[column].Count)
            {
                return null;
            }
            return mCells[column][row];
        }

        /// <summary>
        /// Empties the cell; empty cells at the end of its column, and empty columns at the end,
        /// are dropped, so removing the last row shrinks the table. The element itself is not
        /// unloaded.
        /// </summary>
        public void RemoveValueAt(int column, int row)
        {
            if (GetValueAt(column, row) == null)
            {
                return;
            }
            List<GuiElement> cells = mCells[column];
            cells[row] = null;
            while (cells.Count > 0 && cells[cells.Count - 1] == null)
            {
                cells.RemoveAt(cells.Count - 1);
            }
            while (mCells.Count > 0 && mCells[mCells.Count - 1].Count == 0)
            {
                mCells.RemoveAt(mCells.Count - 1);
            }
            ComputeDimensions();
        }

        /// <summary>
        /// Sizes the table from its columns' widest and rows' highest cells plus the spacing
        /// between them. For example columns 100 and 50 wide with XCellspacing 10 give a width of
        /// 160.
        /// </summary>
        public void ComputeDimensions()
        {
            float[] widths = ColumnWidths();
            float[] heights = RowHeights();
            Vector2 dimension = Vector2.Zero;
            foreach (float w in widths)
            {
                dimension.X += w + mXCellspacing;
            }
            foreach (float h in heights)
            {
                dimension.Y += h + mYCellspacing;
            }
            // Spacing lies only between cells, not after the last column or row.
            Dimension = Vector2.Max(dimension - new Vector2(mXCellspacing, mYCellspacing), Vector2.Zero);
        }

        private float[] ColumnWidths()
        {
            float[] widths = new float[mCells.Count];
            for (int c = 0; c < mCells.Count; c++)
            {
                foreach (GuiElement e in mCells[c])
                {
                    if (e != null)
                    {
                        widths[c] = Math.Max(widths[c], e.Dimension.X);
                    }
                }
            }
            return widths;
        }

        private float[] RowHeights()
        {
            int rows = 0;
            foreach (List<GuiElement> column in mCells)
            {
                rows = Math.Max(rows, column.Count);
            }
            float[] heights = new float[rows];
            foreach (List<GuiElement> column in mCells)
            {
                for (int r = 0; r < column.Count; r++)
                {
                    if (column[r] != null)
                    {
                        heights[r] = Math.Max(heights[r], column[r].Dimension.Y);
                    }
                }
            }
            return heights;
        }

        /// <summary>
        /// Places every cell at the table's Origin + Position plus its place in the grid, then
        /// draws it. The placing is done again every draw, so cells follow the table and changes
        /// of their size.
        /// </summary>
        public override void Draw()
        {
            ComputeDimensions();
            float[] widths = ColumnWidths();
            float[] heights = RowHeights();
            float x = Origin.X + Position.X;
            for (int c = 0; c < mCells.Count; c++)
            {
                float y = Origin.Y + Position.Y;
                for (int r = 0; r < mCells[c].Count; r++)
                {
                    GuiElement e = mCells[c][r];
                    if (e != null)
                    {
                        float free = widths[c] - e.Dimension.X;
                        float cellX = CellAlignment == TableAlign.Left ? 0 : (CellAlignment == TableAlign.Right ? free : free / 2);
                        // Cells draw and are hit at their own Origin + Position; the table's
                        // Origin + Position goes into the Position of cells, whose Origin stays
                        // zero, because ColorPicker and ToolTip draw at Position alone.
                        e.Position = new Vector2(x + cellX, y + (heights[r] - e.Dimension.Y) / 2);
                        e.Draw();
                    }
                    y += heights[r] + mYCellspacing;
                }
                x += widths[c] + mXCellspacing;
            }
        }

        /// <summary>
        /// Unloads all cells, so that buttons and checkboxes stop receiving mouse events.
        /// </summary>
        public override void UnloadContent()
        {
            foreach (List<GuiElement> column in mCells)
            {
                foreach (GuiElement e in column)
                {
                    if (e != null)
                    {
                        e.UnloadContent();
                    }
                }
            }
        }

        public override void Unserialized(Hackwork h)
        {
            base.Unserialized(h);
            // Cells hold their own game reference, so each needs restoring after load.
            foreach (List<GuiElement> column in mCells)
            {
                foreach (GuiElement e in column)
                {
                    if (e != null)
                    {
                        e.Unserialized(h);
                    }
                }
            }
        }
    }
}
