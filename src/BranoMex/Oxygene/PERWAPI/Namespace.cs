namespace BranoMex.Oxygene.PERWAPI
{
    /// <summary>A class, with the namespaces its source uses</summary>
    public class Namespace
    {
        private string name;
        private string[] usings;

        /// <summary>Creates a class</summary>
        /// <param name="name">The name of the class</param>
        /// <param name="usings">The namespaces it uses; null for none</param>
        public Namespace(string name, string[] usings)
        {
            this.name = name;
            this.usings = usings ?? new string[0];
        }

        /// <summary>Gets the name of the class</summary>
        public string Name()
        {
            return name;
        }

        /// <summary>Gets the namespaces the class uses; never null</summary>
        public string[] UsingList()
        {
            return usings;
        }
    }
}
