namespace Galtetro.Model
{
    /// <summary>
    /// The comparison a check rule makes between its two sides, with the sign it shows.
    /// </summary>
    public class ValidationOperator
    {
        public ValidationOperator(string display)
        {
            Display = display;
        }

        public string Display { get; private set; }
    }
}
