// Localized text. No language files ship: the given text is the English one.
public static class StringExtension
{
    public static string T(this string text, string key, params object[] args)
    {
        return args.Length > 0 ? string.Format(text, args) : text;
    }
}
