/*
 * Each agent steers its NavMeshAgent toward a point 1.7 units below the main camera, re-planning
 * once a second from slowUpdate while enabled. Until a navmesh point is found, slowUpdate keeps
 * trying to warp the agent onto the nearest one. Near the camera's height, the destination is
 * pushed sideways and forward by an amount based on the agent's creation id. FixedUpdate keeps any
 * Rigidbody kinematic and frozen, and keeps it on the transform.
 */
using UnityEngine;
using UnityEngine.AI;

[RequireComponent(typeof(NavMeshAgent))]
public class NavMeshController : MonoBehaviour {
	
	NavMeshAgent agent;
	Rigidbody rb;

	/// <summary>
	/// Shared across all instances and incremented once per agent on its first enable, so ids start
	/// at 1.
	/// </summary>
	static private int cID;
	private int id;

	bool inited;
	bool posInited;

	bool spreadOut;
	float timeStartedSpreadingOut;

	void init()
	{	
		inited = true;
		id = ++cID;
		agent = GetComponent<NavMeshAgent>();
		// The speed grows with creation order: the first agent moves at 0.5 and the fourth at 2.
		agent.speed = id /2.0f;
		rb = GetComponent<Rigidbody>();
		if(!rb)	// if RB was allocated to parent
		{
			rb = gameObject.GetComponentInParent<Rigidbody>();
		}
		if (rb)	// for placing character on navmesh
		{
			rb.isKinematic = true;
			rb.constraints = RigidbodyConstraints.FreezeRotation | RigidbodyConstraints.FreezePosition;
		}
	}
	void OnEnable ()
	{
		if (!inited) {
			init();
		}
		InvokeRepeating ("slowUpdate", 0.1f, 1f);
	}
	void OnDisable ()
	{
		CancelInvoke ();
	}

	public bool placeOnNearestNavMeshPoint()
	{
		NavMeshHit hit;
		// Infinite range and area mask -1 (all areas) let any existing navmesh point be found,
		// however far away.
		if(NavMesh.SamplePosition(transform.position,out hit, Mathf.Infinity, -1))
		{
			agent.Warp(hit.position);
			return true;
		}
		return false;
	}

	void FixedUpdate ()
	{
		if(rb)
		{
			// Rewritten every physics step, so the navmesh agent, not physics, drives the body's
			// position.
			rb.position = transform.position;
			rb.isKinematic = true;
			rb.constraints = RigidbodyConstraints.FreezeRotation | RigidbodyConstraints.FreezePosition;
		}
	}
	void slowUpdate ()
	{
		if (!gameObject.activeInHierarchy) {
			return;
		}
		if(!posInited)	// initialize position until successful - so can't put in OnEnable
		{
			if(placeOnNearestNavMeshPoint())
			{	
				posInited=true;
			}
			else{
				print ("OOPS!  Cannot find nearest navmesh point!");
			}
		}

		Vector3 cameraPos = Camera.main.transform.position + Vector3.down * 1.7f; // y-adjust for soldierspine

		// make npc's spread out relative to player based on nearby position (not on surface)
		float distFromSurfacePos = Mathf.Abs (transform.position.y - cameraPos.y);

		Vector3 spreadOutPosDiff = Vector3.zero;

		// Leaving this 1-unit band resets spreadOut, so a later return restarts the offset ramp
		// from zero.
		if(distFromSurfacePos < 1.0f)
		{
			if (!spreadOut) {
				spreadOut = true;
				timeStartedSpreadingOut = Time.time;
			}

			// Even ids go 4 units to the camera's right and odd ids 4 units to its left, splitting
			// agents to both sides.
			if (id % 2 == 0) {
				spreadOutPosDiff += Camera.main.transform.right * 4f;
			} else {
				spreadOutPosDiff -= Camera.main.transform.right * 4f;
			}
			// The forward offset grows with id: for example, id 3 is placed 9 units ahead.
			spreadOutPosDiff += (Camera.main.transform.forward * (id * 3f)).ClampY0 ();

			// Lerp clamps t to 0..1, so the offset eases in over 10 seconds; after 5 seconds it is
			// at half.
			spreadOutPosDiff = Vector3.Lerp(Vector3.zero, spreadOutPosDiff, (Time.time - timeStartedSpreadingOut) * 0.1f);

			cameraPos += spreadOutPosDiff;

		}
		else{
			spreadOut = false;
		}
		agent.SetDestination (cameraPos);
	}

}
