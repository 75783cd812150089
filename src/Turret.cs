/*
 * Runs a laser turret as a per-frame state machine driven by frame counters. Start reads the
 * neighbouring foreground tiles once to choose which way the base faces, and rotates its collider
 * to match. Update waits in Idle until the player is in range and in line of sight. It then
 * switches to Tracking, which swings the barrel toward the player, locks on, charges, and fires a
 * lingering beam that damages the player while it hits them. Draw renders the barrel and base, and
 * AlwaysDraw renders the beam from the colour, thickness and end point that Update last set.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using System;

namespace Grappling_Game
{
    class Turret : GameObject
    {
        /// <summary>
        /// The def fields hold per-engagement frame counts. The matching fields without the prefix
        /// are the live counters, reloaded from them each time tracking starts.
        /// </summary>
        TurretState tState;
        int defCooldown;
        int defTrackTimer; // Frames between.
        int defShotDelay; // Frames between.
        int defShotLinger; // Frames.
        int targetRange;

        Color laserColor;
        float laserThiccness;
        /// <summary>
        /// End point of the beam, found on each Tracking frame by a raycast along Direction and
        /// drawn by AlwaysDraw.
        /// </summary>
        Vector2 currTarget;

        int cooldown;
        int trackTimer;
        int shotDelay;
        int shotLinger;
        float aimRotation;

        Texture2D barrelTexture;
        Player player;
        /// <summary>
        /// Lock-on sound, started when tracking ends and stopped and disposed when the shot fires.
        /// </summary>
        SoundEffectInstance chargingSoundInstance;

        public Turret(Sprite texture, Texture2D barrelTexture, Vector2 position, Vector2 size, Color colorTint, Collider collider, Vector2 direction) :
            base(texture, position, size, colorTint, collider, direction)
        {
            this.barrelTexture = barrelTexture;
            tState = TurretState.Idle;
            // Defaults: 60 frames of cooldown after a shot, 90 of tracking, 45 of charging and 15
            // of beam. The player must be within 20 units to be noticed.
            defCooldown = 60;
            defTrackTimer = 90;
            defShotDelay = 45;
            defShotLinger = 15;
            targetRange = 20;
            cooldown = 0;
            IsStatic = true;
        }

        public override void Start()
        {
            // The mount is found by checking world row Position.Y + 1 first, then the left column,
            // then the right. A world Y becomes a tile row as Height - 1 - y, and the first grid
            // edge or filled tile found decides. With none, the base keeps rotation 0.
            Level parentTileMap = ParentWorld.FindObjectOfType<Level>(false);

            if (Position.Y == parentTileMap.Height - 1 || parentTileMap.GetForegroundTile((int)Position.X, (int)(parentTileMap.Height - 1 - (Position.Y + 1))) != -1)
            {
                aimRotation = (float)(Math.PI);
                // The collider is mirrored inside the object's height: with Rect height 1, a
                // collider at Y 0 with height 0.4 moves to Y 0.6.
                Collider.LocalRect = new FloatRect(Collider.LocalRect.X, Rect.Height - Collider.LocalRect.Height - Collider.LocalRect.Y,
                    Collider.LocalRect.Width, Collider.LocalRect.Height);
            }
            else if (Position.X == 0 || parentTileMap.GetForegroundTile((int)Position.X - 1, (int)(parentTileMap.Height - 1 - Position.Y)) != -1)
            {
                aimRotation = (float)(Math.PI / 2);
                // For side mounts, the collider's width and height swap so it lies along the wall.
                Collider.LocalRect = new FloatRect(Collider.LocalRect.Y, Rect.Height - Collider.LocalRect.Width - Collider.LocalRect.X,
                    Collider.LocalRect.Height, Collider.LocalRect.Width);
            }
            else if (Position.X == parentTileMap.Width - 1 || parentTileMap.GetForegroundTile((int)Position.X + 1, (int)(parentTileMap.Height - 1 - Position.Y)) != -1)
            {
                aimRotation = (float)(3 * Math.PI / 2);
                Collider.LocalRect = new FloatRect(Collider.LocalRect.X + Collider.LocalRect.Width - Collider.LocalRect.Height, Rect.Height - Collider.LocalRect.Width - Collider.LocalRect.X,
                    Collider.LocalRect.Height, Collider.LocalRect.Width);
            }
            else
            {
                aimRotation = 0f;
            }
        }

        public override void Update()
        {
            // The player is looked up on demand and cached; until one exists the turret does
            // nothing.
            if (player == null)
            {
                player = ParentWorld.FindObjectOfType<Player>(false);
            }
            if (player == null)
            {
                return;
            }

            Vector2 hitPoint;
            switch (tState)
            {
                case TurretState.Idle:
                    #region Idle
                    // A nonzero cooldown holds the turret in Idle, counting down one frame per
                    // Update.
                    if (cooldown > 0)
                    {
                        cooldown--;
                        break;
                    }
                    if (Vector2.Distance(player.Rect.Center, Rect.Center) < targetRange)
                    {
                        // Line of sight check: the ray stops only on surface tags, so the player
                        // is visible when they are nearer than the first blocking hit.
                        ParentWorld.Physics.Raycast(Rect.Center, player.Rect.Center, out hitPoint, false, RaycastTagExclusionMode.ExcludeOthers,
                            new ColliderTag[] { ColliderTag.Surface, ColliderTag.HazardSurface, ColliderTag.GrappleThrough });
                        if (Vector2.Distance(player.Rect.Center, Rect.Center) < Vector2.Distance(hitPoint, Rect.Center))
                        {
                            // All counters are reloaded so each engagement runs the full track,
                            // charge and beam sequence.
                            trackTimer = defTrackTimer;
                            shotDelay = defShotDelay;
                            shotLinger = defShotLinger;
                            laserThiccness = 0.04f;
                            tState = TurretState.Tracking;
                        }
                    }

                    break;
                #endregion
                case TurretState.Tracking:
                    #region Tracking
                    // Every Tracking frame recomputes the beam end along the current Direction.
                    // The ray starts half a Direction out, so it begins away from the turret's
                    // centre.
                    ParentWorld.Physics.Raycast(Rect.Center + Direction / 2, Rect.Center + Direction, out currTarget, false,
                        RaycastTagExclusionMode.ExcludeOthers, new ColliderTag[] { ColliderTag.Surface, ColliderTag.HazardSurface,
                        ColliderTag.Player, ColliderTag.GrappleThrough });
                    if (trackTimer > 0)
                    {
                        trackTimer--;
                        laserColor = Color.Red;
                        // The aim point is 0.3 below the player's centre, and Direction moves 10%
                        // of the remaining gap each frame, so the barrel eases toward the player
                        // rather than snapping.
                        Vector2 desiredDirection = player.Rect.Center - new Vector2(0, 0.3f) - Rect.Center;
                        Direction = new Vector2(MathHelper.Lerp(Direction.X, desiredDirection.X, 0.1f), MathHelper.Lerp(Direction.Y, desiredDirection.Y, 0.1f));
                    }
                    else
                    {
                        // trackTimer reaches 0 exactly once and is then pushed to -1, so the
                        // lock-on check and sound run on a single frame. If the player is out of
                        // sight at that moment, the turret drops back to Idle with no cooldown.
                        if (trackTimer == 0)
                        {
                            if (ParentWorld.Physics.Raycast(Rect.Center, player.Rect.Center - new Vector2(0, 0.3f), out hitPoint, false,
                                RaycastTagExclusionMode.ExcludeOthers, new ColliderTag[] { ColliderTag.Surface, ColliderTag.HazardSurface,
                                ColliderTag.Player, ColliderTag.GrappleThrough }, RaycastTagReturnMode.ReturnTrueFor,
                                new ColliderTag[] { ColliderTag.Player }) == false)
                            {
                                tState = TurretState.Idle;
                                laserColor = Color.Transparent;
                                break;
                            }
                            chargingSoundInstance = ResourceManager.TurretLockOnSound.CreateInstance();
                            chargingSoundInstance.Play();
                            trackTimer--;
                        }

                        // Charging shows a pink, thicker beam for shotDelay frames while Direction
                        // stays frozen. On the frame it reaches 0, the charge sound is released,
                        // the fire sound plays, and shotDelay goes to -1 so this happens only
                        // once.
                        if (shotDelay > 0)
                        {
                            shotDelay--;
                            laserColor = Color.Pink;
                            laserThiccness = 0.08f;
                            break;
                        }
                        else if (shotDelay == 0)
                        {
                            chargingSoundInstance.Stop();
                            chargingSoundInstance.Dispose();
                            ResourceManager.TurretFireSound.Play();
                            shotDelay--;
                        }

                        // Firing shows a white, thick beam for shotLinger frames, and each frame
                        // its ray hits a Player-tagged collider deals 1 damage. A player who stays
                        // in the beam for all 15 frames takes 15. After that the turret cools down
                        // and returns to Idle.
                        if (shotLinger == 0)
                        {
                            cooldown = defCooldown;
                            laserColor = Color.Transparent;
                            tState = TurretState.Idle;
                            break;
                        }
                        else
                        {
                            shotLinger--;
                            laserColor = Color.White;
                            laserThiccness = 0.18f;
                            if (ParentWorld.Physics.Raycast(Rect.Center + Direction / 2, Rect.Center + Direction, out hitPoint, false,
                                RaycastTagExclusionMode.ExcludeOthers, new ColliderTag[] { ColliderTag.Surface, ColliderTag.HazardSurface,
                                ColliderTag.Player, ColliderTag.GrappleThrough }, RaycastTagReturnMode.ReturnTrueFor,
                                new ColliderTag[] { ColliderTag.Player }))
                            {
                                player.TakeDamage(1);
                            }
                        }
                    }
                    break;
                    #endregion
                default:
                    break;
            }
        }

        public override void Draw(SpriteBatch sb)
        {
            // The barrel angle comes from Direction against (0, 1), with its sign taken from
            // Direction.X so the barrel can turn either way. The barrel is drawn before the base,
            // which uses the fixed mount rotation.
            ParentWorld.DrawSprite(sb, Space.World, barrelTexture, Position, Size, ((Direction.X < 0) ? -1 : 1) *
                (Utility.AngleBetween(Direction, new Vector2(0, 1))), ColorTint, SpriteEffects.None, Layers.Foreground);
            ParentWorld.DrawSprite(sb, Space.World, Texture, Position, Size, aimRotation, ColorTint, SpriteEffects.None, Layers.Foreground);
        }

        public override void AlwaysDraw(SpriteBatch sb)
        {
            // Before the first Tracking raycast the end point is still zero, so the beam is aimed
            // 50 units along Direction.
            if (currTarget == Vector2.Zero)
            {
                currTarget = Rect.Center + Direction * 50;
            }
            // The beam is drawn every frame; after a shot or a lost lock its colour is
            // Transparent, which hides it.
            ParentWorld.DrawLine(sb, Space.World, Rect.Center + Direction * 0.5f, currTarget + Direction * 0.15f, laserThiccness, laserColor, Layers.Midground);
        }

        public override object Clone()
        {
            // A clone starts fresh: its state, timers and cached player come from the constructor,
            // its collider is copied, and its Direction is reset to (0, -1).
            return new Turret(Texture, barrelTexture, Position, Size, ColorTint, (Collider)Collider.Clone(), new Vector2(0, -1f));
        }
    }
}
