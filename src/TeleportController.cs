/*
 * A pad on a tower that, once linked by SetTeleportTo, moves the player to its target pad. Main
 * pads target the other tower's main pad, and side pads target the neighbour's side pad facing the
 * opposite way. Once Game.Properties.Ready, a pad destroys itself when its own tower or its target
 * tower loses activePlane.
 */
using UnityEngine;

[System.Serializable] 
public class TeleportController:MonoBehaviour{

	[HideInInspector]
	public Color colour;
	[HideInInspector]
	public GameObject teleportTo;
	public Vector3 direction;
	
	[HideInInspector]
	public TowerController parentController;
	[HideInInspector]
	public TowerController teleportToController;
	
	public void Start(){
		parentController = (TowerController) transform.parent.gameObject.GetComponent(typeof(TowerController));
	}
	
	public void Update(){
		if(Game.Properties.Ready){
			if(!parentController.activePlane){
				Destroy(gameObject);
			}
			if(!teleportToController.activePlane){
				Destroy(gameObject);
			}
		}
	}

	public void SetColour(Color c){
		colour = c;
		renderer.material.color = c;
	}
	
	public void SetTeleportTo(GameObject g){
		teleportToController = (TowerController) g.GetComponent(typeof(TowerController));
		if(tag == "MainTeleport"){
			
			foreach(Transform t in g.transform){
				if(t.tag == "MainTeleport"){
					teleportTo = t.gameObject;
					continue;
				}
			}	
			
		}else if(tag == "SideTeleport"){
			foreach(Transform t in g.transform){
				if(t.tag == "SideTeleport"){
					TeleportController teleport  = (TeleportController) t.gameObject.GetComponent(typeof(TeleportController));
					// The opposite facing is matched here, so direction (1,0,0) pairs with
					// (-1,0,0).
					if(teleport.direction == direction * -1){
						teleportTo = t.gameObject;
						continue;
					}
				}
			}
		}
	}
	
	public void OnTriggerEnter(Collider otherObject){
		if(otherObject.gameObject.tag == "Player"){
			LevelController levelController = (LevelController) otherObject.gameObject.GetComponent(typeof(LevelController));
			// Sets gravity on the tower being left, moves the player and marker to the target
			// tower, switches on that tower's other kind of pad, then destroys the target pad.
			parentController.gravity = true;
			levelController.SetCurrentPosition(teleportToController.xPos, teleportToController.zPos);
			if(tag == "SideTeleport"){
				teleportToController.ActivateTeleport("Main");
			}else{
				teleportToController.ActivateTeleport("Side");
			}
			otherObject.transform.position = new Vector3(teleportTo.transform.position.x, 39, teleportTo.transform.position.z);
			Destroy(teleportTo);
		}
	}
}
