/*
 * Holds one dungeon level: a DunGen tile map, the instanced wall, floor, door and ceiling groups
 * built from it, collision spheres and boxes derived from those instances, the two ladder points,
 * spawn cells and the game counters exposed as properties. The random-map constructor generates
 * the dungeon, places the ladders and then five object spawns. The model constructor only prepares
 * the groups, so Dungeon has to be assigned before Create3DLevel and BuildDoors fill them.
 * SetSceneSpheres then reads the wall and door instances to rebuild the collision lists. Grid cell
 * (x, y) maps to world (x * cubeSize, height, y * cubeSize), so grid Y becomes world Z.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using DunGen;

namespace AdventureRPG
{
    class Level
    {
        /// <summary>
        /// Plain state flags that the level logic outside this class reads and sets through the
        /// matching properties.
        /// </summary>
        bool startLadderFound = false, exitLadderFound = false, levelCleared = false, levelEmpty = false;
        /// <summary>
        /// World size of one grid cell; grid coordinates are multiplied by it when placing
        /// instances and ladders. Cell (10, 4) lands at world X 20, Z 8.
        /// </summary>
        int cubeSize = 2;
        int[] offSets = { -1, 0, -1 };

        #region --Fields--

        

        private ObjectInstanceGroup wallGroup;
        private ObjectInstanceGroup floorGroup;
        private ObjectInstanceGroup doorGroup;
        private ObjectInstanceGroup ceilingGroup;

        /// <summary>
        /// Per-instance world matrices that setInstances copies into the GPU buffer; one matrix per
        /// instance, in the layout of instanceVertexDeclaration.
        /// </summary>
        public Matrix[] instanceTransforms;
        /// <summary>
        /// Created on the first setInstances call and replaced only when it has to grow.
        /// </summary>
        private DynamicVertexBuffer instanceVertexBuffer = null;

        private Zombie[] zombies;
        private DunGen.DunGen dungeon;
        private int totalSurvivors, totalZombies, zombiesForNextLevel;
        private Model model, floorModel, roofModel, doorModel;
        private List<BoundingSphere> boundSpheres;
        private List<BoundingSphere> intersectSpheres;
        private List<BoundingBox> boundingBoxes;
        private RenderTarget2D miniMapRenderTarget;
        private Texture2D miniMapTexture;
        private GraphicsDevice graphicsDevice;
        private SpriteBatch levelSpriteBatch;
        private int[,] dungeonTiles;
        private Vector3 startPoint, endPoint;
        private List<Vector2> objectPositions;
        private List<Vector2> bucketPositions;
        private SceneryObject[] decorations;

        public Matrix[] DrawTransforms { get; set; }

        #endregion

        /// <summary>
        /// Copies instanceTransforms into the dynamic vertex buffer. instanceTransforms must be
        /// assigned first, since its Length is read straight away. The buffer is reallocated only
        /// when there are more transforms than it holds, so it grows but never shrinks. With 300
        /// transforms and a 200-vertex buffer, the old buffer is disposed and a 300-vertex one is
        /// made; a later call with 150 reuses it.
        /// </summary>
        public void setInstances(GraphicsDevice gDevice)
        {
            if (instanceTransforms.Length == 0)
                return;
            // Create or expand the instance buffer if needed.
            if (instanceVertexBuffer == null ||
                instanceTransforms.Length > instanceVertexBuffer.VertexCount)
            {
                // The old buffer is disposed before the reference is replaced, so its GPU memory
                // is released rather than left for collection.
                if (instanceVertexBuffer != null)
                    instanceVertexBuffer.Dispose();
                instanceVertexBuffer = new DynamicVertexBuffer(
                    gDevice,
                    instanceVertexDeclaration,
                    instanceTransforms.Length, BufferUsage.WriteOnly);
            }

            // XNA refuses SetData on a buffer that is still bound to the device, so the device's
            // vertex buffer is cleared before the upload.
            gDevice.SetVertexBuffer(null);
            instanceVertexBuffer.SetData(instanceTransforms, 0,
                instanceTransforms.Length, SetDataOptions.None);
        }
        public DynamicVertexBuffer InstanceVertexBuffer
        {
            get { return instanceVertexBuffer; }
            set { instanceVertexBuffer = value; }
        }

        // The declaration of the per-instance data, to be stored in
        // the instance vertex buffer.
        static VertexDeclaration instanceVertexDeclaration = new VertexDeclaration
        (
            new VertexElement(0, VertexElementFormat.Vector4, VertexElementUsage.BlendWeight, 0),
            new VertexElement(16, VertexElementFormat.Vector4, VertexElementUsage.BlendWeight, 1),
            new VertexElement(32, VertexElementFormat.Vector4, VertexElementUsage.BlendWeight, 2),
            new VertexElement(48, VertexElementFormat.Vector4, VertexElementUsage.BlendWeight, 3)
        );
        /// <summary>
        /// The setter replaces the static declaration, so the change applies to every Level, not
        /// just this one.
        /// </summary>
        public VertexDeclaration InstanceVertexDeclaration
        {
            get { return instanceVertexDeclaration; }
            set { instanceVertexDeclaration = value; }
        }

        public Matrix[] InstanceTransforms
        {
            get { return instanceTransforms; }
            set { instanceTransforms = value; }
        }

        /// <summary>
        /// Leaves every list, group and the dungeon null; callers must fill them through the
        /// properties before building or drawing anything.
        /// </summary>
        public Level() { }

        /// <summary>
        /// Builds a dungeon with a random tile map. The constructor order matters: objectPositions
        /// must exist before SetLadderPositions and getObjectSpawn run, and the ladders are placed
        /// first so the five object spawns keep away from them.
        /// </summary>
        public Level(int totSurvivors, int totZombies, int zombies4NextLvl, GraphicsDevice gDevice)
        {
            // The grid is produced by DunGen's own layout routine and then converted to the int
            // tile array that the Build methods compare against the Tiles values.
            dungeon = new DunGen.DunGen(100, 100, 2, 2, 7, 7, 100);
            dungeon.GenerateDungeon();
            dungeonTiles = dungeon.GenerateTileMap();

            
            totalSurvivors = totSurvivors;
            totalZombies = totZombies;
            zombiesForNextLevel = zombies4NextLvl;

            boundSpheres = new List<BoundingSphere>();
            intersectSpheres = new List<BoundingSphere>();
            boundingBoxes = new List<BoundingBox>();

            graphicsDevice = gDevice;
            levelSpriteBatch = new SpriteBatch(graphicsDevice);

            objectPositions = new List<Vector2>();
            SetLadderPositions();
            // Each call appends its cell to objectPositions, so the list ends with seven entries:
            // the two ladder cells followed by the five spawns.
            for (int i = 0; i < 5; i++)
            {
                getObjectSpawn();
            }
            // Floor and ceiling textures are chosen only after the layout exists.
            SetTextureIndexes();
        }

        public int FloorTextureIndex { get { return floorTextureIndex; } }
        public int CeilingTextureIndex { get { return ceilingTextureIndex; } }

        public SceneryObject[] Decorations
        {
            get { return decorations; }
            set { decorations = value; }
        }

        /// <summary>
        /// liveZombies is only read and written through LiveZombies; the two texture indexes are
        /// set by SetTextureIndexes and exposed read-only.
        /// </summary>
        private int liveZombies, floorTextureIndex, ceilingTextureIndex;

        /// <summary>
        /// Keeps drawing random room cells until the cell is surrounded on all sides by tile 46, is
        /// not already taken, and lies at least 2 grid cells from both ladders. The loop has no
        /// cap, so a map with no such cell never returns. The chosen cell is added to
        /// objectPositions here.
        /// </summary>
        public Vector2 getObjectSpawn()
        {
            Vector2 spawnPoint = dungeon.getRandomLocInRoom();
            // startPoint and endPoint are stored in world units, so dividing by cubeSize brings
            // them back to grid units. Their Y of 1.15 becomes 0.575 and still counts in the
            // distance. A start at world (20, 1.15, 8) becomes (10, 0.575, 4), and a candidate
            // cell (11, 4) sits about 1.15 away, so it is rejected.
            while (hasNeighbors(spawnPoint) || objectPositions.Contains(spawnPoint) ||
                Vector3.Distance(startPoint / cubeSize, new Vector3(spawnPoint.X, 0, spawnPoint.Y)) < 2 ||
                Vector3.Distance(endPoint / cubeSize, new Vector3(spawnPoint.X, 0, spawnPoint.Y)) < 2)
            {
                spawnPoint = dungeon.getRandomLocInRoom();
            }
            objectPositions.Add(spawnPoint);
            return spawnPoint;
        }

        /// <summary>
        /// Returns true when any cell in the 3x3 block centred on spawnPoint, the centre included,
        /// is not FLOOR. It reads the map from dungeon.GetTileMap rather than the stored
        /// dungeonTiles. The cell must lie at least one cell inside the map edge, since X±1 and Y±1
        /// are indexed directly.
        /// </summary>
        public bool hasNeighbors(Vector2 spawnPoint)
        {
            int[,] map = dungeon.GetTileMap();

            for (int i = -1; i <= 1; i++)
            {
                for (int ii = -1; ii <= 1; ii++)
                {
                    if (map[(int)spawnPoint.X + i, (int)spawnPoint.Y + ii] != DunGen.DunGen.FLOOR) return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Picks two room cells at least 5 grid cells apart, measured as straight-line distance;
        /// only the end cell is rerolled, and the loop has no retry cap. Both grid cells go into
        /// objectPositions before scaling. The stored points are then in world units: grid (3, 7)
        /// becomes (6, 1.15, 14).
        /// </summary>
        public void SetLadderPositions()
        {
            Vector2 startLocation = getRandomSpawn();
            Vector2 endLocation = getRandomSpawn();
            while (Vector2.Distance(startLocation, endLocation) < 5)
            {
                endLocation = getRandomSpawn();
            }
            objectPositions.Add(startLocation);
            objectPositions.Add(endLocation);

            startLocation *= cubeSize;
            endLocation *= cubeSize;

            startPoint = new Vector3(startLocation.X, 1.15f, startLocation.Y);
            endPoint = new Vector3(endLocation.X, 1.15f, endLocation.Y);
        }

        /// <summary>
        /// Level constructor
        /// </summary>
        public Level(int totSurvivors, int totZombies, int zombies4NextLvl,
            Model mod, Model fMod, Model dMod, GraphicsDevice gDevice)
        {
            // The ceiling group is built on dMod, the same model stored as both roofModel and
            // doorModel; fMod is used only for floors.
            wallGroup = new ObjectInstanceGroup(mod);
            floorGroup = new ObjectInstanceGroup(fMod);
            doorGroup = new ObjectInstanceGroup(dMod);
            ceilingGroup = new ObjectInstanceGroup(dMod);
           
            totalSurvivors = totSurvivors;
            totalZombies = totZombies;
            zombiesForNextLevel = zombies4NextLvl;

            model = mod;
            floorModel = fMod;
            roofModel = dMod;
            doorModel = dMod;

            boundSpheres = new List<BoundingSphere>();
            intersectSpheres = new List<BoundingSphere>();
            boundingBoxes = new List<BoundingBox>();

            graphicsDevice = gDevice;
            levelSpriteBatch = new SpriteBatch(graphicsDevice);

            // No dungeon is created here, so Dungeon must be assigned before any Build method
            // runs, since they loop over dungeon.Height and dungeon.Width.
            SetTextureIndexes();
        }

        /// <summary>
        /// Each index is either 0 or 1, because Next(2) returns a value below 2.
        /// </summary>
        private void SetTextureIndexes()
        {
            #region --Randomize floor and ceiling texture---
            Random rand = new Random();
            floorTextureIndex = rand.Next(2);
            ceilingTextureIndex = rand.Next(2);
            #endregion
        }


        /// <summary>
        /// Sets up only the wall group and model; the other groups and the collision lists stay
        /// null.
        /// </summary>
        public Level(Model mod)
        {
            wallGroup = new ObjectInstanceGroup(mod);
            model = mod;

            SetTextureIndexes();
        }

        public bool StartLadderFound
        {
            get { return startLadderFound; }
            set { startLadderFound = value; }
        }

        public bool ExitLadderFound
        {
            get { return exitLadderFound; }
            set { exitLadderFound = value; }
        }

        public List<Vector2> ObjectPositions
        {
            get { return objectPositions; }
            set { objectPositions = value; }
        }

        public List<Vector2> BucketPositions
        {
            get { return bucketPositions; }
            set { bucketPositions = value; }
        }

        public DunGen.DunGen Dungeon
        {
            get { return dungeon; }
            set { dungeon = value; }
        }

        public Zombie[] Zombies
        {
            get { return zombies; }
            set { zombies = value; }
        }

        public int LiveZombies
        {
            get { return liveZombies; }
            set { liveZombies = value; }
        }

        public bool LevelCleared
        {
            get { return levelCleared; }
            set { levelCleared = value; }
        }

        public bool LevelEmpty
        {
            get { return levelEmpty; }
            set { levelEmpty = value; }
        }

        /// <summary>
        /// Converts DunGen's start cell to world X/Z by scaling by cubeSize, so grid (5, 9) becomes
        /// (10, 18).
        /// </summary>
        public Vector2 initStartPoint()
        {
            return dungeon.getStartPoint() * cubeSize;
        }

        /// <summary>
        /// Any room cell; unlike getObjectSpawn it neither checks neighbours nor records the cell.
        /// </summary>
        public Vector2 getRandomSpawn()
        {
            return dungeon.getRandomLocInRoom();
        }

        public int TotalSurvivors
        {
            get { return totalSurvivors; }
            set { totalSurvivors = value; }
        }

        public int TotalZombies
        {
            get { return totalZombies; }
            set { totalZombies = value; }
        }
        
        public int ZombiesForNextLevel
        {
            get { return zombiesForNextLevel; }
            set { zombiesForNextLevel = value; }
        }

        // Properties For Constructing and Obtaining Model Grouping Objects

        public ObjectInstanceGroup WallGroup
        {
            get { return wallGroup; }
            set { wallGroup = value; }
        }

        public ObjectInstanceGroup FloorGroup
        {
            get { return floorGroup; }
            set { floorGroup = value; }
        }

        public ObjectInstanceGroup DoorGroup
        {
            get { return doorGroup; }
            set { doorGroup = value; }
        }

        public ObjectInstanceGroup CeilingGroup
        {
            get { return ceilingGroup; }
            set { ceilingGroup = value; }
        }

        public Model LevelModel
        {
            get { return model; }
            set { model = value; }
        }

        public Vector3 StartPoint
        {
            get { return startPoint; }
            set { startPoint = value; }
        }

        public Vector3 EndPoint
        {
            get { return endPoint; }
            set { endPoint = value; }
        }

        public Model FloorModel
        {
            get { return floorModel; }
            set { floorModel = value; }
        }

        public List<BoundingSphere> BoundSpheres
        {
            get { return boundSpheres; }
            set { boundSpheres = value; }
        }

        public List<BoundingSphere> IntersectSpheres
        {
            get { return intersectSpheres; }
            set { intersectSpheres = value; }
        }

        public List<BoundingBox> BoundingBoxes
        {
            get { return boundingBoxes; }
            set { boundingBoxes = value; }
        }

        public Texture2D MiniMapTexture
        {
            get { return miniMapTexture; }
        }

        /// <summary>
        /// Rebuilds both sphere lists from the current wall and door instances, so it has to run
        /// after the Build methods. Every sphere radius comes from the first mesh of the wall
        /// model, doors included. boundSpheres use 60% of it and intersectSpheres 50%: a mesh
        /// radius of 1.5 gives 0.9 and 0.75.
        /// </summary>
        public void SetSceneSpheres()
        {
            boundSpheres.Clear();
            intersectSpheres.Clear();

            foreach (var obj in wallGroup.InstanceObjects)
            {
                // Walls sit at Y = cubeSize / 2 = 1, plus the offset's Y, so they pass this test.
                // An offset with a negative Y would drop every wall from collision.
                if(obj.Position.Y >= 1.0f)
                {
                    BoundingSphere spheres = new BoundingSphere(obj.Position + new Vector3(0, 0, 0),
                                                                0.60f * model.Meshes[0].BoundingSphere.Radius);
                    boundSpheres.Add(spheres);

                    spheres = new BoundingSphere(obj.Position + new Vector3(0, 0, 0),
                                                                0.50f * model.Meshes[0].BoundingSphere.Radius);
                    intersectSpheres.Add(spheres);
                }

            }

            foreach (var obj in doorGroup.InstanceObjects)
            {
                BoundingSphere spheres = new BoundingSphere(obj.Position + new Vector3(0, 0, 0),
                                                                0.6f * model.Meshes[0].BoundingSphere.Radius);
                boundSpheres.Add(spheres);

                spheres = new BoundingSphere(obj.Position + new Vector3(0, 0, 0),
                                                                0.5f * model.Meshes[0].BoundingSphere.Radius);
                intersectSpheres.Add(spheres);
            }



            // The boxes are taken from boundSpheres only, so they follow the 60% radius, not the
            // 50% intersect radius.
            SetSceneBoundingBoxes();
        }

        public void SetSceneBoundingBoxes()
        {
            boundingBoxes.Clear();

            foreach (BoundingSphere bound in boundSpheres)
            {
                // CreateFromSphere gives an axis-aligned cube whose half-width equals the sphere
                // radius.
                boundingBoxes.Add(BoundingBox.CreateFromSphere(bound));
            }
        }

        /// <summary>
        /// Builds walls, then floors together with their roof pieces, then ceilings, each at the
        /// given offset. Each builder clears its own group first, so calling this again replaces
        /// the instances instead of adding to them. Doors are not built here; BuildDoors is a
        /// separate call.
        /// </summary>
        public void Create3DLevel(int[,] dungeonTiles, Vector3 offset)
        {
            BuildWalls(dungeonTiles, offset);
            BuildFloors(dungeonTiles, offset);
            BuildCeiings(dungeonTiles, offset);
        }

        /// <summary>
        /// Builds only the offset-free wall pass, which also fills floorGroup with wall-model
        /// cubes; floorGroup must therefore exist.
        /// </summary>
        public void CreateIntro3DLevel(int[,] dungeonTiles)
        {
            BuildWalls(dungeonTiles);
        }

        /// <summary>
        /// Both walls and floor cubes use the wall model here. Walls sit at Y 1 and floors at Y -1,
        /// since cubeSize / 2 is integer division giving 1.
        /// </summary>
        private void BuildWalls(int[,] dungeonTiles)
        {
            int count = 0;
            #region -- Build Walls --
            wallGroup.ModelName = "BrickCube";
            wallGroup.InstanceModel = model;
            wallGroup.InstanceModelBones = new Matrix[wallGroup.InstanceModel.Bones.Count];
            wallGroup.InstanceModel.CopyAbsoluteBoneTransformsTo(wallGroup.InstanceModelBones);
            wallGroup.InstanceObjects.Clear();
            floorGroup.InstanceObjects.Clear();

            for (int x = 0; x < dungeon.Height; x++)
            {
                for (int y = 0; y < dungeon.Width; y++)
                {
                    if (dungeonTiles[x, y] == (int)DunGen.DunGen.Tiles.Wall)
                    {
                        Vector3 pos = new Vector3(x * cubeSize, cubeSize / 2, y * cubeSize);
                        SceneObject sceObject = new SceneObject("BrickCube", this.model, pos);

                         sceObject.InstanceTransforms = Matrix.CreateTranslation(sceObject.Position);
                         Matrix mat = Matrix.Identity;
                         // M41, M42 and M43 form the translation row of an XNA matrix, so this
                         // builds the same pure translation as CreateTranslation(pos).
                         mat.M41 = pos.X;
                         mat.M42 = pos.Y;
                         mat.M43 = pos.Z;
                         sceObject.InstanceTransforms = mat;
                        wallGroup.InstanceObjects.Add(sceObject);
                        count++;
                    }
                    
                    #endregion
                    #region -- Build Floors ---

                    floorGroup.ModelName = "BrickCube";
                    floorGroup.InstanceModel = model;
                    floorGroup.InstanceModelBones = new Matrix[floorGroup.InstanceModel.Bones.Count];
                    floorGroup.InstanceModel.CopyAbsoluteBoneTransformsTo(floorGroup.InstanceModelBones);

                    if (dungeonTiles[x, y] == (int)DunGen.DunGen.Tiles.Floor)
                    {

                        Vector3 pos = new Vector3(x * cubeSize, -(cubeSize / 2), y * cubeSize);

                        SceneObject sceObject = new SceneObject("BrickCube", this.model, pos);
                        sceObject.InstanceTransforms = Matrix.CreateTranslation(sceObject.Position);
                        Matrix mat = Matrix.Identity;
                        mat.M41 = pos.X;
                        mat.M42 = pos.Y;
                        mat.M43 = pos.Z;
                        sceObject.InstanceTransforms = mat;
                        floorGroup.InstanceObjects.Add(sceObject);
                        count++;
                    }
                    #endregion
                }
            }
            count++;
        }

                /// <summary>
                /// Fills only wallGroup. floorGroup is not cleared here, which leaves that to
                /// BuildFloors, and it only gets its model name set.
                /// </summary>
                private void BuildWalls(int[,] dungeonTiles, Vector3 offSet)
        {
            #region -- Build Walls --
            wallGroup.ModelName = "BrickCube";
            wallGroup.InstanceModel = model;
            wallGroup.InstanceModelBones = new Matrix[wallGroup.InstanceModel.Bones.Count];
            wallGroup.InstanceModel.CopyAbsoluteBoneTransformsTo(wallGroup.InstanceModelBones);
            wallGroup.InstanceObjects.Clear();

            floorGroup.ModelName = "FloorFlat";
            
                for (int x = 0; x < dungeon.Height; x++)
                {
                    for (int y = 0; y < dungeon.Width; y++)
                    {
                        if (dungeonTiles[x, y] == (int)DunGen.DunGen.Tiles.Wall)
                        {
                            Vector3 pos = new Vector3(x * cubeSize, cubeSize / 2, y * cubeSize) + offSet;
                            SceneObject sceObject = new SceneObject("BrickCube", this.model, pos);
                            sceObject.InstanceTransforms = Matrix.CreateTranslation(sceObject.Position);
                            Matrix mat = Matrix.Identity;
                            mat.M41 = pos.X;
                            mat.M42 = pos.Y;
                            mat.M43 = pos.Z;
                            sceObject.InstanceTransforms = mat;
                            wallGroup.InstanceObjects.Add(sceObject);
                        }
                    }
                }
            }
        

        #endregion


        /// <summary>
        /// Each floor cell produces two instances in floorGroup: a floor piece at Y -1 using
        /// floorModel and a roof piece at Y 3 using roofModel. Both get the same X/Z and offset.
        /// </summary>
        private void BuildFloors(int[,] dungeonTiles, Vector3 offSet)
        {
            floorGroup.ModelName = "FloorFlat";
            floorGroup.InstanceModel = floorModel;
            floorGroup.InstanceModelBones = new Matrix[floorGroup.InstanceModel.Bones.Count];
            floorGroup.InstanceModel.CopyAbsoluteBoneTransformsTo(floorGroup.InstanceModelBones);
            floorGroup.InstanceObjects.Clear();

                for (int x = 0; x < dungeon.Height; x++)
                {
                    for (int y = 0; y < dungeon.Width; y++)
                     {
                        if (dungeonTiles[x, y] == (int)DunGen.DunGen.Tiles.Floor)
                        {

                            // Y is the literal -1 rather than derived from cubeSize, so changing
                            // cubeSize moves walls but not floors.
                            Vector3 pos = new Vector3(x * cubeSize, -1, y * cubeSize) + offSet;

                            SceneObject sceObject = new SceneObject("floorPiece", floorModel, pos);
                            sceObject.InstanceTransforms = Matrix.CreateTranslation(sceObject.Position);
                            Matrix mat = Matrix.Identity;
                            mat.M41 = pos.X;
                            mat.M42 = pos.Y;
                            mat.M43 = pos.Z;
                            sceObject.InstanceTransforms = mat;
                            floorGroup.InstanceObjects.Add(sceObject);

                            pos = new Vector3(x * cubeSize, 3, y * cubeSize) + offSet;

                            sceObject = new SceneObject("floorPiece", roofModel, pos);
                            sceObject.InstanceTransforms = Matrix.CreateTranslation(sceObject.Position);
                            mat = Matrix.Identity;
                            mat.M41 = pos.X;
                            mat.M42 = pos.Y;
                            mat.M43 = pos.Z;
                            sceObject.InstanceTransforms = mat;
                            floorGroup.InstanceObjects.Add(sceObject);
                        }
                    }
                }
            }
        

        /// <summary>
        /// Ceiling pieces are placed at Y 3, the height of the roof pieces BuildFloors adds, with
        /// the same offset.
        /// </summary>
        private void BuildCeiings(int[,] dungeonTiles, Vector3 offSet)
        {
            ceilingGroup.ModelName = "FloorFlat";
            ceilingGroup.InstanceModel = roofModel;
            ceilingGroup.InstanceModelBones = new Matrix[ceilingGroup.InstanceModel.Bones.Count];
            ceilingGroup.InstanceModel.CopyAbsoluteBoneTransformsTo(ceilingGroup.InstanceModelBones);
            ceilingGroup.InstanceObjects.Clear();

                for (int x = 0; x < dungeon.Height; x++)
                {
                    for (int y = 0; y < dungeon.Width; y++)
                    {
                        if (dungeonTiles[x, y] == (int)DunGen.DunGen.Tiles.Floor)
                        {

                            Vector3 pos = new Vector3(x * cubeSize, 3, y * cubeSize) + offSet;

                            SceneObject sceObject = new SceneObject("floorPiece", roofModel, pos);
                            sceObject.InstanceTransforms = Matrix.CreateTranslation(sceObject.Position);
                            Matrix mat = Matrix.Identity;
                            mat.M41 = pos.X;
                            mat.M42 = pos.Y;
                            mat.M43 = pos.Z;
                            sceObject.InstanceTransforms = mat;
                            ceilingGroup.InstanceObjects.Add(sceObject);
                        }
                    }
                }
            }
        

        /// <summary>
        /// Must be called separately after the map is built; SetSceneSpheres only sees doors that
        /// exist when it runs. Unlike the other groups, each door's transform includes its
        /// SceneObject.Scale.
        /// </summary>
        public void BuildDoors(int[,] dungeonTiles, Vector3 offSet)
        {
            int count = 0;
            #region -- Build Doors --
            doorGroup.ModelName = "BlockDoor";
            doorGroup.InstanceModel = doorModel;
            doorGroup.InstanceModelBones = new Matrix[doorGroup.InstanceModel.Bones.Count];
            doorGroup.InstanceModel.CopyAbsoluteBoneTransformsTo(doorGroup.InstanceModelBones);
            doorGroup.InstanceObjects.Clear();

            for (int x = 0; x < dungeon.Height; x++)
            {
                for (int y = 0; y < dungeon.Width; y++)
                {
                    if (dungeonTiles[x, y] == (int)DunGen.DunGen.Tiles.Door)
                    {
                        Vector3 pos = new Vector3(x * cubeSize, cubeSize / 2, y * cubeSize) + offSet;
                        SceneObject sceObject = new SceneObject("doorPiece", this.doorModel, pos);

                        // Scale is applied first, then translation, so the door is resized about
                        // its own origin before being moved into place.
                        sceObject.InstanceTransforms = Matrix.CreateScale(sceObject.Scale) * Matrix.CreateTranslation(sceObject.Position);
                        doorGroup.InstanceObjects.Add(sceObject);
                        count++;
                    }
                }
            }
            count++;
            #endregion

        }
    }
}
