using UnityEngine;

public static class Utils
{
    /// <summary>
    /// A team's rank and record, e.g. "#1 (3-2)".
    /// </summary>
    public static string GetRecordString(int rank, int wins, int losses)
    {
        return string.Format("#{0} ({1}-{2})", rank, wins, losses);
    }

    /// <summary>
    /// Light enough for black text (perceived brightness over a half).
    /// </summary>
    public static bool IsLightColor(Color color)
    {
        return 0.299f * color.r + 0.587f * color.g + 0.114f * color.b > 0.5f;
    }
}
