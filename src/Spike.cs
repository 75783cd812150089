/*
 * Marks spike tiles as fixed level objects and turns a level's spike tiles into invisible hazard
 * colliders. GenerateColliders finds which spawn value means spike, scans the level's spawn grid
 * row by row, and grows runs of spike cells into rectangles. It then adds one collider-only
 * GameObject per rectangle to the level's world. It throws before touching the grid if no Spike is
 * registered in ResourceManager or the level has no parent world.
 */
using Microsoft.Xna.Framework;
using System;
using System.Collections.Generic;

namespace Grappling_Game
{
    class Spike : GameObject
    {
        /// <summary>
        /// Spikes get no collider and no direction of their own; their hazard collision comes from
        /// the merged colliders built by GenerateColliders.
        /// </summary>
        public Spike(Sprite texture, Vector2 position, Vector2 size, Color colorTint) : base(texture, position, size, colorTint, null, Vector2.Zero)
        {
            IsStatic = true;
        }

        public static void GenerateColliders(Level level)
        {
            // The spawn value for spikes is the index of a Spike in ResourceManager.GameObjects.
            // If several match, the last one wins, and only the exact Spike type counts, not
            // subclasses.
            int spikeIndex = -1;

            for (int i = 0; i < ResourceManager.GameObjects.Count; i++)
            {
                if (ResourceManager.GameObjects[i].GetType() == typeof(Spike))
                {
                    spikeIndex = i;
                }
            }
            if (spikeIndex == -1)
            {
                throw new InvalidOperationException("Spike colliders can't be generated as there is no Spike " +
                    "object added in ResourceManager!");
            }
            if (level.ParentWorld == null)
            {
                throw new InvalidOperationException("Can't generate collider objects if the level does not have a parent " +
                    "world!");
            }

            // visited keeps cells already absorbed into a rectangle from starting another one. The
            // four bounds hold the rectangle being built, and yMin == -1 means none is pending.
            bool[,] visited = new bool[level.Height, level.Width];
            int xMin = -1, xMax = -1, yMin = -1, yMax = -1;
            List<GameObject> hazardColliders = new List<GameObject>();
            // Each collider is shrunk by 0.1 on every side, so a 3x2 run gets a collider offset by
            // (0.1, 0.1) with size (2.8, 1.8).
            Vector2 colliderInset = new Vector2(0.1f);

            for (int y = 0; y < level.Height; y++)
            {
                for (int x = 0; x < level.Width; x++)
                {
                    if (level.GetSpawnValue(x, y) == spikeIndex && visited[y, x] == false)
                    {
                        // Starting a new rectangle: first extend right along this row while cells
                        // are unvisited spikes. Then grow downward one row at a time while every
                        // cell from xMin to xMax in the next row is a spike.
                        if (yMin == -1)
                        {
                            yMin = y;
                            xMin = x;
                            yMax = y;
                            xMax = x;
                            visited[y, x] = true;

                            while (xMax + 1 < level.Width && level.GetSpawnValue(xMax + 1, yMax) == spikeIndex && !visited[yMax, xMax + 1])
                            {
                                xMax++;
                                visited[yMax, xMax] = true;
                            }

                            bool doExpandDown = false;
                            do
                            {
                                // Stop at the last grid row so yMax + 1 stays inside the grid.
                                if (yMax == level.Height - 1)
                                {
                                    break;
                                }
                                doExpandDown = true;
                                for (int currX = xMin; currX <= xMax; currX++)
                                {
                                    if (level.GetSpawnValue(currX, yMax + 1) != spikeIndex)
                                    {
                                        doExpandDown = false;
                                        break;
                                    }
                                }
                                if (doExpandDown)
                                {
                                    yMax++;
                                    for (int currX = xMin; currX <= xMax; currX++)
                                    {
                                        visited[yMax, currX] = true;
                                    }
                                }
                            } while (doExpandDown);
                        }
                        else
                        {
                            if (x == 0)
                            {
                                // Grid rows count from the top, so the collider's world Y is
                                // Height - 1 - yMax; with Height 10 and yMax 9 the rectangle sits
                                // at Y 0. The object has no texture and unit size, and the
                                // collider carries the real extent.
                                hazardColliders.Add(new GameObject(null, new Vector2(xMin, level.Height - 1 - yMax), Vector2.One, Color.White,
                                    new Collider(colliderInset, new Vector2(xMax - xMin + 1, yMax - yMin + 1) - colliderInset * 2,
                                    ColliderTag.HazardSurface, false), true));
                                yMin = y;
                                xMin = x;
                                yMax = y;
                                xMax = x;
                            }
                            else
                            {
                                xMax++;
                            }
                        }
                    }
                    else if (yMin != -1)
                    {
                        // A pending rectangle is emitted as soon as the scan reaches a cell that
                        // doesn't start a new one, including its own visited cells. The bounds are
                        // then reset to -1.
                        hazardColliders.Add(new GameObject(null, new Vector2(xMin, level.Height - 1 - yMax), Vector2.One, Color.White,
                            new Collider(colliderInset, new Vector2(xMax - xMin + 1, yMax - yMin + 1) - colliderInset * 2,
                            ColliderTag.HazardSurface, false), true));
                        yMin = -1;
                        xMin = -1;
                        yMax = -1;
                        xMax = -1;
                    }
                }
            }
            // Emits a rectangle that is still pending when the scan ends.
            if (yMin != -1)
            {
                hazardColliders.Add(new GameObject(null, new Vector2(xMin, level.Height - 1 - yMin), Vector2.One, Color.White,
                    new Collider(colliderInset, new Vector2(xMax - xMin + 1, yMax - yMin + 1) - colliderInset * 2,
                    ColliderTag.HazardSurface, false), true));
            }

            // Colliders are collected first and added to the world only after the whole grid has
            // been scanned.
            foreach (GameObject hc in hazardColliders)
            {
                level.ParentWorld.Add(hc);
            }
        }

        /// <summary>
        /// Copies only texture, position, size and tint; the constructor sets IsStatic again.
        /// </summary>
        public override object Clone()
        {
            return new Spike(Texture, Position, Size, ColorTint);
        }
    }
}
