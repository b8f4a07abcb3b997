/*
 * Drives the arena scoreboard: clock, scores, period label, goal banner and faceoff count.
 * SetTimeLeft redraws the clock and also feeds the countdown coroutine, which reads m_TimeLeft
 * while it waits. The beeps therefore move forward only as callers keep pushing new times.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class JumbotronView : MonoBehaviour
{
    public Text Clock;
    public Text HomeScore;
    public Text AwayScore;
    public Text Period;
    public Text FaceoffText;
    public AudioSource Beep;
    public AudioSource FaceoffTick;
    public GameObject GoalRoot;
    public Text GoalScorer;
    public Text Assists;
    public GameObject FaceoffRoot;

    /// <summary>
    /// Stops a second countdown coroutine from starting. The coroutine clears this flag when it
    /// finishes or breaks.
    /// </summary>
    private bool m_CountdownSequenceStarted = false;
    public int CountdownSequenceStart = 5;
    private TimeSpan m_TimeLeft = TimeSpan.Zero;

    public void SetTimeLeft(TimeSpan t)
    {
        m_TimeLeft = t;
        Clock.text = string.Format("{0:D2}:{1:D2}", t.Minutes, t.Seconds);
        Clock.color = t.TotalSeconds > CountdownSequenceStart ? Color.white : Color.red;

        // Starts once when the clock enters the last CountdownSequenceStart seconds but has not
        // reached zero: with the default 5, a time of 4.5 starts it.
        if (t.TotalSeconds <= CountdownSequenceStart && t.TotalSeconds > 0 && !m_CountdownSequenceStarted)
        {
            m_CountdownSequenceStarted = true;
            StartCoroutine(DoCountdownSequence());
        }
    }

    public void SetPeriod(int p)
    {
        Period.text = AddOrdinal(p);
    }

    public void SetHomeScore(int score)
    {
        HomeScore.text = score.ToString();
    }

    public void SetAwayScore(int score)
    {
        AwayScore.text = score.ToString();
    }

    public void ShowGoal(string scorer, string assists)
    {
        if (!string.IsNullOrEmpty(scorer))
        {
            GoalScorer.text = scorer;
        }
        else
        {
            // With no scorer the assists string takes the scorer slot and the assists slot is empty.
            GoalScorer.text = assists;
            Assists.text = string.Empty;
            GoalRoot.SetActive(true);
            return;
        }
        Assists.text = assists;
        GoalRoot.SetActive(true);
    }

    public void HideGoal()
    {
        GoalRoot.SetActive(false);
    }

    public void FaceoffSequence()
    {
        StartCoroutine(DoFaceoffSequence());
    }

    public static string AddOrdinal(int num)
    {
        if (num == 0)
            return "Warmup";
        // Periods above 3 are overtimes counted from one: 4 gives "1OT" and 5 gives "2OT".
        switch (num)
        {
            case 1:
                return num + "st";
            case 2:
                return num + "nd";
            case 3:
                return num + "rd";
            default:
                return (num-3) + "OT";
        }
    }

    private IEnumerator DoCountdownSequence()
    {
        // With the default 5 this beeps at most six times, at 5 down to 0 seconds. A time already
        // past a step meets that step's wait at once, so 4.5 beeps immediately for i = 5.
        for (int i = CountdownSequenceStart; i >= 0; i--)
        {
            yield return new WaitUntil(() => m_TimeLeft.TotalSeconds <= i || m_TimeLeft.TotalSeconds > CountdownSequenceStart);

            // A clock pushed back above the countdown range ends the sequence early, without a
            // beep.
            if (m_TimeLeft.TotalSeconds > CountdownSequenceStart)
            {
                break;
            }
            Beep.Play();
        }

        m_CountdownSequenceStarted = false;
    }

    private IEnumerator DoFaceoffSequence()
    {
        // After a 1.5 second delay it shows 3, 2, 1 at half-second steps with a tick on each, so
        // the faceoff panel stays visible for 1.5 seconds.
        yield return new WaitForSeconds(1.5f);

        FaceoffRoot.SetActive(true);
        for (int i = 0; i < 3; i++)
        {
            FaceoffTick.Play();
            FaceoffText.text = (3 - i).ToString();
            yield return new WaitForSeconds(0.5f);
        }
        FaceoffRoot.SetActive(false);
    }
}
