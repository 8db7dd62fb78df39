/*
 * Walks back and forth between two waypoints once StartPatrol is called. OnPatrol works as a
 * one-shot flag: Update starts a single MoveTo coroutine and clears the flag, and the coroutine's
 * ChangeWayPoint callback swaps the target and sets the flag again.
 */
using UnityEngine;

public class Person : MonoBehaviour
{
    public bool OnPatrol;
    public Transform Waypoint1;
    public Transform Waypoint2;
    public Transform activeWaypoint;
    public float pauseDuration;

    //timer to pause movement
    private float curTime;


    private int currentWaypoint;
    public float dampingLook = 6f;
    public float patrolSpeed = 3f;

    public Rigidbody2D Body { get; set; }

    public void StartPatrol(Transform wp1, Transform wp2)
    {
        Waypoint1 = wp1;
        Waypoint2 = wp2;
        activeWaypoint = wp1;
        OnPatrol = true;
    }

    private void ChangeWayPoint()
    {
        // Any active waypoint other than Waypoint1 switches back to Waypoint1.
        if (activeWaypoint == Waypoint1)
            activeWaypoint = Waypoint2;
        else
            activeWaypoint = Waypoint1;

        OnPatrol = true;
    }

    private void Start()
    {
        OnPatrol = false;
        Body = GetComponent<Rigidbody2D>();
    }

    private void Update()
    {
        if (OnPatrol)
        {
            OnPatrol = false;
            //ad movemnt
            StartCoroutine(MovementHelper.MoveTo(gameObject, transform.position, activeWaypoint.position,
                transform.rotation, activeWaypoint.rotation, false, 3, ChangeWayPoint));
        }
    }
}
