/// <summary>
/// Holds string constants for five achievement identifiers and one leaderboard identifier, exposed
/// through this static class.
/// </summary>
public static class GPGSIds
{
    public const string achievement_test_4 = "ACHIEVEMENT_TEST_4_ID";
    public const string achievement_test_5 = "ACHIEVEMENT_TEST_5_ID";
    public const string leaderboard_renrerix_highscores = "LEADERBOARD_HIGHSCORES_ID";
    public const string achievement_test_1 = "ACHIEVEMENT_TEST_1_ID";
    public const string achievement_test_2 = "ACHIEVEMENT_TEST_2_ID";
    public const string achievement_test_3 = "ACHIEVEMENT_TEST_3_ID";
}
