/// <summary>
/// Tracks one tier's goal: takes reported values and says when the goal is reached.
/// </summary>
public interface IAchievementProgress
{
    void RecordProgress(IAchievementProgressValue value);

    bool IsCompleted();

    float GetProgress();

    string GetProgressText();

    JSONObject Serialize();

    void Deserialize(JSONObject json);
}
