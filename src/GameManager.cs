/*
 * The last-awakened instance loads the vehicle or costume selection scene by name. Restart stores
 * the quick-restart flag, reapplies the theme preference and reloads the active scene. Muting
 * pauses the audio listener for the whole app. DelayInterstitialAd sets nextInterstitialTime 180
 * seconds past the current unscaled time.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class GameManager : MonoBehaviour
{
	public static GameManager instance;
	public static float nextInterstitialTime;
	const float INTERSTITIAL_DELAY = 180f;

	public Vehicle playerVehicle;
	public bool inIntro;

	void Awake()
	{
		instance = this;
	}

	public void LoadVehicleSelectionScene(bool fromGameOver, bool trialComplete)
	{
		SceneManager.LoadScene("VehicleSelection");
	}

	public void LoadCostumeSelectionScene(bool fromGameOver)
	{
		SceneManager.LoadScene("CostumeSelection");
	}

	public void StartGameIntro()
	{
		inIntro = true;
	}

	public void Restart(bool themeChanged, bool showMenu, bool quickRestart)
	{
		StartScreen.quickRestart = quickRestart;
		ThemeInfo.ApplyThemePreference();
		SceneManager.LoadScene(SceneManager.GetActiveScene().name);
	}

	public static void MuteGame()
	{
		AudioListener.pause = true;
	}

	public static void UnmuteGame()
	{
		AudioListener.pause = false;
	}

	public static void DelayInterstitialAd()
	{
		nextInterstitialTime = Time.unscaledTime + INTERSTITIAL_DELAY;
	}
}
