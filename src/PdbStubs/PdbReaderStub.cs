using Mono.CompilerServices.SymbolWriter;

namespace PdbStubs
{
    /// <summary>Reader for a Mono Debug format database. Reading is not supported;
    /// every member throws.</summary>
    public class PdbReaderStub : BranoMex.Oxygene.PERWAPI.PDB.PDBReader
    {
        /// <summary>The default constructor. Not supported.</summary>
        public PdbReaderStub()
        {
            // Any attempt to build a reader fails here, so callers never get a usable instance and
            // the overrides below are reached only through subclasses.
            throw new System.Exception("Not supported");
        }

        /// <summary>Opening a PDB file is not supported.</summary>
        /// <param name="fileName">The name of the PDB file to open.</param>
        public override void Init(string fileName)
        {
            throw new System.Exception("Not supported");
        }


        /// <summary>Finding a method by its token is not supported.</summary>
        /// <param name="token">The metadata token of the method to find.</param>
        public override BranoMex.Oxygene.PERWAPI.PDB.Method GetMethod(int token)
        {
            throw new System.Exception("Not supported");
        }

    }
}
