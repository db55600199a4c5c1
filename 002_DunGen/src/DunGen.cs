using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using System.Text;

using AStarPathfiner;

namespace DunGen {
    /// <summary>
    /// Class DunGen - generates a dungeon type map consisting of pre-defined 'rooms'. Also
    /// generates a first pass at a possible solution path.
    /// </summary>
    public class DunGen {
       /// <summary>
       /// Definitions of tile types
       /// </summary>
       public const int WALL = '#';
       /// <summary>
       /// Tile values are character codes stored as ints, so printMap can cast each tile straight
       /// back to a char.
       /// </summary>
       public const int EMPTY = '0';
       public const int FLOOR = '.';
       public const int ENEMY = '*';
       /// <summary>
       /// The tile codes the generator writes: walls, room and corridor floor, and AddDoor's 'D'.
       /// </summary>
       public enum Tiles { Wall = WALL, Floor = FLOOR, Door = 'D' }

       AStarPathFinder  AStar;

  
       private Random rand;
       public string testVar;
       private int[,] tileMap;
       private int width;
       private int height;
       private int minRoomWidth;
       private int minRoomHeight;
       private int maxRoomWidth;
       private int maxRoomHeight;
       private int numRooms;
       private List<Room> rooms;

       /// <summary>
       /// Each entry is an offset with X as the column step and Y as the row step, covering all
       /// eight neighbours of a tile.
       /// </summary>
       Vector2[] dirs = { new Vector2(-1, -1), new Vector2(0, -1), new Vector2(1, -1), // top row
                          new Vector2(-1, 0),                      new Vector2(1, 0),  // mid row
                          new Vector2(-1, 1),  new Vector2(0, 1),  new Vector2(1, 1) };// bottom row
        //public related
        public DunGen(){
            testVar = "Hello Dungen World";
        }

        /// <summary>
        /// DunGen Constructor.  
        /// </summary>
       public DunGen(int w, int h, int minRoomW, int minRoomH, int maxRoomW, int maxRoomH, int roomCount) {
            rand = new Random();
            testVar = "Hello Dungen World";
            width = w;
            height = h;
            minRoomWidth = minRoomW;
            minRoomHeight = minRoomH;
            maxRoomWidth = maxRoomW;
            maxRoomHeight = maxRoomH;
            // The map is indexed [row, column], so the height comes first.
            tileMap = new int[h, w];
            setAllToWall();
            rooms = new List<Room>();
            numRooms = roomCount;
        }
        /// <summary>
        /// The input is read in row-major order and must hold at least width * height entries. For
        /// example, with width 10, entry 23 lands at row 2, column 3.
        /// </summary>
        public void setTileMap(int[] linearTileMap){
            int counter = 0;
            for(int i = 0; i<height; i++){
              for(int j = 0; j < width; j++){
                  tileMap[i,j] = linearTileMap[counter];
                  counter++;
              }
            }  
        }
        /// <summary>
        /// The result holds the row in X and the column in Y, matching the [row, column] indexing
        /// of the tile map. For example, a room at Location (5, 3) with Width 4 and Height 6 gives
        /// Vector2(6, 7).
        /// </summary>
        public Vector2 getStartPoint(){
            int rnd = rand.Next(rooms.Count);
            int y = (int)(rooms[rnd].Location.Y + (rooms[rnd].Height / 2.0f));
            int x = (int)(rooms[rnd].Location.X + (rooms[rnd].Width / 2.0f));
            return new Vector2(y,x);
        }
        /// <summary>
        /// The center uses the same (row, column) order as getStartPoint, and that is the order
        /// passed to the path finder.
        /// </summary>
        private Vector2 getRoomCenter(int rmNum){
            int y = (int)(rooms[rmNum].Location.Y + (rooms[rmNum].Height / 2.0f));
            int x = (int)(rooms[rmNum].Location.X + (rooms[rmNum].Width / 2.0f));
            return new Vector2(y,x);
        }
        /// <summary>
        /// Every room is tested for a path from the center of room 0. If all rooms reach room 0,
        /// they are all connected to each other. With no rooms, the loop is skipped and the result
        /// is true.
        /// </summary>
        public bool isValidDungeon(){
            for (int i = 0; i<rooms.Count; i++){       
                AStar = new AStarPathFinder(this.GetTileMap(), getRoomCenter(0), getRoomCenter(i), FLOOR);
                List<Vector2> solnPath = AStar.AStar();
                if (solnPath == null){
                    return false;
                }
            }
            return true;
        }
        public void clearDungen(){
            //for testing purposes only
            setAllToWall();
            rooms.Clear();
        }
        public void setBlock(int row, int col, int value){
            tileMap[row,col] = value;
        }
        public int getBlock(int row, int col){
            return tileMap[row,col];
        }
        public Vector2 getRandomLocInRoom(){
            int randomX;
            int randomY;
            Room r = rooms[rand.Next(rooms.Count)];
            
            // Top is one row above the room, so adding 1 back gives a row from Location.Y to
            // Location.Y + Height - 1, inside the room. The column works the same way through
            // Left.
            randomY = (rand.Next(r.Height) + r.Top) + 1;
            randomX = (rand.Next(r.Width) + r.Left) + 1;
            return new Vector2(randomY, randomX);
        }
        /// <summary>
        /// Private member declaration region.
        /// </summary>
        private void setAllToWall(){
            for (int i=0; i<height; i++){
                for(int j=0; j<width; j++){
                    tileMap[i,j] = DunGen.WALL;
                }
            }
        }

        /// <summary>
        /// The master dungeon generation method.  This method takes the paramters
        /// passed in from the constructor to do its work.  First, the algorithm attempts
        /// to create rooms. 
        /// </summary>
        public void GenerateDungeon(){
            int trys = 0;
            for (int i = 0; i < numRooms; i++) {
                // CreateRoom returns null when it gives up, so fewer than numRooms rooms may be
                // placed.
                Room temp = CreateRoom();
                if (temp != null) {
                    rooms.Add(temp);
                }
                trys++;
            }
            // Rooms must be painted as FLOOR before corridors are cut, because corridor carving
            // stops at the first FLOOR tile it meets.
            GenerateTileMap();
            foreach(Room r in rooms) {
                CreatePath_LR(r);                           
            }
            // Vertical paths run after all horizontal ones, so corridors cut left to right can
            // also serve as targets below a room.
            foreach (Room r in rooms) {
                CreatePath_UD(r);
            }
            // Mass blocks are cleared before the border is set, and CreatePerimeter then
            // overwrites the whole edge with EMPTY anyway.
            CleanUpMassBlocks();
            CreatePerimeter();
            Console.WriteLine(printMap());
        }
        public void GenerateDungeon(bool eraseMassBlocks){
            int trys = 0;
            for (int i = 0; i < numRooms; i++) {
                Room temp = CreateRoom();
                if (temp != null) {
                    rooms.Add(temp);
                }
                trys++;
            }
            GenerateTileMap();
            foreach (Room r in rooms) {
                CreatePath_LR(r);
            }
            foreach (Room r in rooms) {
                CreatePath_UD(r);
            }
            if(eraseMassBlocks)
                CleanUpMassBlocks();
            CreatePerimeter();
        }

        /// <summary>
        /// Test method that adds a door randomly to one side of a random room.
        /// </summary>
        public void AddDoor() {
            // Door positions use the ring just outside the room: the row above (Top), the row
            // below (Y + Height), the column right of it (X + Width), or the column left of it (X
            // - 1).
            int room = rand.Next(rooms.Count);
            int dir = rand.Next(4);
            Room rm = rooms[room];
            switch (dir) {
                case 0: { // top
                        tileMap[rm.Top,  (int)rm.Location.X + (rand.Next(rm.Width))] = 'D';
                        break;
                    }
                case 1: { // lower
                        tileMap[(int)rm.Location.Y + rm.Height, (int)rm.Location.X + (rand.Next(rm.Width))] = 'D';
                        break;
                    }
                case 2: { // right
                        tileMap[(int)rm.Location.Y + rand.Next(rm.Height), (int)rm.Location.X + rm.Width] = 'D';
                        break;
                    }
                case 3: { // left
                        tileMap[(int)rm.Location.Y + rand.Next(rm.Height), (int)rm.Location.X-1] = 'D';
                        break;
                    }
            }
        }
        /// <summary>
        /// Method generates rooms, this algorithm checks for valid rooms first.  It first generates random values
        /// for rooms inside the allowed bounds of the dungen.  It then assigns a room height, a room width, and a location
        /// and then generates a room.  This room is then checked for room intersections.
        /// </summary>
        private Room CreateRoom( ) {
            // The 100-attempt limit counts every location tried across all size picks, not per
            // size.
            int rounds = 0;
            Room rm;             
            int roomWidth, roomHeight;
            int locX, locY;
            bool valid = false;
            do {
                roomWidth = rand.Next(minRoomWidth, maxRoomWidth + 1);
                roomHeight = rand.Next(minRoomHeight, maxRoomHeight + 1);
                
                bool validLocation = false;
                do {
                    // After more than 100 placements have been tried, null is returned and no room
                    // is added.
                    rounds++;
                    if (rounds > 100) {
                        return null;
                    }
                    // Random.Next throws when this.width - roomWidth is below 2, so the maximum room
                    // size must leave that much space. The upper bound is exclusive: with width 40
                    // and roomWidth 6, locX is 2 to 33. The check below then rejects 33, because 33 +
                    // 6 is not below 39.
                    locX = rand.Next(2, this.width - roomWidth);
                    locY = rand.Next(2, this.height - roomHeight);
                    // Location is (column, row), while size is (height, width). Room.Width and
                    // Room.Height read these swapped components.
                    rm = new Room(new Vector2(locX, locY), new Vector2(roomHeight, roomWidth));
                    validLocation = locX + roomWidth < this.width - 1 && locY + roomHeight < this.height - 1;
                    // Touching or overlapping the padded bounds of an already accepted room
                    // rejects the spot.
                    validLocation = validLocation && !rm.intersectsAnother(rooms);

                } while (!validLocation); // outter-room boundary error checking.
                valid = true;

            } while (!valid);

            // This repaints only the rooms already in the list; the room being returned is painted
            // once the caller adds it.
            GenerateTileMap();
            return rm;
        }
        /// <summary>
        /// Method creates a left to right path through the dungeon.
        /// </summary>
        private void CreatePath_LR(Room rm) {
            // A row is a candidate only if some FLOOR tile lies to the right of the room on that
            // row. The carving loop below therefore always reaches FLOOR and stays inside the map.
            List<int> rms_Rows = new List<int>();
            for (int row_i = (int)rm.Location.Y; row_i < (rm.Location.Y + rm.Height); row_i++) {
                for (int col_j = (int)(rm.Location.X + rm.Width); col_j < this.width; col_j++) {
                    if (tileMap[row_i, col_j] == DunGen.FLOOR) {
                        rms_Rows.Add(row_i);
                        break;
                    }
                }
            }
            if (rms_Rows.Count == 0)
                return;

            int rndRow = rms_Rows[rand.Next(rms_Rows.Count)];
            // Carving starts at the first column right of the room and turns walls into FLOOR
            // until it reaches existing floor.
            for (int bound = (int)(rm.Location.X + rm.Width); tileMap[rndRow, bound] != DunGen.FLOOR; bound++) {
                tileMap[rndRow, bound] = DunGen.FLOOR;
            }
        }

        /// <summary>
        /// Creates a path in the up/down or vertical direction.
        /// </summary>
        private void CreatePath_UD(Room rm) {            
            // A column is a candidate only if some FLOOR tile lies below the room in that column.
            List<int> rms_Cols = new List<int>();
            for (int col_i = (int)rm.Location.X; col_i < (rm.Location.X + rm.Width); col_i++) {
                for (int row_j = (int)(rm.Location.Y + rm.Height); row_j < this.height; row_j++) {
                    if (tileMap[row_j, col_i] == DunGen.FLOOR) {
                        rms_Cols.Add(col_i);
                        break;
                    }
                }
            }
            if (rms_Cols.Count == 0)
                return;

            int rndCol = rms_Cols[rand.Next(rms_Cols.Count)];
            int bound = (int)(rm.Location.Y + rm.Height);
            try {
                // Carving starts at the first row below the room and stops at the first FLOOR
                // tile.
                for (; tileMap[bound, rndCol] != DunGen.FLOOR; bound++) {
                    tileMap[bound, rndCol] = DunGen.FLOOR;
                }
            }
            catch (Exception) {
                //do nothing
            }
        }
        /// <summary>
        /// Method sifts the dungeon looking for blocks of walls greater than 2x2.  Typically this method
        /// is called last thing before closing off perimeter walls.  
        /// </summary>
        private void CleanUpMassBlocks(){
            // Positions are collected first and filled afterwards. This way, emptying one tile
            // does not change the neighbour counts of tiles checked later.
            List<Vector2> loc2Fill = new List<Vector2>(); // holds points on map that contain massive walls.
            // Border rows and columns are skipped so that every neighbour offset stays inside the
            // map.
            for (int row = 1; row < height-1; row++) {
                for (int col =1; col < width-1; col++) {
                    int counter = 0;
                    // for each position iterate surrounding tiles
                    for (int i = 0; i < dirs.Length; i++) {
                        if (tileMap[(int)(row + dirs[i].Y), (int)(col + dirs[i].X)] == DunGen.WALL) {
                            counter++;
                        }
                    }
                    // if number of surrounding tiles equal 8 then there is a massive block.  
                    // this block is added to the loc2Fill List.
                    if (counter == dirs.Length) {
                        loc2Fill.Add(new Vector2(row, col)); 
                    }
                }
            }
            //finally fill the Massive Blocks in loc2Fill;
            foreach (Vector2 v in loc2Fill) {
                // Entries were stored as (row, column), so X is the row here.
                tileMap[(int)v.X, (int)v.Y] = DunGen.EMPTY;
            }       

        }
        /// <summary>
        /// Method builds the perimeter of the dungeon and fills with the dungeo empty tile.
        /// </summary>
        private void CreatePerimeter() {
            //handle top/bottom perimter;
            for (int col = 0; col < this.width; col++) {
                this.tileMap[0, col] = DunGen.EMPTY;
                this.tileMap[height-1, col] = DunGen.EMPTY;
            }
            // Handle left/right perimeter
            for (int row = 0; row < this.height; row++) {
                tileMap[row, 0] = DunGen.EMPTY;
                tileMap[row, width-1] = DunGen.EMPTY;
            }
        }

        private bool IntersectsOtherRoom(Room rm) {            
            // The scan covers the room plus a margin of two tiles above and to the left, and one
            // tile below and to the right. Any FLOOR found there counts as an intersection.
            for (int i = (int)(rm.Location.Y - 2); i <(rm.Location.Y + rm.Height + 1); i++) {
                for (int j = (int)(rm.Location.X - 2); j < (rm.Location.X + rm.Width + 1); j++) {                    
                    if ((i >= 0) && (j >= 0) && (j < this.width) && (i < this.height)) {
                        if (tileMap[i, j] == DunGen.FLOOR) {
                            return true;
                        }
                    }
                }
            }
            return false;
        }
        /// <summary>
        /// public property declarations we need;
        /// </summary>
        public int Width { get { return width; }  }
        public int Height { get { return height; } }


        // ---------------- getters and setters ---------------
        public int[,] GenerateTileMap() {
            foreach (Room r in rooms) {
                for (int i = (int)r.Location.Y; i < (r.Location.Y + r.Height); i++) {
                    for (int j = (int)r.Location.X; j < (r.Location.X+r.Width); j++) {
                        tileMap[i, j] = DunGen.FLOOR;
                    }
                }
            }         
            return tileMap;
        }

        public int [,] GetTileMap(){
            return tileMap;
        }
         
        /// <summary>
        /// Debugging printMap method
        /// </summary>
        public string printMap() {
            // The leading space lines up the column digits with the row digit printed at the start
            // of each line.
            StringBuilder sb = new StringBuilder();
            sb.Append(" ");
            for (int i = 0; i < width; i++) {
                // Only the last digit of each column index is shown, so the header repeats every
                // 10 columns.
                sb.Append("" + (i % 10));
            }
            sb.Append("\n");
            for (int i = 0; i < height; i++) {
                sb.Append(i%10);
                for (int j = 0; j < width; j++) {
                    sb.Append((char)tileMap[i, j]);
                }
                sb.Append("\n");
            }


            return sb.ToString();
        }
//----------------------------------------------------------------------------------  END OF DUNGEN          
    }
    /// <summary>
    ///  Helper class, defines a Room.
    /// </summary>
    class Room {
        private Vector2 location;
        private Vector2 size;

        public Room() {
            location = Vector2.Zero;
            size = Vector2.Zero;
        }

        public Room(Vector2 l, Vector2 s) {
            location = l;
            size = s;
        }
        /// <summary>
        /// public property declarations
        /// </summary>
        public Vector2 Location { set { location = value; } get { return location; } }
        public Vector2 Size { set { size = value; } get { return size; } }
        /// <summary>
        /// The width and height of the room are swapped here because of the way we treat
        /// state.  we say that the first number of a array is the row and the second is the col.
        /// a two dimensional array could be said to be made up of an array of arrays, which is like
        /// a rowwise array, in that the outer array elements are rows and the inner ones are columns;
        /// therefore in this context we set the components of the size vector in that fashion. Size.Y
        /// becomes this.width, and Size.x becomes this.height. 
        /// </summary>     
        public int Width {
            get {
                // Width comes from size.Y and Height from size.X, because the size vector is
                // stored as (height, width).
                return (int) this.size.Y;
            }
            set {
                this.size.Y = value;
            }
        }
        public int Height {
            get {
                return (int) this.size.X;
            }
            set {
                this.size.X = value;
            }
        }
        /// <summary>
        /// Martix boundaries of the room.
        /// </summary>
        public int Left { get { return (int)(this.location.X - 1); }}
        public int Right { get { return (int)(this.location.X + this.size.Y + 2); } }
        public int Top {get { return (int)(this.location.Y -1); }}        
        public int Bottom { get { return (int)(this.location.Y + this.size.X + 1); } }
        /// <summary>
        /// returns a boolean is two rooms intersect. 
        /// </summary>
        public bool intersectsAnother(List<Room> rms) {
            foreach (Room r in rms) {
                if (!r.Equals(this)) {                    
                    // Rooms count as intersecting when their Left/Right/Top/Bottom bounds overlap
                    // or touch, since the comparisons are inclusive. The room itself is skipped by
                    // reference equality.
                    if ((r.Left <= this.Right) && (r.Right >= this.Left)
                            && (r.Top <= this.Bottom) && (r.Bottom >= this.Top)) {
                        return true;
                    }
                }
            }
            return false;
        }
//------------------------------- END OF ROOM ---------------------------------------------        
    }
}
