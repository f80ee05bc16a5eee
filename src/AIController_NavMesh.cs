/*
 * Each frame, moves the object straight away from the player on the level plane at speed units per
 * second. SetMove starts the flight. StopMove and DisableAgent pause it without clearing isMoving,
 * so ResumeMove and EnableAgent let it carry on. Update acts only when all three flags allow it.
 */
using UnityEngine;

/// <summary>Runs away from the player at speed, facing where it goes, while moving and not stopped.</summary>
public class AIController_NavMesh : MonoBehaviour
{
    public float speed = 4f;
    public bool isMoving;
    public bool isStopped;
    public bool agentEnabled = true;

    public void SetMove()
    {
        isMoving = true;
        isStopped = false;
    }

    public void StopMove()
    {
        isStopped = true;
    }

    public void ResumeMove()
    {
        isStopped = false;
    }

    public void DisableAgent()
    {
        agentEnabled = false;
    }

    public void EnableAgent()
    {
        agentEnabled = true;
    }

    private void Update()
    {
        if (!isMoving || isStopped || !agentEnabled)
        {
            return;
        }
        Vector3 away = transform.position - PlayerController.instance.transform.position;
        away.y = 0;
        // On the player's exact spot there is no direction, so it keeps its own forward.
        if (away.sqrMagnitude < 0.0001f)
        {
            away = transform.forward;
        }
        transform.rotation = Quaternion.LookRotation(away);
        transform.position += away.normalized * speed * Time.deltaTime;
    }
}
