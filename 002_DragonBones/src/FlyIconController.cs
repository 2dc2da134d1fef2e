/*
 * Spins a flying icon. When isRotate is set, it starts at a random Z angle of 0–179 degrees and
 * then turns 10–19 degrees about the left axis every frame.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class FlyIconController : MonoBehaviour
{

    void Start()
    {
        if (isRotate) {
            int randomZ = UnityEngine.Random.Range(0, 180);
            transform.rotation = Quaternion.Euler(0,0,randomZ);
        }
    }

    void Update()
    {
        if (isRotate)
        {
            int rotateSpeed = UnityEngine.Random.Range(10, 20);
            transform.Rotate(Vector3.left, rotateSpeed);
        }
    }

    public bool isRotate = true;
}
