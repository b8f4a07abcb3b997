/*
 * Picks skaters from a team for a controller, nearest to a given position first. The roster is
 * copied in the constructor. It is re-sorted by distance only when more than half a second has
 * passed since the previous request; faster repeated requests step on to the next skater in the
 * last sorted order. It also attaches and detaches a puck-received handler on every roster member.
 */
using Game.Physics;
using HockeyModules.DataModel;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Game
{
    class PlayerSelection
    {
        private List<HockeyPlayerPhysics> m_SelectablePlayers;
        private DateTime m_LastSelectAttempt = DateTime.MinValue;
        private TimeSpan m_SortTime = TimeSpan.FromSeconds(0.5);
        private int m_SelectIndex = 0;

        public PlayerSelection(List<HockeyPlayerPhysics> selectablePlayers)
        {
            m_SelectablePlayers = new List<HockeyPlayerPhysics>(selectablePlayers);
        }

        public HockeyPlayerPhysics GetClosestSelectable(Vector position, HockeyPlayerPhysics currentSelection, HashSet<int> selectedPlayers)
        {
            // Requires a non-empty roster, because the modulo by Count throws on zero. After a
            // re-sort the index restarts at 0, the nearest skater.
            m_SelectIndex = ++m_SelectIndex % m_SelectablePlayers.Count;
            if (DateTime.UtcNow > m_LastSelectAttempt + m_SortTime)
            {
                m_SelectablePlayers = m_SelectablePlayers.OrderBy(x => Vector.Distance(position, x.Position)).ToList();
                m_SelectIndex = 0;
            }
            m_LastSelectAttempt = DateTime.UtcNow;

            var next = m_SelectablePlayers[m_SelectIndex];
            // Skips claimed skaters and the current one for at most Count steps. If only the
            // current skater is unclaimed, it is returned again.
            for(int i = 0; i < m_SelectablePlayers.Count && (selectedPlayers.Contains(next.Number) || (currentSelection != null && currentSelection.Number == next.Number)); ++i)
            {
                m_SelectIndex = ++m_SelectIndex % m_SelectablePlayers.Count;
                next = m_SelectablePlayers[m_SelectIndex];
            }
            // Every skater tried was claimed, so no one is free.
            if (selectedPlayers.Contains(next.Number))
            {
                Debug.Log("no free players");
                return null;
            }
            return m_SelectablePlayers[m_SelectIndex];
        }

        public bool IsSelectable(HockeyPlayerPhysics player)
        {
            return m_SelectablePlayers.Contains(player);
        }

        public void AddReceivedEvent(OnPuckReceivedHandler onReceived)
        {
            m_SelectablePlayers.ForEach(x => x.OnPuckReceived += onReceived);
        }

        public void RemoveReceivedEvent(OnPuckReceivedHandler onReceived)
        {
            m_SelectablePlayers.ForEach(x => x.OnPuckReceived -= onReceived);
        }
    }
}
