/// <summary>
/// Set by the courtroom before it loads the Advocate scene; nothing reads it yet.
/// </summary>
public static class AdvocateStartScript
{
    public static bool ComingFromCourtroom;
}
