using System;
using System.Collections;
using BranoMex.Oxygene.PERWAPI.PDB;
using Mono.CompilerServices.SymbolWriter;



namespace BranoMex.Oxygene.PERWAPI.MDB.Implementation
{
    /// <summary>This class provides write access to a Mono symbol file.
    /// Based on the MonoSymbolWriter class.</summary>
    public class MDBWriter : PDBWriter
    {
        #region Attributes
        /// <summary>The class that actually writes the symbol file</summary>
        private MonoSymbolWriter m_monoWriter;
        /// <summary>The name of the PDB file being written</summary>
        public string OutputPath;

        /// <summary>The PE file being written</summary>
        private PEFile m_file;

        /// <summary>The current method being processed</summary>
        SymbolBuilder.MethodSymbol m_curMethod;
        /// <summary>The current source file being processed</summary>
        SourceFile m_curSourceFile;
        /// <summary>A list of all the methods in this file</summary>
        public ArrayList Methods = new ArrayList();

        /// <summary>
        /// Kept in step with the compile unit list: the adapter for the source file at index i sits
        /// at index i of that list, so both lists must only ever grow together.
        /// </summary>
        private ArrayList m_sourceFileList = new ArrayList();
        private ArrayList m_compileUnitList = new ArrayList();
        #endregion

        /// <summary>Initialise the symbol writer.
        /// Must be called before any other methods are used.</summary>
        /// <param name="file">The output file being written.</param>
        /// <param name="outFile">The name of the pdb file to create.</param>
        public override void Init(PEFile file, string outFile)
        {
            m_file = file;
            // The last four characters of the name are dropped before handing it to the Mono
            // writer, so the name must be at least four characters long or Substring throws;
            // "app.pdb" gives "app".
            m_monoWriter = new MonoSymbolWriter(outFile.Substring(0, outFile.Length - 4));

            OutputPath = outFile;
        }

        /// <summary>Open a scope</summary>
        /// <param name="startOffset">The offset where the scope starts</param>
        public override void OpenScope(int startOffset)
        {
            if (m_curMethod == null)
                throw new System.Exception("No method");

            m_curMethod.OpenScope(startOffset);
        }

        /// <summary>Close a scope</summary>
        /// <param name="endOffset">The offset where the scope ends</param>
        public override void CloseScope(int endOffset)
        {
            if (m_curMethod == null)
                throw new System.Exception("No method");

            m_curMethod.CloseScope(endOffset);
        }

        /// <summary>Declares a local symbol, assigned from a metadata token. Ignored for MDB.</summary>
        /// <param name="name">The name of the local symbol.</param>
        /// <param name="attributes">The attributes of the symbol</param>
        /// <param name="token">The metadata token of the symbol</param>
        /// <param name="addr1">Addr1</param>
        /// <param name="addr2">Addr2</param>
        public override void BindLocal(string name, int attributes, uint token, int addr1, int addr2)
        {
        }

        /// <summary>Declares a local symbol, where the debug info is stored in its 
        /// own memory block.</summary>
        /// <param name="name">Name of the local variable</param>
        /// <param name="attributes">Variable attributes</param>
        /// <param name="signature">Signature block of the debug info</param>
        /// <param name="addr1">Address 1</param>
        /// <param name="addr2">Address 2</param>
        public override void BindVisLocal(string name, int attributes, byte[] signature, int addr1, int addr2)
        {
            // Variables and sequence points are stored in the innermost open scope, so OpenMethod
            // and OpenScope must both come first or this throws.
            if (m_curMethod == null || m_curMethod.CurrentScope == null)
                throw new System.Exception("No method/scope");

            m_curMethod.CurrentScope.AddVariable(name, signature, addr1, addr2);
        }

        /// <summary>Gets the type of debugging symbols used. NOT USED in MDB.</summary>
        /// <returns>The type of debugging symbol Always returns 0 for MDB.</returns>
        public override LocalVarSigType GetVarSigType()
        {
            return LocalVarSigType.CorSigNative;
        }

        /// <summary>Add a sequence point.  This is used to map a source code line number
        /// to a CIL offset within a method</summary>
        /// <param name="srcFile">The source file the line belongs to</param>
        /// <param name="offset">The CIL offset</param>
        /// <param name="line">The line number</param>
        /// <param name="endLine">The end of the statement the sequence point covers.</param>
        /// <param name="column">The column the code statement is on</param>
        /// <param name="endColumn">The end of the code statement this covers</param>
        public override void AddSequencePoint(SourceFile srcFile, int offset, int line, int column, int endLine, int endColumn)
        {
            if (m_curMethod == null || m_curMethod.CurrentScope == null)
                throw new System.Exception("No method/scope");

            // The arguments are reordered to match ScopeBlock.AddSequencePoint, which takes the
            // column before the line.
            m_curMethod.CurrentScope.AddSequencePoint(column, line, endColumn,
                                                      endLine, srcFile, offset);
        }

        /// <summary>Open a namespace</summary>
        /// <param name="nsName">The namespace to open.</param>
        public override void OpenNamespace(string nsName, SourceFile srcFile, string[] usings)
        {
            m_monoWriter.DefineNamespace(nsName, GetSourceFileAdapter(srcFile).CompileUnit, usings, 0);
        }

        /// <summary>Close the current namespace</summary>
        public override void CloseNamespace()
        {
            m_monoWriter.CloseNamespace();
        }

        /// <summary>Opens a new method</summary>
        /// <param name="token">The method token this info belongs to</param>
        /// <param name="curMethod">The method we're opening.</param>
        public override void OpenMethod(int token, MethodDef curMethod)
        {
            // A new symbol is recorded for every call and is never removed, so nothing is written
            // until WritePDBFile runs over the whole list.
            m_curMethod = new SymbolBuilder.MethodSymbol();
            m_curMethod.MethodToken = token;
            m_curMethod.DeclaringNamespace = curMethod.DeclaringClass();
            m_curMethod.MethodName = curMethod.Name;

            Methods.Add(m_curMethod);
        }


        /// <summary>Closes a method</summary>
        public override void CloseMethod()
        {
            // Only the current method is cleared; any scopes left open stay as they are inside the
            // recorded symbol.
            m_curMethod = null;
        }

        /// <summary>Gets the debugging info as a block of bytes.</summary>
        /// <returns>The debug info as a block of bytes.</returns>
        public override byte[] GetDebugInfo()
        {
            return new byte[0];
        }

        #region Utility Functions


        /// <summary>Converts an Oxygene SourceFile to a Mono source file</summary>
        /// <param name="src">The Oxygene SourceFile to convert</param>
        /// <returns>The converted Mono source file</returns>
        public SymbolBuilder.SourceFileAdapter GetSourceFileAdapter(SourceFile src)
        {
            // A null source file yields a null adapter, so callers that read CompileUnit from the
            // result throw on null input, as OpenNamespace does.
            if (src == null)
            {
                return null;
            }

            // IndexOf uses Equals, so a source file is matched by identity unless its type
            // overrides equality; two distinct objects naming the same file would get two
            // documents.
            int ix = m_sourceFileList.IndexOf(src);
            if (ix == -1)
            {
                // A source file seen for the first time gets one document and one compile unit,
                // and later calls reuse them, so each file is defined only once in the symbol
                // file.
                SourceFileEntry sourceFileEntry = m_monoWriter.DefineDocument(src.Name());
                m_sourceFileList.Add(src);
                CompileUnitEntry compileUnitEntry = new CompileUnitEntry(m_monoWriter.SymbolFile, sourceFileEntry);
                SymbolBuilder.SourceFileAdapter monoSrcFile = new SymbolBuilder.SourceFileAdapter(sourceFileEntry, compileUnitEntry);
                m_compileUnitList.Add(monoSrcFile);

                return monoSrcFile;
            }
            else
            {
                return (SymbolBuilder.SourceFileAdapter)m_compileUnitList[ix];
            }
        }
        #endregion

        #region Private Functions

        /// <summary>Write out a method to the symbol file</summary>
        /// <param name="curMethod">The method to write out.</param>
        private void WriteMethod(SymbolBuilder.MethodSymbol curMethod)
        {
            // The line range must be computed before OpenMethod, because the symbol is passed to
            // the Mono writer as the method definition.
            curMethod.ComputeLineRange();
            // Uses the source file chosen by WritePDBFile for this method, so WriteMethod is only
            // valid while that loop has set it.
            SymbolBuilder.SourceFileAdapter monoSrcFile = GetSourceFileAdapter(m_curSourceFile);
            m_monoWriter.OpenMethod(monoSrcFile.CompileUnit, curMethod.NamespaceIndex, curMethod);
            if (curMethod.RootScope != null)
            {
                WriteScope(monoSrcFile, curMethod.RootScope);
            }
            m_monoWriter.CloseMethod();
        }

        /// <summary>Writes out a scope to the symbol file</summary>
        /// <param name="curScope">The scope to write out</param>
        private void WriteScope(SymbolBuilder.SourceFileAdapter curSourceFile, SymbolBuilder.ScopeBlock curScope)
        {
            if (curScope == null)
                return;

            m_monoWriter.OpenScope(curScope.StartOffset);
            for (int i = 0; i < curScope.LocalVariables.Count; i++)
            {
                SymbolBuilder.LocalVariableEntry curLocal = (SymbolBuilder.LocalVariableEntry)curScope.LocalVariables[i];
                m_monoWriter.DefineLocalVariable(curLocal.Index, curLocal.Name);
            }
            for (int i = 0; i < curScope.Entries.Count; i++)
            {
                SymbolBuilder.SequencePoint curSeqPoints = (SymbolBuilder.SequencePoint)curScope.Entries[i];
                if (curSeqPoints.ChildScope != null)
                {
                    WriteScope(curSourceFile, curSeqPoints.ChildScope);
                }
                else
                {
                    m_monoWriter.MarkSequencePoint(curSeqPoints.Offset, curSourceFile.Entry,
                        curSeqPoints.StartLine, curSeqPoints.StartColumn, curSeqPoints.StartLine <= 0);
                }
            }

            m_monoWriter.CloseScope(curScope.EndOffset);
        }

        #endregion

        /// <summary>Write out the PDB file</summary>
        public override void WritePDBFile()
        {
            // Sorting groups methods by namespace name and then source file name, so the loop
            // below opens one namespace per run instead of one per method.
            Methods.Sort();
            Namespace currentClass = null;
            int nsIndex = 0;
            for (int i = 0; i < Methods.Count; i++)
            {
                SymbolBuilder.MethodSymbol curMethod = (SymbolBuilder.MethodSymbol)Methods[i];
                curMethod.ResolveSourceFile();

                // A new namespace is opened whenever either the class or the source file changes,
                // since a namespace is tied to the compile unit of one file.
                if ((currentClass != curMethod.DeclaringNamespace) ||
                    (m_curSourceFile != curMethod.DefiningSourceFile))
                {
                    if (currentClass != null)
                    {
                        m_monoWriter.CloseNamespace();
                    }

                    currentClass = curMethod.DeclaringNamespace;
                    m_curSourceFile = curMethod.DefiningSourceFile;
                    // A method without a class or source file keeps the previous namespace index
                    // and opens nothing, yet the next change still closes a namespace if a class
                    // is set.
                    if ((currentClass != null) && (m_curSourceFile != null))
                    {
                        nsIndex = m_monoWriter.DefineNamespace(currentClass.Name(), GetSourceFileAdapter(m_curSourceFile).CompileUnit, currentClass.UsingList(), 0);
                    }
                }

                curMethod.NamespaceIndex = nsIndex;
                // Methods without any sequence point that names a file are left out of the symbol
                // file.
                if (m_curSourceFile != null)
                {
                    WriteMethod(curMethod);
                }
            }

            // Closes the namespace left open by the last run of methods.
            if (currentClass != null)
            {
                m_monoWriter.CloseNamespace();
            }

            // The symbol file is stamped with the GUID of the output file.
            m_monoWriter.WriteSymbolFile(m_file.Guid());
        }
    }
}
