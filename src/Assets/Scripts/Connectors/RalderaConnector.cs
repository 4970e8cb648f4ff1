/*
 * Connects the game to the hosting browser page. Each public request calls a page function by name
 * through Application.ExternalCall and keeps its success and failure callbacks in fields. Each
 * private _Success or _Failure handler updates connector state, then calls NotifySuccess or
 * NotifyFailure, which releases the single pending-request flag and fires the stored callback.
 * Init must come first, because SendRequest fails while isEnabled is false and only Init_Success
 * sets it. Save, load and new-game calls also need isLoggedIn, which Login_Success sets.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Filament;

/**
 * Interface between the browser page and our game.
 */
public class RalderaConnector : MonoBehaviour
{
	public static RalderaConnector instance { get; private set; }
	public bool isInitialized { get; private set; }
	public bool isEnabled { get; private set; }
	public string loadedSaveData{ get; private set; }
    public bool isLoggedIn { get; private set; }
    /// <summary>
    /// False for null, for empty, or for exactly the marker JSON that NewGame sends as its payload.
    /// </summary>
    public bool hasSave { get { return loadedSaveData != null && loadedSaveData != string.Empty && loadedSaveData != "{ \"empty\":\"true\" }"; } }

	private bool _requestInProgress = false;

	Action _onSuccessCallback;
	Action _onFailureCallback;

	void Awake()
	{
		isInitialized = false;
        instance = this;
		loadedSaveData = null;
        isEnabled = false;
        isLoggedIn = false;
        _requestInProgress = false;
    }

	/// <summary>
	/// Fails at once and calls onFailure directly when the connector is disabled or another request
	/// is pending. Otherwise it stores the callbacks, takes the flag and returns true before any
	/// reply arrives.
	/// </summary>
	bool SendRequest(string method, string arg = "", Action onSuccess = null, Action onFailure = null){
		if(!isEnabled){
			Debug.LogError("[RalderaConnector] Not connected or enabled!");
			if (onFailure != null)
				onFailure();
			return false;
		}

		if(_requestInProgress){
			Debug.LogError("[RalderaConnector] Multiple simutaneous requests not supported!!");
			if (onFailure != null)
				onFailure();
			return false;
		}

		_requestInProgress = true;
		_onSuccessCallback = onSuccess;
		_onFailureCallback = onFailure;

		Application.ExternalCall(method, arg);
		return true;
	}

	void NotifySuccess()
    {
        _requestInProgress = false;

        // The callback is read and cleared, and the flag released, before it is invoked. This lets
        // a callback start the next request without that request's callbacks being wiped.
        Action callback = _onSuccessCallback;
        _onSuccessCallback = null;
        if (callback != null)
            callback();
    }

    void NotifyFailure()
    {
        _requestInProgress = false;

        Action callback = _onFailureCallback;
        _onFailureCallback = null;
        if (callback != null)
            callback();
    }



	// Initializes the connector. This should be the first function called
	public void Init(Action onSuccess = null, Action onFailure = null){
		// NOTE: Init doesn't use the lock as it is the function that's supposed to be called to start everything.
		
		_requestInProgress = true;
        _onSuccessCallback = onSuccess;
        _onFailureCallback = onFailure;

		Application.ExternalCall("raldera.init", string.Empty);
		// After 3 seconds the coroutine reports failure if Init_Success has not set isInitialized.
		// A late Init_Success still runs, but finds its callback already cleared.
		StartCoroutine(Init_Failure());
	}

	void Init_Success(string enabled){
		// bool.Parse accepts "true" or "false" in any case and throws on anything else. If it
		// throws, isInitialized stays false and the timeout reports failure.
		isEnabled = bool.Parse(enabled);
		isInitialized = true;

		Debug.Log("[RalderaConnector] enabled: " + enabled);
        NotifySuccess();
	}

	IEnumerator Init_Failure(){
		yield return new WaitForSeconds(3.0f); // Wait for timeout
		if(!isInitialized){
			Debug.LogError("[RalderaConnector] Initialization timed out!");
			NotifyFailure();
		}
	}

    public void Login(Action onSuccess = null, Action onFailure = null)
    {
		SendRequest("raldera.login", string.Empty, onSuccess, onFailure);
    }

	void Login_Success()
    {
        isLoggedIn = true;
		Debug.Log("[RalderaConnector] Login success!");
        NotifySuccess();
    }

	void Login_Failure()
    {
        isLoggedIn = false;
		Debug.Log("[RalderaConnector] Login failure!");
        NotifyFailure();
    }

	public void Logout(){
		isLoggedIn = false;
	}

	public void GetSaves(Action onSuccess = null, Action onFailure = null)
	{
		// The login check runs before SendRequest, so the failure callback fires at once without
		// touching the request flag.
		if (!isLoggedIn)
		{
			Debug.LogError("Must be logged in!");
			if (onFailure != null)
				onFailure();
			return;
		}

       SendRequest("raldera.getSaves", string.Empty, onSuccess, onFailure);
	}

	void GetSaves_Success(string data)
	{
		// The raw string is stored as it is, and hasSave decides whether it counts as a save.
		loadedSaveData = data;
        NotifySuccess();
	}

	void GetSaves_Failure()
	{
		loadedSaveData = null;
        NotifyFailure();
	}

	public void Save(string data, Action onSuccess = null, Action onFailure = null)
	{
		if (!isLoggedIn)
		{
			Debug.LogError("Must be logged in!");
			if (onFailure != null)
				onFailure();
			return;
		}

        SendRequest("raldera.save", data, onSuccess, onFailure);
	}

	void Save_Success()
	{
		NotifySuccess();
	}

	void Save_Failure()
	{
		NotifyFailure();
	}

	public void NewGame(Action onSuccess = null, Action onFailure = null){
		if(!isLoggedIn){
			Debug.LogError("Must be logged in!");
			if (onFailure != null)
				onFailure();
			return;
		}
			
        SendRequest("raldera.newGame", "{ \"empty\":\"true\" }", onSuccess, onFailure);
	}

	void NewGame_Success(){
		NotifySuccess();
	}

	void NewGame_Failure(){
		NotifyFailure();
	}
}
