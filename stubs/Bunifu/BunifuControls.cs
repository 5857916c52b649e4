// Stand-in for the Bunifu.Framework.UI controls, which no package registry serves: only what the
// form Main uses, on top of the standard Windows Forms controls.
using System.Windows.Forms;

namespace Bunifu.Framework.UI
{
    public class BunifuCheckbox : CheckBox
    {
    }

    public class BunifuCustomLabel : Label
    {
    }

    public class BunifuFlatButton : Button
    {
    }
}
