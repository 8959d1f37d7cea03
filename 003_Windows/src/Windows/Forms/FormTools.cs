/*
 * Snapshots Application.OpenForms into an array, optionally filtered by form type, so callers can
 * iterate as forms open or close.
 */
using System.Linq;
using System.Windows.Forms;

namespace Velbebex.Windows.Forms;

public static class FormTools
{
    public static Form[] GetAllOpenForms()
    {
        return Application.OpenForms.Cast<Form>().ToArray();
    }

    public static Form[] GetAllOpenFormsOfType<T>() where T : Form
    {
        return Application.OpenForms.Cast<Form>().Where(static f => f is T).ToArray();
    }
}
