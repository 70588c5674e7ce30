using System.Globalization;
using Mono.Data.Sqlite;
using UnityEngine;
using UnityScript.Lang;

// This is a static DatabaseController class to control the use of the Database.
public static class DatabaseController
{
	// Start the database connection.
	public static void Start()
	{
		string tablename;
		Array fieldnames;
		Array fielddatatypes;
		
		// Create table player
		try
		{
			// Each table has its own try, so a failure on one, for example if it already exists,
			// does not stop the others from being created.
			tablename = "players";
			fieldnames = new Array("playerId", "playerName", "level");
			fielddatatypes = new Array("INTEGER PRIMARY KEY AUTOINCREMENT", "TEXT", "INTEGER");
			
			dbAccess.CreateTable(tablename, fieldnames, fielddatatypes);
		}
		catch(System.Exception e)
		{
			Debug.Log(e);
		}
		
		// Create table highscores
		try
		{
			tablename = "highscores";
			fieldnames = new Array("playerId", "level", "highscore");
			fielddatatypes = new Array("INTEGER", "INTEGER", "INTEGER");
			
			dbAccess.CreateTable(tablename, fieldnames, fielddatatypes);
		}
		catch(System.Exception e)
		{
			Debug.Log(e);
		}
		
		// Create table games
		try
		{
			tablename = "games";
			fieldnames = new Array("gameId", "playerId", "level", "time", "posX", "posZ");
			fielddatatypes = new Array("INTEGER PRIMARY KEY AUTOINCREMENT", "INTEGER", "INTEGER", "REAL", "INTEGER", "INTEGER");
			
			dbAccess.CreateTable(tablename, fieldnames, fielddatatypes);
		}
		catch(System.Exception e)
		{
			Debug.Log(e);
		}
		
		// Create table gameTowers
		try
		{
			tablename = "gamesTowers";
			fieldnames = new Array("gameId", "posX", "posZ", "colour", "type", "active");
			fielddatatypes = new Array("INTEGER", "INTEGER", "INTEGER", "TEXT", "TEXT", "INTEGER");
			
			dbAccess.CreateTable(tablename, fieldnames, fielddatatypes);
		}
		catch(System.Exception e)
		{
			Debug.Log(e);
		}
	}
	
	public static void DropTables()
	{
		try
		{
			// Drop games table
			dbAccess.ExecuteQuery("DROP TABLE games", false);
			
			// Drop gamesTowers table
			dbAccess.ExecuteQuery("DROP TABLE gamesTowers", false);
		}
		catch(System.Exception e)
		{
			Debug.Log(e);
		}
	}
	
	// Create a profile and return the id of the new profile.
	public static int CreateProfile(string playerName)
	{
		// Quotes are doubled so the name can be placed between single quotes in the query.
		dbAccess.InsertInto("players", "playerName, level", "'" + EscapeText(playerName) + "', 1");
		// The new ID is taken as the highest playerId, which relies on AUTOINCREMENT and on no
		// other insert happening in between.
		return UnityBuiltins.parseInt(dbAccess.Select("players", "MAX(playerId)")[0].ToString());
	}
	
	// Get all the profiles from the database.
	public static Array GetProfiles()
	{
		return dbAccess.Select("players");
	}
	
	// Set the level of the current player.
	public static void SetPlayerLevel(int level)
	{
		// The WHERE on level means the stored level only ever rises and never drops.
		dbAccess.ExecuteQuery("UPDATE players SET level = " + level + " WHERE playerId = '" + Game.Player.ID + "' AND level < " + level, false);
		
		// The in-memory level follows the same rule: it only ever rises.
		Game.Player.Level = (Game.Player.Level >= level) ? Game.Player.Level : level;
	}
	
	// Save the highscore of the current level and current player.
	public static void SaveHighScore()
	{
		// The score is (600 - whole seconds elapsed) times the level, so 150 seconds on level 2
		// gives 900. Every finish adds a row, and GetHighScore takes the maximum.
		dbAccess.InsertInto("highscores", "playerId,level,highscore", Game.Player.ID + "," + Game.Properties.Level + "," + ((600 - UnityBuiltins.parseInt(Game.Properties.TimeElapsed)) * Game.Properties.Level));
	}
	
	// Get the highscore of the current player for a specific level.
	public static Array GetHighScore(int level)
	{
		return dbAccess.Select("highscores", "MAX(highscore)", "playerId = " + Game.Player.ID + " AND level = " + level);
	}
	
	// Delete a game from the database.
	public static void DeleteGame(int gameId)
	{
		// Both tables are keyed by gameId, so the game row and its towers are removed together.
		dbAccess.Delete("games", "gameId = " + gameId);
		dbAccess.Delete("gamesTowers", "gameId = " + gameId);
	}
	
	// Save a game to the database.
	public static void SaveGame()
	{
		dbAccess.InsertInto("games", "playerId,level,time,posX,posZ", Game.Player.ID + "," + Game.Properties.Level + "," + Game.Properties.TimeElapsed.ToString(CultureInfo.InvariantCulture) + "," + Game.Player.Position.X + "," + Game.Player.Position.Z);
		
		// Set game ID to ID from db
		Game.Properties.ID = UnityBuiltins.parseInt(dbAccess.Select("games", "MAX(gameId)")[0].ToString());
	}
	
	// Update a game in the database.
	public static void UpdateGame()
	{
		dbAccess.ExecuteQuery("UPDATE games SET time = " + Game.Properties.TimeElapsed.ToString(CultureInfo.InvariantCulture) + ", posX = " + Game.Player.Position.X + ", posZ = " + Game.Player.Position.Z + " WHERE gameId = " + Game.Properties.ID, false);
		// The old towers are removed so that the caller can save the current set again with
		// SaveTower without duplicating rows.
		dbAccess.Delete("gamesTowers", "gameId = " + Game.Properties.ID);
	}
	
	// Save a tower to the database.
	public static void SaveTower(int x, int z, string colour, bool active, string type)
	{
		dbAccess.InsertInto("gamesTowers", "gameId,posX,posZ,colour,active,type", Game.Properties.ID + "," + x + "," + z + ",'" + EscapeText(colour) + "'," + ((active) ? 1 : 0) + ",'" + EscapeText(type) + "'");
	}
	
	// Get all the games of the current player.
	public static Array GetGames()
	{
		return dbAccess.SelectMulti("games", "*", "playerId = " + Game.Player.ID);
	}
	
	// Get all the towers from a specific game.
	public static Array GetTowers()
	{
		// The column order here fixes the indices that Game.GetColour, GetActive and GetTeleport
		// read.
		return dbAccess.SelectMulti("gamesTowers", "posX,posZ,colour,active,type", "gameId = " + Game.Properties.ID);
	}
	
	// Make a text value safe to place between single quotes in a query.
	private static string EscapeText(string value)
	{
		// A null value becomes empty text, and each single quote is doubled, so "O'Neil" becomes
		// "O''Neil".
		return (value ?? string.Empty).Replace("'", "''");
	}
}
