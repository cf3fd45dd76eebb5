using UnityEngine;

public class GameUtil : Singleton<GameUtil>
{
    // own team first, then the enemy (the skins are "red" for own units, "blue" for the enemy's)
    private static readonly string[] colorIds = { "red", "blue" };
    private static readonly Color[] hitColors = { new Color(1f, 0.3f, 0.3f, 0.5f), new Color(0.3f, 0.5f, 1f, 0.5f) };

    public Color GetTeamHitColor(int team, int myPlayer)
    {
        return hitColors[team == myPlayer ? 0 : 1];
    }

    public string GetColorId(int team)
    {
        return colorIds[team == Singleton<GameContext>.Instance.mc.myPlayer ? 0 : 1];
    }
}
