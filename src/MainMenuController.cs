using UnityEngine;
using UnityScript.Lang;

[System.Serializable]
public class MainMenuController : MonoBehaviour
{
	public GUISkin skin;						// the skin applied to the play screen GUI
	public int menu;							// which part of the play screen is displayed (determines which menu is shown)
	public Array profiles;						// the different profiles available from the database
	public Array games;							// the different games available from the database
	public string highscore1 = string.Empty;	// the highscore of level 1 for current profile
	public string highscore2 = string.Empty;	// the highscore of level 2 for current profile
	public string highscore3 = string.Empty;	// the highscore of level 3 for current profile
	public Vector2 scrollPosition;				// the position of the scrollbar
	
	// Initialize the GUI and the database.
	public virtual void Start()
	{
		// An ID of 0 means no profile has been chosen yet, because a created or selected profile
		// always sets a database ID.
		if (Game.Player.ID == 0)
		{
			menu = 4;								// start at profile menu if no profile is loaded
		}
		else
		{
			menu = 1;								// start at main menu if a profile is loaded
		}
		// This runs on every scene start, so table creation must tolerate tables that already
		// exist.
		DatabaseController.Start();					// start the database connection
	}
	
	// nothing here
	public virtual void Update()
	{	
	}
	
	// This function initializes and lets the GUI run.
	public virtual void OnGUI()
	{
		GUI.skin = skin;								// initialize skin
		// This uses integer division before the float conversion, so a 768-pixel screen gives 192
		// and a 770-pixel screen also gives 192.
		float height = Screen.height / 4;				// calculate actual height
		GUI.BeginGroup(new Rect(0, 0, Screen.width, height));
		// Title
		GUI.Label(new Rect(0, height - 25 - 25 - 45, Screen.width, 45), "Portal Connect", "Title");
		// Current (welcome) message
		if (Game.Player.Name != string.Empty && menu < 4)
		{
			GUI.Label(new Rect(0, height - 25 - 25, Screen.width, 25), "Welcome back, " + Game.Player.Name, "Subtitle");
			GUI.Label(new Rect(0, height - 25, Screen.width, 25), "Level: " + Game.Player.Level, "Subtitle");
		}
		GUI.EndGroup();
		
		// Start the correct menu
		if(menu == 0)
		{
			LoadMenu0();
		}
		else if(menu == 1)
		{
			LoadMenu1();
		}
		else if(menu == 2)
		{
			LoadMenu2();
		}
		else if(menu == 3)
		{
			LoadMenu3();
		}
		else if(menu == 4)
		{
			LoadMenu4();
		}
		else if(menu == 5)
		{
			LoadMenu5();
		}
		else if(menu == 6)
		{
			LoadMenu6();
		}
	}
	
	// This is the function which loads the main menu.
	public virtual void LoadMenu0()
	{
		// Play new game
		if(GUI.Button(new Rect(Screen.width / 2 - 100, Screen.height / 4 + 25, 200, 50), "Play New Game"))
		{
			menu = 1;
		}
		// Load saved game
		if(GUI.Button(new Rect(Screen.width / 2 - 100, Screen.height / 4 + 80, 200, 50), "Load Game"))
		{
			// The scroll view is reset before the list is reloaded, so a shorter list does not
			// open scrolled past its end.
			scrollPosition = Vector2.zero;
			LoadGames();
			menu = 2;
		}
		// View highscores
		if(GUI.Button(new Rect(Screen.width / 2 - 100, Screen.height / 4 + 135, 200, 50), "Highscores"))
		{
			// Each call returns a one-row result of MAX(highscore), and its first cell is shown as
			// text.
			highscore1 = DatabaseController.GetHighScore(1)[0].ToString();
			highscore2 = DatabaseController.GetHighScore(2)[0].ToString();
			highscore3 = DatabaseController.GetHighScore(3)[0].ToString();
			menu = 3;
		}
		// Exit application / stop playmode
		if(GUI.Button(new Rect(Screen.width / 2 - 100, Screen.height / 4 + 190, 200, 50), "Exit"))
		{
			Application.Quit();
		}
	}
	
	// This is the function which loads the 'new game' menu.
	public virtual void LoadMenu1()
	{
		// Level 1 is always playable. The buttons after it are greyed out according to the
		// player's unlocked level.
		if(GUI.Button(new Rect(Screen.width / 2 - 100, Screen.height / 4 + 25, 200, 50), "Play 3x4"))
		{
			Application.LoadLevel(1);
		}
		// Make the next buttons disabled if this is the current level
		if(Game.Player.Level == 1)
		{
			// GUI.enabled stays false for every button drawn after this until it is reset, so
			// level 1 locks out both "4x5" and "5x6".
			GUI.enabled = false;
		}
		if(GUI.Button(new Rect(Screen.width / 2 - 100, Screen.height / 4 + 80, 200, 50), "Play 4x5"))
		{
			Application.LoadLevel(2);
		}
		// Make the next button disabled if this is the current level
		if(Game.Player.Level == 2)
		{
			// At level 2, only "5x6" is locked, and at level 3 or above nothing is.
			GUI.enabled = false;
		}
		if(GUI.Button(new Rect(Screen.width / 2 - 100, Screen.height / 4 + 135, 200, 50), "Play 5x6"))
		{
			Application.LoadLevel(3);
		}
		// This must be reset before Back, or Back would be unclickable for players at levels 1 and
		// 2.
		GUI.enabled = true;
		// Back button
		if(GUI.Button(new Rect(Screen.width / 2 - 100, Screen.height / 4 + 190, 200, 50), "Back"))
		{
			menu = 0;
		}
	}
	
	// This is the function which loads the 'load menu'.
	public virtual void LoadMenu2()
	{
		// Label Message
		GUI.Label(new Rect(Screen.width / 2 - 100, Screen.height / 4 + 25, 200, 23), "Please select a game");
		// Load BeginScrollView
		int height = (games.length * 55 <= 220) ? 220 : (games.length * 55);
		// The inner content is 55 pixels per entry with a minimum of 220, so 3 games give 220 and
		// 6 games give 330, which makes it scrollable.
		this.scrollPosition = GUI.BeginScrollView (new Rect(Screen.width / 2 - 100 - 10, Screen.height / 4 + 55, 220 + 20, 220), scrollPosition, new Rect(0, 0, 220, height), false, true);
		int spacing = 0;
		foreach (Array game in games)
		{
			// Column 2 of a games row is the level. Level n is a board of (n+2)x(n+3), so level 2
			// shows as "4x5". The level number is also the scene index loaded.
			int gameLevel = UnityBuiltins.parseInt(game[2].ToString());
			string buttonString = (gameLevel + 2) + "x" + (gameLevel + 3);
			if (GUI.Button(new Rect(10, spacing, 200, 50), buttonString))
			{
				// IsLoaded and the restored state must be set before LoadLevel, because the
				// statics carry the saved game into the new scene.
				Game.Properties.IsLoaded = true;
				// Properties.ID has to be set before GetTowers, which filters on it.
				Game.Properties.ID = UnityBuiltins.parseInt(game[0].ToString());
				// Columns 3 to 5 of a games row are time, posX and posZ.
				Game.Properties.TimeElapsed = UnityBuiltins.parseFloat(System.Convert.ToString(game[3], System.Globalization.CultureInfo.InvariantCulture));
				Game.Player.Position.X = UnityBuiltins.parseInt(game[4].ToString());
				Game.Player.Position.Z = UnityBuiltins.parseInt(game[5].ToString());
				Game.Properties.Towers = DatabaseController.GetTowers();
				Application.LoadLevel(gameLevel);
			}
			spacing += 55;
		}
		GUI.EndScrollView();
		// Back button
		if(GUI.Button(new Rect(Screen.width / 2 - 100, Screen.height / 4 + 280, 200, 50), "Back"))
		{
			menu = 0;
		}
	}

	// This is the function which loads the highscores.	
	public virtual void LoadMenu3()
	{
		// Level 1 highscore
		GUI.Label(new Rect(Screen.width / 2 - 100, Screen.height / 4 + 25, 200, 23), "Level 1 (3x4): " + highscore1);
		// Level 2 highscore
		GUI.Label(new Rect(Screen.width / 2 - 100, Screen.height / 4 + 55, 200, 23), "Level 2 (4x5): " + highscore2);
		// Level 3 highscore
		GUI.Label(new Rect(Screen.width / 2 - 100, Screen.height / 4 + 85, 200, 23), "Level 3 (5x6): " + highscore3);
		// Back button
		if(GUI.Button(new Rect(Screen.width / 2 - 100, Screen.height / 4 + 115, 200, 50), "Back"))
		{
			menu = 0;
		}
	}
	
	// This is the function which loads the profile menu.
	public virtual void LoadMenu4()
	{
		if(GUI.Button(new Rect(Screen.width / 2 - 100, Screen.height / 4 + 25, 200, 50), "Create Profile"))
		{
			menu = 5;
		}
		if(GUI.Button(new Rect(Screen.width / 2 - 100, Screen.height / 4 + 80, 200, 50), "Load Profile"))
		{
			LoadProfiles();
			scrollPosition = Vector2.zero;
			menu = 6;
		}
		if(GUI.Button(new Rect(Screen.width / 2 - 100, Screen.height / 4 + 135, 200, 50), "Exit"))
		{
			Application.Quit();
		}
	}
	
	// This is the function which loads the 'new profile' menu.
	public virtual void LoadMenu5()
	{
		GUI.Label(new Rect(Screen.width / 2 - 100, Screen.height / 4 + 25, 200, 23), "Please enter your name");
		// Name is bound directly to the static, so the typed text persists even if Back is
		// pressed.
		Game.Player.Name = GUI.TextArea(new Rect(Screen.width / 2 - 100, Screen.height / 4 + 50, 200, 23), Game.Player.Name);
		if(GUI.Button(new Rect(Screen.width / 2 - 100, Screen.height / 4 + 80, 200, 50), "Save"))
		{
			// The new profile always starts at level 1, matching the value inserted by
			// CreateProfile.
			Game.Player.ID = DatabaseController.CreateProfile(Game.Player.Name);
			Game.Player.Level = 1;
			menu = 0;
		}
		if(GUI.Button(new Rect(Screen.width / 2 - 100, Screen.height / 4 + 135, 200, 50), "Back"))
		{
			menu = 4;
		}
	}
	
	// This is the function which loads the 'select profile' menu.
	public virtual void LoadMenu6()
	{
		GUI.Label(new Rect(Screen.width / 2 - 100, Screen.height / 4 + 25, 200, 23), "Please select your profile");
		// This uses the same layout rule as the game list: 55 pixels per profile, with a minimum
		// of 220.
		this.scrollPosition = GUI.BeginScrollView (new Rect(Screen.width / 2 - 100 - 10, Screen.height / 4 + 55, 220 + 20, 220), scrollPosition, new Rect(0, 0, 220, (profiles.length * 55 <= 220) ? 220 : (profiles.length * 55)), false, true);
		int spacing = 0;
		foreach (Array profile in profiles)
		{
			if(GUI.Button(new Rect(10, spacing, 200, 50), profile[1].ToString()))
			{
				// Profile row columns are playerId, playerName and level.
				Game.Player.ID = UnityBuiltins.parseInt(profile[0].ToString());
				Game.Player.Name = profile[1].ToString();
				Game.Player.Level = UnityBuiltins.parseInt(profile[2].ToString());
				menu = 0;
			}
			spacing += 55;
		}
		GUI.EndScrollView();
		if(GUI.Button(new Rect(Screen.width / 2 - 100, Screen.height / 4 + 280, 200, 50), "Back"))
		{
			menu = 4;
		}
	}
	
	public virtual void LoadProfiles()
	{
		profiles = DatabaseController.GetProfiles();
	}
	
	public virtual void LoadGames()
	{
		games = DatabaseController.GetGames();
	}
}
