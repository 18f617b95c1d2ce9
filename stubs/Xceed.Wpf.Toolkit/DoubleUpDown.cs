// Stand-in for Xceed.Wpf.Toolkit's numeric up-down input for doubles (the package is not served here).
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;

namespace Xceed.Wpf.Toolkit;

/// <summary>
/// A text box for a nullable double with an optional up/down spinner. <see cref="Value"/> binds two-way by default
/// and is clamped to [<see cref="Minimum"/>, <see cref="Maximum"/>]. The text is parsed and formatted with the
/// current culture; it is committed on Enter or when focus leaves (empty text means null, invalid text is undone).
/// Up/Down keys and the spinner buttons step by <see cref="Increment"/>.
/// </summary>
public class DoubleUpDown : Control
{
    public static readonly DependencyProperty ValueProperty = DependencyProperty.Register(
        nameof(Value), typeof(double?), typeof(DoubleUpDown),
        new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnValueChanged, CoerceToRange)
        {
            DefaultUpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged,
        });

    public static readonly DependencyProperty MinimumProperty = DependencyProperty.Register(
        nameof(Minimum), typeof(double), typeof(DoubleUpDown), new PropertyMetadata(double.MinValue, OnRangeChanged));

    public static readonly DependencyProperty MaximumProperty = DependencyProperty.Register(
        nameof(Maximum), typeof(double), typeof(DoubleUpDown), new PropertyMetadata(double.MaxValue, OnRangeChanged));

    public static readonly DependencyProperty IncrementProperty = DependencyProperty.Register(
        nameof(Increment), typeof(double), typeof(DoubleUpDown), new PropertyMetadata(1d));

    public static readonly DependencyProperty ShowButtonSpinnerProperty = DependencyProperty.Register(
        nameof(ShowButtonSpinner), typeof(bool), typeof(DoubleUpDown), new PropertyMetadata(true, OnShowButtonSpinnerChanged));

    private readonly Grid _root = new();
    private readonly TextBox _text = new() { VerticalContentAlignment = VerticalAlignment.Center };
    private readonly UniformGrid _spinner = new() { Columns = 1, Rows = 2 };

    static DoubleUpDown()
    {
        // No theme style or template applies: the parts below are the control's only visual child. Keyboard focus
        // goes straight to the text box.
        DefaultStyleKeyProperty.OverrideMetadata(typeof(DoubleUpDown), new FrameworkPropertyMetadata(typeof(DoubleUpDown)));
        FocusableProperty.OverrideMetadata(typeof(DoubleUpDown), new FrameworkPropertyMetadata(false));
    }

    public DoubleUpDown()
    {
        _root.ColumnDefinitions.Add(new ColumnDefinition());
        _root.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
        _root.Children.Add(_text);
        _spinner.Children.Add(CreateSpinnerButton("\u25B2", +1));
        _spinner.Children.Add(CreateSpinnerButton("\u25BC", -1));
        Grid.SetColumn(_spinner, 1);
        _root.Children.Add(_spinner);
        AddVisualChild(_root);
        AddLogicalChild(_root);

        _text.LostKeyboardFocus += (_, _) => CommitText();
        _text.PreviewKeyDown += OnTextPreviewKeyDown;
        UpdateText();
    }

    /// <summary>The number shown, or null for empty; clamped to [Minimum, Maximum].</summary>
    public double? Value
    {
        get => (double?)GetValue(ValueProperty);
        set => SetValue(ValueProperty, value);
    }

    public double Minimum
    {
        get => (double)GetValue(MinimumProperty);
        set => SetValue(MinimumProperty, value);
    }

    public double Maximum
    {
        get => (double)GetValue(MaximumProperty);
        set => SetValue(MaximumProperty, value);
    }

    /// <summary>Step of the spinner buttons and the Up/Down keys (default 1).</summary>
    public double Increment
    {
        get => (double)GetValue(IncrementProperty);
        set => SetValue(IncrementProperty, value);
    }

    /// <summary>Whether the up/down buttons are shown (default true).</summary>
    public bool ShowButtonSpinner
    {
        get => (bool)GetValue(ShowButtonSpinnerProperty);
        set => SetValue(ShowButtonSpinnerProperty, value);
    }

    protected override int VisualChildrenCount => 1;

    protected override Visual GetVisualChild(int index)
    {
        return index == 0 ? _root : throw new ArgumentOutOfRangeException(nameof(index));
    }

    protected override System.Collections.IEnumerator LogicalChildren => new[] { _root }.GetEnumerator();

    private RepeatButton CreateSpinnerButton(string glyph, int direction)
    {
        var button = new RepeatButton
        {
            Content = glyph,
            FontSize = 7,
            Padding = new Thickness(3, 0, 3, 0),
            Focusable = false,
        };
        button.Click += (_, _) => Step(direction);
        return button;
    }

    private void Step(int direction)
    {
        CommitText();
        Value = (Value ?? 0) + direction * Increment;
    }

    private void OnTextPreviewKeyDown(object sender, KeyEventArgs e)
    {
        switch (e.Key)
        {
            case Key.Enter:
                CommitText();
                break;
            case Key.Up:
                Step(+1);
                break;
            case Key.Down:
                Step(-1);
                break;
            default:
                return;
        }
        e.Handled = true;
    }

    private void CommitText()
    {
        string text = _text.Text.Trim();
        if (text.Length == 0)
        {
            Value = null;
        }
        else if (double.TryParse(text, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.CurrentCulture, out double parsed)
            && double.IsFinite(parsed))
        {
            Value = parsed;
        }
        UpdateText(); // also undoes invalid text and shows a clamped value
    }

    private void UpdateText()
    {
        _text.Text = Value?.ToString(CultureInfo.CurrentCulture) ?? string.Empty;
    }

    private static void OnValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) => ((DoubleUpDown)d).UpdateText();

    private static object? CoerceToRange(DependencyObject d, object? baseValue)
    {
        var control = (DoubleUpDown)d;
        return baseValue is double value ? Math.Max(control.Minimum, Math.Min(control.Maximum, value)) : baseValue;
    }

    private static void OnRangeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) => d.CoerceValue(ValueProperty);

    private static void OnShowButtonSpinnerChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        ((DoubleUpDown)d)._spinner.Visibility = (bool)e.NewValue ? Visibility.Visible : Visibility.Collapsed;
    }
}
