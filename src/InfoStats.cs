// The player's statistics counters.
public class InfoStats
{
    public int num3SlotSpins;
}
