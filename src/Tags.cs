/// <summary>
/// Tag names as constants, so each tag string is typed in one place.
/// </summary>
public class Tags
{
	public const string GameManager = "GameManager";
	public const string Player = "Player";
	public const string DogTube = "DogTube";
	public const string Terrain = "Terrain";
	public const string Donut = "Donut";
	public const string IceCream = "IceCream";
	public const string Announcer = "Announcer";
	public const string PauseMenu = "PauseMenu";

}
