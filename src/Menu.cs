using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Grappling_Game
{
    // Menu UI: houses an array of UIObjects: CustomButtons, CustomTextBoxes,
    // Sliders, Lists, etc.
    class Menu : UIObject
    {
        // Array of UI objects comprising the menus: buttons, sliders, textboxes, toggles, etc.
        private readonly UIObject[] uiElements;

        // The background and title info.
        private readonly Texture2D background;
        private string titleText;
        private Vector2 titlePosition;

        // Alignment setting: Left, Center, or Right.
        private MenuAlignment alignment;

        // The drawing rectangle of the background panel.
        private FloatRect bgRect;

        public Menu(Texture2D background, MenuAlignment alignment, string heading, UIObject[] items)
        {
            this.background = background;
            this.titleText = heading;
            this.uiElements = items;
            this.alignment = alignment;
        }

        // A menu with no background picture, drawn over whatever is behind it.
        public Menu(MenuAlignment alignment, string heading, UIObject[] items) : this(null, alignment, heading, items)
        {
        }

        // Starts the menu object—also links the children
        // UI objects to the menu in question.
        public override void Start()
        {
            // Positions have to be set before children start, so each child starts at its final
            // place.
            SetSize();
            foreach (UIObject uiElement in uiElements)
            {
                // Children get their ParentWorld here, so Start must run before any child Update
                // or Draw uses it.
                uiElement.ParentWorld = ParentWorld;
                uiElement.Start();
            }
        }

        // Updates the menu's UI elements.
        public override void Update()
        {
            foreach (UIObject uiElement in uiElements)
            {
                uiElement.Update();
            }
        }

        // Sets the menu's position
        // along the screen.
        private void SetSize()
        {
            // A null title counts as zero width, so the panel is then sized by the widest element
            // alone.
            Vector2 titleSize = titleText != null ? ResourceManager.TitleFont.MeasureString(titleText) : Vector2.Zero;
            float maxWidth = 0;
            for (int i = 0; i < uiElements.Length; i++)
            {
                if (uiElements[i].Size.X > maxWidth)
                {
                    maxWidth = uiElements[i].Size.X;
                }
            }
            // 75 is padding added to the wider of title and widest element; for example a 300 wide
            // title over 200 wide buttons gives a 375 wide panel.
            float bgPanelWidth = Math.Max(titleSize.X, maxWidth) + 75f;
            switch (alignment)
            {
                case MenuAlignment.Left:
                    titlePosition = new Vector2(20f, 67f);
                    bgRect = new FloatRect(0, 0, bgPanelWidth, ParentWorld.ViewportHeight);
                    for(int i = 0; i < uiElements.Length; i++)
                    {
                        // Elements sit in one column starting 240 below the top, 40 apart, so
                        // element 3 is at y = 360 whatever its height.
                        uiElements[i].Position = new Vector2(25f, 240 + 40 * i);
                    }
                    break;

                case MenuAlignment.Center:
                    // For a 1280 wide viewport and a 400 wide title, x = 440; the cast to int
                    // keeps the title on a whole pixel.
                    titlePosition = new Vector2((int)(ParentWorld.ViewportWidth - titleSize.X) / 2, 67f);
                    bgRect = new FloatRect((ParentWorld.ViewportWidth - bgPanelWidth) / 2f, 0, bgPanelWidth, ParentWorld.ViewportHeight);
                    for (int i = 0; i < uiElements.Length; i++)
                    {
                        uiElements[i].Position = new Vector2((ParentWorld.ViewportWidth - uiElements[i].Size.X) / 2f, 240 + 40 * i);
                    }
                    break;

                case MenuAlignment.Right:
                    titlePosition = new Vector2(ParentWorld.ViewportWidth - (int)titleSize.X - 20, 67f);
                    bgRect = new FloatRect(ParentWorld.ViewportWidth - bgPanelWidth, 0, bgPanelWidth, ParentWorld.ViewportHeight);
                    for (int i = 0; i < uiElements.Length; i++)
                    {
                        uiElements[i].Position = new Vector2(ParentWorld.ViewportWidth - uiElements[i].Size.X - 25f, 240 + 40 * i);
                    }
                    break;
            }
        }

        // Sets the positions of the menu
        // and its children UI objects on
        // window resize.
        public override void OnWindowResized()
        {
            // Runs again on resize because Center and Right layouts, and the panel height, depend
            // on the viewport size.
            SetSize();
            foreach (UIObject uiObject in uiElements)
            {
                uiObject.OnWindowResized();
            }
        }

        // Draws the menu.
        public override void Draw(SpriteBatch sb)
        {
            // Stretches a background picture over the viewport if there is any.
            if (background != null)
            {
                ParentWorld.DrawSprite(sb, Space.Viewport, background, Vector2.Zero,
                    new Vector2(ParentWorld.ViewportWidth, ParentWorld.ViewportHeight), Color.White, SpriteEffects.None, Layers.UI);
            }

            // Draws a solid black rectangle with an opacity of 65% behind the UI.
            ParentWorld.DrawRectFilled(sb, Space.Viewport, bgRect, Color.Black * 0.65f, Layers.UI);

            // Draws a white line right below the title text (80% opacity).
            ParentWorld.DrawLine(sb, Space.Viewport, new Vector2(bgRect.Left + 22f, 190f),
                new Vector2(bgRect.Right - 22f, 190f), 2f, Color.White * 0.8f, Layers.UI);

            // Draws the title text (e.g. "Level Select") if there is any.
            if (titleText != null)
            {
                // The black copy 2 pixels lower, drawn first, shows as a drop shadow under the
                // white title.
                sb.DrawString(ResourceManager.TitleFont, titleText, titlePosition + new Vector2(0, 2), Color.Black, 0f,
                    Vector2.Zero, 1f, SpriteEffects.None, Layers.UIText);
                sb.DrawString(ResourceManager.TitleFont, titleText, titlePosition, Color.White, 0f,
                    Vector2.Zero, 1f, SpriteEffects.None, Layers.UIText);
            }

            // Draws the UIObjects within this menu.
            foreach (UIObject child in uiElements)
            {
                child.Draw(sb);
            }
        }
    }
}
