/*
 * Keeps a free-look camera as a position plus a look-at point one unit ahead, built from yaw and
 * pitch, and supplies the view matrix and a fixed projection. Rotate rebuilds the look-at point
 * from the summed angles. RotateSmooth averages recent inputs before passing them to Rotate. Move
 * shifts both points together, so the view direction is kept.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using StupidSpaceThing;
using System.Collections.Generic;

namespace RacerGame
{
    class Camera
    {
        private GraphicsDevice device;
        private Vector3 position;
        private Vector3 lookAt;
        private Vector3 reference;
        private float aspectRatio;
        private float nearPlane;
        private float farPlane;
        private float fieldOfView;
        public readonly Matrix Projection;
        private float yaw;
        private float pitch;

        public Vector3 Position
        {
            get { return position; }
            set { position = value; }
        }
        public Vector3 LookAt
        {
            get { return lookAt; }
        }
        public Vector3 Reference
        {
            get { return reference; }
        }
        public Matrix View
        {
            get { return Matrix.CreateLookAt(Position, LookAt, Vector3.Up); }
        }
        public float Yaw
        {
            get { return yaw; }
        }
        public float Pitch
        {
            get { return pitch; }
        }
        public Vector3 RelativeLookAt
        {
            get { return lookAt - position; }
        }

        public Camera(GraphicsDevice device, Vector3 position, float yaw, float pitch)
        {
            this.device = device;
            this.position = position;
            this.reference = new Vector3(0, 0, 1f);
            // The forward vector (0,0,1) is rotated by pitch about X, then by yaw about Y, and
            // offset by the position, so lookAt always sits one unit ahead.
            lookAt = Vector3.Transform(reference, Matrix.CreateRotationX(pitch) * Matrix.CreateRotationY(yaw)) + position;

            aspectRatio = (float)device.Viewport.Width / device.Viewport.Height;
            nearPlane = 0.01f;
            farPlane = 250;
            fieldOfView = 45f;
            this.yaw = yaw;
            this.pitch = pitch;

            // Projection is readonly and built only here, so it keeps the viewport's aspect ratio
            // from construction time.
            Projection = Matrix.CreatePerspectiveFieldOfView(MathHelper.ToRadians(fieldOfView), aspectRatio, nearPlane, farPlane);
        }

        // x: left, right
        // y: down, up
        public void Rotate(float x, float y)
        {
            yaw += x;
            pitch += y;

            // The limit is π/2 − 0.1, so the look direction never turns parallel to Vector3.Up,
            // which CreateLookAt in View needs.
            pitch = MathHelper.Clamp(pitch, -1.4707963f, 1.4707963f);

            lookAt = Vector3.Transform(reference, Matrix.CreateRotationX(pitch) * Matrix.CreateRotationY(yaw)) + position;
        }

        LinkedList<float> xRotations = new LinkedList<float>();
        LinkedList<float> yRotations = new LinkedList<float>();
        /// <summary>
        /// Keeps the last eight inputs per axis, newest first, and applies their weighted average.
        /// Example with X inputs 3, 0, 0 (newest first): (3·3 + 0·2 + 0·1) / (1+2+3) = 1.5. The
        /// result is added to yaw, so a single input keeps turning the camera for several more
        /// calls.
        /// </summary>
        public void RotateSmooth(float x, float y)
        {
            xRotations.AddFirst(x);
            yRotations.AddFirst(y);
            if (xRotations.Count > 8)
            {
                xRotations.RemoveLast();
                yRotations.RemoveLast();
            }
            float totalX = 0, totalY = 0, totalPart = 0;
            int i = 0;
            foreach (float xRot in xRotations)
            {
                totalX += xRot * (xRotations.Count - i);
                i++;
                totalPart += i;
            }
            i = 0;
            foreach (float yRot in yRotations)
            {
                totalY += yRot * (yRotations.Count - i);
                i++;
            }

            // totalPart is summed only in the X loop; this holds because both lists are always
            // added to and trimmed together, so they have the same length.
            float actualX = totalX / totalPart, actualY = totalY / totalPart;
            Rotate(actualX, actualY);
        }


        /// <summary>
        /// yaw and pitch are untouched, so a later Rotate rebuilds lookAt around the new position.
        /// </summary>
        public void Move(Vector3 moveVector)
        {
            position += moveVector;
            lookAt += moveVector;
        }
    }
}
