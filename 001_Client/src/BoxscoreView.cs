/*
 * Fills an end-of-game box score with per-period goal counts, hit totals and a fixed pool of
 * player stat rows for each team. SetStatLines reuses the rows already placed rather than creating
 * any: it hides them all, then shows only as many as it has data for.
 */
using HockeyModules.DataModel;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class BoxscoreView : MonoBehaviour
{
    public Text[] HomePeriodTally;
    public Text[] AwayPeriodTally;

    public Text HomeHits;
    public Text AwayHits;

    public List<PlayerStatLineView> HomeStatLines = new List<PlayerStatLineView>();
    public List<PlayerStatLineView> AwayStatLines = new List<PlayerStatLineView>();

    public void SetPeriodTally(ETeam team, int period, int goals)
    {
        // period indexes straight into the tally array, so it must be below that team's array
        // length.
        Text panel = team == ETeam.Home ? HomePeriodTally[period] : AwayPeriodTally[period];
        panel.text = goals.ToString();
    }

    public void SetHits(int homeHits, int awayHits)
    {
        HomeHits.text = homeHits.ToString();
        AwayHits.text = awayHits.ToString();
    }

    public void SetStatLines(List<PlayerStatLineViewModel> statLineData)
    {
        int homeStatIndex = 0;
        int awayStatIndex = 0;
        // Hiding every row first clears rows left over from an earlier call that had more players.
        HomeStatLines.ForEach(x => x.gameObject.SetActive(false));
        AwayStatLines.ForEach(x => x.gameObject.SetActive(false));

        // Rows go to the highest point totals (goals plus assists): with 3 home rows and 5 home
        // players, only the top 3 are shown. LINQ ordering is stable, so tied players keep their
        // input order.
        var homeStatLines = statLineData.Where(stat => stat.Team == ETeam.Home)
                                        .OrderByDescending(stat => stat.Assists + stat.Goals)
                                        .Take(HomeStatLines.Count);

        var awayStatLines = statLineData.Where(stat => stat.Team == ETeam.Away)
                                        .OrderByDescending(stat => stat.Assists + stat.Goals)
                                        .Take(AwayStatLines.Count);

        foreach (var homeLine in homeStatLines)
        {
            HomeStatLines[homeStatIndex].SetViewData(homeLine);
            HomeStatLines[homeStatIndex].gameObject.SetActive(true);
            homeStatIndex++;
        }

        foreach (var awayLine in awayStatLines)
        {
            AwayStatLines[awayStatIndex].SetViewData(awayLine);
            AwayStatLines[awayStatIndex].gameObject.SetActive(true);
            awayStatIndex++;
        }
    }
}
