namespace Galtetro.Model
{
    /// <summary>
    /// How a filter joins the rows kept by the filters before it.
    /// </summary>
    public enum FilterRelation
    {
        And,
        Or
    }
}
