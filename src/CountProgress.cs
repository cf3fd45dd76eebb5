/*
 * Adds each recorded CountProgressValue to count and completes once count reaches target. Progress
 * is the ratio capped at 1, with a zero target counting as complete, and the text is capped at
 * target. Only count is saved, under the field "count".
 */
using UnityEngine;

public class CountProgress : IAchievementProgress
{
	protected int count;

	protected int target = 1;

	public CountProgress(int countTarget)
	{
		target = countTarget;
	}

	public virtual void RecordProgress(IAchievementProgressValue value)
	{
		count += (value as CountProgressValue).value;
	}

	public bool IsCompleted()
	{
		return count >= target;
	}

	public float GetProgress()
	{
		if (target == 0)
		{
			return 1f;
		}
		return Mathf.Min((float)count / target, 1f);
	}

	public string GetProgressText()
	{
		int shownCount = count;
		if (count > target)
		{
			shownCount = target;
		}
		return string.Format("{0}/{1}", shownCount, target);
	}

	public JSONObject Serialize()
	{
		JSONObject json = new JSONObject(JSONObject.Type.OBJECT);
		json.AddField("count", count);
		return json;
	}

	public void Deserialize(JSONObject json)
	{
		json.GetField(ref count, "count");
	}
}
