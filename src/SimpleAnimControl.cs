/*
 * Sets an Animator integer once and, if DoPatrol is set, moves the object back and forth between
 * two patrol points with Rigidbody2D.MovePosition, turning it to face its horizontal direction.
 */
using System;
using UnityEngine;

public class SimpleAnimControl : MonoBehaviour
{
public int AnimState;

public bool DoPatrol;
public GameObject[] PatrolPoints = new GameObject[2];
public float MoveTime = 0.1f;
private Animator animator;
private float inverseMoveTime;
private int targetPoint = 1;
private float sqrRemainingDistance;
private Rigidbody2D rb2D;

    private void Start()
    {
        animator = GetComponent<Animator>();
        if(animator)
            animator.SetInteger("AnimState", AnimState);

        if (DoPatrol)
        {
            // Speed in units per second: a MoveTime of 0.1 gives 10.
            inverseMoveTime = 1f / MoveTime;
            if (PatrolPoints[0] != null)
                transform.position = PatrolPoints[0].transform.position;
            rb2D = GetComponent<Rigidbody2D>();
        }
    }

    private void Update()
    {
        if (DoPatrol)
        {
            bool isArrived = SmoothMovement(PatrolPoints[targetPoint].transform.position);
            if (isArrived)
            {
                // Switches between index 0 and 1 on arrival; PatrolPoints must hold both points.
                targetPoint = 1 - targetPoint;
            }
        }
    }

    private bool SmoothMovement(Vector3 end)
    {
        Vector2 v1 = new Vector2(transform.position.x, transform.position.y);
        Vector2 v2 = new Vector2(end.x, end.y);
        sqrRemainingDistance = (v1 - v2).sqrMagnitude;

        // The arrival threshold is rerolled every frame, so the object counts as arrived at a
        // squared distance somewhere between 0.2 and 0.8.
        float checkDistance = UnityEngine.Random.Range(0.2f, 0.8f);

        if (sqrRemainingDistance > checkDistance)
        {
            Vector3 newPos = Vector3.MoveTowards(rb2D.position, end, inverseMoveTime * Time.deltaTime);
            doRotation();
            rb2D.MovePosition(newPos);

            return false;
        }
        return true;
    }

    /// <summary>
    /// Mathf.Sign treats zero as positive, so a body with no horizontal velocity turns to -90
    /// degrees.
    /// </summary>
    private void doRotation()
    {
        Quaternion newRotation = Quaternion.identity;
        if (Mathf.Sign(GetComponent<Rigidbody2D>().velocity.x) > 0)
            newRotation.eulerAngles = new Vector3(0, 0, -90);
        else
            newRotation.eulerAngles = new Vector3(0, 0, 90);
        transform.rotation = newRotation;
    }
}
