/*
 * Moves entities along queued waypoints by a fixed distance per update. Add builds a Path whose
 * first waypoint becomes its target at once. Update advances every unfinished path and removes any
 * path that finished on an earlier call. On reaching its last waypoint, an entity is snapped to it
 * and told to Enter.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace StupidSpaceThing {
  static class PathMover {
    private static LinkedList<Path> paths = new LinkedList<Path>();

    public static void Add(FactionEntity fe, params Vector3[] positions) {
      paths.AddLast(new Path(fe, new Queue<Vector3>(positions)));
    }

    public static void Update(RealGameTime gameTime) {
      LinkedListNode<Path> path = paths.First;
      while (path != null) {
        // Saved before Remove so the walk continues past a removed node.
        LinkedListNode<Path> next = path.Next;
        if (!path.Value.Finished) {
          path.Value.Update(gameTime);
        } else {
          paths.Remove(path);
        }
        path = next;
      }
    }
    
    private class Path {
      public readonly FactionEntity FactionEntity;
      public readonly Queue<Vector3> Positions;
      private bool finished;
      private Vector3 direction, target;
      public bool Finished { get { return finished; }
      }

      const float step = 0.1f;

      public Path(FactionEntity fe, Queue<Vector3> positions) {
        this.FactionEntity = fe;
        this.Positions = positions;
        // At least one position is required; Queue.Dequeue throws InvalidOperationException on an
        // empty queue.
        this.target = positions.Dequeue();
        this.direction = target - this.FactionEntity.Position;
        this.direction.Normalize();
      }

      public void Update(RealGameTime gameTime) {
        // Snapping when within one step avoids overshooting. The move is 0.1 per call, whatever
        // time has elapsed.
        if (Vector3.Distance(FactionEntity.Position, target) <= step) {
          FactionEntity.Position = target;
          if (Positions.Count > 0) {
            target = Positions.Dequeue();
            direction = target - FactionEntity.Position;
            direction.Normalize();
          } else {
            finished = true;
            FactionEntity.Enter();
          }
        } else {
          FactionEntity.Position += direction * step;
        }
        FactionEntity.Entity.UpdatePositionMatrix();
      }
    }
  }
}
