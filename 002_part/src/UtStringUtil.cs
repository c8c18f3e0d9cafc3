using System;
using System.Globalization;
using System.Text;

/// <summary>
/// String helpers for console commands and page text.
/// </summary>
public static class UtStringUtil
{
    public static TYPE ParseForNumber<TYPE>(string inText)
    {
        return ParseForNumber<TYPE>(inText, default(TYPE));
    }

    /// <summary>
    /// The first number found in inText ("12", "-3", "1.5", also inside text such as "x12y"), as
    /// TYPE; inDefault when the text holds none or it doesn't fit TYPE.
    /// </summary>
    public static TYPE ParseForNumber<TYPE>(string inText, TYPE inDefault)
    {
        if (inText == null)
        {
            return inDefault;
        }

        int start = 0;
        while (start < inText.Length && !char.IsDigit(inText[start]))
        {
            start++;
        }
        if (start == inText.Length)
        {
            return inDefault;
        }
        if (start > 0 && inText[start - 1] == '-')
        {
            start--;
        }

        int end = start + 1;
        bool point = false;
        while (end < inText.Length && (char.IsDigit(inText[end]) || (!point && inText[end] == '.')))
        {
            point |= inText[end] == '.';
            end++;
        }

        double number;
        if (!double.TryParse(inText.Substring(start, end - start).TrimEnd('.'), NumberStyles.Float, CultureInfo.InvariantCulture, out number))
        {
            return inDefault;
        }
        try
        {
            Type type = typeof(TYPE);
            if (type == typeof(int) || type == typeof(uint) || type == typeof(long) || type == typeof(short))
            {
                // whole number types take the whole part, as a cast does
                number = Math.Truncate(number);
            }
            return (TYPE)Convert.ChangeType(number, type, CultureInfo.InvariantCulture);
        }
        catch (Exception)
        {
            return inDefault;
        }
    }

    /// <summary>
    /// inText with line breaks put between words so that no line is longer than inWidth
    /// characters; a word longer than that gets a line of its own. Breaks already in the text stay.
    /// </summary>
    public static string Wordwrap(string inText, int inWidth)
    {
        if (inText == null)
        {
            return null;
        }

        StringBuilder result = new StringBuilder();
        string[] lines = inText.Split('\n');
        for (int l = 0; l < lines.Length; l++)
        {
            if (l > 0)
            {
                result.Append('\n');
            }

            int lineLength = 0;
            foreach (string word in lines[l].Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries))
            {
                if (lineLength > 0 && lineLength + 1 + word.Length > inWidth)
                {
                    result.Append('\n');
                    lineLength = 0;
                }
                else if (lineLength > 0)
                {
                    result.Append(' ');
                    lineLength++;
                }
                result.Append(word);
                lineLength += word.Length;
            }
        }
        return result.ToString();
    }
}
