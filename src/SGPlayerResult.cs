/// <summary>
/// A player's result in a team match, sent to the game server as one byte per player in the
/// REWARD_MATCH message (MainGameObserver.RewardEndMatch).
/// </summary>
public enum SGPlayerResult : byte
{
    Win = 0,
    Draw = 1,
    Lose = 2
}
