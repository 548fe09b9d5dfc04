/// <summary>
/// Holds string constants for five achievement identifiers, with the same names and values as in
/// GPGSIds but without the leaderboard entry.
/// </summary>
public static class RenrerixResources
{
    public const string achievement_test_4 = "ACHIEVEMENT_TEST_4_ID";
    public const string achievement_test_5 = "ACHIEVEMENT_TEST_5_ID";
    public const string achievement_test_1 = "ACHIEVEMENT_TEST_1_ID";
    public const string achievement_test_2 = "ACHIEVEMENT_TEST_2_ID";
    public const string achievement_test_3 = "ACHIEVEMENT_TEST_3_ID";
}
