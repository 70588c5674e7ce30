using UnityEngine;

[System.Serializable]
public class MenuMadness : MonoBehaviour
{
	public bool addForce = false;	// should the force be added to the rigidbody
	
	public virtual void Start()
	{
	}
	
	public virtual void FixedUpdate()
	{
		// Add Force to rigid
		if(addForce)
		{
			// The impulse is applied on every physics step while addForce holds, along the
			// object's own X axis.
			rigidbody.AddRelativeForce(7, 0, 0, ForceMode.Impulse);
		}
	}
	
	// This function determines what happens after a collision has been detected.
	public virtual void OnCollisionEnter(Collision collision)
	{
		// If we collided with a MenuPanel
		if(collision.rigidbody.tag == "MenuPanel")
		{
			// Randomly create a new game object
			if(Random.Range(0, 100) > 90)
			{
				// This clones this object's rigidbody, including this script, so the clone can
				// spawn further clones.
				Instantiate(rigidbody, transform.position, Quaternion.identity);
			}
		}
		// If we collided with a MenuSphere
		else if(collision.rigidbody.tag == "MenuSphere")
		{
			// Stop the forward motion
			addForce = false;
			// Randomly colour the sphere
			renderer.material.color = new Color(Random.Range(0f, 1f), Random.Range(0f, 1f), Random.Range(0f, 1f), Random.Range(0f, 1f));
		}
	}
}
