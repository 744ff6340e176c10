using Mono.CompilerServices.SymbolWriter;

namespace SymbolBuilder
{
    /// <summary>A source file</summary>
    public class SourceFileAdapter : ISourceFile
    {
        /// <summary>
        /// The document entry and its compile unit are created together in GetSourceFileAdapter and
        /// wrapped as a pair.
        /// </summary>
        SourceFileEntry srcFile;
        CompileUnitEntry compileUnit;

        /// <summary>The constructor</summary>
        /// <param name="src">The PDB source file to wrap up into this source file</param>
        /// <param name="unit">The PDB source file unit to wrap up into this source file</param>
        public SourceFileAdapter(SourceFileEntry src, CompileUnitEntry unit)
        {
            srcFile = src;
            compileUnit = unit;
        }

        /// <summary>Gets/sets the source file being wrapped by this object</summary>
        public SourceFileEntry Entry
        {
            get
            {
                return srcFile;
            }
            // Entry can be replaced, while the compile unit stays the one built from the original
            // document.
            set
            {
                srcFile = value;
            }
        }

        /// <summary>Gets the compile unit being wrapped by this object</summary>
        public CompileUnitEntry CompileUnit
        {
            get
            {
                return compileUnit;
            }
        }
    }
}
