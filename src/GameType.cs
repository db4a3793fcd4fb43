/// <summary>
/// Lists game modes; with no explicit values, None is 0 and SlamGame is 3.
/// </summary>
public enum GameType
{
	None,
	FaceGame,
	EmotionGame,
	SlamGame
}
