using UnityEngine;

/// <summary>
/// Wins in a row. A CountProgressValue above zero is a win and adds to the current run, zero is a
/// loss and starts the run again. The best run counts toward the target.
/// </summary>
public class StreakProgress : IAchievementProgress
{
    private int streak;

    private int best;

    private int target;

    public StreakProgress(int streakTarget)
    {
        target = streakTarget;
    }

    public void RecordProgress(IAchievementProgressValue value)
    {
        int won = (value as CountProgressValue).value;
        streak = won > 0 ? streak + won : 0;
        best = Mathf.Max(best, streak);
    }

    public bool IsCompleted()
    {
        return best >= target;
    }

    public float GetProgress()
    {
        if (target == 0)
        {
            return 1f;
        }
        return Mathf.Min((float)best / target, 1f);
    }

    public string GetProgressText()
    {
        return string.Format("{0}/{1}", Mathf.Min(best, target), target);
    }

    public JSONObject Serialize()
    {
        JSONObject json = new JSONObject(JSONObject.Type.OBJECT);
        json.AddField("streak", streak);
        json.AddField("count", best);
        return json;
    }

    public void Deserialize(JSONObject json)
    {
        json.GetField(ref streak, "streak");
        json.GetField(ref best, "count");
    }
}
