/*
 * Loading screen that starts loading the scene named in Constant.CurrentScene asynchronously, and
 * drains the filler image a little each frame while the load runs.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class Loading : MonoBehaviour {
    public Image LoadingFiller;
    public float time = 0.2f;
	void Start () {
        StartCoroutine(LevelCoroutine(Constant.CurrentScene));
        Resources.UnloadUnusedAssets();
	}
	
	// Update is called once per frame
	void Update () {
	
	}
    IEnumerator LevelCoroutine(string levelName)
    {
        Debug.Log("LevelCoroutine");
        AsyncOperation async = SceneManager.LoadSceneAsync(levelName);
        // With activation allowed, the new scene replaces this one as soon as it is ready.
        async.allowSceneActivation = true;
        while (!async.isDone)
        {
            // At time 0.2 the fill drops by about 0.2 per second, so a full bar takes about five
            // seconds to empty.
            LoadingFiller.fillAmount -= Time.deltaTime * time;
            if (LoadingFiller.fillAmount < 0)
            {
                gameObject.SetActive(false);
            }
            yield return null;
        }
    }
}
