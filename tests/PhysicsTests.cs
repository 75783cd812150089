/*
 * Builds small standalone Worlds with their own PhysicsManager and hand-placed blocks and bodies,
 * then steps them to test physics. The tests cover landing, sliding down a wall, raycast
 * filtering, trigger and ignored-tag reporting, and the colliders a level file produces. NewWorld,
 * Block and Body set up the scene, and Step runs EarlyUpdate before Update on every frame.
 * Recorder keeps each collision it is handed, so tests can read who touched whom and on which
 * side. The last theory writes a temporary .lvl file and deletes it as soon as Level has read it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Microsoft.Xna.Framework;
using Xunit;

namespace Grappling_Game.Tests
{
    [Collection("Game")]
    public class PhysicsTests
    {
        private readonly GameFixture fixture;

        public PhysicsTests(GameFixture fixture)
        {
            this.fixture = fixture;
        }

        /// <summary>
        /// A GameObject that keeps the collisions reported to it.
        /// </summary>
        private class Recorder : GameObject
        {
            /// <summary>
            /// Collisions arrive in the order they were reported, so Last gives the most recent
            /// one.
            /// </summary>
            public List<Collision> Collisions { get; } = new List<Collision>();

            /// <summary>
            /// free picks a Free movement function, which these tests let fall; otherwise the
            /// movement is Locked and the object stays put.
            /// </summary>
            public Recorder(Vector2 position, Vector2 size, Collider collider, bool free) :
                base(null, position, size, Color.White, collider, Vector2.UnitX, free ? MovementFunction.Free(new GameObject(), 1f, 0.1f, 0.6f) : MovementFunction.Locked(new GameObject()))
            {
            }

            /// <summary>
            /// Records only and does not call the base, so any reaction the base class has to a
            /// collision doesn't happen here.
            /// </summary>
            public override void OnCollision(Collision collision)
            {
                Collisions.Add(collision);
            }
        }

        private World NewWorld()
        {
            // Gravity is 0.01 downward per frame per frame; one EarlyUpdate runs before anything
            // is added.
            World world = new World(fixture.Game, 64, new PhysicsManager(new Vector2(0, -0.01f)), Vector2.Zero, 0.4f);
            world.EarlyUpdate();
            return world;
        }

        /// <summary>
        /// A level tile collider as Level.GenerateColliders makes them: size one, collider the
        /// real size.
        /// </summary>
        private static GameObject Block(World world, float x, float y, float width, float height, ColliderTag tag = ColliderTag.Surface)
        {
            // Position and collider size are set apart: the object is size one but its collider
            // spans width × height from its position, and the object is static.
            GameObject block = new GameObject(null, new Vector2(x, y), Vector2.One, Color.White, new Collider(Vector2.Zero, new Vector2(width, height), tag, false), true);
            world.Add(block);
            return block;
        }

        private static Recorder Body(World world, float x, float y)
        {
            // Bodies are 0.75 wide and 1.5 tall with a solid Player collider.
            Vector2 size = new Vector2(0.75f, 1.5f);
            Recorder body = new Recorder(new Vector2(x, y), size, new Collider(Vector2.Zero, size, ColliderTag.Player, false), true);
            world.Add(body);
            return body;
        }

        private static void Step(World world, int frames)
        {
            for (int i = 0; i < frames; i++)
            {
                world.EarlyUpdate();
                world.Update();
            }
        }

        [Fact]
        public void FallingObjectLandsGroundedAndStaysOnTheFloor()
        {
            World world = NewWorld();
            // The floor spans y 0 to 1, so a body resting on it has Position.Y 1.
            GameObject floor = Block(world, 0, 0, 10, 1);
            Recorder body = Body(world, 2, 4);

            // Falling 3 units takes 24 frames, as 0.01 × (1 + … + 24) = 3.00, so 40 frames leaves
            // room to settle.
            Step(world, 40);
            Assert.True(body.Grounded);
            Assert.Equal(1f, body.Position.Y, 4);
            for (int i = 0; i < 30; i++)
            {
                // Each further frame must keep the body grounded, exactly at rest, with no bounce
                // or sinking.
                Step(world, 1);
                Assert.True(body.Grounded);
                Assert.Equal(1f, body.Position.Y, 4);
                Assert.Equal(Vector2.Zero, body.Mover.Velocity);
            }
            // The latest floor collision must report contact on the body's bottom side only.
            Collision landing = body.Collisions.Last(c => c.Other == floor);
            Assert.True(landing.BottomColliding && !landing.TopColliding && !landing.LeftColliding);
        }

        [Fact]
        public void ObjectPushingIntoAWallFallsAlongIt()
        {
            World world = NewWorld();
            // The wall's left face is at x 5, and the body starts with its right edge at 4 + 0.75
            // = 4.75.
            Block(world, 5, 0, 1, 20);
            Recorder body = Body(world, 4, 10);

            for (int i = 0; i < 30; i++)
            {
                body.Mover.Velocity = new Vector2(0.2f, body.Mover.Velocity.Y);
                Step(world, 1);
            }
            // Pushed right at 0.2 a frame, the body's right edge must stop exactly on the wall
            // face at x 5.
            Assert.Equal(5f, body.Position.X + 0.75f, 4);
            // Free fall for 30 frames at 0.01 a frame per frame covers 4.65 units.
            Assert.Equal(10f - 4.65f, body.Position.Y, 3);
        }

        [Fact]
        public void RaycastFiltersTagsOnTheWayAndChoosesItsResultByTheTagHit()
        {
            World world = NewWorld();
            Block(world, 3, 0, 1, 2);
            Block(world, 6, 0, 1, 2, ColliderTag.Player);
            // A Checkpoint trigger 0.5 wide at x 2 lies in front of the Surface block at x 3; a
            // Player-tagged block stands at x 6.
            world.Add(new GameObject(null, new Vector2(2, 0), Vector2.One, Color.White, new Collider(0, 0, 0.5f, 2, ColliderTag.Checkpoint, true), true));
            PhysicsManager physics = world.Physics;
            Vector2 from = new Vector2(0, 1), to = new Vector2(1, 1), hit;

            // The ray runs on past to; triggers are passed through unless asked for.
            Assert.True(physics.Raycast(from, to, out hit, false, RaycastTagExclusionMode.ExcludeListed, null));
            Assert.Equal(new Vector2(3, 1), hit);
            Assert.True(physics.Raycast(from, to, out hit, true, RaycastTagExclusionMode.ExcludeListed, null));
            Assert.Equal(new Vector2(2, 1), hit);
            // Excluding Surface lets the ray pass the block at 3 and hit the Player block at 6;
            // ExcludeOthers with Player gives the same hit from the other side.
            Assert.True(physics.Raycast(from, to, out hit, false, RaycastTagExclusionMode.ExcludeListed, new[] { ColliderTag.Surface }));
            Assert.Equal(new Vector2(6, 1), hit);
            Assert.True(physics.Raycast(from, to, out hit, false, RaycastTagExclusionMode.ExcludeOthers, new[] { ColliderTag.Player }));
            Assert.Equal(new Vector2(6, 1), hit);
            // A ray starting inside a collider passes out of it.
            Assert.True(physics.Raycast(new Vector2(3.5f, 1), new Vector2(4, 1), out hit, false, RaycastTagExclusionMode.ExcludeListed, null));
            Assert.Equal(new Vector2(6, 1), hit);

            // With nothing hit the result is false and the hit point far away.
            Assert.False(physics.Raycast(from, to, out hit, false, RaycastTagExclusionMode.ExcludeOthers, new[] { ColliderTag.Hazard }));
            Assert.True(Vector2.Distance(from, hit) > 100);
            Assert.False(physics.Raycast(from, to, out hit, false, RaycastTagExclusionMode.ExcludeListed, null, RaycastTagReturnMode.ReturnFalseFor, null, true));

            // The return mode judges only the first collider hit, the Surface at 3. ReturnTrueFor
            // Player and ReturnFalseFor Surface both give false, and ReturnFalseFor Player gives
            // true.
            Assert.False(physics.Raycast(from, to, out hit, false, RaycastTagExclusionMode.ExcludeListed, null, RaycastTagReturnMode.ReturnTrueFor, new[] { ColliderTag.Player }));
            Assert.False(physics.Raycast(from, to, out hit, false, RaycastTagExclusionMode.ExcludeListed, null, RaycastTagReturnMode.ReturnFalseFor, new[] { ColliderTag.Surface }));
            Assert.True(physics.Raycast(from, to, out hit, false, RaycastTagExclusionMode.ExcludeListed, null, RaycastTagReturnMode.ReturnFalseFor, new[] { ColliderTag.Player }));
        }

        [Fact]
        public void TriggerOverlapIsReportedToBothObjectsAndDoesNotBlock()
        {
            World world = NewWorld();
            Block(world, 0, 0, 10, 1);
            // A static, locked Checkpoint trigger stands on the floor where the falling body will
            // pass through it.
            Recorder trigger = new Recorder(new Vector2(2, 1), new Vector2(1, 2), new Collider(Vector2.Zero, new Vector2(1, 2), ColliderTag.Checkpoint, true), false);
            trigger.IsStatic = true;
            world.Add(trigger);
            Recorder body = Body(world, 2, 4);

            Step(world, 40);
            // The body still lands on the floor at y 1, so the trigger didn't stop it.
            Assert.Equal(1f, body.Position.Y, 4);
            // Each side receives its own Collision, with itself as GameObject and the other as
            // Other.
            Assert.Contains(trigger.Collisions, c => c.GameObject == trigger && c.Other == body);
            Assert.Contains(body.Collisions, c => c.GameObject == body && c.Other == trigger);
            Assert.True(body.IsColliding && trigger.IsColliding);
        }

        [Fact]
        public void IgnoredTagsAreNotReportedToEitherObject()
        {
            World world = NewWorld();
            Recorder hazard = new Recorder(new Vector2(2, 2), Vector2.One, new Collider(Vector2.Zero, Vector2.One, ColliderTag.Hazard, false), false);
            world.Add(hazard);
            Recorder body = new Recorder(new Vector2(2, 2), Vector2.One, new Collider(Vector2.Zero, Vector2.One, ColliderTag.Player, false), false);
            world.Add(body);
            // Only the body ignores Hazard, yet the step below must report nothing to either
            // object.
            body.IgnoreCollisionsWith.Add(ColliderTag.Hazard);

            Step(world, 1);
            Assert.Empty(body.Collisions);
            Assert.Empty(hazard.Collisions);
            body.IgnoreCollisionsWith.Clear();
            Step(world, 1);
            // With the ignore list cleared, one step gives exactly one collision to each of the
            // two overlapping objects.
            Assert.Single(body.Collisions);
            Assert.Single(hazard.Collisions);
        }

        /// <summary>
        /// Rows from the top, o1 standing for a spike. The first layout ends the scan on a lone
        /// spike, the second on a tile rectangle begun in the last row; both scans leave that
        /// last rectangle open to the end.
        /// </summary>
        [Theory]
        [InlineData(6, "t0 t0 0 0 0 0", "t0 t0 0 o1| o1| 0", "0 0 0 o1| o1| 0", "t0 t0 t0 t0 t0 o1|")]
        [InlineData(5, "0 0 0 0 0 0", "0 o1| o1| 0 0 0", "t0 0 0 0 0 0", "t0 t0 t0 t0 t0 t0")]
        public void LevelAndSpikeCollidersCoverExactlyTheirCells(int rectangles, params string[] rows)
        {
            // The prototype index of Spike replaces "o1" in each row, so the layout stays valid
            // whatever the prototype order.
            int spike = ResourceManager.GameObjects.FindIndex(o => o.GetType().Name == "Spike");
            // A fresh GUID gives a file name no real level or earlier run can share.
            string id = "physics-test-" + Guid.NewGuid().ToString("N");
            string path = "Content/Levels/" + id + ".lvl";
            Directory.CreateDirectory("Content/Levels");
            File.WriteAllLines(path, new[] { "6 4" }.Concat(rows.Select(r => r.Replace("o1", "o" + spike))).Concat(Enumerable.Repeat("0 0 0 0 0 0", 4)).Concat(new[] { "0" }));
            World world = NewWorld();
            Level level;
            try
            {
                // Level reads the file in its constructor, which is why the file can be deleted
                // right after, even if loading throws.
                level = new Level(id);
            }
            finally
            {
                File.Delete(path);
            }
            world.Add(level);
            // Colliders are generated before objects are spawned, so spikes add their
            // HazardSurface colliders on top of the tile rectangles.
            level.GenerateColliders();
            level.SpawnGameObjects();

            List<GameObject> colliders = world.GameObjects.Where(o => o.Collider != null).ToList();
            for (int row = 0; row < 4; row++)
            {
                for (int column = 0; column < 6; column++)
                {
                    // Row 0 is the top row, so row 0 column 2 of this 4-row grid is centred at
                    // (2.5, 3.5).
                    Vector2 centre = new Vector2(column + 0.5f, 4 - 1 - row + 0.5f);
                    string cell = rows[row].Split(' ')[column];
                    // A "t" cell must lie in some Surface collider and an "o" cell in some
                    // HazardSurface collider, and no other cell in either.
                    Assert.Equal(cell.StartsWith("t"), colliders.Any(o => o.Collider.Tag == ColliderTag.Surface && o.Collider.WorldRect.Contains(centre)));
                    Assert.Equal(cell.StartsWith("o"), colliders.Any(o => o.Collider.Tag == ColliderTag.HazardSurface && o.Collider.WorldRect.Contains(centre)));
                }
            }
            // One rectangle per merged block, and the two side walls.
            Assert.Equal(rectangles, colliders.Count);
        }
    }
}
