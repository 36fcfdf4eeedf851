// Stands in for ComponentOne's C1.Framework.AutoSizeElement: which sizes of a control follow its
// content.
namespace C1.Framework
{
    public enum AutoSizeElement
    {
        None,
        Both
    }
}
