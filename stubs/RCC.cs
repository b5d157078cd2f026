// Stand-in for the car physics asset that drives the menu car: only what MainMenu3D uses. No driving.
using UnityEngine;

public class RCC_AICarController : MonoBehaviour { }

public class RCC_CarControllerV3 : MonoBehaviour
{
    public float minEngineSoundPitch = 1f;
}
