using System;

// The first-time tutorial; the completed parts are kept with the player.
public class FtueFlow : Singleton<FtueFlow>
{
    public enum FtuePart { Battle1, Battle2, Battle3, Godfather }

    public bool IsCompleted(FtuePart part)
    {
        return Singleton<GameContext>.Instance.Player.ftue.Contains(part);
    }

    public bool IsFtueFinished()
    {
        foreach (FtuePart part in Enum.GetValues(typeof(FtuePart)))
        {
            if (!IsCompleted(part))
            {
                return false;
            }
        }
        return true;
    }
}
