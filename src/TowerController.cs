/*
 * Turns a placed piece into a falling physics body once its gravity flag is set, and otherwise
 * holds the data used to save and identify it: grid coordinates, a two-number id, a type string
 * and the renderer's colour. SaveTower passes these to DatabaseController, with the colour
 * flattened to an "r,g,b,a" string. Children are found by tag: "Bounds" children are destroyed
 * when the piece falls, and MainTeleport or SideTeleport children are retargeted or switched on
 * and off.
 */
using System;
using Boo.Lang.Runtime;
using UnityEngine;

[Serializable]
public class TowerController : MonoBehaviour
{
	/// <summary>
	/// Set from outside; Update acts on it only while activePlane is still true.
	/// </summary>
	public bool gravity;

	[HideInInspector]
	public bool activePlane = true;

	[HideInInspector]
	public int xPos = -1;

	[HideInInspector]
	public int zPos = -1;

	[HideInInspector]
	public string type = string.Empty;

	public int[] towerId;

	public virtual void Start()
	{
    }

	public virtual void Update()
	{
		if (activePlane && gravity)
		{
			// Clearing activePlane first means this block runs once, and later frames leave the
			// body alone.
			activePlane = false;
			GetComponent<Rigidbody>().isKinematic = false;
			GetComponent<Rigidbody>().useGravity = true;
			((MeshCollider)transform.GetComponent(typeof(MeshCollider))).convex = true;
			gameObject.layer = 8;
			foreach (Transform child in transform)
			{
				if (child.tag == "Bounds")
				{
					UnityEngine.Object.Destroy(child.gameObject);
				}
			}
		}
	}

	public virtual void SaveTower()
	{
		DatabaseController.SaveTower(xPos, zPos, RuntimeServices.op_Addition(RuntimeServices.op_Addition(RuntimeServices.op_Addition(RuntimeServices.op_Addition(RuntimeServices.op_Addition(RuntimeServices.op_Addition(GetColour().r, ","), GetColour().g), ","), GetColour().b), ","), GetColour().a), activePlane, type);
	}

	public virtual void SetColour(Color color)
	{
		GetComponent<Renderer>().material.color = color;
	}

	public virtual Color GetColour()
	{
		return GetComponent<Renderer>().material.color;
	}

	public virtual void SetPosition(int x, int z)
	{
		xPos = x;
		zPos = z;
	}

	public virtual void SetTowerId(int cId, int tId)
	{
		towerId = new int[2];
		towerId[0] = cId;
		towerId[1] = tId;
	}

	public virtual int[] GetTowerId()
	{
		// An empty id array is replaced by {-1, -1}, so the caller gets two entries.
		if (towerId.Length == 0)
		{
			SetTowerId(-1, -1);
		}
		return towerId;
	}

	public virtual bool IsTower(int cId, int tId)
	{
		return towerId[0] == cId && towerId[1] == tId;
	}

	public virtual bool IsColour(Color c)
	{
		return GetComponent<Renderer>().material.color.Equals(c);
	}

	public virtual void SetMainTeleport(GameObject g)
	{
		foreach (Transform child in transform)
		{
			if (child.tag == "MainTeleport")
			{
				TeleportController tele = (TeleportController)child.GetComponent(typeof(TeleportController));
				tele.SetTeleportTo(g);
			}
		}
	}

	public virtual void ActivateTeleport(string type)
	{
		this.type = type;
		foreach (Transform child in transform)
		{
			if (child.tag == type + "Teleport")
			{
				child.gameObject.SetActive(true);
			}
			else if (child.tag == (type == "Main" ? "Side" : "Main") + "Teleport")
			{
				child.gameObject.SetActive(false);
			}
		}
	}
}
