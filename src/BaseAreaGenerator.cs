using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// Generates an area as a grid of wWidth by wHeight rooms, each tWidth by tHeight tiles, offset on
/// the shared tile map by iX and iY rooms.
/// </summary>
public class BaseAreaGenerator {  

	[HideInInspector]
	public CharTileMatrix charTileMatrix;
	[HideInInspector]
	public tk2dTileMap tileMap;
	[HideInInspector]
	public float width, height;	
	[HideInInspector]
	public int tHeight, tWidth, wHeight, wWidth;
	

	public int iX;
	public int iY;
	public string areaPretext;

	public List<RoomChunk> roomChunks;

	public BaseAreaGenerator() {
		tileMap = UnityEngine.Object.FindObjectOfType<tk2dTileMap>();
	}

	public List<RoomChunk> InitChunks() {

		List<RoomChunk> chunks = new List<RoomChunk>();
		// The whole area matrix is sized in tiles, so it must be rebuilt whenever the room counts
		// or room sizes change before a build.
		charTileMatrix = new CharTileMatrix(wWidth * tWidth, wHeight * tHeight);
		
		return chunks;
	}

	//Uses the enemy rooms and the empty rooms to build an area with empty percent defining what
	//percentage of the rooms should be empty.
	//invert player exit defines if instead the room should be built from exit to player.
	public void BuildEx(TextAsset emptyRooms, TextAsset enemyRooms, float emptyPercent, bool invertPE = false) {

		roomChunks = InitChunks();

		// Templates are separated by '.', so a template body must never contain a dot; empty
		// pieces from trailing dots are dropped.
		var templatesArrayEmpty = emptyRooms.text.Split(new char[] { '.' }, StringSplitOptions.RemoveEmptyEntries);
		var templatesArrayEnemy = enemyRooms.text.Split(new char[] { '.' }, StringSplitOptions.RemoveEmptyEntries);

		GenerateChunksEx(emptyPercent, templatesArrayEmpty, templatesArrayEnemy);

		AddPlayerAndExit(invertPE);

		// Two breakables per room are placed after the player and exit, so they only take floor
		// tiles those two did not already claim.
		for (int i = 0; i < roomChunks.Count; i++) {
			AddBreakable(i);
			AddBreakable(i);
		}

	}

	//Uses the character templates to build the levels. Uses only one list of templates.
	//invertPlayerExit spawns the exit instead of the player and viceversa.
	public void Build(TextAsset templates, bool invertPE = false) {

		roomChunks = InitChunks();

		var templatesArray = templates.text.Split(new char[] { '.' }, StringSplitOptions.RemoveEmptyEntries);

		GenerateChunks(templatesArray);
		
		AddPlayerAndExit(invertPE);

		for (int i = 0; i < roomChunks.Count; i++) {

			AddBreakable(i);
			AddBreakable(i);

		}
	}

	//Builds only the player, breakables.
	public void BuildPlayerOnly(TextAsset templates, bool invertP = false) {

		roomChunks = InitChunks();

		var templatesArray = templates.text.Split(new char[] { '.' }, StringSplitOptions.RemoveEmptyEntries);

		GenerateChunks(templatesArray);

		AddPlayer(invertP);

		for (int i = 0; i < roomChunks.Count; i++) {

			AddBreakable(i);
			AddBreakable(i);

		}
	}

	//Builds only the player, breakables using two lists of templates like in BuildEx
	public void BuildPlayerOnlyEx(TextAsset templates, TextAsset enemyTemplates, float emptyPercent, bool invertP = false) {

		roomChunks = InitChunks();

		var templatesArray = templates.text.Split(new char[] { '.' }, StringSplitOptions.RemoveEmptyEntries);
		var templatesEnemyArray = enemyTemplates.text.Split(new char[] { '.' }, StringSplitOptions.RemoveEmptyEntries);

		GenerateChunksEx(emptyPercent, templatesArray, templatesEnemyArray);

		AddPlayer(invertP);

		for (int i = 0; i < roomChunks.Count; i++) {

			AddBreakable(i);
			AddBreakable(i);

		}
	}

	//Builds the exit and the breakables
	public void BuildExitOnly(TextAsset templates, bool invertE = false) {

		roomChunks = InitChunks();

		var templatesArray = templates.text.Split(new char[] { '.' }, StringSplitOptions.RemoveEmptyEntries);

		GenerateChunks(templatesArray);

		AddExit(invertE);

		for (int i = 0; i < roomChunks.Count; i++) {

			AddBreakable(i);
			AddBreakable(i);

		}
	}

	//Builds an empty area with a certan amount of breakables like crates.
	public void BuildEmpty(TextAsset templates, int amountBreakables = 2) {

		roomChunks = InitChunks();

		var templatesArray = templates.text.Split(new char[] { '.' }, StringSplitOptions.RemoveEmptyEntries);

		GenerateChunks(templatesArray);

		for (int i = 0; i < roomChunks.Count; i++) {
			for (int j = 0; j < amountBreakables; j++)
				AddBreakable(i);
		}

	}

	//Calling this function will end the build for the area adding the chunks to map and updating 
	//width and height variables, Adding a certain amount of breakables and spawning the characters.
	public void FinishBuild(int amountOfExpCrates) {

		for (int i = 0; i < amountOfExpCrates; i++) {
			// Picks a room index along the top row only, since rooms are added column by column
			// and indexes below wWidth are the y = 0 rooms of the first columns.
			int room = Mathf.Clamp(Mathf.CeilToInt(UnityEngine.Random.Range(0.12f, 0.89f) * wWidth), 0, wWidth - 1);

			// With one column the clamp already gives 0; this keeps the result fixed regardless of
			// the random value.
			if (wWidth == 1) {
				room = 0;
			}

			AddExpCrate(room);
		}

		CompleteBuild();

	}

	//Adds all the chunk tilemaps to the map, updates the tilemap and updates the width and height.
	public void CompleteBuild() {

		// Tiles must be written before objects spawn so spawned objects land on a built collider.
		AddChunksToMap();
		BuildObjects();

		// Sizes are in world units at 16 units per tile, for example 10 x 3 rooms of 20 tiles give
		// a width of 3200.
		height = tHeight * wHeight * 16;
		width = tWidth * wWidth * 16;
	}

	//Generates the rooms picking a random template for each one.
	public void GenerateChunks(string[] templates) {

		// An empty template array makes Random.Range return 0 and the index throws, so at least
		// one template is required.
		int i = UnityEngine.Random.Range(0, templates.Length);
		string template = templates[i];
		for (int x = 0; x < wWidth; x++) {
			for (int y = 0; y < wHeight; y++) {

				RoomChunk chunk = new RoomChunk(x, y, tWidth, tHeight);
				chunk.x = x;
				chunk.y = y;
				// Line breaks are stripped so the template reads as one run of tWidth * tHeight
				// characters.
				template = RemoveLineEndings(template);
				chunk.tiles = CharTileMatrix.ConvertStringToMatrix(tWidth, tHeight, template);
				roomChunks.Add(chunk);

				// Picks the next template ahead of time; the last pick is never used.
				i = UnityEngine.Random.Range(0, templates.Length);
				template = templates[i];
			}
		}
	}

	//Create all the rooms using two different lists of templates at once.
	public void GenerateChunksEx(float emptyPercent, string[] emptyTemplates, string[] enemyTemplates) {

		// For example 6 rooms at 0.5 gives 3 empty rooms at most; the first room always takes one
		// of them.
		int emptyCountdown = Mathf.CeilToInt(wWidth * wHeight * emptyPercent);

		int i = UnityEngine.Random.Range(0, emptyTemplates.Length);
		string template = emptyTemplates[i];

		for (int x = 0; x < wWidth; x++) {
			for (int y = 0; y < wHeight; y++) {

				// The first room is always empty so the player placed in room 0 does not start
				// among enemies.
				if(x == 0 && y == 0) {
					i = UnityEngine.Random.Range(0, emptyTemplates.Length);
					template = emptyTemplates[i];
					emptyCountdown--;
				}else if (emptyCountdown > 0 && UnityEngine.Random.Range(0.0f, 1.0f) > 0.5f) {
					i = UnityEngine.Random.Range(0, emptyTemplates.Length);
					template = emptyTemplates[i];
					emptyCountdown--;
				} else {
					i = UnityEngine.Random.Range(0, enemyTemplates.Length);
					template = enemyTemplates[i];
				}

				RoomChunk chunk = new RoomChunk(x, y, tWidth, tHeight);
				chunk.x = x;
				chunk.y = y;
				template = RemoveLineEndings(template);
				Debug.Log(i);
				chunk.tiles = CharTileMatrix.ConvertStringToMatrix(tWidth, tHeight, template);
				roomChunks.Add(chunk);

			}

		}


	}

	//Adds each area chunk to the key tilemap(Tiles with id 1)
	public void AddChunksToMap() {

		for (int i = 0; i < roomChunks.Count; i++) {

			// Room y grows upward while matrix rows grow downward, so the row offset is flipped.
			charTileMatrix.AddChunk(roomChunks[i].x * tWidth, (wHeight - roomChunks[i].y - 1) * tHeight, roomChunks[i].tiles);

		}

		BuildTilemap();

	}

	//It will try to place player and exit on different rooms.
	public void AddPlayerAndExit(bool inverted = false) {

		if (!inverted) {
			// Rooms are stored column by column, so index 0 is the first column's bottom room and
			// the last index the far column's top room.
			PlaceObjectOnGround(0, '2');
			PlaceObjectOnGround(roomChunks.Count - 1, '3');
		} else {
			PlaceObjectOnGround(0, '3');
			PlaceObjectOnGround(roomChunks.Count - 1, '2');
		}

	}


	public void AddBreakable(int room) {

		// Even odds between the two breakable kinds.
		PlaceObjectOnGround(room, (UnityEngine.Random.Range(0.0f, 1.0f) < 0.5f) ? '5' : '4');

	}

	public void AddExpCrate(int room) {
		PlaceObjectOnGround(room, '6');
	}

	public void AddPlayer(bool inverted = false) {

		if (!inverted)
			PlaceObjectOnGround(0, '2');
		else
			PlaceObjectOnGround(roomChunks.Count - 1, '2');
	}

	public void AddExit(bool inverted = false) {

		if (!inverted)
			PlaceObjectOnGround(roomChunks.Count - 1, '3');
		else
			PlaceObjectOnGround(0, '3');
	}

	//Sets the far edge vertical walls inside the chunks so the area looks like it has area.
	public void AddEdgeVerticalWalls() {

		for (int y = 0; y < tHeight; y++) {

			// Writes only into the first and last rooms in the list, so it must run after the
			// chunks are generated and before they are copied to the map.
			roomChunks[0].tiles.SetTile('1', 0, y);
			roomChunks[roomChunks.Count - 1].tiles.SetTile('1', tWidth - 1, y);

		}

	}

	//Spawns all the objects that are array indicators not tilemap indicators in a map.
	public void BuildObjects() {

		for (int i = 0; i < roomChunks.Count; i++) {

			SpawnObject(roomChunks[i].tiles, roomChunks[i].x, roomChunks[i].y);

		}

	}

	//Places a character on a random empty tile that has floor below it in the given room.
	public void PlaceObjectOnGround(int room, char cObject) {

		int x = 0;
		int y = 0;
		List<int> emptyIndexes = new List<int>();

		//This searches for empty tiles with a solid tile below them.
		for (int i = 0; i < roomChunks[room].tiles.matrix.Length; i++) {

			roomChunks[room].tiles.ConvertIndexToPosition(i, out x, out y);

			// A spot qualifies only if it is '-' and the tile one row below in the matrix is '1';
			// the bottom row never qualifies.
			if (y + 1 < roomChunks[room].tiles.height && roomChunks[room].tiles.GetTile(x, y + 1) == '1'
				&& roomChunks[room].tiles.GetTile(x, y) == '-') {

				emptyIndexes.Add(i);
			}
				

		}

		//Pick one of the empty tiles with floor beneath it to put the character
		if(emptyIndexes.Count > 0) {

			int pick = UnityEngine.Random.Range(0, emptyIndexes.Count);

			roomChunks[room].tiles.SetTile(cObject, emptyIndexes[pick]);
		}

	}

	//Spawts the prefab using the position on the ctm and the chunk in (wxh) infornation.
	public void SpawnObject(CharTileMatrix ctm, int xDelta, int yDelta) {
		int x = 0;
		int y = 0;

		for (int i = 0; i < ctm.matrix.Length; i++) {

			ctm.ConvertIndexToPosition(i, out x, out y);
			char cTileInfo = ctm.GetTile(x, y);

			if (cTileInfo.Equals('-') || cTileInfo.Equals('1')) {
				continue;
			}

			// The +8 centers the object in its 16-unit tile; the y term flips matrix rows into
			// upward world coordinates.
			Vector3 pos = new Vector3(x*16 + ((xDelta * tWidth) * 16) + ((iX * tWidth)* 16) + 8,

				(ctm.height - y) * 16 + ((yDelta * tHeight) * 16)
				+ ((iY * tHeight)* 16) + 8);

			// Digits are player, exit or crates; every other char is an obstacle looked up with
			// the area prefix.
			if (Char.IsNumber(cTileInfo)) {
				switch (cTileInfo) {
					case '2':
						StateDispatcher.worldObjectManifesto.PlacePlayer(pos);
						break;
					case '3':
						StateDispatcher.worldObjectManifesto.PlaceExit(pos);
						break;
					default:
						StateDispatcher.worldObjectManifesto.ParseObjectData(cTileInfo + string.Empty, pos, "BreakBoxes/");
						break;
				}
			} else {
				// 'z' obstacles sit 4 units lower than the tile center.
				if (cTileInfo == 'z') {
					pos.y -= (4.0f);
				}
				StateDispatcher.worldObjectManifesto.ParseObstacleData(cTileInfo + string.Empty, pos, areaPretext);
			}
		}
	}
	//Builds the tilemap using the chars, I have hardcoded it to be only 1's in the collision layer.
	public void BuildTilemap() {

		for (int i = 0; i < charTileMatrix.matrix.Length; i++) {
			// Integer division already floors for non-negative indexes.
			int _y = Mathf.FloorToInt(i / charTileMatrix.width);
			int _x = i - _y * charTileMatrix.width;


			if (charTileMatrix.matrix[i] == '1') {

				// Only '1' chars become tile 0; everything else clears the cell with -1.
				tileMap.SetTile(_x + (iX * tWidth), charTileMatrix.height - _y + (iY * tHeight), 0, 0);

			} else {

				tileMap.SetTile(_x + (iX * tWidth), charTileMatrix.height - _y + (iY * tHeight), 0, -1);


			}

		}

		//Need to reset the collider for the changes to take effect
		tileMap.Build();

	}

	public int GetTilemap(int _x, int _y, int layer = 0) {

		return tileMap.GetTile(_x + (iX * tWidth), charTileMatrix.height - _y + (iY * tHeight), layer);

	}

	public void SetTilemap(int _x, int _y, int value) {

		tileMap.SetTile(_x + (iX * tWidth), charTileMatrix.height - _y + (iY * tHeight), 0, value);

	}

	public void SetTilemap(int _x, int _y, int layer, int value) {

		tileMap.SetTile(_x + (iX * tWidth), charTileMatrix.height - _y + (iY * tHeight), layer, value);

	}

	//Checks the values neighbor of a specified x y and in the posible relative directions.
	public char CheckNeighbor(int x, int y, int dirX, int dirY) {

		return charTileMatrix.GetTile(x + dirX, y + dirY);
	}

	//Gets the coordinates of a array index.
	public void GetPosition(int index, out int _x, out int _y) {
		int w = charTileMatrix.width;

		//Divide result is cast to int and rounded down(floor).
		_y = Mathf.FloorToInt((index / w));
		_x = index - _y * w;

	}

	/// <summary>
	/// Removes every kind of line break, including Unicode line and paragraph separators, which
	/// Split on '.' leaves in place.
	/// </summary>
	public string RemoveLineEndings(string value) {
		if (string.IsNullOrEmpty(value)) {
			return value;
		}
		string lineSeparator = ((char)0x2028).ToString();
		string paragraphSeparator = ((char)0x2029).ToString();

		return value.Replace("\r\n", string.Empty).Replace("\n", string.Empty).Replace("\r", string.Empty).Replace(lineSeparator, string.Empty).Replace(paragraphSeparator, string.Empty);
	}


	//Logs the matrix row by row and returns it as a single line.
	public string DrawMatrix(int width, int height, char[] matrix) {

		string lines = String.Empty;
		string oneLine = String.Empty;

		for (int i = 0; i < width * height; i++) {
			lines += matrix[i];
			oneLine += matrix[i];
			int y = Mathf.FloorToInt((i / width));
			int x = i - y * width;

			if ((x + 1) == width) {
				lines += "\n";
			}
		}

		Debug.Log(lines);
		return oneLine;

	}
}

/// <summary>
/// One room of the area, with its grid position and its own char matrix.
/// </summary>
public class RoomChunk {

	public CharTileMatrix tiles;
	public int x, y;

	public RoomChunk(int _x, int _y, int _width, int _height) {
		tiles = new CharTileMatrix(_width, _height);
	}

	public int Width {
		get {
			return tiles.width;
		}
	}

	public int Height {
		get {
			return tiles.height;
		}
	}

}
