/// <summary>
/// A value reported to achievement trackers; each tracker casts it to the kind it reads.
/// </summary>
public interface IAchievementProgressValue
{
}
