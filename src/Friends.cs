/// <summary>
/// A friend who plays, with the level read from their score.
/// </summary>
public class Friends
{
    public string id;
    public string name;
    public int level;

    public Friends(string id, string name, int level)
    {
        this.id = id;
        this.name = name;
        this.level = level;
    }
}
