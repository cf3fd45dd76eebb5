/// <summary>
/// The squad (godfather and goons) part of the back end.
/// </summary>
public class GodfatherNetwork
{
    private Network network;

    public GodfatherNetwork(Network network)
    {
        this.network = network;
    }

    /// <summary>
    /// gfId null: the player's own squad chat; otherwise the chat of the godfather with that id.
    /// </summary>
    public void SendChatMessage(string text, string gfId)
    {
        string userid = network.GetCredentials().userid;
        network.Server.PostChatMessage(userid, gfId ?? userid, text);
    }

    public void SendCards(string cardId, int amount, string toUserId)
    {
        network.Server.SendCards(network.GetCredentials().userid, cardId, amount, toUserId);
    }

    public void KickGoon(string goonId)
    {
        network.Server.KickGoon(network.GetCredentials().userid, goonId);
    }
}
