/*
 * Describes one placed object in the scene: a name, a position, a two-component rotation, a scale,
 * and either a loaded Model or only the name of one to load. It also carries a bounding sphere and
 * per-instance transform and bone matrices, which this class only stores for callers to fill and
 * read.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Storage;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Net;

namespace AdventureRPG
{
    class SceneObject
    {
        private string name;
        private Vector3 position;
        private Vector2 rotation;
        private float scale;
        private Model model;
        private string modelName;
        private BoundingSphere boundSphere;

        private Matrix instanceTransforms;

        private Matrix[] instancedModelBones;
        
        
        public SceneObject()
        {
            scale = 1f;
        }

        /// <summary>
        /// Needs a non-null model with at least one mesh. The sphere is centred on pos with half
        /// the first mesh's radius, so a first-mesh radius of 4 gives a sphere of radius 2.
        /// </summary>
        public SceneObject(string n, Model m, Vector3 pos)
        {
            scale = 1f;
            rotation = Vector2.Zero;
            name = n;
            model = m;
            position = pos;
            boundSphere = new BoundingSphere(pos + new Vector3(0f, 0f, 0f), 0.5f * model.Meshes[0].BoundingSphere.Radius);
        }

        /// <summary>
        /// Leaves Model null and BoundSphere at its default, so a caller sets Model, for example
        /// loaded by ModelName, and BoundSphere before use.
        /// </summary>
        public SceneObject(string n, string m, Vector3 pos, Vector2 rot, float sc)
        {
            name = n;
            modelName = m;
            position = pos;
            rotation = rot;
            scale = sc;
        }

        public string Name
        {
            set { name = value; }
            get { return name; }
        }
        /// <summary>
        /// Setting Position does not move BoundSphere, so the two are updated separately.
        /// </summary>
        public Vector3 Position
        {
            set { position = value; }
            get { return position; }
        }
        public Vector2 Rotation
        {
            set { rotation = value; }
            get { return rotation; }
        }
        public float Scale
        {
            set { scale = value; }
            get { return scale; }
        }
        public Model Model
        {
            set { model = value; }
            get { return model; }
        }
        public string ModelName
        {
            set { modelName = value; }
            get { return modelName; }
        }

        public Matrix[] InstanceModelBones
        {
            set { instancedModelBones = value; }
            get { return instancedModelBones; }
        }

        public Matrix InstanceTransforms
        {
            set { instanceTransforms = value; }
            get { return instanceTransforms; }
        }

        public BoundingSphere BoundSphere
        {
            set { boundSphere = value; }
            get { return boundSphere; }
        }
    }
}
