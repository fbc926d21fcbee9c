/*
 * Every frame, in edit mode too, sets the camera's vertical field of view to fov, divided by
 * aspect unless aspect exceeds 1.
 */
using UnityEngine;

[ExecuteAlways]
public class FOVFitter : MonoBehaviour
{
    [SerializeField]
    private float fov = 60f;

    private void Update()
    {
        var cam = GetComponent<Camera>();
        var aspect = cam.aspect;

        if (aspect > 1f)
        {
            cam.fieldOfView = fov;
            return;
        }

        cam.fieldOfView = fov / aspect;
    }
}
