using UnityEngine;

// Localized text: the text that Data/texts holds for the key, else the given (English) text.
public static class StringExtension
{
    private static JSONObject texts;

    public static string T(this string text, string key, params object[] args)
    {
        if (texts == null)
            texts = new JSONObject(GSResources.Load<TextAsset>("Data/texts").text);
        if (texts.HasField(key))
            text = texts[key].str;
        return args.Length > 0 ? string.Format(text, args) : text;
    }
}
