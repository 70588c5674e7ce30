using System;
using UnityEngine;

// The start: builds the scenes that the editor held and runs scene 0 on standard input.
public static class Scenes
{
	public static void Main()
	{
		Host.Run(Build, Console.In, Console.Out);
	}

	// Scene 0 is the menu; scenes 1, 2 and 3 are the boards 3x4, 4x5 and 5x6.
	public static void Build(int scene)
	{
		if (scene == 0)
		{
			new GameObject("Menu", typeof(MainMenuController)).GetComponent<MainMenuController>().skin = new GUISkin();
			new GameObject("MenuMadness", typeof(Rigidbody), typeof(Renderer), typeof(MenuMadness)).GetComponent<MenuMadness>().addForce = true;
			new GameObject("MenuPanel", typeof(Rigidbody)) { tag = "MenuPanel" };
			new GameObject("MenuSphere", typeof(Rigidbody)) { tag = "MenuSphere" };
			return;
		}
		new GameObject("Player", typeof(Collider), typeof(LevelController)) { tag = "Player" };
		new GameObject("Marker", typeof(Renderer)) { tag = "Marker" }.renderer.size = new Vector3(1, 1, 1);
		LevelGenerator generator = new GameObject("MiniMap", typeof(Camera), typeof(LevelGenerator), typeof(MiniMapController)) { tag = "MiniMap" }.GetComponent<LevelGenerator>();
		generator.cube = Tower();
		generator.level = scene + 2;
		generator.distance = 3;
		// 15 distinct opaque colours whose parts are 0, 0.5 or 1: the base-3 digits of 1 to 15.
		generator.colourList = new Color[15];
		for (int i = 1; i <= 15; i++)
			generator.colourList[i - 1] = new Color(i / 9 / 2f, i / 3 % 3 / 2f, i % 3 / 2f, 1);
	}

	// The tower prefab, four units wide: the main teleporter on its top, a side teleporter towards
	// each direction (grid z runs along world -z), and a child tagged Bounds.
	private static Rigidbody Tower()
	{
		GameObject tower = new GameObject("Cube", typeof(Rigidbody), typeof(Renderer), typeof(MeshCollider), typeof(TowerController)) { tag = "UnassignedCube" };
		tower.GetComponent<Rigidbody>().isKinematic = true;
		tower.renderer.size = new Vector3(4, 30, 4);
		tower.GetComponent<TowerController>().towerId = new int[0];
		Teleporter(tower, "MainTeleport", "MainTeleport", new Vector3());
		Teleporter(tower, "SideTeleportA", "SideTeleport", new Vector3(1, 0, 0));
		Teleporter(tower, "SideTeleportB", "SideTeleport", new Vector3(-1, 0, 0));
		Teleporter(tower, "SideTeleportC", "SideTeleport", new Vector3(0, 0, 1));
		Teleporter(tower, "SideTeleportD", "SideTeleport", new Vector3(0, 0, -1));
		new GameObject("Bounds") { tag = "Bounds" }.transform.parent = tower.transform;
		Host.Prefab(tower);
		return tower.GetComponent<Rigidbody>();
	}

	private static void Teleporter(GameObject tower, string name, string tag, Vector3 direction)
	{
		GameObject teleporter = new GameObject(name, typeof(Renderer), typeof(Collider), typeof(TeleportController)) { tag = tag };
		teleporter.transform.parent = tower.transform;
		teleporter.transform.localPosition = new Vector3(direction.x, 15, -direction.z);
		teleporter.renderer.size = new Vector3(1, 0.1f, 1);
		teleporter.GetComponent<TeleportController>().direction = direction;
	}
}
