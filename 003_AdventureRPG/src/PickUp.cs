/*
 * PickUp is a Sprite3D that adds an integer rotation angle and an integer type code; the int
 * constructor sets only the type and leaves all else at Sprite3D's defaults.
 */
using System;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;

namespace AdventureRPG
{
    class PickUp : Sprite3D
    {
        private int rotationAngle;

        private int type;
        public PickUp()
        {

        }

        public PickUp(int pickUp)
        {
            type = pickUp;
        }

        public int RotationAngle
        {
            get { return rotationAngle; }
            set { rotationAngle = value; }
        }

        public int Type
        {
            get { return type; }
            set { type = value; }
        }

    }
}
