/*
 * Runs the main menu's intro car scene. On the car's first collision, its AI driving is turned off
 * and its minimum engine pitch lowered. Three seconds later the camera switches target and the
 * menu animator is enabled. When Constant.Isnext is set, Start does all of this at once and also
 * hides the second car.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MainMenu3D : MonoBehaviour
{
    public GameObject AnotherCar;

    private GameObject Menu;

    private void Start()
    {
        this.Menu = GameObject.FindGameObjectWithTag("Menu");

        if (Constant.Isnext)
        {
            base.gameObject.GetComponent<RCC_AICarController>().enabled = false;
            base.gameObject.GetComponent<RCC_CarControllerV3>().minEngineSoundPitch = 0.35f;
            Camera.main.GetComponent<SmoothFollowMainMenu>().switchTarget();
            this.AnotherCar.SetActive(false);
            this.Menu.GetComponentInChildren<Animator>().enabled = true;

        }
    }

    private void Update()
    {
    }

    /// <summary>
    /// Set on the first collision and never cleared, so later collisions do not restart the camera
    /// sequence.
    /// </summary>
    private bool isCollision;

    private void OnCollisionEnter(Collision collision)
    {
        if (!isCollision)
        {
            isCollision = true;
            base.gameObject.GetComponent<RCC_AICarController>().enabled = false;
            base.gameObject.GetComponent<RCC_CarControllerV3>().minEngineSoundPitch = 0.35f;
            StartCoroutine(StartCameraRotation());
        }
    }

    IEnumerator StartCameraRotation() {
        yield return new WaitForSeconds(3);
        Camera.main.GetComponent<SmoothFollowMainMenu>().switchTarget();
        this.Menu.GetComponentInChildren<Animator>().enabled = true;
    }

}
