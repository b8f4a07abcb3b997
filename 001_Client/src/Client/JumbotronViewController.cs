/*
 * Drives the arena scoreboard: each frame it copies time left, period and both scores from
 * ClientApi.Cache into the view, and it shows a goal popup when a goal event arrives. Update hides
 * the popup once five seconds of UTC time have passed since it opened, so the timer depends on
 * Update running.
 */
using System;
using HockeyModules.ClientApi;
using HockeyModules.ClientApi.CacheObjects;
using HockeyModules.DataModel;
using UnityEngine;

namespace Client
{
	public class JumbotronViewController : MonoBehaviour
	{
		private JumbotronView m_View;
		private DateTime m_GoalEventStart;
		private TimeSpan m_GoalEventLength = TimeSpan.FromSeconds(5);
		private bool m_GoalShow;
		// Use this for initialization
		void Awake ()
		{
			m_View = GetComponent<JumbotronView>();
			ClientApi.OnGoalScored += OnGoal;
			// Faceoff events go straight to the view; the same delegate is removed in OnDestroy.
			ClientApi.OnFaceoff += m_View.FaceoffSequence;
		}
		
		// Update is called once per frame
		void Update ()
		{
			// Skips updates until a connection has filled the cache and game state.
			if (ClientApi.Cache == null || ClientApi.Cache.GameState == null)
				return;
			m_View.SetTimeLeft(ClientApi.Cache.GameState.TimeLeft);
			m_View.SetPeriod(ClientApi.Cache.GameState.Period);
			m_View.SetAwayScore(ClientApi.Cache.AwayScore);
			m_View.SetHomeScore(ClientApi.Cache.HomeScore);
			if (m_GoalShow && (m_GoalEventStart + m_GoalEventLength) < DateTime.UtcNow)
			{
				m_GoalShow = false;
				m_View.HideGoal();
			}
		}

		private void OnGoal(GoalEvent g)
		{
			ShowGoalPopup(g);
		}

		private void OnDestroy()
		{
			ClientApi.OnGoalScored -= OnGoal;
			ClientApi.OnFaceoff -= m_View.FaceoffSequence;
		}

		private void ShowGoalPopup(GoalEvent g)
		{
			string scorer = string.Empty;
		    string assist = string.Empty;
		    // AI games credit hockey players through Scorer and the Assist fields, and other games
		    // credit connected players; two assists give e.g. "Assisted by: A, B".
		    if (ClientApi.Cache.AIEnabled)
		    {
		        if (g.Scorer != null)
		        {
		            scorer = " Scored by: " + g.Scorer.Name; 
		        }
		        if (g.Assist1 != null)
		        {
		            assist += g.Assist1.Name;
		        }
		        if (g.Assist2 != null)
		        {
		            assist += ", " + g.Assist2.Name;
		        }
		    }
		    else
		    {
		        if (g.PlayerScorer != null)
		        {
		            scorer = " Scored by: " + g.PlayerScorer.Name;
		        }
		        if (g.PlayerAssist1 != null)
		        {
		            assist += g.PlayerAssist1.Name;
		        }
		        if (g.PlayerAssist2 != null)
		        {
		            assist += ", " + g.PlayerAssist2.Name;
		        }
		    }
		    m_View.ShowGoal(scorer, string.IsNullOrEmpty(assist) ? string.Empty : "Assisted by: " + assist);
			m_GoalShow = true;
			m_GoalEventStart = DateTime.UtcNow;
		}
	}
}
