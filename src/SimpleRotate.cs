using UnityEngine;

public class SimpleRotate : MonoBehaviour
{

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
        // Turns 20 degrees per second around the Y axis, regardless of frame rate.
        transform.Rotate(0.0f, Time.deltaTime * 20.0f, 0.0f);
    }
}
