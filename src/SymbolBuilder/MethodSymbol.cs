/*
 * Records one method's debug info as a tree of ScopeBlocks built by paired OpenScope and
 * CloseScope calls. CurrentScope tracks the innermost open block, and RootScope holds the first
 * block opened. A nested block is stored as a SequencePoint entry whose ChildScope is set, so one
 * Entries list holds line mappings and sub-blocks in the order they were added. ResolveSourceFile
 * and ComputeLineRange walk that tree depth-first to find the method's file and its outermost
 * source positions. CompareTo orders methods by namespace name and then by source file name, so a
 * sort groups methods that share both.
 */
using System;
using Mono.CompilerServices.SymbolWriter;
using BranoMex.Oxygene.PERWAPI;

namespace SymbolBuilder
{
    /// <summary>A class to hold info about the location of a method</summary>
    public class MethodSymbol: IComparable, IMethodDef
    {

        #region public attributes
        /// <summary> The basic token to the method</summary>
        public int MethodToken;

        /// <summary>The defining class</summary>
        public Namespace DeclaringNamespace;

        /// <summary>The method name</summary>
        public string MethodName;

        /// <summary>The outermost scope of the method</summary>
        public ScopeBlock RootScope;
        #endregion

        #region internal attributes
        /// <summary>
        /// Index returned when the enclosing namespace was defined in the symbol file;
        /// MDBWriter.WritePDBFile sets it before writing the method, and NamespaceId exposes it.
        /// </summary>
        internal int NamespaceIndex;

        /// <summary>
        /// Innermost open block; null before the first OpenScope and again once the outermost block
        /// is closed.
        /// </summary>
        internal ScopeBlock CurrentScope;

        internal int StartLine;

        internal int StartColumn;

        internal int EndLine;

        internal int EndColumn;

        /// <summary>
        /// Cached by ResolveSourceFile; once it is set, later calls return at once without walking
        /// the tree.
        /// </summary>
        internal SourceFile DefiningSourceFile;
        #endregion

        #region methods

        /// <summary>Start a new block of text declaring a new set of variables.</summary>
        /// <param name="startOffset">The starting offset of the block</param>
        public void OpenScope(int startOffset)
        {
            ScopeBlock newBlock = new ScopeBlock();
            newBlock.StartOffset = startOffset;
            // The new block is added as an entry of its parent, so it keeps its place among
            // sequence points added before and after it.
            if (CurrentScope != null)
            {
                SequencePoint seq = new SequencePoint();
                seq.ChildScope = newBlock;
                CurrentScope.Entries.Add(seq);
            }

            // Only the first block ever opened becomes the root.
            if (RootScope == null)
            {
                RootScope = newBlock;
            }
            newBlock.Parent = CurrentScope;
            CurrentScope = newBlock;
        }


        /// <summary>Close off a block declaring a new set of variables</summary>
        /// <param name="endOffset">The ending offset of the block</param>
        public void CloseScope(int endOffset)
        {
            // A CloseScope with no open block does nothing.
            if (CurrentScope != null)
            {
                CurrentScope.EndOffset = endOffset;
                CurrentScope = CurrentScope.Parent;
            }
        }

        internal void ResolveSourceFile()
        {
            if (DefiningSourceFile != null)
            {
                return;
            }
            ResolveSourceFile(RootScope);
        }

        private void ResolveSourceFile(ScopeBlock curScope)
        {
            if (curScope == null)
            {
                return;
            }

            // The search is depth-first in entry order: the first entry with a file wins, and a
            // child scope is searched fully before the later entries of this block.
            for (int i = 0; i < curScope.Entries.Count; i++)
            {
                SequencePoint curSeqPoints = (SequencePoint)curScope.Entries[i];
                if (curSeqPoints.SourceFile != null)
                {
                    DefiningSourceFile = curSeqPoints.SourceFile;
                    break;
                }
                else if (curSeqPoints.ChildScope != null)
                {
                    ResolveSourceFile(curSeqPoints.ChildScope);
                    if (DefiningSourceFile != null)
                        break;
                }
            }
        }

        internal void ComputeLineRange()
        {
            // -1 means no position has been seen yet; if the tree has no sequence points, both
            // lines stay -1 and the columns keep their old values.
            StartLine = -1;
            EndLine = -1;
            ComputeLineRange(RootScope);
        }

        private void ComputeLineRange(ScopeBlock curScope)
        {
            if (curScope == null)
            {
                return;
            }

            for (int i = 0; i < curScope.Entries.Count; i++)
            {
                SequencePoint curSeqPoints = (SequencePoint)curScope.Entries[i];
                if (curSeqPoints.ChildScope != null)
                {
                    ComputeLineRange(curSeqPoints.ChildScope);
                }
                else
                {
                    // Lines are compared first and columns only on a tie. For example, starts at
                    // (5,10) then (5,4) give a start of (5,4), and an end at (9,2) beats one at
                    // (8,30).
                    if ((StartLine == -1) || (curSeqPoints.StartLine < StartLine) ||
                        ((curSeqPoints.StartLine == StartLine) && (curSeqPoints.StartColumn < StartColumn)))
                    {
                        StartLine = curSeqPoints.StartLine;
                        StartColumn = curSeqPoints.StartColumn;
                    }
                    if ((EndLine == -1) || (curSeqPoints.EndLine > EndLine) ||
                        ((curSeqPoints.EndLine == EndLine) && (curSeqPoints.EndColumn > EndColumn)))
                    {
                        EndLine = curSeqPoints.EndLine;
                        EndColumn = curSeqPoints.EndColumn;
                    }
                }
            }
        }



        #endregion

        /// <summary>Compares two token tables based on the Namespace they are in and
        /// the source file.</summary>
        /// <param name="obj">The token table to compare.</param>
        /// <returns>The comparison value.</returns>
        public int CompareTo(object obj)
        {
            int delta;
            // If either namespace or its name is null, the namespaces count as equal and the
            // source file decides the order.
            if (this.DeclaringNamespace == null || ((MethodSymbol)obj).DeclaringNamespace == null
              || this.DeclaringNamespace.Name() == null || ((MethodSymbol)obj).DeclaringNamespace.Name() == null)
            {
                delta = 0;
            }
            else
            {
                delta = this.DeclaringNamespace.Name().CompareTo(((MethodSymbol)obj).DeclaringNamespace.Name());
            }

            if (delta == 0)
            {
                // Resolving here lets Methods.Sort order methods before WritePDBFile resolves
                // them. If either file is still unknown, delta stays 0 and the two methods count
                // as equal.
                ResolveSourceFile();
                ((MethodSymbol)obj).ResolveSourceFile();

                if ((DefiningSourceFile != null) && (((MethodSymbol)obj).DefiningSourceFile != null))
                {
                    delta = DefiningSourceFile.Name().CompareTo(((MethodSymbol)obj).DefiningSourceFile.Name());
                }
            }

            return delta;
        }

        /// <summary>Gets the token for the method. </summary>
        public int Token
        {
            get
            {
                return MethodToken;
            }
        }

        /// <summary>Gets the name of the method</summary>
        public string Name
        {
            get
            {
                return MethodName;
            }
        }

        /// <summary>Gets the index into the symbol file of the parent namespace</summary>
        public int NamespaceId
        {
            get
            {
                return NamespaceIndex;
            }
        }
    }
}
