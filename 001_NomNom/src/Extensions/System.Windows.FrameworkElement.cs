/*
 * Helpers that swap a tagged merged resource dictionary on an element and return an element's
 * short type name.
 */
using System;
using System.Windows;

namespace NomNom.Extensions;

public static class FrameworkElementExtensions
{
    private const string RESOURCE_DICTIONARY_NAME = "RDN";

    public static void AddOrReplaceResourceDictionary(this FrameworkElement input, string key, ResourceDictionary value)
    {
        int index = -1;

        for (int i = 0; i < input.Resources.MergedDictionaries.Count; ++i)
        {
            var dictionary = input.Resources.MergedDictionaries[i];

            // A dictionary matches when its "RDN" entry starts with key, compared ordinally, so
            // key "Theme" also matches "ThemeDark"; the first match is taken.
            if (dictionary?.Contains(RESOURCE_DICTIONARY_NAME) == true && (dictionary[RESOURCE_DICTIONARY_NAME] as string).StartsWith(key, StringComparison.Ordinal))
            {
                index = i;
                break;
            }
        }

        if (index == -1)
        {
            input.Resources.MergedDictionaries.Add(value);
            return;
        }

        // Replacing in place keeps the dictionary's position among the merged ones, where later
        // entries take precedence in lookup.
        input.Resources.MergedDictionaries[index] = value;
    }

    public static string GetName(this FrameworkElement input)
    {
        string[] result = input.GetType().ToString().Split('.');

        if (result.Length == 0)
        {
            return string.Empty;
        }

        // "NomNom.Controls.DataGridWithoutReturn" gives "DataGridWithoutReturn".
        return result[result.Length - 1];
    }
}
