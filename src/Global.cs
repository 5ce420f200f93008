using UnityEngine;

// Lives for the whole run; a copy from a reloaded scene removes itself.
public class Global : MonoBehaviour
{
	public static Global instance;

	void Awake()
	{
		if (instance != null)
		{
			Destroy(gameObject);
			return;
		}
		instance = this;
		DontDestroyOnLoad(gameObject);
		GameData.Load();
		PurchasePacks.LoadAllFromCache();
		DraranorCompassWrapper.Setup();
	}

	void Update()
	{
		Seasons.Update();
	}
}
