/*
 * Moves a character around a looped list of waypoints or, when isPerson is set, away from
 * LevelController.Instance.Dino. Coming within 10 units starts a 3-second flight at 19 units per
 * second with a scream, after which the waypoint loop resumes. Nothing moves while the level is
 * not playing.
 */
using UnityEngine;

public class Character : MonoBehaviour {
    public Transform[] waypoints;
    public float speed;
    public float rotSpeed;
    private int currentWaypoint;

    public bool isPerson;

    private Vector3 lookDirection;
    private Quaternion lookRotation;
    private bool running;
    private float runTime;

    private void FixedUpdate()
    {
        if (!LevelController.Instance.playing)
            return;
        if (isPerson)
        {
            // Once running, flight lasts the full 3 seconds even if the Dino moves away; if it is
            // still within 10 units afterward, a new flight and scream begin.
            if (Vector3.Distance(transform.position, LevelController.Instance.Dino.transform.position) < 10 || running)
            {
                var direction = (transform.position - LevelController.Instance.Dino.transform.position).normalized;
                lookRotation = Quaternion.LookRotation(direction);
                transform.rotation = lookRotation;
                transform.Translate(Vector3.forward * 19 * Time.deltaTime);
                if (!running)
                {
                    runTime = 0;
                    SoundsManager.Instance.PlaySound(SoundsManager.sounds.gritos, 0.2f);
                }

                running = true;
            }
        }

        if (running)
        {
            runTime += Time.deltaTime;
            if (runTime >= 3)
            {
                running = false;
            }

            return;
        }
        // Without waypoints, a character that is not fleeing stays put.
        if (waypoints.Length < 1) return;
        lookDirection = (waypoints[currentWaypoint].position - transform.position);
        transform.LookAt(waypoints[currentWaypoint]);
        // Walks toward the current waypoint until within 1 unit, then targets the next, wrapping
        // to the first.
        if (Vector3.Distance(transform.position, waypoints[currentWaypoint].position) > 1)
            transform.Translate(Vector3.forward * speed * Time.fixedDeltaTime);
        else
        {
            currentWaypoint++;
            currentWaypoint %= waypoints.Length;
        }
    }
}
