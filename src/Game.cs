using UnityEngine;
using UnityScript.Lang;

public static class Game
{
	// Contains character properties
	public static class Player
	{
		[System.NonSerialized]
		public static int ID;
		[System.NonSerialized]
		public static string Name = string.Empty;
		[System.NonSerialized]
		public static int Level;
		// Contains character coordinates
		public static class Position
		{
			[System.NonSerialized]
			public static int X;
			[System.NonSerialized]
			public static int Z;
		}
	}
	// Contains game properties
	public static class Properties
	{
		[System.NonSerialized]
		public static bool Ready;
		[System.NonSerialized]
		public static int ID;
		[System.NonSerialized]
		public static int Level;
		public static class FinalPosition
		{
			[System.NonSerialized]
			public static int X;
			[System.NonSerialized]
			public static int Z;
		}
		[System.NonSerialized]
		public static float TimeStarted;
		[System.NonSerialized]
		public static float TimeElapsed;
		[System.NonSerialized]
		public static bool IsLoaded;
		[System.NonSerialized]
		public static Array Towers;
	}
	
	// Get the colour with X and Z
	public static Color GetColour(int x, int z)
	{
		// If no tower matches, this default of all components 0 is returned.
		Color colour = new Color();
		
		// Loop over Towers
		foreach (Array tow in Game.Properties.Towers)
		{
			// If this is the correct tower
			if (x == UnityBuiltins.parseInt(tow[0].ToString()) && z == UnityBuiltins.parseInt(tow[1].ToString()))
			{
				// Get colour
				// The colour text is expected to be "r,g,b,a" as four floats, for example
				// "1,0,0,1".
				string[] array = tow[2].ToString().Split(',');
				
				// Convert colour to right format
				colour = new Color(UnityBuiltins.parseFloat(array[0]), UnityBuiltins.parseFloat(array[1]), UnityBuiltins.parseFloat(array[2]), UnityBuiltins.parseFloat(array[3]));
				break;
			}
		}
		
		// return the colour
		return colour;
	}
	
	// Get the active value with X and Z
	public static bool GetActive(int x, int z)
	{
		// Loop over all tiles from Towers
		foreach (Array tow in Game.Properties.Towers)
		{
			// If this is the correct tile return the active value and quit the function
			if (x == UnityBuiltins.parseInt(tow[0].ToString()) && z == UnityBuiltins.parseInt(tow[1].ToString()))
			{
				// Index 3 is active in the column order of GetTowers (posX, posZ, colour, active,
				// type). Only the exact text "1" counts as true.
				return tow[3].ToString() == "1";
			}
		}
		// Return true if no tile with x and z present
		return true;
	}
	
	// Get the teleport location with X and Z
	public static string GetTeleport(int x, int z)
	{
		// Loop over all towers
		foreach (Array tow in Game.Properties.Towers)
		{
			// If this is the correct tower the return the teleport value and quit the function
			if (x == UnityBuiltins.parseInt(tow[0].ToString()) && z == UnityBuiltins.parseInt(tow[1].ToString()))
			{
				// Index 4 is the type column.
				return tow[4].ToString();
			}
		}
		// If no tower with x and z present return "Main"
		return "Main";
	}
	
	/// <summary>
	/// Player ID, Name and Level are left untouched, so the profile survives between games.
	/// </summary>
	public static void ClearProperties()
	{
		Game.Properties.FinalPosition.X = 0;
		Game.Properties.FinalPosition.Z = 0;
		Game.Properties.Ready = false;
		Game.Properties.ID = 0;
		Game.Properties.Level = 0;
		Game.Properties.TimeStarted = 0;
		Game.Properties.TimeElapsed = 0;
		Game.Properties.IsLoaded = false;
		Game.Properties.Towers = null;
		Game.Player.Position.X = 0;
		Game.Player.Position.Z = 0;
	}
}
