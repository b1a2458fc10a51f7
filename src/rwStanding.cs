/*
 * One team's place in a win condition's standings. Place 0 is first; teams tied share a place.
 */
public class rwStanding
{
    public int Place { get; set; }
    public rwTeam Team { get; set; }

    public rwStanding(int place, rwTeam team)
    {
        Place = place;
        Team = team;
    }
}
