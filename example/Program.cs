// The host's part of the game, which Unity's editor and scene files would do: builds in code the
// scene and the prefabs, with blank placeholder sprites, then reads commands from standard input,
// one a line, and turns them into frames of the stand-in engine:
//   click X Y   the mouse goes to screen pixel X,Y and is released there (one frame)
//   move X Y    the mouse goes there (one frame)
//   key K       key K is released (one frame)
//   wait N      N frames
//   show        what the last frame drew
// With the argument "eyetest" it builds EyeFollowTestScript's scene instead.
using System;
using UnityEngine;

public static class Program {

	public static void Main(string[] args) {
		if (args.Length > 0 && args[0] == "eyetest") {
			buildEyeTestScene();
		} else {
			buildScene();
		}
		string line;
		while (!Host.quit && (line = Console.ReadLine()) != null) {
			command(line);
		}
	}

	public static void command(string line) {
		string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
		KeyCode key;
		if (words.Length == 3 && words[0] == "click") {
			Host.click(float.Parse(words[1]), float.Parse(words[2]));
		} else if (words.Length == 3 && words[0] == "move") {
			Host.move(float.Parse(words[1]), float.Parse(words[2]));
		} else if (words.Length == 2 && words[0] == "key" && Enum.TryParse("Alpha" + words[1], out key)) {
			Host.key(key);
		} else if (words.Length == 2 && words[0] == "wait") {
			for (int i = int.Parse(words[1]); i > 0 && !Host.quit; i--) {
				Host.frame();
			}
		} else if (words.Length == 1 && words[0] == "show") {
			Console.Write(Host.view());
		} else if (words.Length > 0) {
			Console.Error.WriteLine("unknown command: " + line);
		}
	}

	// The game's scene: camera, grid manager, and the menu and restart buttons beside the board.
	public static void buildScene() {
		Host.reset();
		makeCamera();

		GameObject gamePiece = sprited(Host.prefab("GamePiece"), "GamePiece", 2, null, true);
		GamePieceScript pieceScript = gamePiece.AddComponent<GamePieceScript>();
		pieceScript.gamepieceTypeA = sprite("gamepieceTypeA");
		pieceScript.gamepieceTypeB = sprite("gamepieceTypeB");
		pieceScript.gamepieceTypeC = sprite("gamepieceTypeC");
		pieceScript.gamepieceTypeSwitch = sprite("gamepieceTypeSwitch");
		addText(gamePiece);

		GameObject destination = sprited(Host.prefab("Destination"), "Destination", 3, sprite("destination"), true);
		destination.AddComponent<DestinationScript>();
		addText(destination);

		GameObject face = Host.prefab("BlockFace");
		BlockFaceScript faceScript = face.AddComponent<BlockFaceScript>();
		faceScript.eyeBallIdle = sprite("eyeBallIdle");
		faceScript.eyeBallFalling = sprite("eyeBallFalling");
		faceScript.eyeBallBlinking = sprite("eyeBallBlinking");
		faceScript.eyeBallLooking = sprite("eyeBallLooking");
		faceScript.mouthIdle = sprite("mouthIdle");
		faceScript.mouthFalling = sprite("mouthFalling");
		faceScript.mouthSmiling = sprite("mouthSmiling");
		facePart(face, "LeftEye", -1, 1);
		facePart(face, "RightEye", 1, 1);
		facePart(face, "Mouth", 0, -1);
		Host.register("BlockFace", face);

		GameObject gridManager = Host.prefab("GridManager");
		gridManager.tag = "GridManager";
		GridManagerScript grid = gridManager.AddComponent<GridManagerScript>();
		grid.tile = sprited(Host.prefab("Tile"), "Tile", 0, null, true);
		grid.tile.AddComponent<TileScript>().wallSprite = sprite("wallSprite");
		grid.gamePiece = gamePiece;
		grid.destination = destination;
		grid.gameSwitch = sprited(Host.prefab("GameSwitch"), "GameSwitch", 1, null, true);
		GameSwitchScript switchScript = grid.gameSwitch.AddComponent<GameSwitchScript>();
		switchScript.switchOnSprite = sprite("switchOnSprite");
		switchScript.switchOffSprite = sprite("switchOffSprite");
		grid.door = sprited(Host.prefab("Door"), "Door", 0, null, true);
		DoorScript doorScript = grid.door.AddComponent<DoorScript>();
		doorScript.doorSpriteOpen = sprite("doorSpriteOpen");
		doorScript.doorSpriteClosed = sprite("doorSpriteClosed");
		grid.gameFinished = new Texture { name = "gameFinished" };
		// Unity's scene load sets the fields before Awake, as Instantiate does.
		UnityEngine.Object.Instantiate(gridManager);

		GameObject menuButton = sprited(new GameObject("GameMenuButton"), "GameMenuButton", 0, sprite("gameMenuButton"), true);
		menuButton.transform.position = Camera.main.ScreenToWorldPoint(new Vector3(700, 500, 10));
		menuButton.AddComponent<GameMenuButtonScript>();
		GameObject restartButton = sprited(new GameObject("RestartLevelButton"), "RestartLevelButton", 0, sprite("restartLevelButton"), true);
		restartButton.transform.position = Camera.main.ScreenToWorldPoint(new Vector3(700, 400, 10));
	}

	// EyeFollowTestScript's scene: an eye at the screen centre that follows the mouse.
	public static void buildEyeTestScene() {
		Host.reset();
		makeCamera();
		GameObject eyeTest = new GameObject("EyeFollowTest");
		GameObject eye = sprited(new GameObject("Eye"), "LeftEye", 0, sprite("eye"), false);
		eye.transform.parent = eyeTest.transform;
		eyeTest.AddComponent<EyeFollowTestScript>();
	}

	static void makeCamera() {
		GameObject camera = new GameObject("Main Camera");
		camera.tag = "MainCamera";
		camera.transform.position = new Vector3(0, 0, -10);
		camera.AddComponent<Camera>();
	}

	// A blank placeholder for the art, named after the field that holds it.
	static Sprite sprite(string name) {
		return new Sprite { name = name };
	}

	// Tag, sprite drawn at that sorting order, and a box a little smaller than a 5-unit tile.
	static GameObject sprited(GameObject go, string tag, int sortingOrder, Sprite image, bool collider) {
		go.tag = tag;
		SpriteRenderer spriteRenderer = go.AddComponent<SpriteRenderer>();
		spriteRenderer.sortingOrder = sortingOrder;
		spriteRenderer.sprite = image;
		if (collider) {
			go.AddComponent<BoxCollider2D>().size = new Vector2(4.5f, 4.5f);
		}
		return go;
	}

	static void addText(GameObject parent) {
		GameObject text = Host.prefab("Text");
		text.AddComponent<MeshRenderer>();
		text.AddComponent<TextMesh>();
		text.transform.parent = parent.transform;
	}

	static void facePart(GameObject face, string tag, float x, float y) {
		GameObject part = sprited(Host.prefab(tag), tag, 4, null, false);
		part.transform.parent = face.transform;
		part.transform.localPosition = new Vector3(x, y, 0);
	}
}
