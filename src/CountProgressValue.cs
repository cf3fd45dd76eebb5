/// <summary>
/// Carries an amount that CountProgress adds or MaxProgress compares.
/// </summary>
public class CountProgressValue : IAchievementProgressValue
{
	public int value;

	public CountProgressValue(int value)
	{
		this.value = value;
	}
}
