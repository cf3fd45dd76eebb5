/// <summary>
/// Holds the user id that GameContext.GetUserCode reads through the network.
/// </summary>
public class Credentials
{
    public string userid;

    public Credentials(string userid)
    {
        this.userid = userid;
    }
}
