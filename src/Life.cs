/// <summary>
/// A lives request sent to the player: who sent it, whether it asks for or sends a life, and its id.
/// </summary>
public class Life
{
    public string userid;
    public string name;
    public string action_type;
    public string id;

    public Life(string userid, string name, string action_type, string id)
    {
        this.userid = userid;
        this.name = name;
        this.action_type = action_type;
        this.id = id;
    }
}
