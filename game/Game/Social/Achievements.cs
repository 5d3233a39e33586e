/*
 * Tracks local progress toward platform achievements and saves the earned counts in the player's
 * "achievements" table. Initialize must run first: it loads saved counts and builds the lookup
 * map, and every static entry point does nothing while that map is null. Increment and Set feed
 * IncrementAchievement, which applies optional once-per-day streak rules, clamps the count, saves
 * it and logs the progress. Update adds unscaled real play time each minute and drives the
 * "play_2_days" achievement from the whole hours played.
 */
using UnityEngine;
using System.Collections;
using Prefs=Game.Prefs;
using System.Collections.Generic;

namespace Game.Social
{
	public class Achievements : Singleton<Achievements>
	{	
		/// <summary>
		/// One configured achievement: the count needed to complete it, an optional daily quota,
		/// and the player's progress kept at runtime only.
		/// </summary>
		[System.Serializable]
		public class Achievement
		{
			public string id;
			public string appleId;
			public string googleId;
			public int count;
			/// <summary>
			/// When above zero, progress counts days on which the quota was reached, not raw
			/// increments.
			/// </summary>
			public int perDayCount;
			
			[System.NonSerialized]
			public int earnedCount;
		}
		
		public string appleIdPrefix;
		public Achievement[] achievements;
		
		private Hashtable data;
		/// <summary>
		/// Holds only unfinished achievements, so completed ones can no longer be incremented or
		/// Set.
		/// </summary>
		private Dictionary<string, Achievement> achievementsMap;
		
		private float timer = 0f;
		private float playTime = 0f;
		
		/// <summary>
		/// Real time of the last play-time sample; zero means the next Update only records a new
		/// baseline.
		/// </summary>
		private double prevUpdateTime;
		
		#region Static Methods
		
		public static void ShowUI()
		{
		    if (Instance.achievementsMap != null)
		        UnityEngine.Social.Active.ShowAchievementsUI();
		}
		
		public static void Increment(string id, int incrementCount = 1)
		{
			if (incrementCount > 0 && Instance.achievementsMap != null)
				Instance.IncrementAchievement(id, incrementCount);
		}
		
		/// <summary>
		/// Turns an absolute target into an increment: with 3 earned, Set(id, 5) adds 2, while a
		/// target at or below the earned count gives an increment of zero or less, which Increment
		/// ignores.
		/// </summary>
		public static void Set(string id, int count = 1)
		{
			if (count > 0)
			{
				var achievmentProgress = Instance.GetAchievement(id);
				if (achievmentProgress != null)
					Increment(id, count - achievmentProgress.earnedCount);
			}
		}
		
		#endregion
		
		public Achievement GetAchievement(string id)
		{
			Achievement achievement;
			// Returns null for unknown ids and also for completed ones, since those are left out
			// of the map.
			return achievementsMap != null && achievementsMap.TryGetValue(id,out achievement) ? achievement : null;
		}
		
		public void Initialize()
		{
			data = State.player.Get("achievements", (Hashtable)null);
			if (data == null)
			{
				data = new Hashtable();
				State.player.Set("achievements", data);
			}
			achievementsMap = new Dictionary<string, Achievement>(data.Count);
			foreach(var achievment in achievements)
			{
				// Saved counts are keyed by the hash code of the id string, not by the id itself.
				object temp = data[achievment.id.GetHashCode()];
				achievment.earnedCount = temp != null && temp is int ? (int)temp : 0;
				// Only achievements still short of their count become reachable through the map.
				if (achievment.earnedCount < achievment.count)
					achievementsMap[achievment.id] = achievment;
			}
				
			playTime = data.Get("playtime", 0);
			prevUpdateTime = State.player.RealTime;
		}
		
		public static void ReportAllAchievements()
		{
			if (UnityEngine.Social.Active == null || !UnityEngine.Social.localUser.authenticated)
				return;
			
			foreach (Achievement achievement in Instance.achievements)
			{
				if (achievement.earnedCount > 0)
				    Instance.ReportProgress(achievement, achievement.earnedCount);
			}
		}
		
		void IncrementAchievement(string id, int incrementCount)
		{
			Achievement achievement;
			
			if (!achievementsMap.TryGetValue(id, out achievement))
				return;
			
			if (achievement.perDayCount > 0)
			{
				string eventName = "achievement_" + id;
				// On the first call of a new date the streak is reset to zero unless the day is
				// consecutive and the previous day's quota was reached, the daily counter is
				// cleared, and the call runs again to count this increment toward the new day.
				if (State.player.IsNewDate(eventName))
				{
					if (!State.player.IsNextDay(eventName) || Prefs.Get<int>(eventName + "_counter", 0) < achievement.perDayCount)
						Prefs.Set(eventName + "_days", 0);
					Prefs.Set(eventName + "_counter", 0);
					State.player.UpdateEventTime(eventName);
					
					IncrementAchievement(id, incrementCount);
					return;
				}
				
				int counter = Prefs.Get<int>(eventName + "_counter", 0);
				// The quota is already met for today, so further increments are ignored until the
				// date changes.
				if (counter >= achievement.perDayCount)
					return;
				
				counter += incrementCount;
				Prefs.Set(eventName + "_counter", counter);
				
				if (counter < achievement.perDayCount)
					return;
				
				int days = Prefs.Get<int>(eventName + "_days", 0) + 1;
				Prefs.Set(eventName + "_days", days);
				
				// Progress is set to the streak length: with 4 streak days and 3 earned, the
				// increment becomes 1.
				incrementCount = days - achievement.earnedCount;
				if (incrementCount <= 0)
					return;
			}
			
			achievement.earnedCount = Mathf.Clamp(achievement.earnedCount + incrementCount, 0, achievement.count);
			data[achievement.id.GetHashCode()] = achievement.earnedCount;
			State.player.MarkAsDirty();
			
			if (achievement.earnedCount >= achievement.count)
				achievementsMap.Remove(achievement.id);
			
			// The increment is logged, not the total; the total appears in the same log line.
			ReportProgress(achievement, incrementCount);
		}
		
		void ReportProgress(Achievement achievement, int incrementCount)
		{
			Debug.Log("Achievement: " + achievement.id + " +" + incrementCount + " (" + achievement.earnedCount + "/" + achievement.count + ")");		
			
			if (UnityEngine.Social.Active == null || !UnityEngine.Social.localUser.authenticated)
				return;
			
		}
		
		void Update()
		{
			// Play time is no longer tracked after 172800 seconds.
			if (playTime > 172800f)
				return;
			
			timer -= Time.unscaledDeltaTime;
			if (timer > 0f)
				return;
			
			timer = 60f;
			if (State.player == null || !State.player.Synchronized)
			{
				// Retry in 5 seconds instead of 60 while the player state is not synchronized.
				timer = 5f;
				return;
			}
			
			if (prevUpdateTime == 0d)
			{
				prevUpdateTime = State.player.RealTime;
				return;
			}
			
			playTime += (float)(State.player.RealTime - prevUpdateTime);
			prevUpdateTime = State.player.RealTime;
			
			data["playtime"] = playTime;
			State.player.MarkAsDirty();
			
			// Whole hours played: 7300 seconds gives 2.
			Set("play_2_days", Mathf.FloorToInt(playTime / 3600f));
		}
		
		void OnApplicationPause(bool paused)
		{
			// Clearing the baseline keeps time spent paused out of play time, and a zero timer
			// makes the next Update take a sample at once.
			prevUpdateTime = 0;
			timer = 0;
		}
	}
}
