/*
 * Holds the parts of one level: a scene model with its bone transforms, a separate ground
 * heightmap model and its height data, collision boxes and a skybox. Each part is set from outside
 * through its property, and SetTransforms must run after SceneModel is assigned.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using XELibrary4;

namespace AdventureRPG
{
    public class WorldScene
    {

        Model sceneModel; //besides the ground
        Matrix[] sceneTransforms;

        Model heightmapModel; //the actual ground

        /// <summary>
        /// The box list is kept separate from the models and is not derived from them here.
        /// </summary>
        List<BoundingBox> sceneBoxes; //the bounding boxes for the scene

        HeightMapInfo heightMapInfo;

        Skybox skyBox;

        public WorldScene()
        {

        }

        public Matrix[] SceneTransforms
        {
            get { return sceneTransforms; }
            set { sceneTransforms = value; }
        }

        /// <summary>
        /// Allocates one matrix per bone, then fills each with that bone's absolute transform.
        /// Assign SceneModel before calling this; call it again after replacing the model.
        /// </summary>
        public void SetTransforms()
        {
            sceneTransforms = new Matrix[sceneModel.Bones.Count];
            sceneModel.CopyAbsoluteBoneTransformsTo(sceneTransforms);
        }

        public Model SceneModel
        {
            get { return sceneModel; }
            set { sceneModel = value; }
        }

        public Model HeightMapModel
        {
            get { return heightmapModel; }
            set { heightmapModel = value; }
        }

        public List<BoundingBox> SceneBoxes
        {
            get { return sceneBoxes; }
            set { sceneBoxes = value; }
        }

        public HeightMapInfo HeighMapInfo
        {
            get { return heightMapInfo; }
            set { heightMapInfo = value; }
        }

        public Skybox Skybox
        {
            get { return skyBox; }
            set { skyBox = value; }
        }
    }
}
