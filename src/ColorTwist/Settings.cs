namespace ColorTwist
{
    /// <summary>
    /// Tags the scene objects carry.
    /// </summary>
    public static class Settings
    {
        public const string PlayerTag = "Player";
        public const string PlatformTag = "Platform";
        public const string TurnPointTag = "TurnPoint";
        public const string GemTag = "Gem";
    }

    public enum PlaneType
    {
        X,
        Y,
        Z
    }

    /// <summary>
    /// Blank must stay first: its value 0 means "no colour".
    /// </summary>
    public enum BaseColor
    {
        Blank,
        Red,
        Green,
        Blue,
        Yellow
    }
}
