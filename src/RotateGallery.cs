/*
 * Turns the object one degree about its local Y axis every rendered frame.
 */
using UnityEngine;

public class RotateGallery : MonoBehaviour
{
    private void Update()
    {
        transform.Rotate(Vector3.up, Space.Self);
    }
}
