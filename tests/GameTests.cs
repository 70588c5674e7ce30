using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;
using Array = UnityScript.Lang.Array;

// Each test starts the game as the program does, in a new working folder with a new database, and
// drives it with the engine stand-in's commands.
public class GameTests
{
	public GameTests()
	{
		Directory.SetCurrentDirectory(Directory.CreateDirectory(System.IO.Path.Combine(System.IO.Path.GetTempPath(), "game-test-" + Guid.NewGuid())).FullName);
		Game.ClearProperties();
		Game.Player.ID = 0;
		Game.Player.Name = string.Empty;
		Game.Player.Level = 0;
		CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
		Host.Open(Scenes.Build);
	}

	private static string Do(params string[] commands)
	{
		// Each command runs at least one frame, and each frame's text ends in a line of two
		// dashes. A command that loads a scene also adds that scene's first frame.
		return string.Concat(commands.Select(Host.Do));
	}

	private static void NewProfile()
	{
		Do("click Create Profile", "type Ann", "click Save");
	}

	private static void NewGame()
	{
		NewProfile();
		Do("click Play New Game", "click Play 3x4");
	}

	private static Array Rows(string table)
	{
		return dbAccess.Select(table);
	}

	private static List<TowerController> Towers()
	{
		// The prefab was taken out of the scene by Host.Prefab, so only the board's copies are
		// counted.
		return GameObject.FindGameObjectsWithTag("UnassignedCube").Select(g => g.GetComponent<TowerController>()).ToList();
	}

	private static TowerController Tower(int x, int z)
	{
		return Towers().Single(t => t.xPos == x && t.zPos == z);
	}

	private static TeleportController Teleporter(TowerController tower, string name)
	{
		return tower.transform.Cast<Transform>().Single(c => c.name == name).GetComponent<TeleportController>();
	}

	private static Dictionary<string, Color> Colours()
	{
		// Keyed by "x,z", so two boards compare tower by tower with dictionary equality.
		return Towers().ToDictionary(t => t.xPos + "," + t.zPos, t => t.GetColour());
	}

	private static string Position()
	{
		return Game.Player.Position.X + "," + Game.Player.Position.Z;
	}

	// The winning moves: a main teleporter to the other tower of the same colour, then a side one
	// to a neighbour, every tower once, ending on the far corner.
	private static List<string> Path(TowerController at, List<TowerController> left, bool main)
	{
		// A full route must stop on Game.Properties.FinalPosition; ending anywhere else makes this
		// branch return null.
		if (left.Count == 0)
			return at.xPos == Game.Properties.FinalPosition.X && at.zPos == Game.Properties.FinalPosition.Z ? new List<string>() : null;
		foreach (TowerController next in left)
		{
			int dx = next.xPos - at.xPos, dz = next.zPos - at.zPos;
			// Main moves need the same colour and side moves an orthogonal neighbour; the kind of
			// move alternates with each level of recursion.
			if (main ? !next.IsColour(at.GetColour()) : Math.Abs(dx) + Math.Abs(dz) != 1)
				continue;
			// A null result means this choice leads to a dead end, so the loop backtracks to the
			// next tower.
			List<string> rest = Path(next, left.Where(t => t != next).ToList(), !main);
			if (rest != null)
			{
				// Letters follow the directions in Scenes.Tower: +x is A, -x is B, +z is C, -z is
				// D, so dx 0, dz -1 gives D. The + binds tighter than ?:, so only side moves get a
				// letter.
				rest.Insert(0, main ? "enter MainTeleport" : "enter SideTeleport" + "ABCD"[dx == 1 ? 0 : dx == -1 ? 1 : dz == 1 ? 2 : 3]);
				return rest;
			}
		}
		return null;
	}

	[Fact]
	public void CreateProfileStoresTheNameAsTypedAndGreets()
	{
		// The apostrophe checks that the name reaches the players table exactly as typed.
		Assert.Contains("Welcome back, O'Neil\nLevel: 1\n", Do("click Create Profile", "type O'Neil", "click Save", ""));
		Array row = (Array)Rows("players")[0];
		Assert.Equal("O'Neil", row[1]);
		Assert.Equal(1L, row[2]);
	}

	[Fact]
	public void LoadProfileListsTheStoredOnesOrNoneWithBack()
	{
		Assert.EndsWith("Please select your profile\n[Back]\n--\n", Do("click Load Profile", ""));
		Assert.Contains("[Create Profile]", Do("click Back", ""));
		DatabaseController.CreateProfile("Ann");
		Game.Player.ID = DatabaseController.CreateProfile("Bob");
		int bob = Game.Player.ID;
		DatabaseController.SetPlayerLevel(3);
		Game.Player.ID = 0;
		// Bob's level was set while his ID was current and the ID was then cleared, so loading him
		// must read level 3 back from storage.
		Assert.Contains("[Ann]\n[Bob]\n[Back]", Do("click Load Profile", ""));
		Assert.Contains("Welcome back, Bob\nLevel: 3\n", Do("click Bob", ""));
		Assert.Equal(bob, Game.Player.ID);
	}

	[Fact]
	public void BoardsOpenWithThePlayerLevelAndLockedOnesDoNothing()
	{
		NewProfile();
		Assert.Contains("[Play 3x4]\n[Play 4x5] (disabled)\n[Play 5x6] (disabled)\n", Do("click Play New Game", "click Play 4x5", "click Play 5x6", ""));
		Assert.Equal(0, Application.loadedLevel);
		DatabaseController.SetPlayerLevel(2);
		// Once the level is raised, 4x5 is enabled; 20 towers is 4 by 5.
		Assert.Contains("[Play 4x5]\n[Play 5x6] (disabled)\n", Do("click Play 5x6", "click Play 4x5"));
		Assert.Equal(20, Towers().Count);
		DatabaseController.SetPlayerLevel(3);
		// Main Menu lands back on the board list, where 5x6 now gives 30 towers.
		Do("key Escape", "click Main Menu", "click Play 5x6");
		Assert.Equal(30, Towers().Count);
	}

	[Fact]
	public void TheBoardPairsEveryColourAndLinksItsTeleporters()
	{
		NewGame();
		string hud = Do("");
		List<TowerController> towers = Towers();
		Assert.Equal(12, towers.Count);
		foreach (IGrouping<Color, TowerController> pair in towers.GroupBy(t => t.GetColour()))
		{
			// Each colour is expected on exactly two towers, whose ids share the first entry and
			// differ in the second, 0 and 1.
			TowerController first = pair.Single(t => t.GetTowerId()[1] == 0), second = pair.Single(t => t.GetTowerId()[1] == 1);
			Assert.Equal(first.GetTowerId()[0], second.GetTowerId()[0]);
			Assert.Same(second.transform, Teleporter(first, "MainTeleport").teleportTo.transform.parent);
			Assert.Same(first.transform, Teleporter(second, "MainTeleport").teleportTo.transform.parent);
		}
		List<TeleportController> sides = towers.SelectMany(t => t.transform.Cast<Transform>()).Where(c => c.tag == "SideTeleport").Select(c => c.GetComponent<TeleportController>()).ToList();
		// A 3x4 board has 3 × 3 + 4 × 2 = 17 neighbouring pairs, each with a teleporter on both
		// towers, so there are 34.
		Assert.Equal(3 * 3 * 2 + 4 * 2 * 2, sides.Count);
		foreach (TeleportController side in sides)
		{
			TowerController from = side.transform.parent.GetComponent<TowerController>(), to = side.teleportTo.transform.parent.GetComponent<TowerController>();
			Assert.Equal(from.xPos + (int)side.direction.x + "," + (from.zPos + (int)side.direction.z), to.xPos + "," + to.zPos);
			Assert.Equal(side.direction * -1, side.teleportTo.GetComponent<TeleportController>().direction);
			Assert.Equal(to.GetColour(), side.colour);
		}
		Assert.Equal("0,0", Position());
		Assert.Equal(Tower(0, 0).transform.position.x, GameObject.FindGameObjectWithTag("Marker").transform.position.x);
		// Before any wait, the HUD shows a score of 600 and time 00:00.
		Assert.Contains("PLAYER: Ann\nLEVEL: 1\nLEVEL: 1\nSCORE: 600\nTIME: 00:00\nCONTROLS", hud);
	}

	[Fact]
	public void TeleportingMovesThePlayerDropsTheTowerLeftAndOpensTheTarget()
	{
		NewGame();
		TowerController start = Tower(0, 0), pair = Towers().Single(t => t != start && t.IsColour(start.GetColour()));
		Do("enter MainTeleport", "");
		Assert.Equal(pair.xPos + "," + pair.zPos, Position());
		Assert.Equal(pair.transform.position.z, GameObject.FindGameObjectWithTag("Marker").transform.position.z);
		Assert.False(start.activePlane);
		// Twelve towers start with a main teleporter each; after one main jump, two are expected
		// to be gone.
		Assert.Equal(10, GameObject.FindGameObjectsWithTag("MainTeleport").Length);
		GameObject side = GameObject.FindGameObjectsWithTag("SideTeleport").First();
		// Only the tower the player stands on offers side teleporters.
		Assert.All(GameObject.FindGameObjectsWithTag("SideTeleport"), g => Assert.Same(pair.transform, g.transform.parent));
		TowerController next = side.GetComponent<TeleportController>().teleportToController;
		Do("enter " + side.name, "");
		Assert.Equal(next.xPos + "," + next.zPos, Position());
		Assert.False(pair.activePlane);
		Assert.Empty(GameObject.FindGameObjectsWithTag("SideTeleport"));
		Assert.Contains(Teleporter(next, "MainTeleport").gameObject, GameObject.FindGameObjectsWithTag("MainTeleport"));
	}

	[Fact]
	public void WinningShowsTheResultRaisesTheLevelKeepsTheScoreAndDropsTheSave()
	{
		NewGame();
		// Q saves the game, as the games row confirms. The 125.5 seconds waited show as 02:05, and
		// the expected 475 is 125 below the starting 600.
		Do("key Q", "wait 125.5");
		Assert.Equal(1, Rows("games").length);
		// Each move is its own command, so no frame before the last may already show the win.
		foreach (string move in Path(Tower(0, 0), Towers().Where(t => t.xPos + t.zPos > 0).ToList(), true))
			Assert.DoesNotContain("YOU WON", Do(move));
		Assert.Contains("LEVEL: 1\nSCORE: 475\nTIME: 02:05\nYOU WON\n[Main Menu]", Do(""));
		Assert.Equal(2L, ((Array)Rows("players")[0])[2]);
		Assert.Equal(new object[] { 1L, 1L, 475L }, ((Array)Rows("highscores")[0]).Cast<object>());
		Assert.Equal(0, Rows("games").length + Rows("gamesTowers").length);
		Assert.Contains("[Play 4x5]\n[Play 5x6] (disabled)", Do("click Main Menu", ""));
	}

	[Fact]
	public void SavingStoresTheGameOnceAndUpdatesIt()
	{
		NewGame();
		Do("wait 10", "key Q");
		Assert.Equal(12, Rows("gamesTowers").length);
		// A second save must update the same row rather than add one; its time reads 10 + 5 = 15.
		Do("enter MainTeleport", "wait 5", "key Q");
		Assert.Equal(1, Rows("games").length);
		Assert.Equal(12, Rows("gamesTowers").length);
		Array game = (Array)Rows("games")[0];
		Assert.Equal("15", game[3].ToString());
		Assert.Equal(Position(), game[4] + "," + game[5]);
	}

	[Fact]
	public void LoadingAGameRestoresItOrListsNoneWithBack()
	{
		NewProfile();
		Assert.EndsWith("Please select a game\n[Back]\n--\n", Do("click Load Game", ""));
		// A decimal comma must not reach the stored time or colours.
		CultureInfo.CurrentCulture = new CultureInfo("de-DE");
		Do("click Back", "click Play New Game", "click Play 3x4", "enter MainTeleport", "wait 42.5", "key Q");
		Dictionary<string, Color> colours = Colours();
		string position = Position();
		// Main Menu returns to the board list, so Back is needed before Load Game.
		Do("key Escape", "click Main Menu", "click Back", "click Load Game");
		string hud = Do("click 3x4", "");
		Assert.Contains("TIME: 00:42", hud);
		// The 42.5 survives exactly, although it was saved under a culture that writes a decimal
		// comma.
		Assert.Equal(42.5f, Game.Properties.TimeElapsed);
		Assert.Equal(colours, Colours());
		Assert.Equal(position, Position());
		Assert.False(Tower(0, 0).activePlane);
		// Only the starting tower was left behind, so 11 of the 12 stay active, and after a main
		// jump the current tower expects side teleporters.
		Assert.Equal(11, Towers().Count(t => t.activePlane));
		Assert.Equal("Side", Tower(Game.Player.Position.X, Game.Player.Position.Z).type);
	}

	[Fact]
	public void RestartBuildsTheSameColoursAgainFromTheStart()
	{
		NewGame();
		Dictionary<string, Color> colours = Colours();
		// Backspace restarts, so the clock reads 00:00 even after 20 seconds.
		Assert.Contains("TIME: 00:00", Do("enter MainTeleport", "wait 20", "key Backspace", ""));
		Assert.Equal(colours, Colours());
		Assert.Equal("0,0", Position());
		Assert.Equal(12, Towers().Count(t => t.activePlane));
	}

	[Fact]
	public void PauseStopsTimeAndMainMenuLeavesWithoutSaving()
	{
		NewGame();
		Assert.Contains("GAME PAUSED\n[Resume]\n[Main Menu]", Do("key Escape", "wait 30"));
		Assert.Contains("TIME: 00:00", Do("click Resume", ""));
		Do("key Escape", "click Main Menu");
		Assert.Equal(0, Application.loadedLevel);
		Assert.Equal(0, Rows("games").length);
	}

	[Fact]
	public void HighscoresShowThisPlayersBestForEachLevel()
	{
		NewProfile();
		// Two level 1 finishes and one level 2 finish; only the best score per level is expected
		// in the list.
		foreach (float[] finish in new[] { new[] { 1, 100.9f }, new[] { 1f, 200 }, new[] { 2f, 50 } })
		{
			Game.Properties.Level = (int)finish[0];
			Game.Properties.TimeElapsed = finish[1];
			DatabaseController.SaveHighScore();
		}
		// A score saved under another player ID must not appear in this player's list.
		Game.Player.ID++;
		DatabaseController.SaveHighScore();
		Game.Player.ID--;
		Assert.Contains("Level 1 (3x4): 500\nLevel 2 (4x5): 1100\nLevel 3 (5x6): \n", Do("click Highscores", ""));
	}

	[Fact]
	public void TheMapIsLargeWhileTabIsHeldAndNotWhilePaused()
	{
		NewGame();
		Camera map = GameObject.FindGameObjectWithTag("MiniMap").GetComponent<Camera>();
		Do("key Tab");
		// The map is 0.8 wide only in the frame with Tab. The next frame has no key, so it returns
		// to 0.2.
		Assert.Equal(0.8f, map.rect.width);
		Do("");
		Assert.Equal(0.2f, map.rect.width);
		Do("key Escape", "key Tab");
		Assert.Equal(0.2f, map.rect.width);
	}

	[Fact]
	public void TheMenuBodyIsPushedClonesOnPanelsAndStopsOnTheSphere()
	{
		// Copies of the menu body keep the Untagged tag, so they are found by that tag plus a
		// MenuMadness component.
		Func<List<MenuMadness>> bodies = () => GameObject.FindGameObjectsWithTag("Untagged").Select(g => g.GetComponent<MenuMadness>()).Where(m => m != null).ToList();
		MenuMadness body = bodies().Single();
		Do("", "");
		Assert.Equal(new Vector3(21, 0, 0), body.rigidbody.velocity);
		Collision panel = new Collision { rigidbody = GameObject.FindGameObjectWithTag("MenuPanel").GetComponent<Rigidbody>() };
		for (int i = 0; i < 200; i++)
			body.OnCollisionEnter(panel);
		Assert.InRange(bodies().Count, 2, 100);
		body.OnCollisionEnter(new Collision { rigidbody = GameObject.FindGameObjectWithTag("MenuSphere").GetComponent<Rigidbody>() });
		Assert.False(body.addForce);
		Assert.NotEqual(Color.white, body.renderer.material.color);
		Do("");
		// With addForce turned off by the sphere, another frame leaves the velocity at 21 along x.
		Assert.Equal(new Vector3(21, 0, 0), body.rigidbody.velocity);
	}

	[Fact]
	public void ExitEndsTheProgramFromTheProfileMenuAndTheMainMenu()
	{
		TextWriter console = Console.Out;
		// If Host.Run did not stop on Application.Quit, the lines after Exit would print further
		// frames, so the output must end with Exit's frame.
		foreach (string input in new[] { "click Exit\nclick Create Profile\n\n", "click Create Profile\ntype Ann\nclick Save\nclick Exit\nclick Create Profile\n\n" })
		{
			StringWriter output = new StringWriter();
			Console.SetIn(new StringReader(input));
			Console.SetOut(output);
			Scenes.Main();
			Console.SetOut(console);
			Assert.EndsWith("[Exit]\n--\n", output.ToString());
		}
	}

	[Fact]
	public void DropTablesDropsTheSavedGamesOnly()
	{
		NewProfile();
		DatabaseController.DropTables();
		Assert.Equal(1, Rows("players").length);
		Assert.ThrowsAny<Exception>(() => Rows("games"));
		Assert.ThrowsAny<Exception>(() => Rows("gamesTowers"));
	}

	[Fact]
	public void APlayersLevelOnlyRises()
	{
		NewProfile();
		DatabaseController.SetPlayerLevel(3);
		// A lower level must not replace a higher one, checked in Game.Player, in the table and by
		// a raw query.
		DatabaseController.SetPlayerLevel(2);
		Assert.Equal(3, Game.Player.Level);
		Assert.Equal(3L, ((Array)Rows("players")[0])[2]);
		using (System.Data.IDataReader reader = dbAccess.ExecuteQuery("SELECT level FROM players", true))
		{
			Assert.True(reader.Read());
			Assert.Equal(3L, reader[0]);
		}
	}

	[Fact]
	public void AStoredTowerComesBackAsSavedAndOneNotStoredGetsTheDefaults()
	{
		NewProfile();
		Game.Properties.ID = 7;
		DatabaseController.SaveTower(1, 2, "0.5,0,1,1", false, "Side");
		Game.Properties.Towers = DatabaseController.GetTowers();
		Assert.Equal(new Color(0.5f, 0, 1, 1), Game.GetColour(1, 2));
		Assert.False(Game.GetActive(1, 2));
		Assert.Equal("Side", Game.GetTeleport(1, 2));
		// A tower with no stored row gets the default Color, stays active and has a main
		// teleporter.
		Assert.Equal(new Color(), Game.GetColour(2, 1));
		Assert.True(Game.GetActive(2, 1));
		Assert.Equal("Main", Game.GetTeleport(2, 1));
	}
}
