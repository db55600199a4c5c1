/*
 * Draws an axis-aligned bounding box as a 12-edge wireframe using a single lazily created
 * BasicEffect. Render copies the box's eight corners into a shared vertex array and draws them
 * through a fixed index list as line pairs.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace AdventureRPG
{
    public static class BoundingBoxRenderer
    {
        /// <summary>
        /// Twelve pairs of corner indices, one per box edge. Corners 0–3 form one face, 4–7 the
        /// opposite face, and the pairs 0-4 through 3-7 join the two faces.
        /// </summary>
        private static int[] indices = new int[]{ 
            0, 1, 
            1, 2, 
            2, 3, 
            3, 0, 
            0, 4, 
            1, 5, 
            2, 6, 
            3, 7, 
            4, 5, 
            5, 6, 
            6, 7, 
            7, 4 
        }; 
        /// <summary>
        /// Overwritten by every Render call, so its contents only describe the most recent box.
        /// </summary>
        private static VertexPositionColor[] verts = new VertexPositionColor[8]; 
        private static BasicEffect effect;
        private static VertexDeclaration vertDecl;

        public static void Render(BoundingBox box, GraphicsDevice graphicsDevice, Matrix view, Matrix projection, Color color) 
        { 
            // The effect is built on the first call, using the device passed then, and is reused
            // by every later call.
            if (effect == null) 
            {
                effect = new BasicEffect(graphicsDevice); 
                effect.VertexColorEnabled = true; 
                effect.LightingEnabled = false; 
            }

            // GetCorners returns eight points, which fills verts exactly.
            Vector3[] corners = box.GetCorners(); 
            for (int i = 0; i < corners.Length; ++i) 
            { 
                verts[i].Position = corners[i]; 
                verts[i].Color = color; 
            } 

            // An identity world matrix means the corners are drawn as world-space positions.
            effect.World = Matrix.Identity; 
            effect.View = view; 
            effect.Projection = projection;

            effect.TextureEnabled = false; 
            foreach (EffectPass pass in effect.CurrentTechnique.Passes) 
            { 
                pass.Apply(); 
                
                // Twenty-four indices divided by two gives twelve line primitives.
                graphicsDevice.DrawUserIndexedPrimitives<VertexPositionColor>(
                    PrimitiveType.LineList, verts, 0, 8, 
                    indices, 0, indices.Length / 2);
            }
        }
    }
}
