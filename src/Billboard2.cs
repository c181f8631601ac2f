/*
 * Each frame, turns the object to match the main camera's rotation, so it always faces the view.
 */
using UnityEngine;

public class Billboard2 : MonoBehaviour
{

    void Update()
    {
        if (Camera.main != null)
        {
            transform.LookAt(transform.position + Camera.main.transform.rotation * Vector3.back,
                Camera.main.transform.rotation * Vector3.up);
        }
    }
}
