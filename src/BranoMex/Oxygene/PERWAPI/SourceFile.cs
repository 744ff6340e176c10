namespace BranoMex.Oxygene.PERWAPI
{
    /// <summary>A source file named by sequence points</summary>
    public class SourceFile
    {
        private string name;

        /// <summary>Creates a source file</summary>
        /// <param name="name">The name of the file</param>
        public SourceFile(string name)
        {
            this.name = name;
        }

        /// <summary>Gets the name of the source file</summary>
        public string Name()
        {
            return name;
        }
    }
}
