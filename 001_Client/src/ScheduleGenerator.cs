/*
 * Builds a league season from a round-robin regular schedule followed by empty playoff slots.
 * GenerateGames rotates teams with the circle method, producing numTeams/2 games per round for
 * numDays rounds. It then appends a bracket template sized to the largest power of two not above
 * the team count. The playoff games carry only round ids and get their teams later from
 * SeasonSimulator.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using LeagueDb;

public class ScheduleGenerator
{
    // given a list of teams and the number of days in the season, create a schedule of games
    public static List<LeagueGame> GenerateGames(List<string> ListTeam, int numDays)
    {
        if ((ListTeam.Count % 2) != 0)
        {
            throw new ArgumentException("Need even number of teams");
        }

        int numTeams = ListTeam.Count;
        int numMatches = numTeams / 2;  // assuming 2 teams per "net"
        List<string> roundRobinTeams = new List<string>();
        roundRobinTeams.AddRange(ListTeam);
        // The first team stays fixed while the others rotate around it; an empty list passes the
        // even check but throws here.
        roundRobinTeams.RemoveAt(0);

        int roundRobinSize = roundRobinTeams.Count;

        var schedule = new List<LeagueGame>();

        for(int round = 0; round < numDays; round++)
        {
            var daySchedule = new List<LeagueGame>();

            int roundMod = round % roundRobinSize;

            // Example with teams A, B, C, D: round 0 gives A home to B and C home to D, and round
            // 1 gives C home to A and D home to B. The fixed team alternates home and away.
            daySchedule.Add(new LeagueGame
            {
                AwayTeamName = ((round % 2) == 0) ? roundRobinTeams[roundMod] : ListTeam[0],
                HomeTeamName = ((round % 2) == 0) ? ListTeam[0] : roundRobinTeams[roundMod],
                RoundId = round 
            });


            for (int j = 1; j < numMatches; j++)
            {
                // iChair and iGoal are mirror positions around the round's offset, so each
                // rotating team appears once per round; rounds past roundRobinSize repeat the
                // cycle.
                int iChair = (round + j) % roundRobinSize;
                int iGoal = (round + roundRobinSize - j) % roundRobinSize;
                daySchedule.Add(new LeagueGame{ HomeTeamName = roundRobinTeams[iChair], AwayTeamName = roundRobinTeams[iGoal], RoundId = round});
            }

            daySchedule.Shuffle();
            schedule.AddRange(daySchedule);
        }

        schedule.AddRange(GeneratePlayoffTemplate(previousPowerOfTwo(numTeams), numDays));
        return schedule;
    }

    public static List<LeagueGame> GeneratePlayoffTemplate(int numTeams, int startingRound)
    {
        if (!IsPowerOfTwo(numTeams)) {
            throw new ArgumentException("numTeams must be a power of 2");
        }

        int playoffRounds = (int) Math.Log(numTeams, 2);
        int numGamesInRound = numTeams / 2;
        int curRound = startingRound;

        List<LeagueGame> template = new List<LeagueGame>();

        for (int i = 0; i < playoffRounds; i++)
        {
            for (int j = 0; j < numGamesInRound; j++)
            {
                template.Add(new LeagueGame{RoundId = curRound});
            }
            numGamesInRound /= 2;
            curRound++;
        }

        return template;

    }

    static bool IsPowerOfTwo(int x)
    {
        return (x != 0) && ((x & (x - 1)) == 0);
    }

    /// <summary>
    /// Copies the highest set bit into every lower bit, then keeps only that bit: 6 (110) becomes
    /// 111, and 7 - 3 gives 4.
    /// </summary>
    public static int previousPowerOfTwo(int x)
    {
        x = x | (x >> 1);
        x = x | (x >> 2);
        x = x | (x >> 4);
        x = x | (x >> 8);
        x = x | (x >> 16);
        return x - (x >> 1);
    }
}

public static class IListExtensions
{
    /// <summary>
    /// Shuffles the element order of the specified list.
    /// </summary>
    public static void Shuffle<T>(this IList<T> ts) {
        var count = ts.Count;
        var last = count - 1;
        for (var i = 0; i < last; ++i) {
            var r = rand.Next(i, count);
            var tmp = ts[i];
            ts[i] = ts[r];
            ts[r] = tmp;
        }
    }
    static System.Random rand = new System.Random();
}
