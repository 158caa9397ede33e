/*
 * Turns the transform each frame by -degrees per second of deltaTime about the chosen axis: X uses
 * Vector3.right, Y uses Vector3.forward and Z uses Vector3.up. For example, degrees 90 over a 0.5
 * s frame turns -45 degrees.
 */
using UnityEngine;
using Jaldalin.Gfx;

namespace Jaldalin.Unity {

public class AutoRotate : MonoBehaviour {

    public Axis axis;
    public float degrees;


    void Start() {
    }


    void Update() {
        switch (axis) {
            case Axis.X: transform.Rotate(Vector3.right * (-degrees) * Time.deltaTime); break;
            case Axis.Y: transform.Rotate(Vector3.forward * (-degrees) * Time.deltaTime); break;
            case Axis.Z: transform.Rotate(Vector3.up * (-degrees) * Time.deltaTime); break;
        }
    }

} //AutoRotate
} //Jaldalin.Unity
