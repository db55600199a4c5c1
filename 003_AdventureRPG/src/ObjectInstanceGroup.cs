/*
 * Groups scene objects that share one model. It holds their list alongside the model, its bone
 * matrices, a transform array and a model name, all exposed as settable properties.
 * generateRandomTrees scatters five new objects across the ground plane, keeping each at least 10
 * units from every object already in the list.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using DunGen;

namespace AdventureRPG
{
    class ObjectInstanceGroup
    {
        /// <summary>
        /// All three constructors create this list, and they differ only in whether the model or
        /// the model name is filled in.
        /// </summary>
        private List<SceneObject> instanceObjects;
        private Matrix[] instanceTransforms;
        private Model instanceModel;
        private Matrix[] instanceModelBones;
        private string modelName;

        public ObjectInstanceGroup()
        {
            instanceObjects = new List<SceneObject>();
        }

        public ObjectInstanceGroup(Model mod)
        {
            instanceObjects = new List<SceneObject>();
            instanceModel = mod;
        }

        public ObjectInstanceGroup(string name)
        {
            instanceObjects = new List<SceneObject>();
            modelName = name;
        }

        public List<SceneObject> InstanceObjects
        {
            get { return instanceObjects; }
            set { instanceObjects = value; }
        }

        public Model InstanceModel
        {
            get { return instanceModel; }
            set { instanceModel = value; }
        }

        public Matrix[] InstanceModelBones
        {
            get { return instanceModelBones; }
            set { instanceModelBones = value; }
        }

        public Matrix[] InstanceTransforms
        {
            get { return instanceTransforms; }
            set { instanceTransforms = value; }
        }

        public string ModelName
        {
            get { return modelName; }
            set { modelName = value; }
        }

        /// <summary>
        /// Places exactly five objects by rejection sampling. A candidate X and Z are drawn in
        /// [-3000, 3000), and any candidate closer than 10 units to an existing object, including
        /// one added earlier in this call, is redrawn. i advances only when a candidate is
        /// accepted. Example: NextDouble 0.25 gives 6000 * 0.25 - 3000 = -1500.
        /// </summary>
        public void generateRandomTrees()
        {
            Random rand = new Random();
            Vector2 pos = new Vector2((float)(7000 * rand.NextDouble() - 3500),
                  (int)(7000 * rand.NextDouble() - 3500));
            for (int i = 0; i < 5; )
            {
                bool bad = false;
                // The int cast truncates the second coordinate toward zero to a whole number,
                // while the first keeps its fraction.
                pos = new Vector2((float)(6000 * rand.NextDouble() - 3000),
                  (int)(6000 * rand.NextDouble() - 3000));
                foreach (SceneObject sceneObj in instanceObjects)
                {
                    // Distance is measured in the X-Z plane, comparing the candidate with each
                    // object's Position.X and Position.Z.
                    if (Vector2.Distance(pos, new Vector2(sceneObj.Position.X, sceneObj.Position.Z)) < 10)
                    {
                        bad = true;
                    }
                }
                if (bad)
                    continue;
                // The candidate's second component becomes world Z, and the height is fixed at 0.
                Vector3 position = new Vector3(pos.X, 0, pos.Y);
                position.Y = 0;
                SceneObject sceneObject = new SceneObject("yo", "cube", position,
                            new Vector2(47.5f, -90), 5.7f);
                instanceObjects.Add(sceneObject);
                i++;
            }
        }
    }
}
