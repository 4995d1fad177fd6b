/// <summary>
/// Adds a string extension that returns an empty string for null.
/// </summary>
public static class Extentions {

    public static string safe ( this string str ) {
        return str == null ? string.Empty : str;
    }
}
