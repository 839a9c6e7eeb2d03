/// <summary>
/// A game's type, with VS_AI as its only value.
/// </summary>
public enum GameType
{
    VS_AI
}
