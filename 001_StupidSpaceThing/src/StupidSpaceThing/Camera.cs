/*
 * Free-look camera. It keeps a position and a look-at point, which yaw and pitch produce by
 * rotating a +Z reference. It builds a fixed projection once and builds a fresh view matrix on
 * each read. Rotate recomputes lookAt from the updated angles. RotateSmooth averages recent inputs
 * before rotating. Move shifts both points so the direction stays the same.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace StupidSpaceThing
{
    class Camera
    {
        private GraphicsDevice device;
        private Vector3 position;
        /// <summary>
        /// The setter moves position but not lookAt, so it changes the view direction. Move keeps
        /// both in step.
        /// </summary>
        public Vector3 Position { get { return position; } set { position = value; } }
        private Vector3 lookAt;
        public Vector3 LookAt { get { return lookAt; } }
        private Vector3 reference;
        public Vector3 Reference { get { return reference; } }
        private float aspectRatio;
        private float nearPlane;
        private float farPlane;
        private float fieldOfView;
        /// <summary>
        /// Built once from the viewport aspect ratio at construction, so later viewport changes
        /// don't reach it.
        /// </summary>
        public readonly Matrix Projection;

        public Matrix View
        {
            get
            {
                return Matrix.CreateLookAt(Position, LookAt, Vector3.Up);
            }
        }

        private float yaw;
        public float Yaw { get { return yaw; } }
        private float pitch;
        public float Pitch { get { return pitch; } }
        public Vector3 RelativeLookAt
        {
            get { return lookAt - position; }
        }

        private LinkedList<float> xRotations = new LinkedList<float>();
        private LinkedList<float> yRotations = new LinkedList<float>();

        public Camera(GraphicsDevice device, Vector3 position, float yaw, float pitch)
        {
            this.device = device;
            this.position = position;
            reference = new Vector3(0, 0, 1f);
            // Pitch about X, then yaw about Y, is applied to (0,0,1). For example, yaw 0 and pitch
            // 0 give lookAt = position + (0,0,1).
            lookAt = Vector3.Transform(reference, Matrix.CreateRotationX(pitch) * Matrix.CreateRotationY(yaw)) + position;
            aspectRatio = (float)device.Viewport.Width / device.Viewport.Height;
            nearPlane = 0.01f;
            farPlane = 180f;
            fieldOfView = 45f;
            this.yaw = yaw;
            this.pitch = pitch;

            Projection = Matrix.CreatePerspectiveFieldOfView(MathHelper.ToRadians(fieldOfView), aspectRatio, nearPlane, farPlane);
        }

        public void Rotate(float x, float y)
        {
            yaw += x;
            pitch += y;
            // Pitch is held within ±(π/2−0.1), about ±1.47 rad, so the view direction never lines
            // up with the Up vector passed to CreateLookAt.
            pitch = MathHelper.Clamp(pitch, -(float)(Math.PI / 2 - 0.1), (float)(Math.PI / 2 - 0.1));
            lookAt = Vector3.Transform(reference, Matrix.CreateRotationX(pitch) * Matrix.CreateRotationY(yaw)) + position;
        }

        public void RotateSmooth(float x, float y)
        {
            // Newest input goes to the front, and the history is capped at eight entries per axis.
            xRotations.AddFirst(x);
            yRotations.AddFirst(y);
            if (xRotations.Count > 8)
            {
                xRotations.RemoveLast();
                yRotations.RemoveLast();
            }
            float xs = 0, ys = 0;
            int count = 0, i = 0;
            // Weights run from Count for the newest input down to 1 for the oldest, and count sums
            // them. For example, inputs 3 (newest) and 1 give xs = 3·2 + 1·1 = 7, count = 3 and an
            // average of about 2.33.
            foreach (var xspeed in xRotations)
            {
                xs += xspeed * (xRotations.Count - i);
                i++;
                count += i;
            }
            i = 0;
            // Reuses count from the x loop, which is valid because both lists are always the same
            // length.
            foreach (var yspeed in yRotations)
            {
                ys += yspeed * (yRotations.Count - i);
                i++;
            }
            var xavg = xs / count;
            var yavg = ys / count;
            Rotate(xavg, yavg);
        }

        public void Move(Vector3 moveVector)
        {
            position += moveVector;
            lookAt += moveVector;
        }
    }
}
