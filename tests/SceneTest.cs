using UnityEngine;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test starts from empty saved data, the host's defaults and a fresh load of the start scene.
public abstract class SceneTest
{
	protected SceneTest()
	{
		PlayerPrefs.DeleteAll();
		DraranorMessages.notifications.Clear();
		AdMediation.videoAvailable = true;
		AdMediation.rewardAmount = 1;
		InterstitialAd.showing = false;
		Translation.bEnglish = true;
		Host.joysticks = new string[0];
		GameData.Load();
		StartScene.Load();
		Host.Frames(30);
		Host.log.Clear();
	}

	protected static Transform Find(string path) { return GameObject.Find("Canvas").transform.Find(path); }

	protected static bool Click(string path) { return Host.Click(Find(path).GetComponent<Button>()); }

	protected static StartScreen Screen() { return Find("Start").GetComponent<StartScreen>(); }
}
