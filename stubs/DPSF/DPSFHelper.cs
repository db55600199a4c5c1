// Stand-in for DPSF's DPSFHelper and RandomNumber (the DPSF particle framework cannot be had here):
// the small maths and random helpers the particle systems call.
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace DPSF
{
    public static class DPSFHelper
    {
        /// <summary>
        /// A new, changeable RasterizerState with the settings of the given one (the built-in
        /// states cannot be changed).
        /// </summary>
        public static RasterizerState CloneRasterizerState(RasterizerState cState)
        {
            return new RasterizerState
            {
                CullMode = cState.CullMode,
                FillMode = cState.FillMode,
                DepthBias = cState.DepthBias,
                SlopeScaleDepthBias = cState.SlopeScaleDepthBias,
                MultiSampleAntiAlias = cState.MultiSampleAntiAlias,
                ScissorTestEnable = cState.ScissorTestEnable,
                DepthClipEnable = cState.DepthClipEnable
            };
        }

        /// <summary>
        /// Each component picked between the two vectors' components.
        /// </summary>
        public static Vector3 RandomVectorBetweenTwoVectors(Vector3 sMin, Vector3 sMax)
        {
            return new Vector3(RandomNumber.Between(sMin.X, sMax.X), RandomNumber.Between(sMin.Y, sMax.Y),
                RandomNumber.Between(sMin.Z, sMax.Z));
        }

        /// <summary>
        /// The point at fRadius from the origin, fAzimuth radians round the Y axis from +X toward
        /// +Z and fElevation radians up from the XZ plane. Varying only the azimuth traces a
        /// horizontal ring; varying only the elevation, a vertical one.
        /// </summary>
        public static Vector3 PointOnSphere(float fAzimuth, float fElevation, float fRadius)
        {
            float fHorizontal = fRadius * (float)Math.Cos(fElevation);
            return new Vector3(fHorizontal * (float)Math.Cos(fAzimuth), fRadius * (float)Math.Sin(fElevation),
                fHorizontal * (float)Math.Sin(fAzimuth));
        }
    }

    public static class RandomNumber
    {
        private static readonly Random mcRandom = new Random();

        /// <summary>
        /// An integer from iMin up to, not including, iMax.
        /// </summary>
        public static int Next(int iMin, int iMax)
        {
            return mcRandom.Next(iMin, iMax);
        }

        /// <summary>
        /// A float from 0 up to 1.
        /// </summary>
        public static float NextFloat()
        {
            return (float)mcRandom.NextDouble();
        }

        /// <summary>
        /// A float between fMin and fMax.
        /// </summary>
        public static float Between(float fMin, float fMax)
        {
            return fMin + NextFloat() * (fMax - fMin);
        }
    }
}
