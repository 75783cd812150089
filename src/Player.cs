/*
 * Drives the controllable character as a state machine over Normal, Grappling, Hanging and
 * LevelEnd, with one branch run per Update. In Normal, keyboard and mouse input feed the Mover
 * with walking, coyote-time jumps, drag changes and melee attacks, while UpdateGrappleTarget picks
 * the grapple point nearest the cursor that has a clear line of sight. Right-clicking that target
 * locks the Mover and flies the player at a fixed velocity until it arrives, is blocked, or is
 * cancelled by a jump, an attack or damage, each ending with OnGrappleEnd on the target.
 * OnCollision handles hazard damage with knockback and invincibility frames, checkpoints, and the
 * goal, which starts the LevelEnd walk-off that completes the level. Several timers are shared
 * across these paths: cooldownTimer gates attacks, dragCancelTimer holds off drag resets, and
 * InvincibilityTimer gates damage, blinking and the hurt pose.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace Grappling_Game
{
    class Player : GameObject, IDestructible
    {
        public PlayerState playerState;

        /// <summary>
        /// Hang time left while Hanging, copied from the target on arrival and reduced by 1 each
        /// Update; once it reaches 0 or below, the hang is released as Incomplete.
        /// </summary>
        private double grappleTimer;
        /// <summary>
        /// coyoteTimer is 6 while grounded, drops by 1 per airborne Update and is -1 after a jump;
        /// a jump is allowed while it is 0 or more after that decrement, giving 6 airborne frames
        /// (5 down to 0). cooldownTimer blocks Attack until it is back to 0.
        /// </summary>
        private int coyoteTimer, cooldownDuration, cooldownTimer, regAttackDur, grapAttackDur;
        /// <summary>
        /// While above 0, Normal state leaves Mover drag untouched, so drag zeroed by a grapple
        /// attack or a sideways launch stays zero; it is counted down by 1 at the end of every
        /// Update.
        /// </summary>
        public int dragCancelTimer;
        public int Health
        {
            get;
            set;
        }
        private int maxHealth;
        private float knockback;
        private Grappleable grappleTarget;
        private Attack attack;
        /// <summary>
        /// Set by the first Hazard-tag collision that arrives while an attack object exists, and
        /// that collision is ignored; the next such collision clears it and deals damage.
        /// </summary>
        private bool ignoringHazardsForAttack;
        /// <summary>
        /// Set to TimerLength (90) by TakeDamage; damage is accepted only when it is exactly 0, and
        /// Update clears IgnoreCollisionsWith once it is 0 or less.
        /// </summary>
        public int InvincibilityTimer
        {
            get;
            set;
        }
        public int TimerLength
        {
            get;
            set;
        }
        /// <summary>
        /// Can stay true only in LevelEditorTesting: SetInvulnerable forces false in other states,
        /// and Update resets it every frame outside that state.
        /// </summary>
        public bool Invulnerable
        {
            get;
            private set;
        }
        /// <summary>
        /// Starts at the spawn position in Start, then moves to each newly activated checkpoint, or
        /// to SetRespawnPoint's argument during editor testing only.
        /// </summary>
        public Vector2 RespawnPoint
        {
            get;
            private set;
        }

        /// <summary>
        /// Speeds are in world units per Update; grappleRange is measured from the player's
        /// Position to each candidate's Position.
        /// </summary>
        private float wasdAccel, jumpSpeed, grappleSpeed, grappleRange;
        public Vector2 grappleOriginOffset;
        /// <summary>
        /// Start point of the rope and of both grapple raycasts: the collider center shifted by
        /// grappleOriginOffset, which is (0, -0.5) by default.
        /// </summary>
        private Vector2 GrappleOrigin
        {
            get
            {
                return Rect.Center + grappleOriginOffset;
            }
        }
        private float launchSpeed, launchHeight;
        /// <summary>
        /// goalHeight holds the goal's Y. It is set on touching the goal and used as the floor for
        /// the LevelEnd walk-off.
        /// </summary>
        private float maxWasdSpeed, normalDrag, goalHeight;

        /// <summary>
        /// The drag argument is kept as normalDrag, the base from which Normal state derives air
        /// and ground drag every frame.
        /// </summary>
        public Player(Vector2 position, Vector2 scale, Color colorTint, Collider collider, float mass, float drag) : base(ResourceManager.PlayerSpriteSheet[0, 0], position, scale, colorTint, collider, new Vector2(1, 0), mass, drag)
        {
            playerState = PlayerState.Normal;
            coyoteTimer = -1;
            wasdAccel = 0.02f;
            jumpSpeed = 0.275f;
            grappleSpeed = 0.375f;
            grappleRange = 10f;
            launchSpeed = 0.45f;
            launchHeight = 0.146f;
            normalDrag = drag;
            dragCancelTimer = 0;
            maxWasdSpeed = 0.18f;
            Mover.TerminalVelocity = 0.65f;
            maxHealth = 4;
            Health = maxHealth;
            InvincibilityTimer = 0;
            TimerLength = 90;
            regAttackDur = 15;
            grapAttackDur = 24;
            cooldownDuration = 30;
            cooldownTimer = 0;
            knockback = 0.3f;
            // Repeated indices in a frame array keep that sprite frame on screen for consecutive
            // animation steps.
            AttachAnimator(new Animator(ResourceManager.PlayerSpriteSheet, 2, new Animation[]{
                new Animation("Idle", true, new int[] { 0, 0, 0, 0, 1, 1, 2, 2, 2, 2, 3, 3 }),
                new Animation("Run", true, new int[] { 4, 5, 5, 6, 7, 8, 9, 9, 10, 11 }),
                new Animation("Hurt", false, new int[] { 12 }),
                new Animation("Jump", false, new int[] { 13, 13, 13, 13, 13, 14 }),
                new Animation("Grapple Start", false, new int[] { 15, 16 }),
                new Animation("Grappling Side", false, new int[] { 17 }),
                new Animation("Grappling Up", false, new int[] { 18 }),
                new Animation("Grappling Down", false, new int[] { 19 }),
                new Animation("Attack", false, new int[] { 20, 21, 22, 22, 23, 23, 24, 24, 25, 26, 26, 27, 27, 28, 28 })
            }));
            grappleOriginOffset = new Vector2(0, -0.5f);
        }

        /// <summary>
        /// Has an effect only during LevelEditorTesting; in any other state the flag is forced back
        /// to false.
        /// </summary>
        public void SetInvulnerable(bool value)
        {
            if (Game1.instance.State == GameState.LevelEditorTesting)
            {
                Invulnerable = value;
                return;
            }
            Invulnerable = false;
        }

        /// <summary>
        /// Ignored outside LevelEditorTesting; apart from Start, checkpoints are the only other
        /// place that moves the respawn point.
        /// </summary>
        public void SetRespawnPoint(Vector2 position)
        {
            if (Game1.instance.State == GameState.LevelEditorTesting)
            {
                RespawnPoint = position;
            }
        }

        public override void Start()
        {
            RespawnPoint = Position;
        }

        /// <summary>
        /// Runs base.Update, then the current state's branch, then the shared timer upkeep. A state
        /// change made inside a branch lets the rest of that branch finish, and the new state's
        /// branch runs on the next Update.
        /// </summary>
        public override void Update()
        {
            base.Update();
            // Reset every frame so the editor-only invulnerability cannot carry over into normal
            // play.
            if (Invulnerable && Game1.instance.State != GameState.LevelEditorTesting)
            {
                Invulnerable = false;
            }
            switch (playerState)
            {
                case PlayerState.Normal:
                    // Called on every Normal frame, which undoes the Locked mover state used
                    // during grappling.
                    Mover.ChangeState(MovementState.Free, true, true, null);
                    //if right mouse button pressed and mouse is over a grappling hook target, begin grappling
                    if (InputManager.GetMouseButtonDown(MouseButtons.Right) && grappleTarget != null && grappleTarget.IsGrappleable)
                    {
                        Game1.instance.Freeze(2);
                        ResourceManager.GrappleSound.Play();
                        Mover.ChangeState(MovementState.Locked, true, true, null);
                        // The grapple velocity is fixed at launch as the direction from
                        // GrappleOrigin to the target center, scaled to grappleSpeed 0.375. For
                        // example, a target 3 units right and 4 up gives (0.225, 0.3).
                        Vector2 grappleDirVector = grappleTarget.Rect.Center - GrappleOrigin;
                        grappleDirVector.Normalize();
                        grappleDirVector *= grappleSpeed;
                        //if player is in the middle of an attack, cancel it
                        if (cooldownTimer > 0)
                        {
                            ParentWorld.Remove(attack);
                            attack = null;
                            cooldownTimer = 0;
                        }
                        // With velRetainVal at 0 the factor is 1, so the new velocity is exactly
                        // grappleDirVector and none of the earlier motion is kept.
                        float velRetainVal = 0f;
                        grappleTarget.OnGrappleStart();
                        Mover.Velocity = grappleDirVector * (1 - velRetainVal);
                        Mover.Acceleration = new Vector2(0f, 0f);
                        playerState = PlayerState.Grappling;
                    }
                    else
                    {
                        // Targeting refreshes only on frames that start no grapple, so the target
                        // tested above was chosen on an earlier frame.
                        UpdateGrappleTarget();

                        //attack
                        if (InputManager.GetMouseButtonDown(MouseButtons.Left))
                        {
                            Attack(regAttackDur);
                        }

                        //coyoteTimer corresponds to players ability to jump, and keeps track of how long it has been since the player left the ground.
                        if (Grounded)
                        {
                            //if a jump key is pressed and it has been less than 6 frames since the player was last on the ground, buffer the jump so that it happens when the player lands on the ground
                            if (coyoteTimer < 6 && InputManager.GetKey(Keys.Space))
                            {

                                // While grounded, coyoteTimer is below 6 only on the first
                                // grounded Update after being airborne, because it is set to 6
                                // just below; holding Space at that moment buffers a one-frame
                                // jump.
                                InputManager.BufferKey(Keys.Space, 1);
                            }
                            // Landing ends any drag cancel at once, so the drag block below
                            // restores ground drag on this same frame.
                            dragCancelTimer = 0;
                            coyoteTimer = 6;
                        }
                        else
                        {
                            // Decremented before the jump check below, so a value of 0 here
                            // becomes -1 and blocks the jump; only the 6 set while grounded gives
                            // jumpable airborne frames.
                            coyoteTimer--;
                            //if jump key has just been pressed, buffer the input for 5 frames so that it can activate when the player has landed
                            if (InputManager.GetKeyDown(Keys.Space))
                            {
                                InputManager.BufferKey(Keys.Space, 5);
                            }
                        }

                        if (coyoteTimer >= 0 || Grounded)
                        {
                            if (InputManager.GetKeyDown(Keys.Space) || InputManager.GetBufferedKey(Keys.Space))
                            {
                                ResourceManager.JumpSound.Play();
                                // Adds to the current vertical velocity instead of replacing it,
                                // and coyoteTimer -1 prevents a second jump until the player is
                                // grounded again.
                                Mover.Velocity += new Vector2(0, jumpSpeed);
                                coyoteTimer = -1;
                            }
                        }

                        // -1 for A, 1 for D, 0 for neither or both.
                        int wasdInput = Convert.ToInt32(InputManager.GetKey(Keys.D)) - Convert.ToInt32(InputManager.GetKey(Keys.A));
                        // Example with normalDrag 0.3: air drag is 0.075 and ground drag 0.45
                        // while steering, and 0.1 and 0.6 without input. The block is skipped
                        // while dragCancelTimer runs, so zeroed drag stays zero.
                        if (dragCancelTimer <= 0)
                        {
                            if (wasdInput != 0)
                            {
                                Mover.AirDrag = normalDrag * 0.75f / 3f;
                                Mover.GroundDrag = normalDrag * 0.75f * 2f;
                            }
                            else
                            {
                                Mover.AirDrag = normalDrag / 3f;
                                Mover.GroundDrag = normalDrag * 2f;
                            }
                        }

                        if (wasdInput > 0)
                        {
                            FlipMode = SpriteEffects.None;
                        }
                        else if (wasdInput < 0)
                        {
                            FlipMode = SpriteEffects.FlipHorizontally;
                        }
                        // Input adds speed only below maxWasdSpeed 0.18 or when steering against
                        // the current direction, so it can always brake but does not accelerate
                        // once at or above 0.18 in the input direction. The step is 0.03 grounded
                        // and 0.015 airborne.
                        if (Math.Abs(Mover.Velocity.X) < maxWasdSpeed || (Math.Sign(Mover.Velocity.X) != Math.Sign(wasdInput)))
                        {
                            Mover.Velocity += new Vector2(wasdInput * wasdAccel * (Grounded ? 1.5f : 0.75f), 0);
                        }

                        // cooldownTimer covers the attack's life plus the cooldown. A regular
                        // attack sets it to 45; the attack object is removed when it reads 1, and
                        // a new Attack is allowed once it reaches 0. It counts down only in Normal
                        // state.
                        if (cooldownTimer > 0)
                        {
                            if (cooldownTimer == 1)
                            {
                                ParentWorld.Remove(attack);
                                attack = null;
                            }
                            cooldownTimer--;
                        }

                        // Movement animations are skipped while an attack is active and while
                        // InvincibilityTimer is 75 or more (TimerLength 90 minus 15), which leaves
                        // the Attack or Hurt animation in place.
                        if ((attack == null || !attack.IsActive) && InvincibilityTimer < TimerLength - 15)
                        {
                            if (wasdInput != 0 && Grounded)
                            {
                                PlayAnimation("Run", false);
                            }
                            else if (Grounded)
                            {
                                // Grounded without input, a speed above 0.2 still plays Run, a
                                // speed between 0.0175 and 0.2 shows the one-frame Hurt pose, and
                                // anything slower idles.
                                if (Mover.Velocity.Length() > 0.2f)
                                {
                                    PlayAnimation("Run", false);
                                }
                                else if (Mover.Velocity.Length() > 0.0175f)
                                {
                                    PlayAnimation("Hurt", true);
                                }
                                else
                                {
                                    PlayAnimation("Idle", false);
                                }
                            }
                            else
                            {
                                PlayAnimation("Jump", false);
                            }
                        }
                    }
                    break;
                case PlayerState.Grappling:
                    // Keeps coyoteTimer at -1 so that, after returning to Normal in the air, a
                    // jump needs fresh ground contact.
                    Grounded = false;
                    coyoteTimer = -1;
                    PlayAnimation("Jump", false);
                    // Arrival means starting the frame within one step (grappleSpeed) of the
                    // target center; the player is not snapped onto the point.
                    float distToGrapplePoint = Vector2.Distance(GrappleOrigin, grappleTarget.Rect.Center);

                    //end grapple and cancel movement if something is in the way
                    Vector2 hit;
                    // Line of sight is retested every frame. An obstacle within one step of the
                    // origin ends the grapple as Incomplete and stops the player dead.
                    ParentWorld.Physics.Raycast(GrappleOrigin, grappleTarget.Rect.Center, out hit, false, RaycastTagExclusionMode.ExcludeOthers, new ColliderTag[] { ColliderTag.Surface, ColliderTag.HazardSurface, ColliderTag.Hazard, ColliderTag.GrappleThrough });
                    if (Vector2.Distance(GrappleOrigin, hit) <= grappleSpeed)
                    {
                        grappleTarget.OnGrappleEnd(GrappleEndCondition.Incomplete);
                        playerState = PlayerState.Normal;
                        Mover.Velocity = new Vector2(0);
                    }
                    //if close enough to point, hang on the point for awhile
                    else if (distToGrapplePoint <= grappleSpeed)
                    {
                        // Enemies end the grapple at once as Complete, with no hang and the
                        // current velocity kept.
                        if (grappleTarget is Enemy)
                        {
                            grappleTarget.OnGrappleEnd(GrappleEndCondition.Complete);
                            playerState = PlayerState.Normal;
                        }
                        else
                        {
                            if (grappleTarget is LevelGrapplePoint)
                            {
                                ((LevelGrapplePoint)grappleTarget).ChangeLevel();
                            }
                            else
                            {
                                // The hang duration is copied from the target, and Hanging counts
                                // it down one per frame. GrapplePoint.OnGrappleReach moves the
                                // player into Hanging; nothing here sets it.
                                grappleTimer = grappleTarget.GrappleTimer;
                                grappleTarget.OnGrappleReach();
                            }
                            // A jump pressed on the arrival frame is buffered for 5 frames so that
                            // Hanging can read it through GetBufferedKey.
                            if (InputManager.GetKeyDown(Keys.Space))
                            {
                                InputManager.BufferKey(Keys.Space, 5);
                            }
                        }
                    }
                    //if not close enough to grappling hook point, move towards it
                    else
                    {
                        // While grappling, the player is moved by adding the fixed grapple
                        // velocity to Position each Update.
                        Position += Mover.Velocity;
                        //if player presses jump key while grappling, cancel grappling and jump as if during normal movement
                        if (InputManager.GetKeyDown(Keys.Space))
                        {
                            PlayAnimation("Jump", true);
                            // Cancelling with a jump keeps half the horizontal speed and replaces
                            // the vertical speed with jumpSpeed 0.275.
                            Mover.Velocity = new Vector2((float)(Mover.Velocity.X * 0.5), jumpSpeed);
                            grappleTarget.OnGrappleEnd(GrappleEndCondition.Incomplete);
                            playerState = PlayerState.Normal;
                        }
                    }

                    //attack while grappling
                    if (InputManager.GetMouseButtonDown(MouseButtons.Left) && !InputManager.GetKeyDown(Keys.Space) && playerState != PlayerState.Normal)
                    {
                        // This check runs after the branches above. The playerState test skips it
                        // when this frame already returned to Normal, and the Space test gives the
                        // jump cancel priority. The grapple still ends and the boost still applies
                        // even when Attack refuses because cooldownTimer is not 0.
                        Attack(grapAttackDur);
                        Mover.AirDrag = 0f;
                        Mover.GroundDrag = 0f;
                        // Releases with zero drag and a speed boost: ×1.06 with 23 drag-free
                        // frames when Y exceeds X by more than 0.1, otherwise ×1.04 with 18. For
                        // example, velocity (0.1, 0.3) takes the first case and becomes (0.106,
                        // 0.318).
                        if (Mover.Velocity.Y > Mover.Velocity.X + 0.1f)
                        {
                            Mover.Velocity *= 1.06f;
                            dragCancelTimer = 23;
                        }
                        else
                        {
                            Mover.Velocity *= 1.04f;
                            dragCancelTimer = 18;
                        }
                        grappleTarget.OnGrappleEnd(GrappleEndCondition.Incomplete);
                        playerState = PlayerState.Normal;
                        Grounded = false;
                        // coyoteTimer 0 becomes -1 on the next airborne Normal frame, so no coyote
                        // jump follows this release.
                        coyoteTimer = 0;
                    }

                    // Faces the target; when the X positions are equal, the previous facing is
                    // kept.
                    if (grappleTarget.Rect.Center.X > Rect.Center.X)
                    {
                        FlipMode = SpriteEffects.None;
                    }
                    else if (grappleTarget.Rect.Center.X < Rect.Center.X)
                    {
                        FlipMode = SpriteEffects.FlipHorizontally;
                    }
                    break;
                case PlayerState.Hanging:
                    Grounded = false;
                    // Jumping, whether pressed now or buffered on arrival, releases the hang as
                    // Complete; running out of time releases it as Incomplete.
                    grappleTimer -= 1;
                    if (InputManager.GetKeyDown(Keys.Space) || InputManager.GetBufferedKey(Keys.Space))
                    {
                        grappleTarget.OnGrappleEnd(GrappleEndCondition.Complete);
                        playerState = PlayerState.Normal;
                    }
                    else if (grappleTimer <= 0)
                    {
                        grappleTarget.OnGrappleEnd(GrappleEndCondition.Incomplete);
                        playerState = PlayerState.Normal;
                    }
                    break;
                case PlayerState.LevelEnd:
                    // Kept at 0 during the walk-off, so the sprite draws without blinking and the
                    // hurt pose does not hold.
                    InvincibilityTimer = 0;
                    // Within 0.1 of the goal's Y, the player walks off with the Mover locked,
                    // moving 0.18 per Update. Otherwise it falls with a forced horizontal speed of
                    // 0.18 and is snapped to goalHeight once its Y drops to or below it.
                    if (Math.Abs(Position.Y - goalHeight) < 0.1f)
                    {
                        PlayAnimation("Run", false);
                        Mover.ChangeState(MovementState.Locked, true, true, null);
                        Position += new Vector2(maxWasdSpeed, 0);
                    }
                    else
                    {
                        PlayAnimation("Jump", false);
                        Mover.Velocity = new Vector2(maxWasdSpeed, Mover.Velocity.Y);
                        if (Position.Y <= goalHeight)
                        {
                            Position = new Vector2(Position.X, goalHeight);
                        }
                    }
                    // Completion fires once Position.X passes the world X of the viewport's far
                    // corner, that is, the right screen edge. The last level counts as
                    // LastLevelComplete only during a full playthrough.
                    if (Position.X > ParentWorld.ViewportToWorldPoint(new Vector2(ParentWorld.ViewportWidth, ParentWorld.ViewportHeight)).X)
                    {
                        if (Game1.instance.IsLastLevel && Game1.instance.IsFullPlaythrough)
                        {
                            Game1.instance.SetGameState(GameState.LastLevelComplete);
                        }
                        else
                        {
                            Game1.instance.SetGameState(GameState.LevelComplete);
                        }
                    }
                    break;
            }

            // Shared countdown for all states; Normal state restores drag from the frame after the
            // timer reaches 0.
            if (dragCancelTimer > 0)
            {
                dragCancelTimer--;
            }

            if (InvincibilityTimer <= 0)
            {
                // The collision tags added when a hit is taken are released only when the
                // invincibility timer reaches 0. GameObject.Update counts that timer down.
                IgnoreCollisionsWith.Clear();
            }
        }

        /// <summary>
        /// Launch with custom trajectory
        /// </summary>
        public void GrappleLaunch()
        {
            // Reads WASD directly and sets the velocity outright. With W held, input (0, 1) gives
            // velocity (0, 0.371); W+D normalizes to (0.707, 0.707) and gives (0.318, 0.305).
            int horizontalInput = Convert.ToInt32(InputManager.GetKey(Keys.D)) - Convert.ToInt32(InputManager.GetKey(Keys.A));
            if (horizontalInput > 0)
            {
                FlipMode = SpriteEffects.None;
            }
            else if (horizontalInput < 0)
            {
                FlipMode = SpriteEffects.FlipHorizontally;
            }
            int verticalInput = Convert.ToInt32(InputManager.GetKey(Keys.W)) - Convert.ToInt32(InputManager.GetKey(Keys.S));
            Vector2 input = new Vector2(horizontalInput, verticalInput);
            // Normalizing a zero vector yields NaN components, which the no-input case below
            // overwrites with straight up.
            input.Normalize();
            //launch upward by default
            if (verticalInput == 0 && horizontalInput == 0)
            {
                input = new Vector2(0, 1);
            }
            float x = 0, y = 0;
            //if player increases the magnitude of their jump with up and sideways input
            if (input.Y > 0)
            {
                x = launchSpeed * input.X;
                y = launchSpeed / 2 * input.Y + launchHeight;
            }
            //if player moves directly sideways cancel drag a little bit
            else if (input.Y == 0)
            {
                // Pure sideways launch: x = 0.45 - 0.073 = 0.377 in the input direction and y =
                // 0.146, with drag removed for 14 frames until dragCancelTimer runs out.
                x = (launchSpeed - launchHeight / 2) * input.X;
                y = launchHeight;
                Mover.AirDrag = 0;
                Mover.GroundDrag = 0;
                dragCancelTimer = 14;
            }
            //for downward launches, treat them like a normal jump
            else
            {
                // For any downward input, the horizontal speed is a single walking step (0.02 per
                // input unit) and the vertical speed equals the world's gravity Y.
                x = horizontalInput * wasdAccel;
                y = ParentWorld.Physics.Gravity.Y;
            }
            ResourceManager.JumpSound.Play();
            Mover.Velocity = new Vector2(x, y);
        }

        /// <summary>
        /// Among Grappleables whose Position is within grappleRange (10) of the player's Position,
        /// chooses the one whose center is nearest the mouse in world space and has an unobstructed
        /// line from GrappleOrigin, or null if none qualifies. Only candidates closer to the mouse
        /// than the current best are raycast.
        /// </summary>
        private void UpdateGrappleTarget()
        {
            Grappleable closest = null;
            float closestDist = -1;
            foreach (Grappleable item in ParentWorld.FindObjectsOfType<Grappleable>(false))
            {
                float distToMouse = Vector2.Distance(ParentWorld.ViewportToWorldPoint(InputManager.GetMousePosition()), item.Rect.Center);
                if (Vector2.Distance(Position, item.Position) <= grappleRange)
                {
                    if (closest == null || distToMouse < closestDist)
                    {
                        Vector2 hit;
                        bool success = ParentWorld.Physics.Raycast(GrappleOrigin, item.Rect.Center, out hit, false, RaycastTagExclusionMode.ExcludeOthers, new ColliderTag[] { ColliderTag.Surface, ColliderTag.HazardSurface, ColliderTag.MoveThrough, ColliderTag.GrappleThrough },
                            RaycastTagReturnMode.ReturnFalseFor, null, true);
                        // A candidate counts as reachable when the raycast returns false or its
                        // hit point is farther from GrappleOrigin than the candidate's center.
                        if (!success || Vector2.Distance(item.Rect.Center, GrappleOrigin) < Vector2.Distance(hit, GrappleOrigin))
                        {
                            closest = item;
                            closestDist = distToMouse;
                        }
                    }
                }
            }
            grappleTarget = closest;
        }

        /// <summary>
        /// Spawns at most one hitbox per cooldown. It is placed at Position minus 0.55×Size, sized
        /// 1.1×Size (collider 1.2×Size) plus 0.2 of extra height, lasts for duration, and blocks
        /// further attacks for duration + 30 updates.
        /// </summary>
        private void Attack(int duration)
        {
            if (cooldownTimer == 0)
            {
                attack = new Attack(Position - 0.55f * Size + new Vector2(0, -0.2f), 1.1f * Size + new Vector2(0, 0.2f), Color.Orange * 0.2f, new Collider(Vector2.Zero, 1.2f * Size + new Vector2(0, 0.2f), ColliderTag.PlayerAttack, true), duration, 1, this);
                PlayAnimation("Attack", true);
                ParentWorld.Add(attack);
                cooldownTimer = cooldownDuration + duration;
            }
        }

        #region Draw

        public override void Draw(SpriteBatch sb)
        {
            // Blinks during invincibility: the sprite draws when the timer mod 8 is 0–5 and hides
            // on 6–7, so it is visible 6 of every 8 frames and always when the timer is 0.
            if (InvincibilityTimer % 8 < 6)
            {
                if (Invulnerable)
                {
                    ColorTint = Color.Orange;
                }
                else
                {
                    ColorTint = Color.White;
                }
                base.Draw(sb);
            }
            if (grappleTarget != null)
            {
                Color targetColor = Color.LawnGreen;
                if (!grappleTarget.IsGrappleable)
                {
                    targetColor = Color.MediumVioletRed;
                }
                ParentWorld.DrawRect(sb, Space.World, grappleTarget.Rect.LowerLeftCorner + new Vector2(-0.125f, -0.125f), grappleTarget.Size + new Vector2(0.225f, 0.225f), ParentWorld.ViewportToWorldScale(2f), new Color(targetColor, 0.6f), Layers.Effects);
            }
            // The rope is drawn only while Grappling, from GrappleOrigin to the target center.
            if (playerState == PlayerState.Grappling)
            {
                ParentWorld.DrawLine(sb, Space.World, GrappleOrigin, grappleTarget.Rect.Center, 0.05f, Color.LightGray, Layers.Midground);
            }
        }

        /// <summary>
        /// Health HUD in viewport pixels: slot i is a 20×20 square at x = 20 + 30i, filled red for
        /// each remaining point and dark red up to maxHealth. For example, Health 2 of 4 gives red
        /// squares at x 20 and 50 and dark ones at 80 and 110.
        /// </summary>
        public override void AlwaysDraw(SpriteBatch sb)
        {
            int i;
            for (i = 0; i < Health; i++)
            {
                ParentWorld.DrawRectFilled(sb, Space.Viewport, new Vector2(20 + i * 30, 20), new Vector2(20, 20), Color.MediumVioletRed, Layers.UI);
                ParentWorld.DrawRect(sb, Space.Viewport, new Vector2(20 + i * 30, 20), new Vector2(20, 20), 1f, Color.LightGray, Layers.UI);
            }
            for (; i < maxHealth; i++)
            {
                ParentWorld.DrawRectFilled(sb, Space.Viewport, new Vector2(20 + i * 30, 20), new Vector2(20, 20), new Color(70, 0, 0, 255), Layers.UI);
                ParentWorld.DrawRect(sb, Space.Viewport, new Vector2(20 + i * 30, 20), new Vector2(20, 20), 1f, Color.LightGray, Layers.UI);
            }
        }
        #endregion

        /// <summary>
        /// Hazards are ignored while Invulnerable, during LevelEnd, and while InvincibilityTimer is
        /// above 0; the checkpoint and goal checks run regardless.
        /// </summary>
        public override void OnCollision(Collision collision)
        {
            base.OnCollision(collision);
            if (!Invulnerable && playerState != PlayerState.LevelEnd)
            {
                if (collision.Other.Tag == ColliderTag.Hazard || collision.Other.Tag == ColliderTag.HazardSurface)
                {
                    if (InvincibilityTimer <= 0)
                    {
                        // While an attack object exists, Hazard-tag contact is skipped every other
                        // time: the first sets ignoringHazardsForAttack and returns, and the next
                        // clears it and falls through to damage. HazardSurface contact always
                        // damages. The early return skips only the checkpoint and goal checks,
                        // which need other tags.
                        if (collision.Other.Tag == ColliderTag.Hazard && attack != null)
                        {
                            if (!ignoringHazardsForAttack)
                            {
                                ignoringHazardsForAttack = true;
                                return;
                            }
                            ignoringHazardsForAttack = false;
                        }
                        // The hurt animation and sound play before TakeDamage, which repeats the
                        // guard checks and also requires InvincibilityTimer to be exactly 0.
                        PlayAnimation("Hurt", true);
                        ResourceManager.HurtSound.Play();
                        TakeDamage(1);
                        //ignore hazards for a while if taking damage
                        IgnoreCollisionsWith.Add(ColliderTag.Hazard);
                        //bounce player reversely off of the hazard
                        Vector2 knockbackDir = (PrevPos - collision.Other.Position);
                        // Knockback points from the hazard's Position to the player's previous
                        // position. It is scaled to 0.3 and applied to Position at once, so the
                        // player already moves out on this frame.
                        knockbackDir.Normalize();
                        Mover.Velocity = knockback * knockbackDir;
                        Position += Mover.Velocity;
                        Grounded = false;
                        // coyoteTimer 0 becomes -1 on the next airborne frame, so a hit gives no
                        // coyote jump.
                        coyoteTimer = 0;

                        //end grapple hook if taking damage while grappling 
                        if (playerState == PlayerState.Grappling)
                        {
                            grappleTarget.OnGrappleEnd(GrappleEndCondition.Incomplete); //end grapple timer
                            playerState = PlayerState.Normal;
                        }
                    }
                }
            }
            // Collision.Other is cast to Checkpoint based on its tag. A checkpoint grants its
            // respawn point and a full heal only the first time, before ActivateCheckpoint marks
            // it.
            if (collision.Other.Tag == ColliderTag.Checkpoint)
            {
                Checkpoint cpt = collision.Other as Checkpoint;
                if (!cpt.Activated)
                {
                    RespawnPoint = collision.Other.Position;
                    Health = maxHealth;
                    cpt.ActivateCheckpoint();
                }
            }
            // The goal triggers only while moving right and not already ending. It records the
            // goal's Y for the walk-off, stops the level timer and releases the camera focus.
            if (collision.Other.Tag == ColliderTag.Goal && Mover.Velocity.X > 0 && playerState != PlayerState.LevelEnd)
            {
                goalHeight = collision.Other.Position.Y;
                ResourceManager.LevelCompleteSound.Play();
                playerState = PlayerState.LevelEnd;
                Mover.ChangeState(MovementState.Free, true, true, null);
                FlipMode = SpriteEffects.None;
                ParentWorld.LevelTimer.Stop();
                Game1.instance.SetCamFocus(null, true);
            }
        }
        /// <summary>
        /// Health decreases only here in this class, and any accepted hit also clears the world's
        /// Flawless flag. Zero or negative damage is ignored, so this cannot heal.
        /// </summary>
        public void TakeDamage(int damage)
        {
            if (!Invulnerable && InvincibilityTimer == 0 && damage > 0 && playerState != PlayerState.LevelEnd)
            {
                Health -= damage;
                InvincibilityTimer = TimerLength;
                ParentWorld.Flawless = false;
            }
        }
        /// <summary>
        /// Only deactivates the player; nothing here removes it from its world.
        /// </summary>
        public override void Destroy()
        {
            IsActive = false;
        }
        public override object Clone()
        {
            // AirDrag × 3 recovers the constructor's drag when Normal state last applied the
            // no-input air drag of normalDrag / 3.
            return new Player(Position, Size, ColorTint, (Collider) this.Collider.Clone(), Mover.Mass, Mover.AirDrag * 3f);
        }
    }
}
