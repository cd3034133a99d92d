/*
 * Schedules Android notifications through static calls to a Java class when the app pauses, and
 * removes them when it resumes. On pause it first cancels slots 1 to 5, then may add a
 * next-monster alert, hotel and monster-hunter alerts, and one-day and seven-day reminders. Every
 * add is skipped while the player's inform setting is off.
 */
using UnityEngine;

public class PushNotificationManager : MonoBehaviour {
	
	
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
	
	void OnApplicationPause(bool pauseStatus)
	{
		
		if (pauseStatus) {
			
			CancelNotifications ();
			
			// Only when a monster is pending; the delay comes from GetNextMonsterTime, and one of
			// two texts is picked at random.
			if (Player.Instance._playerData.NextMonsterData != null) {
				if (Random.value > 0.5f) {
					AddNotification ((int)Player.Instance.GetNextMonsterTime (), "Desertopia", TableManager.Instance._LocalizationTextTable [2052].textDic [Player.Instance._CurrentLanguage],1);
				} else {
					AddNotification ((int)Player.Instance.GetNextMonsterTime (), "Desertopia", TableManager.Instance._LocalizationTextTable [2053].textDic [Player.Instance._CurrentLanguage],1);
				}
			}
			
			EventData h = Player.Instance._EventManager.GetEventData (IslandEventType.Hotel);
			if(h != null){
				// Ticks left until the event's count reaches 57600, converted to seconds at 1.5
				// seconds per tick plus 10. For example, 56000 ticks gives 1600 × 1.5 + 10 = 2410
				// seconds.
				int time = 57600 - h._Ticks;
				if (time > 0) {
					AddNotification ((int)(time * 1.5f + 10f), "Desertopia", TableManager.Instance._LocalizationTextTable [2056].textDic [Player.Instance._CurrentLanguage],2);
				}
			}
			
			EventData m = Player.Instance._EventManager.GetEventData (IslandEventType.MonsterHunter);
			if(m != null){
				int time = 57600 - m._Ticks;
				if (time > 0) {
					AddNotification ((int)(time * 1.5f + 10f), "Desertopia", TableManager.Instance._LocalizationTextTable [2067].textDic [Player.Instance._CurrentLanguage],3);
				}
			}
			
			// The fixed reminders are added on every pause, and each one replaces the alert in its
			// slot.
			AddNotification (1 * 24 * 3600, "Desertopia", TableManager.Instance._LocalizationTextTable [2054].textDic [Player.Instance._CurrentLanguage],4);
			AddNotification (7 * 24 * 3600, "Desertopia", TableManager.Instance._LocalizationTextTable [2055].textDic [Player.Instance._CurrentLanguage],5);
			
		} else {
			CancelNotifications ();
		}
	}
	
	/// <summary>
	/// The tag identifies the notification slot. Tags 1 to 5 must match those cancelled in
	/// CancelNotifications.
	/// </summary>
	private void AddNotification(int sec, string title, string body, int tag)
	{
		// This check lets the pause handler call AddNotification freely, since it runs before any
		// Java call.
		if (!Player.Instance._playerData.isInformOn)
			return;

		using(AndroidJavaClass jc = new AndroidJavaClass("com.lanratra.MainActivity")){
			jc.CallStatic ("Add", sec, title, body, "bar_icon", tag);
		}
	}
	
	private void CancelNotifications()
	{
		// Cancels exactly the five tags AddNotification uses, whether or not they were scheduled.
		using(AndroidJavaClass jc = new AndroidJavaClass("com.lanratra.MainActivity")){
			jc.CallStatic ("Cancel", 1);
			jc.CallStatic ("Cancel", 2);
			jc.CallStatic ("Cancel", 3);
			jc.CallStatic ("Cancel", 4);
			jc.CallStatic ("Cancel", 5);
		}
	}
}
