using System.Windows.Forms;

namespace Galtetro.UI.Platform
{
}
