/*
 * Runs a level session on the player object. Update reads the restart, pause and save keys and
 * tests the win rule, while OnGUI draws the HUD, the pause menu or the win screen and sets
 * Time.timeScale. Towers are found by scanning objects tagged UnassignedCube for a TowerController
 * with matching xPos and zPos. Play time is TimeElapsed plus the span since TimeStarted, and
 * SaveGame and GameWon fold the two together.
 */
using UnityEngine;
using UnityScript.Lang;

[System.Serializable] 
public class LevelController:MonoBehaviour{

	public LevelGenerator levelGenerator;
	public bool won;
	public bool paused;
	
	public GUISkin skin;
	public float finalTime;

	public void Start(){
		won = false;
		paused = false;
	}
	
	public void Update(){
		if(Input.GetKeyDown(KeyCode.Backspace) && !won){
			ResetGame();
		}
		
		if(Input.GetKeyDown(KeyCode.Escape) && !won){
			paused = !paused;
		}
		
		if(Input.GetKeyDown(KeyCode.Q) && !won && Game.Properties.Ready){
			SaveGame();
		}
		
		// The level is won when the player stands on the final tower and it is the last tower with
		// activePlane set; won then blocks every key and this check.
		if(Game.Properties.Ready && Game.Player.Position.X == Game.Properties.FinalPosition.X 
			&& Game.Player.Position.Z == Game.Properties.FinalPosition.Z && GetActiveCount() == 1 && !won){
			GameWon();
		}
	}
	
	public void SaveGame(){
		// Folds the running span into TimeElapsed and restarts the clock so no second is counted
		// twice: started 10, elapsed 5, now 30 gives 25, restarting at 30.
		Game.Properties.TimeElapsed = Time.time - Game.Properties.TimeStarted + Game.Properties.TimeElapsed;
		Game.Properties.TimeStarted = Time.time;
		// An ID of 0 means no stored game yet, so a new one is saved.
		if(Game.Properties.ID == 0){
			DatabaseController.SaveGame();
		}else{
			DatabaseController.UpdateGame();
		}
		
		GameObject[] gameObjects = GameObject.FindGameObjectsWithTag("UnassignedCube");
		TowerController t;
		foreach(GameObject ua in gameObjects){
			t = (TowerController) ua.GetComponent(typeof(TowerController));
			t.SaveTower();
		}
	}
	
	public void ResetGame(){
		// DestroyImmediate is used rather than Destroy so the tag scans inside GenerateCubes no
		// longer find the old towers.
		GameObject[] gameObjects = GameObject.FindGameObjectsWithTag("UnassignedCube");
		foreach(GameObject ua in gameObjects){
			GameObject.DestroyImmediate(ua);
		}
		SetCurrentPosition(0,0);
		Game.Properties.TimeElapsed = 0;
		// maxZ already equals level here, so GenerateCubes keeps its colours grid and rebuilds the
		// same layout.
		levelGenerator.GenerateCubes();
	}
	
	public void SetUpGame(){
		levelGenerator = (LevelGenerator) GameObject.FindGameObjectWithTag("MiniMap").GetComponent(typeof(LevelGenerator));
		GameObject g = GetTower(Game.Player.Position.X, Game.Player.Position.Z);
		// The player starts above the current tower's pad named SideTeleportC, at height 39.
		GameObject t = GetTeleporter("C", g);
		SetCurrentPosition(Game.Player.Position.X, Game.Player.Position.Z);
		transform.position = new Vector3(t.transform.position.x, 39, t.transform.position.z);
	}
	public void GameWon(){
		
		won = true;
		DatabaseController.SetPlayerLevel(Application.loadedLevel + 1);
		DatabaseController.DeleteGame(Game.Properties.ID);
		Game.Properties.TimeElapsed = Time.time - Game.Properties.TimeStarted + Game.Properties.TimeElapsed;
		// finalTime keeps the result for the win screen once the properties are cleared.
		finalTime = Game.Properties.TimeElapsed;
		DatabaseController.SaveHighScore();
		Game.ClearProperties();
	}

	public GameObject GetTower(int x, int z){
		GameObject[] gameObjects = GameObject.FindGameObjectsWithTag("UnassignedCube");
		
		TowerController t;
		foreach(GameObject ua in gameObjects){
			t = (TowerController) ua.GetComponent(typeof(TowerController));
			if(t.xPos == x && t.zPos == z){
				return ua;
			}
		}
		return null;
	}

	public int GetActiveCount(){
		GameObject[] gameObjects = GameObject.FindGameObjectsWithTag("UnassignedCube");
		int count = 0;
		
		TowerController t;
		foreach(GameObject ua in gameObjects){
			t = (TowerController) ua.GetComponent(typeof(TowerController));
			if(t.activePlane){
				count++;
			}
		}
		return count;
	}
	
	public GameObject GetTeleporter(string dir, GameObject g){
	
		// A dir of "Main" picks the MainTeleport child; any other dir picks the side pad named
		// SideTeleport plus dir; null if there is none.
		foreach(Transform t in g.transform){
		
			if(t.tag == "MainTeleport"){
				if(dir == "Main"){
					return t.gameObject;
				}
			}else if(t.tag == "SideTeleport" && t.name == ("SideTeleport" + dir)){
				return t.gameObject;
			}
		}
		return null;
	}
	
	public void SetCurrentPosition(int x, int z){
		Game.Player.Position.X = x;
		Game.Player.Position.Z = z;	
		GameObject g = GetTower(x, z);
		if(g != null){
			// The marker goes 1 unit above the tower's top and takes white minus the tower colour,
			// so a red tower gets a cyan marker.
			GameObject.FindGameObjectWithTag("Marker").transform.position = g.transform.position;
			float yPos = g.renderer.bounds.max.y + 1;
			Vector3 pos = GameObject.FindGameObjectWithTag("Marker").transform.position;
			pos.y = yPos;
			GameObject.FindGameObjectWithTag("Marker").transform.position = pos;
			GameObject.FindGameObjectWithTag("Marker").renderer.material.color = Color.white - g.renderer.material.color;
		}
	}
	
	public void OnGUI(){
		GUI.skin = skin;
		// This stops advancing while paused, because timeScale 0 freezes Time.time.
		float tempTime = Time.time - Game.Properties.TimeStarted + Game.Properties.TimeElapsed;

		if(won){
			Screen.showCursor = true;
			// Score is (600 minus seconds) times the scene index: 125 seconds on scene 2 gives
			// 950, shown as 02:05.
			GUI.Label(new Rect(Screen.width/3 + 10,10,Screen.width/3 - 20,90), ("LEVEL: " + 
			Application.loadedLevel + "\n" + "SCORE: " + ((600 - UnityBuiltins.parseInt(finalTime)) * Application.loadedLevel) + "\n" +
		 	"TIME: " + UnityBuiltins.parseInt(finalTime/ 60).ToString("00") + ":" + UnityBuiltins.parseInt(finalTime % 60).ToString("00") +"\nYOU WON"), "GameCenter");
		 	if(GUI.Button(new Rect(Screen.width/ 2 - 100,Screen.height / 2 - 25,200,50), "Main Menu")){
		 		Application.LoadLevel(0);	
		 	}
		}else if(paused){
			Screen.showCursor = true;		
			// timeScale is set here rather than in Update; the minimap checks it to stay small
			// while paused.
			Time.timeScale = 0;
			GUI.Label(new Rect(Screen.width/3 + 10,10,Screen.width/3 - 20,90), ("GAME PAUSED"), "GameCenter");
				
			if(GUI.Button(new Rect(Screen.width/ 2 - 100,Screen.height / 2 - 80,200,50), "Resume")){
				paused = false;	
			}
			if(GUI.Button(new Rect(Screen.width/ 2 - 100,Screen.height / 2 - 25,200,50), "Main Menu")){
		 		Game.ClearProperties();
		 		Application.LoadLevel(0);
		 	}
		}else{
			Screen.showCursor = false;
			Time.timeScale = 1;
			GUI.Label(new Rect(10,10,Screen.width/3 - 20,90), ("PLAYER: " + Game.Player.Name  + "\n" + 
			"LEVEL: " + Game.Player.Level), "GameLeft");
			GUI.Label(new Rect(Screen.width/3 + 10,10,Screen.width/3 - 20,90), ("LEVEL: " + Game.Properties.Level + "\n" + 
			"SCORE: " + ((600 - UnityBuiltins.parseInt(tempTime)) * Application.loadedLevel) + "\n" +
		 	"TIME: " + UnityBuiltins.parseInt(tempTime / 60).ToString("00") + ":" + UnityBuiltins.parseInt(tempTime % 60).ToString("00")), "GameCenter");
		
		 	GUI.Label(new Rect((Screen.width/3 * 2) + 10,10,Screen.width/3 - 20,150), ("CONTROLS " + "\n" + "WALK: W,A,S,D " + "\n" + "MAP: TAB " + "\n" +
		 	"RESTART: BACKSPACE" + "\n" + "SAVE: Q "), "GameRight");
		}
	}
}
