/*
 * Holds a build timestamp given as 14 digits in yyyyMMddHHmmss form, parsed with invariant
 * culture; any other text throws FormatException.
 */
using System;
using System.Globalization;

namespace NomNom.Attributes;

[AttributeUsage(AttributeTargets.Assembly)]
public class AssemblyBuildDateAttribute(string value) : Attribute
{
    public DateTime BuildDate { get; } = DateTime.ParseExact(value, "yyyyMMddHHmmss", CultureInfo.InvariantCulture, DateTimeStyles.None);
}
