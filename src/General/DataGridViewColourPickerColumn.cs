using System.Windows.Forms;

namespace General.DGVColorPicker
{
    // Declared by MainForm's designer fields; no grid uses it.
    public class DataGridViewColourPickerColumn : DataGridViewColumn { }
}
