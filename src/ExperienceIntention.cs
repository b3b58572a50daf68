/// <summary>
/// Holds the chosen session settings in static fields shared by every caller, and builds an
/// experience name from the lowercase type, an underscore and the minutes, so Focus with Thirty
/// gives "focus_30". An enum value outside the listed cases maps to an empty part, so the name can
/// come out as "_30" or "focus_".
/// </summary>
public class ExperienceIntention
{
    public enum Type
    {
        Relax,
        Focus,
        Sleep
    }
    public enum Length
    {
        Fifteen,
        Thirty,
        Sixty
    }
    public static string IntendedSessionName;
    public static bool VRMode;
    public static Type ExperienceType;
    public static Length ExperienceLength;
    public static string TargetSceneName;
    public static string GetExperienceName()
    {
        return GetTypeString(ExperienceType) + "_" + GetLengthString(ExperienceLength);
    }
    private static string GetTypeString(Type type)
    {
        switch (type)
        {
            case Type.Relax:
                return "relax";
            case Type.Focus:
                return "focus";
            case Type.Sleep:
                return "sleep";
            default:
                return string.Empty;
        }
    }
    private static string GetLengthString(Length length)
    {
        switch (length)
        {
            case Length.Fifteen:
                return "15";
            case Length.Thirty:
                return "30";
            case Length.Sixty:
                return "60";
            default:
                return string.Empty;
        }
    }
}
