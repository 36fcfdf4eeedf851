namespace Galtetro.UI.Platform
{
    /// <summary>
    /// Which list a ListDropDown shows: plain values, a tree, a table or a multi-level list, each
    /// as a single choice or with check boxes.
    /// </summary>
    public enum DropDownViewKind
    {
        SimpleList,
        SimpleCheckList,
        TreeList,
        TreeCheckList,
        TableList,
        TableCheckList,
        MultiList,
        MultiCheckList
    }
}
