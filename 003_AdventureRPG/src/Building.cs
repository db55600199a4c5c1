/*
 * Builds and holds one building of five dungeon floors. CreateBuilding generates each floor in
 * turn: a randomly chosen wall model, a validated random tile map, ladder positions, fifteen
 * scenery decorations with collision boxes for the barrel and crate kinds, instanced wall
 * transforms, and twenty dormant skinned zombies. While it runs, progressValue climbs by five per
 * floor and ends at -1. BuildingCleared later walks the floors to report whether all are empty,
 * and the properties expose the floors, door box and status flags to the rest of the game.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System.Collections.Generic;
using Microsoft.Xna.Framework.Graphics.PackedVector;
using DunGen;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Content;
using SkinnedModel;

namespace AdventureRPG
{
    class Building
    {
        //number of floors
        private Level[] levels;

        private Zombie[] zombies;
        private int currentFloor;
       BoundingBox doorBox;
        private bool dungeonsBuilt;
       private int progressValue;
       private int floorCreated;
       private bool buildingClear;

        private string[] animationClip = new string[]
        {
            "Shamble", "Walk1", "Attack1"
        };

        public Building()
        {
           currentFloor = 0;
        }

       public int FloorCreated
       {
           get { return floorCreated; }
           set { floorCreated = value; }
       }

      /// <summary>
      /// number selects this building's block of five entries in levStats: floor i reads
      /// levStats[number * 5 + i].Y, so building 2, floor 3 reads index 13. dungeonModel needs at
      /// least three entries because rand.Next(3) picks an index from 0 to 2.
      /// </summary>
      public void CreateBuilding(Model[] zomModels, AdventureRPG ourGame, int number, Model[] dungeonModel, Model floorModel, 
          Model doorModel, GraphicsDevice graphicsDevice, Model[] zombieModels, Vector4[] levStats)
      {
         // progressValue reports build progress. It is 0 at the start and gains 5 after each
         // floor's zombies are made (25 after all five floors), then becomes -1 once the build is
         // done.
         progressValue = 0;
         levels = new Level[5];
         Random rand = new Random();
         for (int i = 0; i < levels.Length; i++)
            {
                int modelIndex = rand.Next(3);
               floorCreated = i;
               levels[i] = new Level(4, 0, 3, dungeonModel[modelIndex], floorModel, doorModel, graphicsDevice);
               levels[i].ZombiesForNextLevel = (int)levStats[number * 5 + i].Y;
               // The dungeon is assigned before its tile map is edited and read further down.
               levels[i].Dungeon = CreateFloor();
               levels[i].ObjectPositions = new List<Vector2>();
               levels[i].SetLadderPositions();

               levels[i].Decorations = new SceneryObject[15];
               for (int j = 0; j < levels[i].Decorations.Length; j++)
               {
                  // Each decoration gets its index and a random rotation between 0 and 6.28
                  // radians, roughly one full turn.
                  levels[i].Decorations[j] = new SceneryObject(levels[i], j, (float)(rand.NextDouble() * 6.28));
               }

               // The top floor (i == 4) gets an end point far off the map at (-100, -100, -100).
               // Every lower floor instead has the tile under its end point forced to EMPTY; world
               // X and Z are halved to get the tile column and row, so an end point at (14, 0, 22)
               // clears tile (7, 11).
               if (i == 4)
               {
                   levels[i].EndPoint = new Vector3(-100f, -100f, -100f);
               }
               else
               {
                   levels[i].Dungeon.setBlock((int)(levels[i].EndPoint.X / 2), (int)(levels[i].EndPoint.Z / 2), DunGen.DunGen.EMPTY);
               }
               // The 3D level is built only after that tile edit, so the cleared end tile is part
               // of the map it receives.
               levels[i].Create3DLevel(levels[i].Dungeon.GetTileMap(), Vector3.Zero);
               int[,] myMap = levels[i].Dungeon.GetTileMap();
               levels[i].SetSceneSpheres();

               // instanceTransforms is resized to the wall count and filled with one transform per
               // wall before setInstances is called.
               Array.Resize<Matrix>(ref levels[i].instanceTransforms,
                  levels[i].WallGroup.InstanceObjects.Count);

               for (int j = 0; j < levels[i].WallGroup.InstanceObjects.Count; j++)
               {
                  levels[i].instanceTransforms[j] = levels[i].WallGroup.InstanceObjects[j].InstanceTransforms;
               }
               
               levels[i].setInstances(ourGame.GraphicsDevice);

                // Only barrel-cluster, single-barrel and crate decorations add a collision box,
                // each a box around a sphere at the decoration's map position; other types add
                // none. The cluster uses radius 0.75 at height 0, and the single ones use 0.25 at
                // height 0.2.
                foreach (SceneryObject sceneTemp in levels[i].Decorations)
                {
                    switch (sceneTemp.ObjectType)
                    {
                        case (byte)ObjectType.Barrels:
                            levels[i].BoundingBoxes.Add(BoundingBox.CreateFromSphere(
                                new BoundingSphere(new Vector3(sceneTemp.MapPosition.X,
                                                             0, sceneTemp.MapPosition.Y), 0.75f)));
                            break;
                        case (byte)ObjectType.Barrel:
                            levels[i].BoundingBoxes.Add(BoundingBox.CreateFromSphere(
                                new BoundingSphere(new Vector3(sceneTemp.MapPosition.X,
                                                             .2f, sceneTemp.MapPosition.Y), .25f)));
                            break;
                        case (byte)ObjectType.Crate:
                            levels[i].BoundingBoxes.Add(BoundingBox.CreateFromSphere(
                                new BoundingSphere(new Vector3(sceneTemp.MapPosition.X,
                                                             .2f, sceneTemp.MapPosition.Y), .25f)));
                            break;
                    }
                }
          //create 20 dead zombies - will become alive in random places when door opened
                //and level loaded
                int i_deadZombies = 20;
                    levels[i].Zombies = new Zombie[i_deadZombies];

               {
                   // Zombies start dead; at this point each one is only a model with its skinning
                   // data and animation player.
                   for (int j = 0; j < i_deadZombies; j++)
                    {
                        levels[i].Zombies[j] = new Zombie(null, ourGame);
                        levels[i].Zombies[j].IsAlive = false;
                        // Next(50) % 5 gives 0 to 4 with ten source values each, so each of the
                        // five models is equally likely; zomModels must hold at least five.
                        int num = rand.Next(50) % 5;
                        levels[i].Zombies[j].Model = zomModels[num];
                        levels[i].Zombies[j].SkinningData = levels[i].Zombies[j].Model.Tag as SkinningData;
                        // Skinned animation needs the SkinningData stored in the model's Tag, so a
                        // model without it stops the build with an exception.
                        if (levels[i].Zombies[j].SkinningData == null)
                            throw new InvalidOperationException(
                                "This model does not contain a SkinningData tag.");

                        levels[i].Zombies[j].AnimationPlayer = new AnimationPlayer(levels[i].Zombies[j].SkinningData);

                   }
                   progressValue += 5;
               }

            }
            // This is set only after every floor has finished.
            dungeonsBuilt = true;
            progressValue = -1;
      }

       public bool BuildingClear
       {
           get { return buildingClear; }
           set { buildingClear = value; }
       }

       public int ProgressValue
       {
           get { return progressValue; }
           set { progressValue = value; }
       }

       /// <summary>
      /// Checks whether every level of the building is empty and records the result.
      /// </summary>
      public bool BuildingCleared()
      {
          // Returns false at the first floor that is not empty, leaving buildingClear false; only
          // when every floor is empty is it set true. Example: if floors 0 and 1 are empty and
          // floor 2 is not, it returns false after three checks.
          foreach (Level l in levels)
          {
              buildingClear = false;
              if (!l.LevelEmpty)
                  return false;
          }
          buildingClear = true;
          return true;
      }

      //creates a dungeon and  returns it as a tile map
      private DunGen.DunGen CreateFloor()
      {
         // The generator uses fixed size parameters. It clears and regenerates until
         // isValidDungeon accepts the result, so the method does not return before a valid layout
         // appears.
         DunGen.DunGen d;
         d = new DunGen.DunGen(40, 40, 5, 5, 15, 15, 30);
         do
         {
             d.clearDungen();
             d.GenerateDungeon();
         } while (!d.isValidDungeon());
         return d;
      }

      public Level[] Levels
      {
         get { return levels; }
         set { levels = value; }
      }

      public BoundingBox DoorBox
      {
          get { return doorBox; }
          set { doorBox = value; }
      }

      public bool DungeonsBuilt
      {
          get { return dungeonsBuilt; }
          set { dungeonsBuilt = value; }
      }
   }
}
