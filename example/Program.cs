/*
 * Builds debug symbols from plain source files by driving MDBWriter the way a PE writer would,
 * then reads the .mdb back with MonoSymbolFile and prints each method's token, source file and
 * line table. Calls run in the order Init, then OpenMethod, OpenScope, sequence points, CloseScope
 * and CloseMethod for each file, then WritePDBFile.
 */
using System;
using System.IO;
using BranoMex.Oxygene.PERWAPI;
using BranoMex.Oxygene.PERWAPI.MDB.Implementation;
using Mono.CompilerServices.SymbolWriter;

namespace Example
{
    /// <summary>Does a PE writer's part: each source file becomes a class with one method Main,
    /// one sequence point a non-blank line; then the written .mdb is read back and printed.</summary>
    public static class Program
    {
        /// <summary>Arguments: the output name (out/app.pdb), then one or more source files.</summary>
        public static int Main(string[] args)
        {
            // Needs the output name and at least one source file; otherwise prints usage and exits
            // with 1.
            if (args.Length < 2)
            {
                Console.Error.WriteLine("usage: Example OUTPUT.pdb SOURCE...");
                return 1;
            }

            string pdb = args[0];
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(pdb)));
            MDBWriter writer = new MDBWriter();
            writer.Init(new PEFile(), pdb);
            for (int i = 1; i < args.Length; i++)
            {
                SourceFile src = new SourceFile(args[i]);
                string[] lines = File.ReadAllLines(args[i]);
                // Tokens start at 0x06000001 for the first source. The class is named after the
                // file without its extension, so src/Foo.pas gives Foo.
                writer.OpenMethod(0x06000000 + i, new MethodDef(new Namespace(Path.GetFileNameWithoutExtension(args[i]), null), "Main"));
                writer.OpenScope(0);
                int point = 0;
                for (int line = 0; line < lines.Length; line++)
                {
                    if (lines[line].Trim().Length > 0)
                    {
                        writer.AddSequencePoint(src, 2 * point++, line + 1, 1, line + 1, lines[line].Length);
                    }
                }
                // Ends the scope just past the last point, for example at 6 after three points.
                writer.CloseScope(2 * point);
                writer.CloseMethod();
            }
            // The symbols are written beside the output name, with .mdb in place of its last four
            // characters, and the reader below opens that path.
            writer.WritePDBFile();

            using MonoSymbolFile mdb = MonoSymbolFile.ReadSymbolFile(pdb.Substring(0, pdb.Length - 4) + ".mdb");
            foreach (MethodEntry method in mdb.Methods)
            {
                Console.Write("0x{0:X8} {1}", method.Token, method.CompileUnit.SourceFile.FileName);
                foreach (LineNumberEntry entry in method.GetLineNumberTable().LineNumbers)
                {
                    Console.Write(" {0}:{1}:{2}", entry.Offset, entry.Row, entry.Column);
                }
                Console.WriteLine();
            }
            return 0;
        }
    }
}
