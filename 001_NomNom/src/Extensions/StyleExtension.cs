/*
 * Copies another style into this one: its target type, BasedOn chain, setters, triggers and
 * resources.
 */
using System;
using System.Windows;

namespace NomNom.Extensions;

public static class StyleExtension
{
    public static void Merge(this Style self, Style other)
    {
        if (self == null)
        {
            throw new ArgumentNullException(nameof(self));
        }

        if (other == null)
        {
            throw new ArgumentNullException(nameof(other));
        }

        // The target type only narrows: merging a Button style into a Control style makes it a
        // Button style, never the reverse.
        if (self.TargetType.IsAssignableFrom(other.TargetType))
        {
            self.TargetType = other.TargetType;
        }

        if (other.BasedOn is object)
        {
            // The base style is merged first, so its setters and triggers come before the other
            // style's own.
            self.Merge(other.BasedOn);
        }

        foreach (var s in other.Setters)
        {
            self.Setters.Add(s);
        }

        foreach (var t in other.Triggers)
        {
            self.Triggers.Add(t);
        }

        foreach (var r in other.Resources.Keys)
        {
            // Resource keys that are already present are overwritten.
            self.Resources[r] = other.Resources[r];
        }
    }
}
