namespace BranoMex.Oxygene.PERWAPI.PDB
{
    /// <summary>The symbol reader API.</summary>
    public abstract class PDBReader
    {
        /// <summary>Open a symbol file.</summary>
        public abstract void Init(string fileName);

        /// <summary>Finds a method by its metadata token.</summary>
        public abstract Method GetMethod(int token);
    }
}
