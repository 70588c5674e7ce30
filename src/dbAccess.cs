/*
 * Runs SQLite statements against PortalConnectDB.sqdb, building each statement by joining its
 * string arguments into the SQL text. The Select overloads keep only the first column of each row,
 * while Select(table) and SelectMulti return every column as one nested array per row. Table
 * names, column lists, values and where clauses go into the text as given, so callers supply
 * quoting and valid SQL themselves.
 */
using System;
using System.Data;
using Mono.Data.Sqlite;

/// <summary>
/// Each call opens its own connection and closes it before returning, except a query that hands
/// back its reader. Connection, command and reader sit in shared static fields, so calls must not
/// overlap.
/// </summary>
public static class dbAccess
{
	[NonSerialized]
	private static string connection;

	[NonSerialized]
	private static SqliteConnection dbcon;

	[NonSerialized]
	private static SqliteCommand dbcmd;

	[NonSerialized]
	private static SqliteDataReader reader;

	[NonSerialized]
	private static string DatabaseName = "PortalConnectDB.sqdb";

	private static void OpenDB()
	{
		// The file name has no directory, so SQLite resolves it against the process's current
		// directory.
		connection = "URI=file:" + DatabaseName;
		dbcon = new SqliteConnection(connection);
		dbcon.Open();
	}

	public static SqliteDataReader ExecuteQuery(string query, bool returnReader)
	{
		OpenDB();
		dbcmd = dbcon.CreateCommand();
		dbcmd.CommandText = query;
		// With returnReader the reader is handed back still open, and closing it closes the
		// connection.
		reader = dbcmd.ExecuteReader(returnReader ? CommandBehavior.CloseConnection : CommandBehavior.Default);
		if (returnReader)
		{
			return reader;
		}
		CloseDB();
		return null;
	}

	public static void Delete(string tableName)
	{
		OpenDB();
		// With no where clause, every row in the table is removed.
		string query = "DELETE FROM " + tableName;
		dbcmd = dbcon.CreateCommand();
		dbcmd.CommandText = query;
		dbcmd.ExecuteNonQuery();
		CloseDB();
	}

	public static void Delete(string tableName, string where)
	{
		OpenDB();
		// where is raw SQL placed after WHERE, so "id = 3" gives "DELETE FROM t WHERE id = 3".
		string query = "DELETE FROM " + tableName + " WHERE " + where;
		dbcmd = dbcon.CreateCommand();
		dbcmd.CommandText = query;
		dbcmd.ExecuteNonQuery();
		CloseDB();
	}

	public static void CreateTable(string name, UnityScript.Lang.Array col, UnityScript.Lang.Array colType)
	{
		OpenDB();
		// col and colType are read pairwise by index, and col[0] is read before the loop, so at
		// least one column is needed; col [id, name] with colType [INTEGER, TEXT] gives "CREATE
		// TABLE t(id INTEGER, name TEXT)".
		string query = "CREATE TABLE " + name + "(" + col[0] + " " + colType[0];
		for (int i = 1; i < col.length; i++)
		{
			query = query + (", " + col[i] + " " + colType[i]);
		}
		query = query + ")";
		dbcmd = dbcon.CreateCommand();
		dbcmd.CommandText = query;
		dbcmd.ExecuteNonQuery();
		CloseDB();
	}

	public static void InsertInto(string tableName, string colName, string value)
	{
		OpenDB();
		// value is copied in as written, so text values must already carry their SQL quotes, as in
		// "'red', 2" for two columns.
		string query = "INSERT INTO " + tableName + " (" + colName + ") " + "VALUES (" + value + ")";
		dbcmd = dbcon.CreateCommand();
		dbcmd.CommandText = query;
		dbcmd.ExecuteNonQuery();
		CloseDB();
	}

	public static UnityScript.Lang.Array Select(string tableName, string itemToSelect, string where)
	{
		OpenDB();
		string query = "SELECT " + itemToSelect + " FROM " + tableName + " WHERE " + where;
		dbcmd = dbcon.CreateCommand();
		dbcmd.CommandText = query;
		reader = dbcmd.ExecuteReader();
		UnityScript.Lang.Array answer = new UnityScript.Lang.Array();
		// Only reader[0] is kept, so if itemToSelect names several columns the others are dropped.
		while (reader.Read())
			answer.Push(reader[0]);
		CloseDB();
		// No rows give back the one-item array 0 here and -1 in the next overload, not an empty
		// array.
		if (answer.length == 0)
		{
			return new UnityScript.Lang.Array(0);
		}
		return answer;
	}

	public static UnityScript.Lang.Array Select(string tableName, string itemToSelect)
	{
		OpenDB();
		string query = "SELECT " + itemToSelect + " FROM " + tableName;
		dbcmd = dbcon.CreateCommand();
		dbcmd.CommandText = query;
		reader = dbcmd.ExecuteReader();
		UnityScript.Lang.Array answer = new UnityScript.Lang.Array();
		while (reader.Read())
			answer.Push(reader[0]);
		CloseDB();
		if (answer.length == 0)
		{
			return new UnityScript.Lang.Array(-1);
		}
		return answer;
	}

	public static UnityScript.Lang.Array Select(string tableName)
	{
		OpenDB();
		string query = "SELECT * FROM " + tableName;
		dbcmd = dbcon.CreateCommand();
		dbcmd.CommandText = query;
		reader = dbcmd.ExecuteReader();
		UnityScript.Lang.Array answer = new UnityScript.Lang.Array();
		while (reader.Read())
		{
			UnityScript.Lang.Array row = new UnityScript.Lang.Array();
			// Each row becomes its own array of all FieldCount values, in column order.
			for (int i = 0; i < reader.FieldCount; i++)
				row.Push(reader[i]);
			answer.Push(row);
		}
		CloseDB();
		// No rows give back an empty array, so a list of rows shows nothing.
		return answer;
	}

	public static UnityScript.Lang.Array SelectMulti(string tableName, string itemsToSelect, string where)
	{
		OpenDB();
		string query = "SELECT " + itemsToSelect + " FROM " + tableName + " WHERE " + where;
		dbcmd = dbcon.CreateCommand();
		dbcmd.CommandText = query;
		reader = dbcmd.ExecuteReader();
		UnityScript.Lang.Array answer = new UnityScript.Lang.Array();
		while (reader.Read())
		{
			UnityScript.Lang.Array row = new UnityScript.Lang.Array();
			for (int i = 0; i < reader.FieldCount; i++)
				row.Push(reader[i]);
			answer.Push(row);
		}
		CloseDB();
		// Unlike the first-column Select overloads, no rows give back an empty array.
		return answer;
	}

	private static void CloseDB()
	{
		// The null and IsClosed checks let one close path serve the methods that ran no reader as
		// well as readers that are already closed.
		if (reader != null)
		{
			if (!reader.IsClosed)
			{
				reader.Close();
			}
		}
		// The reader, the command and then the connection are released in that order, and nulling
		// them leaves the shared fields clear for the next OpenDB.
		reader = null;
		dbcmd.Dispose();
		dbcmd = null;
		dbcon.Close();
		dbcon = null;
	}
}
