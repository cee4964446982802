/*
 * Keeps the sound names as compile-time string constants in the nested Map class, so callers pass
 * one shared key to the sound player.
 */
namespace ColorTwist
{
    /// <summary>
    /// Names of the sounds the game plays through TabTale.SoundManager.
    /// </summary>
    public static class SoundMappingExtended
    {
        /// <summary>
        /// Const strings are copied into the code that uses them when it is compiled, so changing a
        /// value here needs those callers rebuilt.
        /// </summary>
        public static class Map
        {
            public const string Music = "music";
            public const string SoundEffectColorCubeTurn = "color_cube_turn";
            public const string SoundEffectColorChange = "color_change";
            public const string SoundEffectBallKill = "ball_kill";
            public const string HighScoreBoom = "high_score_boom";
            public const string GemCollect = "gem_collect";
            public const string GemMoneyDouble = "gem_money_double";
        }
    }
}
