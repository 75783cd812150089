using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Grappling_Game
{
    /// <summary>
    /// Basic object which is displayed in the game.
    /// </summary>
    public class GameObject : ICloneable
    {
        /// <summary>
        /// Rect of the GameObject's collider, including its width and height.
        /// </summary>
        public FloatRect Rect;
        Vector2 direction;

        #region Properties
        /// <summary>
        /// The sprite to be displayed when the Draw method is called. Set to null to stop drawing.
        /// </summary>
        public Sprite Texture { get; set; }
        /// <summary>
        /// Color to tint this GameObject.
        /// </summary>
        public Color ColorTint { get; set; }
        /// <summary>
        /// Used to flip the GameObject when drawn; set from animations with animated GameObjects.
        /// </summary>
        public SpriteEffects FlipMode { get; protected set; }
        /// <summary>
        /// Visibility of the GameObject and whether it can collide or not.
        /// </summary>
        public bool IsActive { get; set; }
        /// <summary>
        /// Which world the GameObject resides in.
        /// </summary>
        public World ParentWorld { get; set; }
        /// <summary>
        /// The position in the world, as well as the lower left of the collider.
        /// This property _should not be used_ during movement.
        /// </summary>
        public virtual Vector2 Position
        {
            get { return Rect.LowerLeftCorner; }
            // The setter rebuilds the rect with the current width and height, so moving never
            // resizes the collider.
            set { Rect = new FloatRect(value.X, value.Y, Rect.Width, Rect.Height); }
        }
        /// <summary>
        /// Size to display and size of the collider.
        /// </summary>
        public virtual Vector2 Size
        {
            get { return Rect.Size; }
            // Only width and height change, and the lower left corner stays put. SetSize should be
            // used when the collider also needs to scale.
            set { Rect = new FloatRect(Rect.X, Rect.Y, value.X, value.Y); }
        }
        public Vector2 PrevPos { get; private set; }
        /// <summary>
        /// MovementFunction which controls movement each Update.
        /// </summary>
        public MovementFunction Mover { get; protected set; }
        /// <summary>
        /// The object's movement vector.
        /// </summary>
        public virtual Vector2 Direction
        {
            get { return direction; }
            // A zero vector is stored as is and never normalized, so Directional stays false; any
            // non-zero vector is stored at unit length, e.g. (3, 4) becomes (0.6, 0.8).
            protected set { direction = value; if (Directional) direction.Normalize(); }
        }
        /// <summary>
        /// Degrees to rotate the GameObject.
        /// </summary>
        public float Rotation { get; set; }
        /// <summary>
        /// Whether the object has a direction.
        /// </summary>
        public bool Directional { get { return Direction != Vector2.Zero; } }
        /// <summary>
        /// Whether the GameObject has a Collider, which stays at the same size and orientation.
        /// </summary>
        public Collider Collider { get; protected set; }
        /// <summary>
        /// Tags to ignore collisions from.
        /// </summary>
        public List<ColliderTag> IgnoreCollisionsWith { get; }
        /// <summary>
        /// Whether to update the Mover and its collider each update.
        /// </summary>
        public bool IsStatic { get; set; }
        /// <summary>
        /// Whether to check the Mover for collision.
        /// </summary>
        public bool HasPhysics { get { return Mover.HasPhysics; } }
        /// <summary>
        /// -1 is the idle value, checked in EarlyUpdate.
        /// </summary>
        private int framesBeforeDestruction = -1;
        /// <summary>
        /// Whether the object is standing on another physical object.
        /// </summary>
        public bool Grounded { get; set; }
        /// <summary>
        /// Whether the object is colliding with a physical object.
        /// </summary>
        public bool IsColliding { get; set; }
        /// <summary>
        /// The damage to do to an enemy.
        /// </summary>
        public int Damage { get; set; }
        /// <summary>
        /// The damage that an enemy will do when colliding with this object.
        /// </summary>
        public int EnemyDamage { get; set; }
        /// <summary>
        /// Tag that identifies what type of object this is.
        /// </summary>
        public ColliderTag Tag { get { return this.Collider.Tag; } protected set { this.Collider.Tag = value; } }
        /// <summary>
        /// Whether this object changes its direction when killed.
        /// </summary>
        public bool Turnt { get; set; }
        /// <summary>
        /// Whether the GameObject stores extra properties outside of the base ones --
        /// not all do for the sake of readability.
        /// </summary>
        public bool Complex { get; set; }
        #endregion

        #region Editing variables
        /// <summary>
        /// Editable properties of the GameObject. Null if Complex is false.
        /// </summary>
        public Dictionary<string, EditableProperty> Properties { get; protected set; }
        /// <summary>
        /// Which properties the player can edit.
        /// </summary>
        public List<string> AccessibleIDs { get; set; }
        /// <summary>
        /// Whether the player can edit it.
        /// </summary>
        public bool Editable { get { return AccessibleIDs != null && AccessibleIDs.Count > 0; } }
        #endregion

        public GameObject()
        {
            Collider = null;
            // The parameterless constructor defaults to facing +X, so it is directional until a
            // zero direction is assigned.
            Direction = new Vector2(1, 0);
            Texture = null;
            // These setters run after Collider and Direction are set so the Rect exists before
            // later constructors overwrite it.
            Position = Vector2.Zero;
            Size = Vector2.One;
            IsActive = true;
            IsStatic = false;
            Turnt = false;
            ColorTint = Color.White;

            IgnoreCollisionsWith = new List<ColliderTag>();

            Mover = null;
            animator = null;
        }
        /// <summary>
        /// Instantiates the GameObject.
        /// </summary>
        /// <param name="texture">Sprite to display.</param>
        /// <param name="position">Position of the GameObject.</param>
        /// <param name="size">Size to draw and collide.</param>
        /// <param name="colorTint">Color to tint.</param>
        /// <param name="collider">Collider with location relative to the object.</param>
        /// <param name="direction">Vector that the GameObject travels in.</param>
        /// <param name="mover">Mover that handles movement.</param>
        public GameObject(Sprite texture,
                          Vector2 position,
                          Vector2 size,
                          Color colorTint,
                          Collider collider,
                          Vector2 direction,
                          MovementFunction mover) : this()
        {
            Collider = collider;
            if (collider != null)
                collider.SetParent(this);
            Direction = direction;
            Texture = texture;
            Position = position;
            Size = size;
            ColorTint = colorTint;
            Mover = mover;
            // The chained constructors build their mover around a throwaway new GameObject(); this
            // line rebinds it to the real object. Mover must not be null here.
            Mover.Obj = this;
        }
        public GameObject(Sprite texture,
                          Vector2 position,
                          Vector2 size,
                          Color colorTint,
                          Collider collider,
                          Vector2 direction,
                          float mass,
                          float airDrag,
                          float groundDrag) : this(texture, position, size, colorTint, collider, direction, MovementFunction.Free(new GameObject(), mass, airDrag, groundDrag))
        {
        }
        public GameObject(Sprite texture,
                          Vector2 position,
                          Vector2 size,
                          Color colorTint,
                          Collider collider,
                          Vector2 direction,
                          float mass,
                          float drag) : this(texture, position, size, colorTint, collider, direction, mass, drag / 3f, drag * 3)
        {
        }
        public GameObject(Sprite texture,
                          Vector2 position,
                          Vector2 size,
                          Color colorTint,
                          Collider collider,
                          bool isStatic) : this(texture, position, size, colorTint, collider, Vector2.Zero, MovementFunction.Locked(new GameObject()))
        {
            // The locked mover makes IsStatic the only thing deciding whether EarlyUpdate moves
            // this object.
            IsStatic = isStatic;
        }
        public GameObject(Sprite texture,
                          Vector2 position,
                          Vector2 size,
                          Color colorTint,
                          Collider collider,
                          Vector2 direction) : this(texture, position, size, colorTint, collider, direction, MovementFunction.Locked(new GameObject()))
        {
        }
        public GameObject(Sprite texture,
                          Vector2 position,
                          Vector2 size,
                          Color colorTint,
                          Collider collider) : this(texture, position, size, colorTint, collider, Vector2.Zero)
        { }
        /// <summary>
        /// Attaches an Animator to this GameObject.
        /// </summary>
        /// <param name="animator">Animator to attach.</param>
        protected void AttachAnimator(Animator animator)
        {
            // Only one animator can be attached, and a second call throws instead of replacing it.
            if (this.animator == null)
                this.animator = animator;
            else
                throw new InvalidOperationException("That GameObject already has an Animator attached to it.");
        }
        /// <summary>
        /// Plays a specified animation. If an animation is already playing,
        /// then it is stopped and the new one is played.
        /// </summary>
        /// <param name="animation">Animation to play.</param>
        /// <param name="reset">Whether or not to restart the frame timer.</param>
        protected void PlayAnimation(string animation, bool reset = true)
        {
            // Calling animation methods without an attached animator throws. Subclasses should
            // attach one first.
            if (animator == null)
                throw new InvalidOperationException("There is no Animator attached to the GameObject, so animations can't be played.");
            animator.Play(animation, reset);
        }
        /// <summary>
        /// Stops a playing animation.
        /// </summary>
        protected void StopAnimation()
        {
            if (animator == null)
                throw new InvalidOperationException("There is no Animator attached to the GameObject, so animations can't be played.");
            animator.Stop();
        }
        /// <summary>
        /// Returns whether this GameObject has an animator.
        /// </summary>
        /// <returns>Whether this GameObject has an animator.</returns>
        public bool HasAnimation()
        {
            return animator != null;
        }
        /// <summary>
        /// Removes the object from its parent world, preventing further updating and rendering.
        /// </summary>
        public virtual void Destroy()
        {
            if (ParentWorld != null)
                ParentWorld.Remove(this);
        }
        /// <summary>
        /// Destroys the object in a set amount of frames.
        /// </summary>
        /// <param name="frames">Number of frames until destruction.</param>
        public void Destroy(int frames)
        {
            framesBeforeDestruction = frames;
        }
        /// <summary>
        /// Flips the orientation of the object and its direction vector.
        /// </summary>
        public void Flip()
        {
            if (Directional)
            {
                // Negating goes through the Direction setter, so the reversed vector stays unit
                // length.
                Direction = -Direction;
                // Only None and FlipHorizontally toggle, and any other flip mode is left
                // untouched.
                if (FlipMode == SpriteEffects.FlipHorizontally)
                    FlipMode = SpriteEffects.None;
                else if (FlipMode == SpriteEffects.None)
                    FlipMode = SpriteEffects.FlipHorizontally;
            }
        }
        /// <summary>
        /// Adds the specified force with blocking information.
        /// </summary>
        /// <param name="force">Force to apply.</param>
        public virtual void AddForce(Vector2 force)
        {
            Mover.AddForce(force);
        }
        /// <summary>
        /// Responds to collision.
        /// </summary>
        /// <param name="collision">Collision with the object.</param>
        public virtual void OnCollision(Collision collision)
        {
        }
        /// <summary>
        /// Performed at game start before Update.
        /// </summary>
        public virtual void Start()
        {
        }
        /// <summary>
        /// Performed before the Update loop.
        /// </summary>
        public void EarlyUpdate()
        {
            IsColliding = false;
            // Grounded is cleared only for moving physics objects, so static or non-physics
            // objects keep whatever value was last set.
            if (!IsStatic && HasPhysics)
            {
                Grounded = false;
            }
            // PrevPos is captured before the mover runs, so it always holds the position from the
            // start of this frame.
            PrevPos = Position;
            if (!IsStatic)
                Position = Mover.Move();
            // -1 means no destruction is pending. Destroy(0) removes the object on the next
            // EarlyUpdate. Destroy(3) counts down through three calls and removes it on the
            // fourth.
            if (framesBeforeDestruction != -1)
            {
                if (framesBeforeDestruction > 0)
                    framesBeforeDestruction--;
                else
                    Destroy();
            }
        }
        /// <summary>
        /// Updates GameObject code.
        /// </summary>
        public virtual void Update()
        {
            IDestructible destructible = this as IDestructible;

            if (destructible != null)
            {
                // Falling below the object's own width plus 5 counts as leaving the level. With
                // Size.X = 2, anything under Y = -7 is destroyed, as is zero or negative health.
                if (Position.Y < -Size.X - 5 || destructible.Health < 1)
                {
                    destructible.Destroy();
                }
                else if (destructible.InvincibilityTimer > 0)
                    destructible.InvincibilityTimer -= 1;
            }
        }
        /// <summary>
        /// Performed after the Update loop.
        /// </summary>
        public void LateUpdate()
        {
            if (animator != null)
                animator.Update();
        }

        Animator animator;

        /// <summary>
        /// Draws code.
        /// </summary>
        public virtual void Draw(SpriteBatch sb)
        {
            // ParentWorld must be set whenever the object is active and has a texture, since it is
            // dereferenced here. An attached animator's sprite takes precedence over Texture.
            if (IsActive && Texture != null)
                ParentWorld.DrawSprite(sb, Space.World,
                                       animator == null ? Texture : animator.CurrentSprite,
                                       Position, Size, Rotation, ColorTint, FlipMode, Layers.Foreground);
        }
        /// <summary>
        /// Performed after the Draw loop.
        /// </summary>
        /// <param name="sb">SpriteBatch used to draw the object.</param>
        public virtual void AlwaysDraw(SpriteBatch sb)
        {
        }
        #region Editing
        public virtual void EditorDraw(SpriteBatch sb)
        {
        }
        /// <summary>
        /// Sets the complex component of the GameObject.
        /// </summary>
        public virtual void PropertySetup()
        {
            // Setting Complex here means any object with Properties is also marked complex.
            Complex = true;
            Properties = new Dictionary<string, EditableProperty>();
            // An existing AccessibleIDs list is kept, so any IDs assigned before setup still
            // control what is saved.
            if (AccessibleIDs == null)
                AccessibleIDs = new List<string>();

            Properties.Add("wth", new EditableProperty<FloatWrapper, float>(this, new FloatWrapper(Size.X), "Width", "wth", (float f) =>
               {
                   SetSize(new Vector2(f, Size.Y));
               }, new float[] { 1E-4f, 32 }));
            Properties.Add("hgt", new EditableProperty<FloatWrapper, float>(this, new FloatWrapper(Size.Y), "Height", "hgt", (float f) =>
               {
                   SetSize(new Vector2(Size.X, f));
               }, new float[] { 1E-4f, 32 }));
            // The stored angle is derived only when Direction is exactly unit length, otherwise it
            // falls back to 0. It runs from 0 to 360: (1, 0) gives 0 degrees and (0, -1) 270.
            Properties.Add("rot", new EditableProperty<FloatWrapper, float>(this, new FloatWrapper(Directional && Direction.Length() == 1 ?
                (Utility.RadToDeg((float)Math.Atan2(Direction.Y, Direction.X)) + 360) % 360 : 0), "Rotation", "rot", (float f) =>
               {
                   // The angle is turned back into a unit vector, so 90 degrees gives roughly (0,
                   // 1). The Direction setter keeps it normalized.
                   Direction = new Vector2((float)Math.Cos(Utility.DegToRad(f)), (float)Math.Sin(Utility.DegToRad(f)));
               }, new float[] { 0, 360 }));
            Properties.Add("ct", new EditableProperty<ColorWrapper, Color>(this, new ColorWrapper(ColorTint), "Tint", "ct", (c) =>
               {
                   ColorTint = c;
               }));
            Properties.Add("ms", new EditableProperty<MoveStateWrapper, MovementState>(this, new MoveStateWrapper(Mover.State), "Move State", "ms", (MovementState m) =>
            {
                Mover.ChangeState(m);
            }, new[] {MovementState.Custom, MovementState.Custom, MovementState.Attached, 
                MovementState.Attached, MovementState.Direct, MovementState.Direct}, false));
            Properties.Add("mass", new EditableProperty<FloatWrapper, float>(this, new FloatWrapper(Mover.Mass), "Mass", "mass", (float f) =>
            {
                Mover.Mass = f;
            }, new float[] { 1E-4f, 100 }));
            Properties.Add("ad", new EditableProperty<FloatWrapper, float>(this, new FloatWrapper(Mover.AirDrag), "Air Drag", "ad", (float f) =>
            {
                Mover.AirDrag = f;
            }, new float[] { 0, 1 }));
            Properties.Add("gd", new EditableProperty<FloatWrapper, float>(this, new FloatWrapper(Mover.GroundDrag), "Ground Drag", "gd", (float f) =>
            {
                Mover.GroundDrag = f;
            }, new float[] { 0, 1 }));
            Properties.Add("mptx", new EditableProperty<FloatWrapper, float>(this, new FloatWrapper(Mover.MidPoint.X), "Midpoint X", "mptx", (float f) =>
            {
                Mover.MidPoint = new Vector2(f, Mover.MidPoint.Y);
            }, new float[] { 0, 64 }));
            Properties.Add("mpty", new EditableProperty<FloatWrapper, float>(this, new FloatWrapper(Mover.MidPoint.Y), "Midpoint Y", "mpty", (float f) =>
            {
                Mover.MidPoint = new Vector2(Mover.MidPoint.X, f);
            }, new float[] { 0, 64 }));
            Properties.Add("pln", new EditableProperty<FloatWrapper, float>(this, new FloatWrapper(Mover.PathLength), "Path Length", "pln", (float f) =>
            {
                Mover.PathLength = f;
            }, new float[] { 0, 64 }));
            Properties.Add("psp", new EditableProperty<FloatWrapper, float>(this, new FloatWrapper(Mover.LinSpeed), "Path Speed", "psp", (float f) =>
            {
                // This upper bound is read once at setup, so later changes to TerminalVelocity
                // don't move it.
                Mover.LinSpeed = f;
            }, new float[] { 0, Mover.TerminalVelocity }));
        }
        /// <summary>
        /// Changes the GameObject based on its complex property string.
        /// </summary>
        public virtual void ComplexSetup(string complexString)
        {
            // Properties is rebuilt from the object's current state before the saved values are
            // applied over it. Entries missing from the string keep those current values.
            PropertySetup();
            Complex = true;

            // The save string is a sequence of "[id|value" entries. Splitting on '[' yields an
            // empty first piece when the string starts with '[', and the length check skips it.
            foreach (string property in complexString.Split('['))
            {
                if (property.Length > 0)
                {
                    string[] pair = property.Split('|');
                    //If property is invalid, crashes occur
                    EditableProperty editable = Properties[pair[0]];
                    object val;
                    // A value that fails to parse is ignored, so that property keeps the value
                    // PropertySetup gave it.
                    if (editable.TryParse(pair[1], out val))
                        editable.ChangeValue(val);
                }
            }
        }
        /// <summary>
        /// Generates a save string using the Complex property.
        /// </summary>
        /// <returns>A save string.</returns>
        public override string ToString()
        {
            string ret = "";
            // Only accessible IDs are written, in list order. Each entry's text comes from
            // EditableProperty.ToString, which ComplexSetup must be able to read back.
            foreach (string s in AccessibleIDs)
            {
                ret += Properties[s].ToString();
            }
            return ret;
        }
        #endregion
        public void SetSize(Vector2 value)
        {
            // The ratio is taken against the old Rect before Size is replaced, so the collider
            // scales with the object: going from width 2 to 4 gives ratio.X = 2, and a local rect
            // at X 0.5 with width 1 becomes X 1 with width 2.
            Vector2 ratio = new Vector2(value.X / Rect.Width, value.Y / Rect.Height);
            if (Collider != null)
                Collider.LocalRect = new FloatRect(Collider.LocalRect.X * ratio.X, Collider.LocalRect.Y * ratio.Y, Collider.LocalRect.Width * ratio.X, Collider.LocalRect.Height * ratio.Y);
            Size = value;
        }
        /// <summary>
        /// Creates a copy of the GameObject in its initial state, with proper position, movement, direction, orientation, and colors.
        /// </summary>
        /// <returns>A clone of the GameObject.</returns>
        public virtual object Clone()
        {
            // The clone receives copies of the Collider and Mover, which its constructor binds to
            // the clone, so this object keeps its own.
            return new GameObject(Texture, Position, Size, ColorTint, Collider == null ? null : (Collider)Collider.Clone(), Direction, Mover.Clone());
        }
    }
}
