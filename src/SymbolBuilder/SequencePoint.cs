using BranoMex.Oxygene.PERWAPI;

namespace SymbolBuilder
{
    /// <summary>Defines a mapping between a source file line and a CIL offset, or a nested scope</summary>
    public class SequencePoint
    {
        /// <summary>Nested scope this entry stands for, if any</summary>
        public ScopeBlock ChildScope;
        /// <summary>Column number of line start</summary>
        public int StartColumn;
        /// <summary>Line number of line start</summary>
        public int StartLine;
        /// <summary>Column number of line end</summary>
        public int EndColumn;
        /// <summary>Line number of line end</summary>
        public int EndLine;
        /// <summary>CIL offset of sequence point</summary>
        public int Offset;
        /// <summary>Source file line is defined in</summary>
        public SourceFile SourceFile;
    }
}
