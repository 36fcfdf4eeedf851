using System;
using System.Collections.Generic;

namespace Galtetro.Model
{
    /// <summary>
    /// The charts a dashboard formula reads the selected value of (GetValue("name")); names
    /// compare without case, as the dashboard names its charts.
    /// </summary>
    public class FormulaReferencesChart
    {
        public ICollection<string> ChartNameReferences { get; } = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// Adds the other formula's references to these.
        /// </summary>
        public void UnionAll(FormulaReferencesChart other)
        {
            foreach (var name in other.ChartNameReferences)
                ChartNameReferences.Add(name);
        }
    }
}
