namespace Galtetro.Model
{
    /// <summary>
    /// What holds a formula (a dependency's host) or what a formula refers to.
    /// </summary>
    public enum FormulaDependencyObjectKind
    {
        Cell,
        Column,
        CellFormula,
        ColumnFormula,
        Validation,
        TableValidation
    }
}
