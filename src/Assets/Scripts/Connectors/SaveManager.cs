using System;
using UnityEngine;

/// <summary>
/// Saves and loads the game session in one of three stores: braneVan when the player is signed in there, else the
/// hosting page (Raldera) when it signed the player in, else PlayerPrefs. Starts the RalderaConnector.
/// </summary>
public class SaveManager : MonoBehaviour
{
	#region Constants

	private const string SAVE_KEY = "savedGame";

	#endregion

	#region Singleton Logic

	// Singleton instance.
	public static SaveManager instance { get; private set; }

	#endregion

	#region Public properties

	// Whether the store in use holds a save (braneVan: as of the last CheckForSaves or save).
	public bool hasSave
	{
		get
		{
			if (WebManager.instance.isLoggedIn)
			{
				return !string.IsNullOrEmpty(WebManager.instance.saveData);
			}

			if (RalderaConnector.instance.isLoggedIn)
			{
				return RalderaConnector.instance.hasSave;
			}

			return !string.IsNullOrEmpty(PlayerPrefs.GetString(SAVE_KEY));
		}
	}

	#endregion

	#region Hooks

	private void Awake()
	{
		instance = this;
	}

	private void Start()
	{
		RalderaConnector.instance.Init(HandleRalderaInit_Success, HandleRalderaInit_Failure);
	}

	#endregion

	#region Public methods

	/// <summary>
	/// Stores the session.
	/// </summary>
	public void SaveGame(Action onSuccess, Action onFailure)
	{
		string data = Game.instance.session.Save();

		if (WebManager.instance.isLoggedIn)
		{
			WebManager.instance.SaveGame(data, onSuccess, onFailure);
		}
		else if (RalderaConnector.instance.isLoggedIn)
		{
			// The page keeps the save; fetching it back keeps hasSave true to the page.
			RalderaConnector.instance.Save(data, () => RalderaConnector.instance.GetSaves(onSuccess, onFailure), onFailure);
		}
		else
		{
			PlayerPrefs.SetString(SAVE_KEY, data);
			PlayerPrefs.Save();
			Call(onSuccess);
		}
	}

	/// <summary>
	/// Loads the stored session; fails when there is none.
	/// </summary>
	public void LoadGame(Action onSuccess, Action onFailure)
	{
		if (WebManager.instance.isLoggedIn)
		{
			WebManager.instance.CheckForSaves(() => LoadSession(WebManager.instance.saveData, onSuccess, onFailure), onFailure);
		}
		else if (RalderaConnector.instance.isLoggedIn)
		{
			RalderaConnector.instance.GetSaves(() => LoadSession(RalderaConnector.instance.hasSave ? RalderaConnector.instance.loadedSaveData : null, onSuccess, onFailure), onFailure);
		}
		else
		{
			LoadSession(PlayerPrefs.GetString(SAVE_KEY), onSuccess, onFailure);
		}
	}

	/// <summary>
	/// Begins a new game: a fresh session, and the store's save dropped.
	/// </summary>
	public void NewGame(Action onSuccess, Action onFailure)
	{
		Game.instance.session.Reset();

		if (WebManager.instance.isLoggedIn)
		{
			WebManager.instance.StartNewGame(onSuccess, onFailure);
		}
		else
		{
			ClearGame(onSuccess, onFailure);
		}
	}

	/// <summary>
	/// Drops the store's save, keeping the session as it is (the end of a game).
	/// </summary>
	public void ClearGame(Action onSuccess, Action onFailure)
	{
		if (WebManager.instance.isLoggedIn)
		{
			WebManager.instance.ClearSave(onSuccess, onFailure);
		}
		else if (RalderaConnector.instance.isLoggedIn)
		{
			RalderaConnector.instance.NewGame(() => RalderaConnector.instance.GetSaves(onSuccess, onFailure), onFailure);
		}
		else
		{
			PlayerPrefs.DeleteKey(SAVE_KEY);
			PlayerPrefs.Save();
			Call(onSuccess);
		}
	}

	#endregion

	#region Handlers

	private void HandleRalderaInit_Success()
	{
		if (!RalderaConnector.instance.isEnabled)
		{
			return;
		}

		RalderaConnector.instance.Login(HandleRalderaLogin_Success, HandleRalderaLogin_Failure);
	}

	private void HandleRalderaInit_Failure()
	{
		Debug.LogWarning("[SaveManager] The page did not answer; saving in PlayerPrefs.");
	}

	private void HandleRalderaLogin_Success()
	{
		RalderaConnector.instance.GetSaves(HandleRalderaGetSaves_Success, HandleRalderaGetSaves_Failure);
	}

	private void HandleRalderaLogin_Failure()
	{
		Debug.LogWarning("[SaveManager] The page did not sign the player in; saving in PlayerPrefs.");
	}

	private void HandleRalderaGetSaves_Success()
	{
		Debug.Log("[SaveManager] Saving on the page" + (RalderaConnector.instance.hasSave ? ", which holds a save." : "."));
	}

	private void HandleRalderaGetSaves_Failure()
	{
		Debug.LogWarning("[SaveManager] The page did not give its saves.");
	}

	#endregion

	#region Private methods

	private void LoadSession(string data, Action onSuccess, Action onFailure)
	{
		if (string.IsNullOrEmpty(data))
		{
			Debug.LogWarning("[SaveManager] No save to load!");
			Call(onFailure);
			return;
		}

		Game.instance.session.Load(data);
		Call(onSuccess);
	}

	private static void Call(Action action)
	{
		if (action != null)
		{
			action();
		}
	}

	#endregion
}
