/*
 * Registers an ad delay default with Firebase Remote Config, logs every known key and value, then
 * starts a fetch and activates the fetched values when it finishes. Awake sets the static
 * Instance, and AdDelay reads the active value on each access.
 */
using UnityEngine;
using Firebase;
using Firebase.RemoteConfig;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

public class RemoteConfig : MonoBehaviour
{
	private const string AD_DELAY_KEY = "int_ad_delay";
	private Dictionary<string, object> defaults = new Dictionary<string, object> ();

	public int AdDelay { 
		get {
			// Casting LongValue to int truncates any value outside the int range.
			return (int)FirebaseRemoteConfig.GetValue (AD_DELAY_KEY).LongValue;
		} 
	}

	public static  RemoteConfig Instance { get; private set; }

	void Awake ()
	{
		Instance = this;
	}

	void Start ()
	{
		// 25 is what AdDelay returns until fetched values are activated.
		defaults.Add (AD_DELAY_KEY, 25);
		Debug.Log ("FirebaseRemoteConfig.SetDefaults");
		FirebaseApp.CheckAndFixDependenciesAsync ().ContinueWith (task => {
			var dependencyStatus = task.Result;
			if (dependencyStatus == DependencyStatus.Available) {
			} else {
				Debug.LogError (String.Format (
					"Could not resolve all Firebase dependencies: {0}", dependencyStatus));
			}
		});
		FirebaseRemoteConfig.SetDefaults (defaults);

		foreach (string key in FirebaseRemoteConfig.Keys) {
			Debug.Log (String.Format ("Key: {0}, Value: {1}", key, FirebaseRemoteConfig.GetValue (key).StringValue));
		}

		// The two hour span is the cache expiration: cached values younger than that are reused
		// instead of fetching from the server.
		FirebaseRemoteConfig.FetchAsync (TimeSpan.FromHours (2)).ContinueWith (OnFetched);
	}

	private void OnFetched (Task task)
	{
		Debug.Log ("Firebase OnFetched: " + task.IsCompleted);
		if (task.IsCompleted) {
			FirebaseRemoteConfig.ActivateFetched ();
			foreach (string key in FirebaseRemoteConfig.Keys) {
				Debug.Log (String.Format ("Key: {0}, Value: {1}", key, FirebaseRemoteConfig.GetValue (key).StringValue));
			}
		}
	}

}
