/*
 * A XAML markup extension that builds one Style out of several. The constructor splits a
 * space-separated key list once; ProvideValue then looks each key up as a static resource and
 * merges the styles into a new Style in list order, so a later key's setters are added after an
 * earlier key's.
 */
using NomNom.Extensions;
using System;
using System.Windows;
using System.Windows.Markup;

namespace NomNom.Controls;

[MarkupExtensionReturnType(typeof(Style))]
public class MultiExtension : MarkupExtension
{
    private const string I18N_EXCEPTION_NO_RESOURCE_KEYS = "ExceptionNoResourceKeys";
    private const string I18N_EXCEPTION_NO_STYLE_WITH_RESOURCE_KEY = "ExceptionNoStyleWithResourceKey";

    private readonly string[] _ResourceKeys;

    public MultiExtension(string inputResourceKeys)
    {
        if (inputResourceKeys == null)
        {
            throw new ArgumentNullException(nameof(inputResourceKeys));
        }

        // Repeated spaces yield no empty keys, so "A  B" gives two keys.
        this._ResourceKeys = inputResourceKeys.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);

        if (this._ResourceKeys.Length == 0)
        {
            throw new ArgumentException(Internationalization.Instance.FromCodeBehind(I18N_EXCEPTION_NO_RESOURCE_KEYS));
        }
    }

    public override object ProvideValue(IServiceProvider serviceProvider)
    {
        var result = new Style();

        // Without a service provider nothing can be looked up, and an empty Style is returned.
        if (serviceProvider != null)
        {
            foreach (var item in this._ResourceKeys)
            {
                object inputKey = item;

                // A lone "." stands for the target object's type, the key an implicit style is
                // stored under.
                if (item == ".")
                {
                    inputKey = ((IProvideValueTarget)serviceProvider.GetService(typeof(IProvideValueTarget))).TargetObject.GetType();
                }

                if (new StaticResourceExtension(inputKey).ProvideValue(serviceProvider) is Style style)
                {
                    result.Merge(style);
                }
                else
                {
                    throw new InvalidOperationException(Internationalization.Instance.FromCodeBehind(I18N_EXCEPTION_NO_STYLE_WITH_RESOURCE_KEY, item));
                }
            }
        }

        return result;
    }
}
