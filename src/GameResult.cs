/// <summary>
/// None and none share 0; win, loss and draw are 1, 2 and 3.
/// </summary>
public enum GameResult
{
    None = 0,
    none = 0,
    win,
    loss,
    draw
}
