/*
 * Builds a level's tower grid, maxX = level+1 by maxZ = level, from saved data or from a random
 * colour layout. GenerateCouples chains distinct colours into couples (c0,c1),(c1,c2) and so on,
 * and SetColours puts each couple on two adjacent empty cells, with c0 fixed at the start and the
 * last colour at the far corner, so each colour fills two towers. After spawning, SetTeleports
 * links side pads to neighbours and TagCubes pairs same-coloured towers through their main pads.
 * Game.Properties.Ready stays false until the build and the player setup finish.
 */
using UnityEngine;

[System.Serializable] 
public class LevelGenerator:MonoBehaviour{
	
	public Rigidbody cube;
	public int level;
	public float distance;
	public Color[] colourList;
	
	[HideInInspector]
	public int y;
	[HideInInspector]
	public Color[] selectedColourList;
	[HideInInspector]
	public int count;
	[HideInInspector]
	public Color[,] colours;
	public Color[,] couples;
	[HideInInspector]
	public int maxX;
	[HideInInspector]
	public int maxZ;

	public void Start(){
		
		distance *= cube.renderer.bounds.size.x;
		GenerateCubes();
	}
	
	public void GenerateCubes(){
		Game.Properties.Ready = false;
		// A loaded save takes bounds and colours from the database; otherwise a grid is only
		// coloured when maxZ differs from level, which holds on the first build but not on a
		// reset.
		if(Game.Properties.IsLoaded){
			SetBounds();
			SetColoursDatabase();
		}
		if(maxZ != level){
			SetBounds();
			SetColours();
		}
		
		
		for(int x = 0; x < maxX; x++){
			for(int z = 0; z < maxZ; z++){
				Rigidbody cubeIns = (Rigidbody) Instantiate(cube, new Vector3(x * distance, 0, -z * distance), Quaternion.identity);
				TowerController t = (TowerController) cubeIns.gameObject.GetComponent(typeof(TowerController));
				t.SetColour(colours[x,z]);
				t.SetPosition(x,z);
				t.ActivateTeleport("Main");
				if(Game.Properties.IsLoaded){
					// Saved towers that were no longer active get gravity, and their saved
					// teleport is switched on.
					t.gravity = !Game.GetActive(x, z);
					t.ActivateTeleport(Game.GetTeleport(x,z));
				}
			}
		}
		SetTeleports();
		TagCubes();
		// Centres this object over the grid, whose x runs from 0 to level*distance and z from 0 to
		// -(level-1)*distance, at height (level+2)*distance.
		gameObject.transform.position = new Vector3((level*distance)/2, (level + 2)*distance, -((level-1)*distance)/2);
		((LevelController) GameObject.FindGameObjectWithTag("Player").GetComponent(typeof(LevelController))).SetUpGame();
		Game.Properties.Ready = true;
		Game.Properties.TimeStarted = Time.time;
		Game.Properties.Level = Application.loadedLevel;
		Game.Properties.IsLoaded = false;
	}
	
	public void SetColoursDatabase(){
		colours = new Color[maxX, maxZ];
		for(int x = 0; x < maxX; x++){
			for(int z = 0; z < maxZ; z++){
				colours[x,z] = Game.GetColour(x,z);
			}
		}
	}
	
	public void SetTeleports(){
		GameObject[] gameObjects = GameObject.FindGameObjectsWithTag("UnassignedCube");
		GameObject g;
		foreach(GameObject ua in gameObjects){
		
			foreach(Transform t in ua.transform){
			
				TeleportController teleport = (TeleportController) t.GetComponent(typeof(TeleportController));
				if(t.tag == "MainTeleport"){
					teleport.SetColour(ua.renderer.material.color);
				}else if(t.tag == "SideTeleport"){
					// Edge towers have no neighbour in that direction, so that side pad is
					// destroyed; otherwise it takes the neighbour's colour and target.
					g = Getneighbour(ua, teleport.direction, gameObjects);
					if(g == null){
						Destroy(t.gameObject);
						continue;
					}
					
					teleport.SetColour(g.renderer.material.color);
					teleport.SetTeleportTo(g);
				}
			}
		}
	}

	public GameObject Getneighbour(GameObject g, Vector3 direction, GameObject[] gameObjects){
		TowerController t = (TowerController) g.GetComponent(typeof(TowerController));
		
		TowerController tc;
		foreach(GameObject ua in gameObjects){
			tc = (TowerController) ua.GetComponent(typeof(TowerController));
			if(tc.xPos == t.xPos + direction.x && tc.zPos == t.zPos + direction.z){
				return ua;
			}
		}
		return null;			
	}
	
	public GameObject GetTowerWithId(GameObject g, Color colour, GameObject[] gameObjects){
		
		TowerController tc;
		foreach(GameObject ua in gameObjects){
			 if(ua.renderer.material.color.Equals(colour)){
				tc = (TowerController) ua.GetComponent(typeof(TowerController));
				// Only a tower of this colour whose GetTowerId()[0] is not -1 counts as a match.
				if(tc.GetTowerId()[0] != -1){
					return ua;
				}
			}
		}
		return null;			
	}
	
	public void TagCubes(){
		GameObject[] gameObjects = GameObject.FindGameObjectsWithTag("UnassignedCube");
		int count = 0;
		
		TowerController t;
		GameObject g;
		TowerController t2;
		foreach(GameObject ua in gameObjects){
			 t = (TowerController) ua.GetComponent(typeof(TowerController));
			 // The first tower of a colour gets a new id with suffix 0; its partner reuses that id
			 // with suffix 1, and both main pads point at each other.
			 g = GetTowerWithId(ua, ua.renderer.material.color, gameObjects);
			 if(g == null){
				 count++;
				 t.SetTowerId(count, 0);
				 ua.name = "Cube " + count + "{0}";
			 }else{
				 t2 = (TowerController) g.GetComponent(typeof(TowerController));
				 t.SetTowerId(t2.GetTowerId()[0], 1);
				 ua.name = "Cube " + t2.GetTowerId()[0] + "{1}";
				 t.SetMainTeleport(g);
				 t2.SetMainTeleport(ua);
			 }
		}
	}
	
	public void SetBounds(){
		maxZ = level;
		maxX = level + 1;
		Game.Properties.FinalPosition.X = maxX - 1;
		Game.Properties.FinalPosition.Z = maxZ - 1;
	}
	
	public void SetColours(){
		bool genFlag = false;
		colours = new Color[maxX, maxZ];
		GenerateCouples();
		
		colours[0,0] = couples[0,0];
		// couples.Length counts both columns, so Length/2 is the number of couples.
		colours[maxX-1,maxZ-1] = couples[couples.Length/2 -1, 1];
		
		for(int i = 0; i < couples.Length/2; i++){
		
			 Color[] c = GetRandomCouple();
			 int [,] positions = GetRandomPositions();
			 // A chosen cell without an empty neighbour returns -1; the whole layout is then
			 // discarded and built again.
			 if(positions[1,0] == -1){
			 	genFlag = true;
			 	break;
			 }
			 colours[positions[0,0], positions[0,1]] = c[0];
			 colours[positions[1,0], positions[1,1]] = c[1];
			 
		}
		if(genFlag){
			SetColours();
		}
	}
	
	public int [,]  GetRandomPositions(){
	
		int[,] positions = new int[2, 2];
	
		positions[0,0] = Random.Range(0, maxX);
		positions[0,1] = Random.Range(0, maxZ);
		while(!isPositionEmpty(positions[0,0],positions[0,1])){
			 positions[0,0] = Random.Range(0, maxX);
			 positions[0,1] = Random.Range(0, maxZ);		
		}
		
		int[] neighbour = GetEmptyneighbour(positions[0,0],positions[0,1]);
		positions[1,0] = neighbour[0];
		positions[1,1] = neighbour[1];
		
		return positions;
	}
	public int [] GetEmptyneighbour(int x, int z){
	
		// Tries the four directions cyclically from a random start (0: x-1, 1: x+1, 2: z-1, 3:
		// z+1); starting at 2 it checks 2, 3, 0, 1 and returns {-1,-1} on coming back to 2.
		int r = Random.Range(0,4);
		int r2 = r;
		while(true){
			 if(r == 0){
				if(x-1 >= 0 && colours[x-1, z].Equals(new Color(0,0,0,0))){
					return new int[]{x-1,z};
				}
			
		    }else if(r == 1){
		    	if(x+1 < maxX && colours[x+1, z].Equals(new Color(0,0,0,0))){
					return new int[]{x+1,z};
				}
		    }else if(r == 2){
		    	if(z-1 >= 0 && colours[x, z-1].Equals(new Color(0,0,0,0))){
					return new int[]{x,z-1};
				}
		    }else if(r == 3){
		    	if(z+1 < level && colours[x, z+1].Equals(new Color(0,0,0,0))){
					return new int[]{x,z+1};
				}
		    }
		    r++;
		    if(r == 4){
				r = 0;
			}
		    if(r == r2){
				return new int[]{-1, -1};
			}
		}	
	}
	public bool isPositionEmpty(int x, int z){
		// A cell counts as empty while it holds transparent black, the default Color of a new
		// array.
		return colours[x,z].Equals(new Color(0,0,0,0));
	}
	
	public void GenerateCouples(){
		
		selectedColourList = new Color[(maxX*maxZ)/2];
		// The cell count (level+1)*level is always even, and two cells go to the fixed start and
		// end: level 2 gives 6 cells, 2 couples and 3 colours.
		int numberOfCouples = (maxX*maxZ - 2)/2;
		couples = new Color[numberOfCouples, 2];
		
		Color tmp = GetRandomColour();
		for(int i = 0; i < numberOfCouples; i++){	
			couples[i,0] = tmp;
			tmp = GetRandomColour();
			couples[i,1] = tmp;
		}
		count = 0;
		
	}
	
	public Color [] GetRandomCouple(){
		int idx = Random.Range(0, couples.Length/2);
		while(couples[idx,0].Equals(new Color(0,0,0,0))){
			idx = Random.Range(0, couples.Length/2);
		}
		Color[] c = new Color[]{couples[idx,0], couples[idx,1]};
		// Clearing the first colour marks this couple as used for the retry loop above.
		couples[idx,0] = new Color(0,0,0,0);
		return c;
	}
	
	public Color GetRandomColour(){
	
		// Draws only from the first cells/2 entries and rejects repeats; since exactly cells/2
		// colours are drawn, all of them are used, in random order.
		Color tmp = colourList[Random.Range(0, (maxX*maxZ)/2)];
		while(Contains(selectedColourList, tmp)){
			tmp = colourList[Random.Range(0, (maxX*maxZ)/2)];
		}
		selectedColourList[count] = tmp;	
		count++;
		return tmp;
	}
	
	public bool Contains(Color[] list, Color c){
		foreach(Color color in list){
			if(color.Equals(c)){
				return true;
			}
		}
		return false;
	}
	
	public int IndexOf(Color[] list, Color c){
		for(int i = 0; i < list.Length; i++){
			if(list[i].Equals(c)){
				return i;
			}
		}
		return -1;
	}
}
