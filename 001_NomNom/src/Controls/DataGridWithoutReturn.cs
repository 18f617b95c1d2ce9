/*
 * A DataGrid that drops an Enter press with no modifiers, so only Enter with Shift, Control or Alt
 * reaches the base handler.
 */
using System.Windows.Controls;
using System.Windows.Input;

namespace NomNom.Controls;

public class DataGridWithoutReturn : DataGrid
{
    protected override void OnKeyDown(KeyEventArgs e)
    {
        if (e?.Key == Key.Return && e.KeyboardDevice.Modifiers == ModifierKeys.None)
        {
            return;
        }

        base.OnKeyDown(e);
    }
}
