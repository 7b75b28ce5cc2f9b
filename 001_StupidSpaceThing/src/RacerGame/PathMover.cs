/*
 * Moves faction entities along waypoint queues by a fixed 0.1 units per Update call, independent
 * of elapsed time. Add registers a path. Each Update advances every unfinished path one step and
 * removes finished ones. When an entity reaches its last waypoint, it is placed exactly on it and
 * Enter is called on it.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using StupidSpaceThing;

// used to move faction units

namespace RacerGame
{
    static class PathMover
    {
        class Path
        {
            const float step = 0.1f;

            public readonly FactionEntity FactionEntity;
            public readonly Queue<Vector3> Positions;

            bool finished;
            public bool Finished
            {
                get { return finished; }
            }

            Vector3 direction;
            Vector3 target;

            /// <summary>
            /// The first waypoint is taken at once, so positions must hold at least one point;
            /// Queue.Dequeue throws on an empty queue.
            /// </summary>
            public Path(FactionEntity fe, Queue<Vector3> positions)
            {
                this.FactionEntity = fe;
                Positions = positions;

                target = positions.Dequeue();
                direction = target - this.FactionEntity.Position;
                direction.Normalize();
            }

            public void Update(RealGameTime gameTime)
            {
                // Within one step of the target, the entity snaps onto it, so it never overshoots.
                // For example, from 0.05 away it lands exactly on the waypoint, then heads for the
                // next one.
                if (Vector3.Distance(FactionEntity.Position, target) <= step)
                {
                    FactionEntity.Position = target;
                    if (Positions.Count > 0)
                    {
                        target = Positions.Dequeue();

                        direction = target - this.FactionEntity.Position;
                        direction.Normalize();
                    }
                    else
                    {
                        finished = true;
                        FactionEntity.Enter();
                    }
                }
                else
                {
                    FactionEntity.Position += direction * step;
                }
                FactionEntity.Entity.UpdatePositionMatrix();
            }
        }

        static LinkedList<Path> paths = new LinkedList<Path>();

        public static void Add(FactionEntity fe, params Vector3[] positions)
        {
            paths.AddLast(new Path(fe, new Queue<Vector3>(positions)));
        }

        /// <summary>
        /// The next node is saved before acting, so removing the current node does not break the
        /// walk. A path that finishes is removed on the following Update, not the one in which it
        /// finishes.
        /// </summary>
        public static void Update(RealGameTime gameTime)
        {
            LinkedListNode<Path> node = paths.First;
            while (node != null)
            {
                LinkedListNode<Path> nextNode = node.Next;
                if (!node.Value.Finished)
                    node.Value.Update(gameTime);
                else
                    paths.Remove(node);
                node = nextNode;
            }
        }
    }
}
