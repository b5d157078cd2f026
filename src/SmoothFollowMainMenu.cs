using System;
using UnityEngine;

/// <summary>
/// Menu camera that follows one target at a time from behind, switching to the next target every
/// targetSwitchTime seconds.
/// </summary>
public class SmoothFollowMainMenu : MonoBehaviour
{
   
    public Transform[] target;
    public float distance = 20.0f;
    public float height = 12.0f;

    public float heightDamping = 2.0f;
    public float rotationDamping = 3.0f;

    int lerpSpeed = 8;

    public int minFactor = 10;

    public float Speed = 5f;

    public float localHeight;

    private int targetIndex;

    private float switchTime;
    public float targetSwitchTime = 5;

    public Transform extraTarget;

    void Start()
    {
        localHeight = height;
    }

    void Update()
    {
        switchTime += Time.deltaTime;
        if (switchTime >= targetSwitchTime)
        {
            switchTime = 0;
            // The index wraps, so with 3 targets it goes 0, 1, 2, 0. An empty array makes the
            // modulo throw.
            targetIndex = ++targetIndex % target.Length;
        }
    }

    // Main Menu Handler
    void LateUpdate()
    {

        // An unassigned or destroyed target skips the frame instead of throwing.
        if (!target[targetIndex]) return;

        // Calculate the current rotation angles
        float wantedRotationAngle = target[targetIndex].eulerAngles.y;
        float wantedHeight = target[targetIndex].position.y + height;

        float currentRotationAngle = transform.eulerAngles.y;
        float currentHeight = transform.position.y;

        // Damp the rotation around the y-axis
        currentRotationAngle = Mathf.LerpAngle(currentRotationAngle, wantedRotationAngle, rotationDamping * Time.deltaTime);

        // Damp the height
        currentHeight = Mathf.Lerp(currentHeight, wantedHeight, heightDamping * Time.deltaTime);

        // Convert the angle into a rotation
        Quaternion currentRotation = Quaternion.Euler(0, currentRotationAngle, 0);

        // Set the position of the camera on the x-z plane to:
        // distance meters behind the target
        transform.position = target[targetIndex].position;
        // Only yaw is smoothed, so the camera sits distance units behind the target's facing with
        // no pitch.
        transform.position -= currentRotation * Vector3.forward * distance;

        // Set the height of the camera
        transform.position = new Vector3(transform.position.x, currentHeight, transform.position.z);


        // Always look at the target
        transform.LookAt(target[targetIndex]);

    }

    public void switchTarget() {
        // Only slot 0 is replaced, so the other targets stay in the cycle.
        target[0] = extraTarget;
    }

}
