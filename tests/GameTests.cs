// Plays the game through example/'s scene and typed commands, and checks what the game's scripts report.
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class GameTests {

	/// <summary>
	/// xUnit makes a new instance for each test, so every test starts from a freshly built scene
	/// that has already run 150 frames; the engine keeps its state in static fields, which is why
	/// the assembly attribute runs the tests one at a time.
	/// </summary>
	public GameTests() {
		// A fixed seed keeps the random blinks on the same frames in every run.
		Random.seed = 1;
		Program.buildScene();
		settle();
	}

	/// <summary>
	/// Goes through the same parser as a line of standard input.
	/// </summary>
	static void run(string command) { Program.command(command); }

	/// <summary>
	/// 150 frames of 1/60 s are 2.5 s of game time at the normal time scale.
	/// </summary>
	static void settle() { run("wait 150"); }

	// Board slot (x,y) is at screen (200+50x, 100+50y).
	static void clickSlot(int x, int y) { run("click " + (200 + 50 * x) + " " + (100 + 50 * y)); }

	static void move(int fromX, int fromY, int toX, int toY) {
		clickSlot(fromX, fromY);
		clickSlot(toX, toY);
		settle();
	}

	/// <summary>
	/// Truncates the float board position so that slots compare as integer tuples.
	/// </summary>
	static (int, int) slot(Vector2 boardPosition) { return ((int)boardPosition.x, (int)boardPosition.y); }

	static GamePieceScript[] pieces() {
		return GameObject.FindGameObjectsWithTag("GamePiece").Select(go => go.GetComponent<GamePieceScript>()).ToArray();
	}

	/// <summary>
	/// Dead blocks stay in the scene with their tag, as the dying test shows, so they are filtered
	/// out here.
	/// </summary>
	static GamePieceScript[] live() {
		return pieces().Where(p => p.getCurrentState() != GamePieceScript.eGamePieceState.DEAD).ToArray();
	}

	/// <summary>
	/// Single fails the test when no live block, or more than one, holds the slot.
	/// </summary>
	static GamePieceScript pieceAt(int x, int y) { return live().Single(p => slot(p.getBoardPosition()) == (x, y)); }

	static (int, int)[] destinations() {
		return GameObject.FindGameObjectsWithTag("Destination").Select(go => slot(go.GetComponent<DestinationScript>().getBoardPosition())).OrderBy(s => s).ToArray();
	}

	static string sprite(GameObject go) { return go.GetComponent<SpriteRenderer>().sprite.name; }

	static GameObject leftEye(GamePieceScript p) { return p.GetComponentsInChildren<Transform>().First(t => t.gameObject.CompareTag("LeftEye")).gameObject; }

	static string eye(GamePieceScript p) { return sprite(leftEye(p)); }

	/// <summary>
	/// Single also checks that the last frame drew exactly one label.
	/// </summary>
	static string label() { return Host.gui.Single(call => call.StartsWith("Label")); }

	static bool selected(GamePieceScript p) { return p.renderer.material.color.Equals(Color.blue); }

	[Fact]
	public void startLoadsLevelOneWithWallsAndBlocks() {
		Assert.Contains("\"Level 0\"", label());
		Assert.Equal(32, GameObject.FindGameObjectsWithTag("Tile").Count(go => sprite(go) == "wallSprite"));
		Assert.Equal(new[] { (1, 1), (7, 1) }, live().Select(p => slot(p.getBoardPosition())).OrderBy(s => s));
		Assert.All(live(), p => {
			Assert.Equal(GridManagerScript.LVL_GAMEPIECE_TYPE_A, p.getGamePieceType());
			Assert.Equal(GamePieceScript.eGamePieceState.IDLE, p.getCurrentState());
			Assert.Equal("gamepieceTypeA", sprite(p.gameObject));
			Assert.Equal("eyeBallIdle", eye(p));
		});
	}

	[Fact]
	public void clickingABlockSelectsItAndMarksItsRow() {
		clickSlot(1, 1);
		Assert.True(selected(pieceAt(1, 1)));
		// The two blocks sit at (1,1) and (7,1), so the marked row is every slot strictly between
		// them.
		Assert.Equal(new[] { (2, 1), (3, 1), (4, 1), (5, 1), (6, 1) }, destinations());
		clickSlot(7, 1);
		Assert.False(selected(pieceAt(1, 1)));
		Assert.True(selected(pieceAt(7, 1)));
		Assert.Equal(5, destinations().Length);
	}

	[Fact]
	public void destinationScanStopsAtABlockAndAfterTheFirstGap() {
		// Key 3 loads the level labelled "Level 2", as levelKeysMakeTheirLevelTheCurrentOne
		// checks.
		run("key 3");
		settle();
		clickSlot(2, 5);
		Assert.Equal(new[] { (1, 5), (3, 5), (4, 5), (5, 5) }, destinations());
	}

	[Fact]
	public void clicksOnATileNothingOrADeadBlockChangeNothing() {
		clickSlot(1, 1);
		clickSlot(0, 0);
		// Screen centre, which is world (0,0), the middle of slot (4,4).
		run("click 400 300");
		Assert.True(selected(pieceAt(1, 1)));
		Assert.Equal(5, destinations().Length);

		run("key 3");
		settle();
		move(3, 1, 4, 1);
		// Slot (4,1) now holds a dead block, so this click must neither select it nor mark a row.
		clickSlot(4, 1);
		Assert.Empty(destinations());
		Assert.DoesNotContain(pieces(), selected);
	}

	[Fact]
	public void aMovedBlockSlidesToTheMarkerAndFalls() {
		move(1, 1, 3, 1);
		Assert.Equal((3, 1), slot(pieceAt(3, 1).getBoardPosition()));
		// Slot (3,1) is screen (350,150); with the camera at the origin and 10 pixels a unit (600
		// / (2 × 30)), that is world (-5,-15).
		Assert.Equal(new Vector3(-5, -15, 0), pieceAt(3, 1).transform.position);
		Assert.Empty(destinations());

		run("key 3");
		settle();
		clickSlot(2, 5);
		clickSlot(1, 5);
		// Half a second, by which time one block is falling through slot (1,2).
		run("wait 30");
		GamePieceScript falling = pieces().Single(p => p.getCurrentState() == GamePieceScript.eGamePieceState.FALLING);
		Assert.Equal((1, 2), slot(falling.getBoardPosition()));
		Assert.Equal("eyeBallFalling", eye(falling));
	}

	[Fact]
	public void touchingBlocksOfOneTypeDieAfterTheDelayAndFreeTheirSlots() {
		run("key 3");
		settle();
		clickSlot(3, 1);
		clickSlot(4, 1);
		// Steps one frame at a time, so the timing below counts from the frame in which dying
		// began.
		while (pieces().All(p => p.getCurrentState() != GamePieceScript.eGamePieceState.DYING)) {
			run("wait 1");
		}
		GamePieceScript[] dying = pieces().Where(p => p.getCurrentState() == GamePieceScript.eGamePieceState.DYING).ToArray();
		Assert.Equal(new[] { (4, 1), (5, 1) }, dying.Select(p => slot(p.getBoardPosition())).OrderBy(s => s));
		// 0.3 s is 18 frames of 1/60 s.
		run("wait 15");
		Assert.All(dying, p => Assert.Equal(GamePieceScript.eGamePieceState.DYING, p.getCurrentState()));
		// 15 + 4 = 19 frames, one past the 18-frame delay.
		run("wait 4");
		Assert.All(dying, p => {
			Assert.Equal(GamePieceScript.eGamePieceState.DEAD, p.getCurrentState());
			Assert.False(p.renderer.enabled);
			Assert.Equal("eyeBallIdle", eye(p));
			Assert.DoesNotContain(p.GetComponentsInChildren<SpriteRenderer>(), r => r.enabled);
		});
		settle();
		clickSlot(1, 1);
		// The freed slots let the scan from (1,1) run to (6,1) again.
		Assert.Equal(new[] { (2, 1), (3, 1), (4, 1), (5, 1), (6, 1) }, destinations());
	}

	[Fact]
	public void clearingLevelOneLoadsLevelTwo() {
		clickSlot(1, 1);
		clickSlot(6, 1);
		// Level 2's B lands on the A under it while that A still falls, and follows it down before any match.
		while (live().Length != 4 || live().Any(p => p.getCurrentState() != GamePieceScript.eGamePieceState.MATCHING)) {
			run("wait 1");
		}
		Assert.Contains((4, 2), live().Select(p => slot(p.getBoardPosition())));
		settle();
		Assert.Contains("\"Level 1\"", label());
		Assert.Equal(4, live().Length);
	}

	[Fact]
	public void blocksLeftOverAGapFallAfterTheTurn() {
		// Clearing level 0 this way loads level 1, whose B settles at slot (4,2), world (0,-10).
		move(1, 1, 6, 1);
		GamePieceScript b = live().Single(p => p.getGamePieceType() == GridManagerScript.LVL_GAMEPIECE_TYPE_B && p.getBoardPosition().x == 4);
		Assert.Equal((4, 2), slot(b.getBoardPosition()));
		Assert.Equal(new Vector3(0, -10, 0), b.transform.position);
		move(2, 1, 3, 1);
		Assert.Equal((4, 1), slot(b.getBoardPosition()));
		move(6, 1, 5, 1);
		Assert.Contains("\"Level 2\"", label());
	}

	[Fact]
	public void switchesFlipTheDoorsWhileABlockStandsOnThem() {
		run("key 4");
		settle();
		GameObject door = GameObject.FindGameObjectWithTag("Door");
		GameObject gameSwitch = GameObject.FindGameObjectWithTag("GameSwitch");
		Assert.Equal("doorSpriteClosed", sprite(door));
		Assert.Equal("switchOffSprite", sprite(gameSwitch));

		clickSlot(4, 1);
		clickSlot(2, 1);
		// After 40 frames the block has reached the switch, which shows on and opens the door.
		run("wait 40");
		Assert.Equal("switchOnSprite", sprite(gameSwitch));
		Assert.Equal("doorSpriteOpen", sprite(door));
		settle();
		// The upper A fell through the open door, and the A dying on the switch released it.
		Assert.Equal(new[] { (1, 1), (7, 1) }, live().Select(p => slot(p.getBoardPosition())).OrderBy(s => s));
		Assert.Equal("switchOffSprite", sprite(gameSwitch));
		Assert.Equal("doorSpriteClosed", sprite(door));

		move(1, 1, 2, 1);
		Assert.Equal("doorSpriteOpen", sprite(door));
		move(2, 1, 3, 1);
		Assert.Equal("switchOffSprite", sprite(gameSwitch));
		Assert.Equal("doorSpriteClosed", sprite(door));
	}

	[Fact]
	public void restartReloadsTheLevelAsItBegan() {
		move(1, 1, 3, 1);
		run("click 700 400");
		settle();
		Assert.Equal(new[] { (1, 1), (7, 1) }, live().Select(p => slot(p.getBoardPosition())).OrderBy(s => s));
		Assert.Contains("\"Level 0\"", label());
	}

	[Fact]
	public void levelKeysMakeTheirLevelTheCurrentOne() {
		run("key 3");
		settle();
		Assert.Contains("\"Level 2\"", label());
		move(1, 1, 2, 1);
		run("click 700 400");
		settle();
		Assert.Equal((1, 1), slot(pieceAt(1, 1).getBoardPosition()));
		Assert.Equal(GridManagerScript.LVL_GAMEPIECE_TYPE_C, pieceAt(6, 5).getGamePieceType());

		run("key 4");
		settle();
		move(4, 1, 2, 1);
		move(7, 1, 2, 1);
		// A 512-pixel square centred on the 800 × 600 screen: (800 − 512) / 2 = 144 and (600 −
		// 512) / 2 = 44.
		Assert.Equal("Texture (144, 44, 512, 512) gameFinished", Host.gui.Single());
		run("click 400 300");
		// Application.Quit only sets Host.quit, which ends Main's input loop.
		Assert.True(Host.quit);

		Program.buildScene();
		run("key 0");
		// Even in a freshly built scene, key 0 brings the finished picture straight back.
		Assert.Equal("Texture (144, 44, 512, 512) gameFinished", Host.gui.Single());
	}

	[Fact]
	public void theGameMenuStopsTimeUntilEitherButton() {
		// The menu button was placed at screen (700,500) when the scene was built.
		run("click 700 500");
		Assert.Contains(Host.gui, call => call.Contains("\"MAIN MENU\""));
		Assert.Equal(0, Time.timeScale);
		// GUI rectangles count y from the top, so screen y 350 is GUI y 250.
		run("click 400 350");
		Assert.Equal(1, Time.timeScale);
		run("wait 1");
		Assert.DoesNotContain(Host.gui, call => call.StartsWith("Button"));

		clickSlot(1, 1);
		clickSlot(6, 1);
		run("click 700 500");
		// With the time scale at 0, deltaTime is 0, so 300 frames do not advance the dying blocks.
		run("wait 300");
		Assert.All(pieces(), p => Assert.Equal(GamePieceScript.eGamePieceState.DYING, p.getCurrentState()));
		// GUI y 350, the menu's other button, which here leads on to level 1.
		run("click 400 250");
		settle();
		Assert.Contains("\"Level 1\"", label());
	}

	[Fact]
	public void facesLookAtTheMouseWhileSelectedAndBlinkNowAndThen() {
		GamePieceScript piece = pieceAt(1, 1);
		clickSlot(1, 1);
		run("move 240 260");
		Assert.Equal("eyeBallLooking", eye(piece));
		// Straight up from the eye reads as 0 degrees, the same zero that the eye test pins down.
		Assert.Equal(0, leftEye(piece).transform.rotation.eulerAngles.z, 3);
		clickSlot(1, 1);

		GamePieceScript idle = pieceAt(7, 1);
		int frames = 0, blinking = 0;
		// Waits up to 620 frames for the first blink, then counts how many frames it lasts.
		for (; frames < 620 && blinking == 0; frames++) {
			run("wait 1");
			while (eye(idle) == "eyeBallBlinking") {
				blinking++;
				run("wait 1");
			}
		}
		Assert.InRange(blinking, 4, 13);
	}

	[Fact]
	public void theEyeTestTurnsTheEyeToTheMouse() {
		Program.buildEyeTestScene();
		run("move 500 300");
		GameObject eye = GameObject.FindGameObjectWithTag("LeftEye");
		// The eye sits at world (0,0), screen (400,300); the mouse 100 pixels to its right gives
		// -90 and 100 pixels below gives -180, so 0 points straight up.
		Assert.Equal(-90, eye.transform.rotation.eulerAngles.z, 3);
		run("move 400 200");
		Assert.Equal(-180, eye.transform.rotation.eulerAngles.z, 3);
	}
}
