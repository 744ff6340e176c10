namespace BranoMex.Oxygene.PERWAPI.PDB
{
    /// <summary>The symbol writer API that a PE writer drives while it writes a PE file.</summary>
    public abstract class PDBWriter
    {
        /// <summary>Initialise the symbol writer for an output file and a symbol file name.</summary>
        public abstract void Init(PEFile file, string outFile);

        /// <summary>Open a scope at a CIL offset</summary>
        public abstract void OpenScope(int startOffset);

        /// <summary>Close the current scope at a CIL offset</summary>
        public abstract void CloseScope(int endOffset);

        /// <summary>Declares a local symbol, assigned from a metadata token.</summary>
        public abstract void BindLocal(string name, int attributes, uint token, int addr1, int addr2);

        /// <summary>Declares a local symbol with its signature block.</summary>
        public abstract void BindVisLocal(string name, int attributes, byte[] signature, int addr1, int addr2);

        /// <summary>Gets the type of debugging symbols used.</summary>
        public abstract LocalVarSigType GetVarSigType();

        /// <summary>Add a sequence point mapping a source position to a CIL offset.</summary>
        public abstract void AddSequencePoint(SourceFile srcFile, int offset, int line, int column, int endLine, int endColumn);

        /// <summary>Open a namespace</summary>
        public abstract void OpenNamespace(string nsName, SourceFile srcFile, string[] usings);

        /// <summary>Close the current namespace</summary>
        public abstract void CloseNamespace();

        /// <summary>Opens a new method</summary>
        public abstract void OpenMethod(int token, MethodDef curMethod);

        /// <summary>Closes the current method</summary>
        public abstract void CloseMethod();

        /// <summary>Gets the debugging info as a block of bytes.</summary>
        public abstract byte[] GetDebugInfo();

        /// <summary>Write out the symbol file</summary>
        public abstract void WritePDBFile();
    }
}
