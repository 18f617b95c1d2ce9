/*
 * Reflection helpers that read a public property by name and test whether an object holds a
 * default value.
 */
using System;

namespace NomNom.Extensions;

public static class ObjectExtension
{
    public static T GetProperty<T>(this object self, string propertyName)
    {
        return (T)self.GetProperty(propertyName);
    }

    public static object GetProperty(this object self, string propertyName)
    {
        if (self == null)
        {
            throw new ArgumentNullException(nameof(self));
        }

        // An unknown name makes Type.GetProperty return null, so GetValue then throws
        // NullReferenceException.
        return self.GetType().GetProperty(propertyName).GetValue(self);
    }

    public static bool IsDefaultValue(this object self)
    {
        if (self == null)
        {
            return true;
        }

        var type = self.GetType();

        try
        {
            // Value types give false. A reference type counts as default when it equals a fresh
            // parameterless instance, and a type without a parameterless constructor goes to the
            // catch.
            return !type.IsValueType && self.Equals(Activator.CreateInstance(type));
        }
        catch (MissingMethodException)
        {
            return false;
        }
    }
}
