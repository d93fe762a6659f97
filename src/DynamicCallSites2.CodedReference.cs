internal static partial class DynamicCallSites2
{
    /// <summary>
    /// Splits a code such as "AB-12-x-y" into prefix "AB", number 12 and a suffix built from "x"
    /// and "y", and returns true only when the number is positive.
    /// </summary>
    internal static bool TryParseCodedReference(string code, out int number, out string prefix, out string suffix)
    {
        number = 0;
        prefix = string.Empty;
        suffix = string.Empty;

        if (string.IsNullOrWhiteSpace(code))
        {
            return false;
        }

        string trimmed = code.Trim();
        // A bare integer takes this path, so "-5" parses as -5 and fails instead of being split on
        // the hyphen.
        if (int.TryParse(trimmed, out number))
        {
            return number > 0;
        }

        string[] segments = trimmed.Split(new char[] { '-' }, System.StringSplitOptions.RemoveEmptyEntries);
        if (segments == null || segments.Length == 0)
        {
            return false;
        }

        string[] parts = new string[segments.Length];
        for (int index = 0; index < segments.Length; index++)
        {
            parts[index] = (segments[index] ?? string.Empty).Trim();
        }

        int numberIndex = 0;
        // The first segment is the number unless it isn't numeric; then it becomes the prefix, and
        // the second segment must hold the number.
        if (!int.TryParse(parts[0], out number))
        {
            prefix = parts[0];
            numberIndex = 1;
            if (parts.Length <= 1 || !int.TryParse(parts[1], out number))
            {
                return false;
            }
        }

        if (parts.Length > numberIndex + 1)
        {
            string joined = string.Empty;
            // Each segment after the number is added back, with the separator from StringResolver
            // placed between segments.
            for (int partIndex = numberIndex + 1; partIndex < parts.Length; partIndex++)
            {
                if (joined.Length > 0)
                {
                    joined += StringResolver.GetString(-280913405);
                }

                joined += parts[partIndex];
            }

            suffix = joined;
        }

        // The prefix and suffix stay filled even when this returns false.
        return number > 0;
    }

}
