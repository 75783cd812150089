using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Grappling_Game
{
    /// <summary>
    /// Represents a part of the UI with definitive size and organizational proportions.
    /// Inherits from UIObject to allow it to be contained within another UIPane.
    /// </summary>
    public class UIPane : UIObject
    {
        /// <summary>
        /// Indexed [column, row]; cells can be null and are skipped by every loop.
        /// </summary>
        private UIObject[,] items;
        /// <summary>
        /// At least 2 when spacing is on, otherwise 0; the same gap is used between cells and at
        /// the edges.
        /// </summary>
        private float paddingNumber;

        private bool autoReposition;
        private bool autoResize;
        private bool squareItems;

        public UIObject this[int xIndex, int yIndex]
        {
            get
            {
                return items[xIndex, yIndex];
            }
        }

        #region Overrides

        public override Vector2 Position
        {
            get
            {
                return new Vector2(Rect.X, Rect.Y);
            }
            set
            {
                // Holds the old position, so value - oldPosition is the move delta given to every
                // child.
                Vector2 oldPosition = new Vector2(Rect.X, Rect.Y);
                SetRect(new FloatRect(value.X, value.Y, Rect.Width, Rect.Height));
                if (items != null)
                {
                    //iterate through the 2D array, updating each UIObject's position accordingly
                    UIObject[,] items = this.items;
                    int xMax = items.GetUpperBound(0);
                    int yMax = items.GetUpperBound(1);
                    for (int x = items.GetLowerBound(0); x <= xMax; x++)
                    {
                        for (int y = items.GetLowerBound(1); y <= yMax; y++)
                        {
                            if (items[x, y] != null)
                            {
                                items[x, y].Position += (value - oldPosition); //repositions the UI by the exact amount this UIPane moved
                            }
                        }
                    }
                }
            }
        }

        public override Vector2 Size
        {
            get
            {
                return new Vector2(Rect.Width, Rect.Height);
            }
            set
            {
                SetRect(new FloatRect(Rect.X, Rect.Y, value.X, value.Y));
                // Resizing refits children only when auto layout is on; otherwise they keep their
                // own geometry.
                if (items != null && (autoResize || autoReposition))
                {
                    RefitItems();
                }
            }
        }

        #endregion



        public PaddingLevel AmountOfSpacing
        { get; private set; }

        public UIPane(int xPos, int yPos, int width, int height, Color backgroundColor, UIObject[] elements, int[] dimensions,
            PaddingLevel amountOfSpacing, bool autoPositionItems = true, bool autoSizeItems = true, bool makeSquares = false) :
            base(ResourceManager.SinglePixelTexture, xPos, yPos, width, height, backgroundColor)
        {
            if (elements == null)
            {
                throw new ArgumentNullException("Array \"elements\" can't be null!");
            }

            //if the given dimensions array is null or invalid, assume a column of elements
            if (dimensions == null || dimensions.Length < 2 || dimensions[0] < 1 || dimensions[1] < 1)
            {
                dimensions = new int[] { elements.Length, 1 };
            }

            this.items = new UIObject[dimensions[0], dimensions[1]];
            this.AmountOfSpacing = amountOfSpacing;
            this.autoReposition = autoPositionItems;
            this.autoResize = autoSizeItems;
            this.squareItems = makeSquares;

            //include repositioning/sizing within the arrays
            //positions them in a given 2D array like so:
            /*
             * -----------------
             * | 0, 0 | 1, 0   |
             * -----------------
             * | 0, 1 | 1, 1   |
             * -----------------
             */
            //as such, the array 'items' indexes with a column first, then row: items[x, y]
            //aka items[columnIndex, rowIndex]

            if (autoPositionItems | autoSizeItems) //shorten the if-statements by storing the paddingNumber for later
            {
                //obtain the amount of padding, but cancel it if none should be applied
                paddingNumber = 0;
                if (this.AmountOfSpacing != PaddingLevel.None)
                {
                    //this number helps space out the elements based on the total width and height, AND the number of elements there are to fit
                    paddingNumber = (float)Math.Max(Math.Min(width / Math.Pow(dimensions[0] + 1, 2), height / Math.Pow(dimensions[1] + 1, 2)), 2);
                }

                //shuffling : width = columns, height = rows
                float elementWidth = (width - this.paddingNumber * (dimensions[0] + 1)) / dimensions[0];
                float elementHeight = (height - this.paddingNumber * (dimensions[1] + 1)) / dimensions[1];

                for (int x = 0; x < dimensions[0]; x++) //increment the index in the 'elements' array in such a way that maintains the 2D ordering
                {
                    for (int y = 0; y < dimensions[1]; y++)
                    {
                        // elements is row-major; a short array throws IndexOutOfRange here.
                        UIObject item = elements[y * dimensions[0] + x];
                        items[x, y] = item;

                        if (item != null)
                        {
                            if (autoPositionItems)
                            {
                                // Positions are truncated to int to keep items on whole pixels;
                                // RefitItems does not truncate.
                                item.Position = new Vector2((int)(this.paddingNumber + x * (elementWidth + this.paddingNumber)), (int)(this.paddingNumber + y * (elementHeight + this.paddingNumber))) + this.Position;
                            }
                            if (autoSizeItems)
                            {
                                if (makeSquares)
                                {
                                    //if the pane aims to make the ui objects squares, use the smallest dimension as the side length
                                    float smallestDimension = Math.Min(elementWidth, elementHeight);
                                    // Square items stay in the cell's top-left corner and are not
                                    // centred.
                                    item.Size = new Vector2(smallestDimension, smallestDimension);
                                }
                                else
                                {
                                    item.Size = new Vector2(elementWidth, elementHeight);
                                }
                            }
                        }
                    }
                }
            }
            else
            {
                //still need to set up the items array with incrementing the index correctly:
                for (int x = 0; x < dimensions[0]; x++)
                {
                    for (int y = 0; y < dimensions[1]; y++)
                    {
                        items[x, y] = elements[y * dimensions[0] + x];
                    }
                }
            }
        }

        public override void Start()
        {
            UIObject[,] items = this.items;
            int xMax = items.GetUpperBound(0);
            int yMax = items.GetUpperBound(1);
            for (int x = items.GetLowerBound(0); x <= xMax; x++)
            {
                for (int y = items.GetLowerBound(1); y <= yMax; y++)
                {
                    UIObject item = items[x, y];
                    if (item != null)
                    {
                        item.ParentWorld = ParentWorld;
                        item.Start();
                    }
                }
            }
        }

        public override void Update()
        {
            UIObject[,] items = this.items;
            int xMax = items.GetUpperBound(0);
            int yMax = items.GetUpperBound(1);
            for (int x = items.GetLowerBound(0); x <= xMax; x++)
            {
                for (int y = items.GetLowerBound(1); y <= yMax; y++)
                {
                    UIObject item = items[x, y];
                    if (item != null)
                    {
                        item.Update();
                    }
                }
            }
        }

        public override void Draw(SpriteBatch sb)
        {
            if (!IsActive)
            {
                return;
            }

            base.Draw(sb); //draw the background of this UI pane

            UIObject[,] items = this.items;
            int xMax = items.GetUpperBound(0);
            int yMax = items.GetUpperBound(1);
            for (int x = items.GetLowerBound(0); x <= xMax; x++)
            {
                for (int y = items.GetLowerBound(1); y <= yMax; y++)
                {
                    UIObject item = items[x, y];
                    if (item != null)
                    {
                        item.Draw(sb);
                    }
                }
            }
        }

        /// <summary>
        /// Re-fits the size of the items inside this UIPane, according to the autoResize and autoReposition parameters.
        /// </summary>
        public void RefitItems()
        {
            //see the constructor method for the equations within
            int columns = items.GetLength(0);
            int rows = items.GetLength(1);

            //for resizing the UIPane, update the PaddingNumber
            if (this.AmountOfSpacing != PaddingLevel.None)
            {
                // Integer division here gives results that can differ from the constructor's
                // floating-point gap.
                this.paddingNumber = Math.Max(Math.Min((int)this.Size.X / (int)Math.Pow(columns + 1, 2), (int)this.Size.Y / (int)Math.Pow(rows + 1, 2)), 2);
            }

            float elementWidth = (this.Size.X - this.paddingNumber * (columns + 1)) / columns;
            float elementHeight = (this.Size.Y - this.paddingNumber * (rows + 1)) / rows;

            for (int x = 0; x < columns; x++)
            {
                for (int y = 0; y < rows; y++)
                {
                    UIObject item = items[x, y];

                    if (item != null)
                    {
                        if (autoReposition)
                        {
                            // Relative to this.Position, so after SetRect this uses the new
                            // position.
                            item.Position = new Vector2(this.paddingNumber + x * (elementWidth + this.paddingNumber), this.paddingNumber + y * (elementHeight + this.paddingNumber)) + this.Position;
                        }
                        if (autoResize)
                        {
                            if (squareItems)
                            {
                                //if the pane aims to make the ui objects squares, use the smallest dimension as the side length
                                float smallestDimension = Math.Min(elementWidth, elementHeight);
                                item.Size = new Vector2(smallestDimension, smallestDimension);
                            }
                            else
                            {
                                item.Size = new Vector2(elementWidth, elementHeight);
                            }
                        }
                    }
                }
            }
        }
    }
}
