namespace Galtetro.Model
{
    /// <summary>
    /// One parameter of a formula function, as the function hint shows it.
    /// </summary>
    public class FunctionParameterInfo
    {
        public string Name { get; set; }

        public string Description { get; set; }

        public FunctionParameterInfo(string name, string description)
        {
            Name = name;
            Description = description;
        }
    }
}
