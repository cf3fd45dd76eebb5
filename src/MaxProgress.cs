/*
 * Keeps the highest value recorded instead of summing, so 5 then 3 leaves 5.
 */
using System;

public class MaxProgress : CountProgress
{
	public MaxProgress(int countTarget)
		: base(countTarget)
	{
	}

	public override void RecordProgress(IAchievementProgressValue value)
	{
		count = Math.Max((value as CountProgressValue).value, count);
	}
}
