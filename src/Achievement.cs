namespace Game.Progress
{
    /// <summary>
    /// One achievement: its id on the social platform and the number of steps that complete it
    /// (1 for a one-off feat). AchievementHelper holds the game's achievements.
    /// </summary>
    public class Achievement
    {
        public Achievement(string id, int steps)
        {
            Id = id;
            Steps = steps;
        }

        public string Id { get; private set; }
        public int Steps { get; private set; }
    }
}
