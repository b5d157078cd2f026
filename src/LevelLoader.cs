/*
 * Spawns the selected level's prefab in Awake, then in Start requests a native banner and moves
 * the Player-tagged object to that level's stored position.
 */
using UnityEngine;

public class LevelLoader : MonoBehaviour {
    public Transform[] levelsArray;
    public Vector3[] PlayerPOs;
    void Awake() {
        // Selected_Level is 1-based, so level 3 reads index 2 of both arrays.
        Instantiate(levelsArray[Constant.Selected_Level - 1], Vector3.zero, Quaternion.identity);
    }
    void Start() {
        AndroidJavaObject unityActivity = new AndroidJavaObject("com.lanletec.crashofcars.selvabex.Utils");
        unityActivity.CallStatic("show_banner");
        GameObject.FindGameObjectWithTag("Player").transform.position = PlayerPOs[Constant.Selected_Level - 1];
	}
}
