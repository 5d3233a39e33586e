/*
 * Counter for prestige that shows a progress bar toward the next rank, a rank label with amount
 * progress, and the village name. OnUpdate refreshes the name and, except for the enable-time
 * call, the bar and the label. NewRankReached animates the label to a new rank and may spawn
 * salute particles.
 */
using Game;
using I2.Loc;
using Quests;
using UnityEngine;
using UnityEngine.UI;


namespace Map
{
	public class PrestigeCounter : Counter
	{
		public Image m_ProgressBar;
		public Text m_Rank;
		public Text m_VillageName;
		public Image m_VillageNameBackgroundLeft;
		public Image m_VillageNameBackgroundRight;
		public QuestParticle[] m_SalutesPrefabs;
		
		public float startWidth = 1077.0f;
		public float endWidth = 1532.0f;
		
		public int ShownRank { get; private set; }

		void Start()
		{
			m_Rank.text = "lv." + Game.State.current.PrestigeRank;
		}

		protected override void OnUpdate(int prestige, bool onEnabled = false)
		{
			if (Singleton<Main>.Instance.map.m_HUD != null)
				UpdateName();

			if (!onEnabled)
			{
				var ranksManager = GameQuestsSingleton.Instance.PrestigeRanksManager;
				
				float fullRankProgress = ranksManager.GetRankProgress(prestige);

				// GetRankProgress packs the rank in the integer part and the progress in the
				// fraction: 3.25 gives rank 3 and a bar filled to 0.25.
				int rank = Mathf.FloorToInt(fullRankProgress);
				float rankProgress = fullRankProgress - rank;

				m_ProgressBar.fillAmount = rankProgress;

				m_Rank.text = "lv." + Game.State.current.PrestigeRank + GetRankAmountProgress(prestige);
			}
		}

		string GetRankAmountProgress(int prestige)
		{
			var amountProgress = GameQuestsSingleton.Instance.PrestigeRanksManager.GetRankAmountProgress(prestige);

			// A -1 from the ranks manager is shown as an infinity sign, giving for example "
			// (5/∞)".
			string buildingsProgress = amountProgress.x == -1 ? "∞" : amountProgress.x.ToString();
			string prestigeProgress = amountProgress.y == -1 ? "∞" : amountProgress.y.ToString();

			return string.Format(" ({0}/{1})", buildingsProgress, prestigeProgress);
		}
		
		protected override int GetValue()
		{	
			// Prestige is cast to int, dropping any fraction.
			return (int)Game.State.current.Prestige;
		}

		public void NewRankReached(int rank)
		{
			Tween.Scale(m_Rank, m_scaleTime).From(Vector3.one).To(m_scale, m_scale).Start();
			// The new rank text is set only after the scale-up has had time to finish.
			Tween.Delay(m_scaleTime + 0.15f, delegate
			{
				ShownRank = rank;
				m_Rank.text = ShownRank.ToString();
				Tween.Scale(m_Rank, m_scaleTime).To(Vector3.one).Start();
			}).Start();

			//if new highest rank then play salute:
			if (ShownRank > Game.State.current.HighestPrestigeRank)
				PlaySalute();
		}
		
		void PlaySalute()
		{
			float rotation = 1;
			for (int i = 0; i < m_SalutesPrefabs.Length; i ++)
			{
				var pos = new Vector3(-10, 0, 0);
				var firework = NGUIUtils.Instantiate(transform, m_SalutesPrefabs[i], pos);
				
				// Rotation grows by 0.6 on even indices and 0.3 on odd ones, giving 1.6, 1.9 and
				// 2.5 for three prefabs.
				rotation += i % 2 == 0 ? 0.6f : 0.3f;
				firework.Play(rotation, pos);
			}
		}

		public void UpdateName()
		{
			if (string.IsNullOrEmpty(Game.State.player.Name))
				m_VillageName.text = LocalizationManager.GetTermTranslation("element_rush");
			else
				m_VillageName.text = Game.State.current.Name;
		}
		
		public void OuterUpdate(int prestige)
	    {
		    OnUpdate(prestige);
	    }

    }
}
