/*
 * Enlarges this camera's viewport while Tab is held and the game is unpaused; otherwise shrinks it
 * to a corner.
 */
using UnityEngine;

[System.Serializable] 
public class MiniMapController:MonoBehaviour{

	public void Start(){

	}
	
	public void Update(){
		if(Input.GetKey(KeyCode.Tab) && Time.timeScale != 0){
			camera.rect = new Rect(0.1f,0.1f,0.8f,0.8f);
		}else{
			camera.rect = new Rect(0.01f,0.01f,0.2f,0.3f);
		}
	}
}
