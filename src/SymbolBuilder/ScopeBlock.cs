using System.Collections;
using BranoMex.Oxygene.PERWAPI;

namespace SymbolBuilder
{
    /// <summary>Defines a block of declared local variables</summary>
    public class ScopeBlock
    {
        /// <summary>The starting offset of the block</summary>
        public int StartOffset;
        /// <summary>The ending offset of the block</summary>
        public int EndOffset;
        internal ScopeBlock Parent;
        /// <summary>List of local variables declared in this scope block</summary>
        public ArrayList LocalVariables = new ArrayList();
        /// <summary>List of source file line to CIL offset mappings and nested scopes found in this scope block</summary>
        public ArrayList Entries = new ArrayList();

        /// <summary>Declare a new variable in this scope block</summary>
        /// <param name="name">Variable name</param>
        /// <param name="signature">Variable signature</param>
        /// <param name="addr1">First address block of variable</param>
        /// <param name="addr2">Second address block of variable</param>
        public void AddVariable(string name, byte[] signature, int addr1, int addr2)
        {
            LocalVariableEntry newVar = new LocalVariableEntry();
            newVar.Name = name;
            newVar.Signature = signature;
            // The first address becomes the index and the second the size of the variable.
            newVar.Index = addr1;
            newVar.Size = addr2;
            LocalVariables.Add(newVar);
        }

        /// <summary>Adds a line number to an address mapping within this scope.</summary>
        /// <param name="column">Column number of line start</param>
        /// <param name="line">Line number of line start</param>
        /// <param name="endColumn">Column number of line end</param>
        /// <param name="endLine">Line number of line end</param>
        /// <param name="SourceFile">The source file containing this line</param>
        /// <param name="addr">CIL offset of this line</param>
        public void AddSequencePoint(int column, int line, int endColumn, int endLine, SourceFile SourceFile, int addr)
        {
            // Only the start position and offset are used when the symbol file is written; the end
            // position is used for the method's line range.
            SequencePoint newSeq = new SequencePoint();
            newSeq.EndColumn = endColumn;
            newSeq.EndLine = endLine;
            newSeq.SourceFile = SourceFile;
            newSeq.StartColumn = column;
            newSeq.StartLine = line;
            newSeq.Offset = addr;
            Entries.Add(newSeq);
        }
    }

}
