/*
 * Shows a window onto a vertical stack of UI objects and scrolls it one item at a time. The
 * constructor stacks the items, records the gap between neighbours, finds the largest start index
 * and sizes the scroll bar handle. Scroll clamps the start index, restacks the items from it and
 * works out the last visible one. Update and Draw touch only the items from visibleItemsStartIndex
 * to visibleItemsEndIndex.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System;

namespace Grappling_Game
{
    public class UIScrollView : UIObject
    {
        public UIObject[] Items { get; private set; }

        /// <summary>
        /// The vertical offset of each item from the one before it, 0 for the first; Scroll reuses
        /// these offsets to restack.
        /// </summary>
        private readonly float[] itemRelativeDistances;

        private readonly float itemsTotalHeight;

        private int visibleItemsStartIndex;

        private int visibleItemsEndIndex;

        private readonly int maxScroll;

        private readonly bool hasMargins;

        private UIObject scrollBarHandle;

        private readonly float scrollBarHandleIncrement;

        public UIScrollView(int xPos, int yPos, int width, int height, Color backgroundColor,
            bool scrollBarOnRight, bool hasMargins, bool startAtTop, UIObject[] items) : base(ResourceManager.SinglePixelTexture,
                xPos, yPos, width, height, backgroundColor)
        {
            if (items == null)
                throw new ArgumentNullException("Array \"items\" can't be null!");

            Items = items;
            this.hasMargins = hasMargins;
            itemsTotalHeight = 0;
            foreach (UIObject obj in items)
                itemsTotalHeight += obj.Rect.Height + 1;

            // Items are inset 4 pixels when there are margins, and a further 10 when the scroll
            // bar is on the left.
            int itemXPosition = xPos + (hasMargins ? 4 : 0) + (scrollBarOnRight
                ? 0 : 10);
            items[0].Position = new Vector2(itemXPosition, yPos + (hasMargins
                ? 4 : 0));

            itemRelativeDistances = new float[items.Length];
            itemRelativeDistances[0] = 0;
            for (int x = 1; x < items.Length; x++)
            {
                items[x].Position = new Vector2(itemXPosition, items[x - 1].Rect.Top + 1);
                itemRelativeDistances[x] = items[x].Position.Y - items[x - 1].Position.Y;
            }

            maxScroll = 0;
            float heightTracker = 0f;
            // Walks upward from the last item until the items no longer fit, so that maxScroll is
            // the first start index that fills the view; when all of them fit it stays 0.
            for (int x = items.Length - 1; x >= 0; x--)
            {
                // Example: six 20-pixel items in a 100-pixel view without margins reach a sum of
                // 105 at index 1, so maxScroll is 2.
                heightTracker += items[x].Rect.Height + 1;
                if (heightTracker > Rect.Height - (hasMargins ? 8 : 0))
                {
                    maxScroll = x + 1;
                    break;
                }
            }

            Color sbHandleColor = new Color(backgroundColor.ToVector3() * 0.8f);
            // There is one handle step per start index, so three start positions over 100 pixels
            // give steps of about 33.3 and a 31-pixel handle. When nothing scrolls, the step
            // equals the full height, which Draw uses to hide the handle.
            if (maxScroll > 0 && height > 0)
                scrollBarHandleIncrement = height / ((float)maxScroll + 1);
            else
                scrollBarHandleIncrement = height;
            int sbHandleHeight = (int)scrollBarHandleIncrement - 2;
            scrollBarHandle = new UIObject(ResourceManager.SinglePixelTexture, scrollBarOnRight ? xPos + width - 9 :
                xPos + 1, startAtTop ? yPos + 1 : yPos + height - sbHandleHeight - 1,8, 
                sbHandleHeight, sbHandleColor);

            // A view that starts at the bottom passes a pixel difference as the amount and relies
            // on the clamp in Scroll to land between 0 and maxScroll.
            if (startAtTop)
                Scroll(0);
            else
                Scroll((int)(itemsTotalHeight - height));
        }

        public override void Start()
        {
            foreach (UIObject item in Items)
            {
                item.ParentWorld = ParentWorld;
                item.Start();
            }
            scrollBarHandle.ParentWorld = ParentWorld;
        }

        private void Scroll(int scrollAmount)
        {
            visibleItemsStartIndex += scrollAmount;
            visibleItemsStartIndex = MathHelper.Clamp(visibleItemsStartIndex, 0, maxScroll);
            // The first visible item is pinned to the top edge, below the 4-pixel margin when
            // there is one, and the items after it follow at their recorded offsets.
            Items[visibleItemsStartIndex].Position = new Vector2(Items[visibleItemsStartIndex].Position.X,
                Rect.Y + (hasMargins ? 4 : 0));
            // If no later item meets the test below, every item through the last counts as
            // visible.
            visibleItemsEndIndex = Items.Length - 1;

            for (int x = visibleItemsStartIndex + 1; x < Items.Length; x++)
            {
                Items[x].Position = new Vector2(Items[x].Position.X,
                    Items[x - 1].Position.Y + itemRelativeDistances[x]);
                if (Items[x].Rect.Top > Rect.Top - (hasMargins ? 4 : 0)) //is off of the visible edge
                {
                    visibleItemsEndIndex = x - 1;
                    break;
                }
            }

            scrollBarHandle.Position = new Vector2(scrollBarHandle.Position.X, Rect.Bottom + 1
                + visibleItemsStartIndex * scrollBarHandleIncrement);
        }

        public override void Update()
        {
            for (int x = visibleItemsStartIndex; x <= visibleItemsEndIndex; x++)
                Items[x].Update();
            if (IsMouseOver())
            {
                int mouseScroll = InputManager.GetMouseScroll();
                // Wheel readings of 10 or less are ignored. Otherwise a positive reading moves the
                // start back by one item and a negative one moves it forward.
                if (Math.Abs(mouseScroll) > 10)
                    Scroll(-Math.Sign(mouseScroll));
            }
        }

        public override void Draw(SpriteBatch sb)
        {
            if (!IsActive)
                return;

            base.Draw(sb);

            for (int x = visibleItemsStartIndex; x <= visibleItemsEndIndex; x++)
                Items[x].Draw(sb);
            if (scrollBarHandleIncrement != Rect.Height)
                scrollBarHandle.Draw(sb, Layers.UIText);
        }
    }
}
