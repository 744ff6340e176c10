/*
 * xUnit tests that drive MDBWriter through the PDBWriter call sequence, write the .mdb into a
 * fresh temporary folder, and read it back with MonoSymbolFile to check what was stored. The first
 * test covers the GUID, method count, source list, line tables, code blocks, locals, namespaces
 * and shared compile units. The second checks which source file a method with nested scopes is
 * filed under. The third checks the exceptions raised when calls come out of order.
 */
using System;
using System.IO;
using BranoMex.Oxygene.PERWAPI;
using BranoMex.Oxygene.PERWAPI.MDB.Implementation;
using Mono.CompilerServices.SymbolWriter;
using PdbStubs;
using Xunit;

namespace BranoMex.Oxygene.PERWAPI.MDB.Tests
{
    public class MDBWriterTests
    {
        [Fact]
        public void WritesMethodsNamespacesAndSourceFiles()
        {
            // Each test writes into its own new temporary folder, so runs do not share output.
            string dir = Directory.CreateTempSubdirectory().FullName;
            PEFile file = new PEFile();
            Namespace alpha = new Namespace("Alpha", new[] { "System" });
            Namespace beta = new Namespace("Beta", new[] { "System.IO", "System.Text" });
            SourceFile a = new SourceFile("a.pas"), b = new SourceFile("b.pas");
            MDBWriter writer = new MDBWriter();
            writer.Init(file, Path.Combine(dir, "app.pdb"));

            // Methods are opened with tokens 3, 1, 4, 2, and b.pas is named before a.pas; the
            // checks below look methods up by token.
            writer.OpenMethod(0x06000003, new MethodDef(beta, "Run"));
            writer.OpenScope(0);
            writer.AddSequencePoint(b, 0, 7, 3, 7, 20);
            writer.AddSequencePoint(b, 4, 8, 3, 8, 9);
            writer.CloseScope(6);
            writer.CloseMethod();

            writer.OpenMethod(0x06000001, new MethodDef(alpha, "Main"));
            writer.OpenScope(0);
            writer.AddSequencePoint(a, 0, 10, 5, 10, 12);
            // BindLocal takes a token rather than a signature; the locals check below expects only
            // the two BindVisLocal names, so this one is not stored.
            writer.BindLocal("ignored", 0, 0x11000001, 0, 0);
            writer.BindVisLocal("outer", 0, new byte[] { 8 }, 0, 0);
            // A nested scope from 2 to 6 inside the outer 0 to 8; below it becomes code block 1
            // with Parent 1, while the outer block has index 0 and Parent -1.
            writer.OpenScope(2);
            writer.AddSequencePoint(a, 2, 11, 9, 11, 30);
            // Declared while the nested scope is open, so its BlockIndex is expected to be 2,
            // against 1 for outer: one above the code block indices 1 and 0.
            writer.BindVisLocal("inner", 0, new byte[] { 14 }, 1, 0);
            writer.CloseScope(6);
            writer.AddSequencePoint(a, 6, 12, 5, 12, 8);
            writer.CloseScope(8);
            writer.CloseMethod();

            // A method with a scope but no sequence points; the checks expect it to be absent,
            // giving a method count of 3 out of the 4 opened.
            writer.OpenMethod(0x06000004, new MethodDef(beta, "Empty"));
            writer.OpenScope(0);
            writer.CloseScope(2);
            writer.CloseMethod();

            // Helper uses a.pas like Main, and the check on its token expects the very same
            // compile unit object.
            writer.OpenMethod(0x06000002, new MethodDef(alpha, "Helper"));
            writer.OpenScope(0);
            writer.AddSequencePoint(a, 0, 20, 1, 20, 4);
            writer.CloseScope(1);
            writer.CloseMethod();
            writer.WritePDBFile();

            using MonoSymbolFile mdb = MonoSymbolFile.ReadSymbolFile(Path.Combine(dir, "app.mdb"));
            Assert.Equal(file.Guid(), mdb.Guid);
            Assert.Equal(3, mdb.MethodCount);
            Assert.Null(mdb.GetMethodByToken(0x06000004));
            // Each source file appears once, in the order a.pas then b.pas, even though b.pas was
            // named first.
            Assert.Equal(new[] { "a.pas", "b.pas" }, Array.ConvertAll(mdb.Sources, s => s.FileName));

            MethodEntry main = mdb.GetMethodByToken(0x06000001);
            Assert.Equal(new[] { (0, 10, 5), (2, 11, 9), (6, 12, 5) },
                Array.ConvertAll(main.GetLineNumberTable().LineNumbers, l => (l.Offset, l.Row, l.Column)));
            // Tuples are (Index, Parent, StartOffset, EndOffset) for each code block.
            Assert.Equal(new[] { (0, -1, 0, 8), (1, 1, 2, 6) },
                Array.ConvertAll(main.GetCodeBlocks(), c => (c.Index, c.Parent, c.StartOffset, c.EndOffset)));
            Assert.Equal(new[] { (0, "outer", 1), (1, "inner", 2) },
                Array.ConvertAll(main.GetLocals(), l => (l.Index, l.Name, l.BlockIndex)));
            AssertNamespace(main, "a.pas", "Alpha", new[] { "System" });
            Assert.Same(main.CompileUnit, mdb.GetMethodByToken(0x06000002).CompileUnit);

            MethodEntry run = mdb.GetMethodByToken(0x06000003);
            Assert.Equal(new[] { (0, 7, 3), (4, 8, 3) },
                Array.ConvertAll(run.GetLineNumberTable().LineNumbers, l => (l.Offset, l.Row, l.Column)));
            AssertNamespace(run, "b.pas", "Beta", new[] { "System.IO", "System.Text" });
        }

        /// <summary>
        /// Each compile unit must hold exactly one namespace entry, with the class name and usings
        /// given to Namespace, and the method must point at that entry through NamespaceID.
        /// </summary>
        private static void AssertNamespace(MethodEntry method, string fileName, string name, string[] usings)
        {
            Assert.Equal(fileName, method.CompileUnit.SourceFile.FileName);
            NamespaceEntry ns = Assert.Single(method.CompileUnit.Namespaces);
            Assert.Equal(name, ns.Name);
            Assert.Equal(usings, ns.UsingClauses);
            Assert.Equal(ns.Index, method.NamespaceID);
        }

        [Fact]
        public void FilesMethodUnderFirstSourceFileFoundDepthFirst()
        {
            string dir = Directory.CreateTempSubdirectory().FullName;
            MDBWriter writer = new MDBWriter();
            writer.Init(new PEFile(), Path.Combine(dir, "app.pdb"));
            writer.OpenMethod(0x06000001, new MethodDef(new Namespace("Unit", null), "Main"));
            writer.OpenScope(0);
            writer.OpenScope(0);
            // The inner scope's point names unit.pas and the outer scope's later point names
            // body.inc; the method is expected to be filed under unit.pas.
            writer.AddSequencePoint(new SourceFile("unit.pas"), 0, 5, 1, 5, 10);
            writer.CloseScope(2);
            writer.AddSequencePoint(new SourceFile("body.inc"), 2, 1, 1, 1, 10);
            writer.CloseScope(4);
            writer.CloseMethod();
            writer.WritePDBFile();

            using MonoSymbolFile mdb = MonoSymbolFile.ReadSymbolFile(Path.Combine(dir, "app.mdb"));
            Assert.Equal("unit.pas", mdb.GetMethodByToken(0x06000001).CompileUnit.SourceFile.FileName);
        }

        [Fact]
        public void RefusesCallsOutOfOrder()
        {
            MDBWriter writer = new MDBWriter();
            // Assert.Throws matches the exact type, so these calls must throw System.Exception
            // itself, with a message naming what is missing.
            Assert.Equal("No method", Assert.Throws<Exception>(() => writer.OpenScope(0)).Message);
            Assert.Equal("No method", Assert.Throws<Exception>(() => writer.CloseScope(0)).Message);
            Assert.Equal("No method/scope", Assert.Throws<Exception>(
                () => writer.AddSequencePoint(new SourceFile("a.pas"), 0, 1, 1, 1, 2)).Message);

            // With a method open but no scope, sequence points and visible locals are still
            // refused.
            writer.OpenMethod(0x06000001, new MethodDef(new Namespace("Alpha", null), "Main"));
            Assert.Equal("No method/scope", Assert.Throws<Exception>(
                () => writer.AddSequencePoint(new SourceFile("a.pas"), 0, 1, 1, 1, 2)).Message);
            Assert.Equal("No method/scope", Assert.Throws<Exception>(
                () => writer.BindVisLocal("x", 0, new byte[0], 0, 0)).Message);

            // The reader stub is expected to refuse construction.
            Assert.Equal("Not supported", Assert.Throws<Exception>(() => new PdbReaderStub()).Message);
        }
    }
}
