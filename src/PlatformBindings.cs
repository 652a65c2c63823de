/// <summary>
/// Platform binding classes whose bodies do nothing. Every bool query returns false, GetBUID
/// returns a fixed placeholder string and Cloud.ReadString returns an empty string. Every setter,
/// initializer, save, load, sync and notification method has an empty body. Results are therefore
/// the same on every call, and no state is kept between calls.
/// </summary>
public class AntiCrackBinding
{
    public AntiCrackBinding()
    {
    }

    public static bool IsCracked()
    {
	   return (false);
    }
}

public class AppiraterBinding
{
    public AppiraterBinding()
    {
    }
}

public class BUIDManagerBinding
{
    public BUIDManagerBinding()
    {
    }

    public static string GetBUID()
    {
	   // SetBUID stores nothing, so this placeholder comes back even after a call to it.
	   return ("[UNKNOWN]");
    }

    public static void SetBUID(string p_inBUID)
    {
    }
}

public class Cloud
{
    public Cloud()
    {
    }

    public static bool IsCloudAvailable()
    {
	   return (false);
    }

    public static void Initialize(string p_listenerName)
    {
    }

    public static void WriteString(string p_key, string p_value)
    {
    }

    public static string ReadString(string p_key)
    {
	   // WriteString keeps nothing, so reading a key that was just written still gives an empty
	   // string.
	   return (string.Empty);
    }

    public static void Synchronize()
    {
    }

    public static void Save()
    {
    }

    public static void Load()
    {
    }

    public static void ShowCloudError()
    {
    }
}

public class FreeBirdBinding
{
    public FreeBirdBinding()
    {
    }

    public static bool IsFreeBird()
    {
	   return (false);
    }
}

public class GKAchievementHandlerBinding
{
    public GKAchievementHandlerBinding()
    {
    }

    public static void NotifyAchievementTitle(
	   string p_title,
	   string p_message
    )
    {
    }

    public static void NotifyAchievementTitle(
	   string p_title,
	   string p_message,
	   bool noIcon
    )
    {
    }
}
