namespace Galtetro.Model
{
    /// <summary>
    /// How the column headers show: the fixed column names, or the captions users give.
    /// </summary>
    public enum TableHeaderMode
    {
        FixedNames,
        CustomNames
    }
}
