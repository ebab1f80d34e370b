/*
 * Keeps one object alive across scene loads to hold game-flow state shared between scenes, such as
 * games played, whether the opening scene plays, and game-over scene counters.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using UnityEngine.SceneManagement;
public class FlowSingleton : MonoBehaviour
{
	public static FlowSingleton flowInstance;
	public int NumberOfGamePlayed;
	public bool HasClickedOnVideo;
	bool playOpeningScene;
    public bool hasShownSplashScreen;
    public int numberOfGameOverSceneSkipped;
    public int intervalOfShowingGameOverScene;

	void Awake ()
	{
		// The first instance claims the static slot and survives scene loads, while a later copy,
		// such as one from a reloaded scene, destroys itself.
		if (flowInstance == null)
		{
			DontDestroyOnLoad (gameObject);
			flowInstance = this;
		} else if (flowInstance != this)
		{
			Destroy (gameObject);
			print ("duplicate Music Manager. self destruct");
		}
		DontDestroyOnLoad (gameObject);

        intervalOfShowingGameOverScene = 2;
        numberOfGameOverSceneSkipped = intervalOfShowingGameOverScene;
        playOpeningScene = true;
    }

	void Start ()
	{
	}

	public bool GetPlayOpeningScene ()
	{
		// Reads the static instance rather than this one, so the shared flag is returned; it stays
		// true until SkipOpeningScene runs.
		return flowInstance.playOpeningScene;
	}

	public void SkipOpeningScene ()
	{
		flowInstance.playOpeningScene = false;
	}
}
