/*
 * Runs the macro API and the C# macro loader in process against repository objects loaded from a
 * per-test copy of repository.json. Each test instance copies the file in its constructor and
 * deletes it in Dispose, so one test's commits never reach another. The loader tests turn member
 * names into ids with GetIDOfName and call them through Invoke; SampleMacro is the type they load
 * from this assembly.
 */
using System;
using System.Collections;
using System.IO;
using System.Linq;
using CoreServer.RepositoryObjects;
using Norvedex.Macro;
using Norvedex.Macro.API;
using Norvedex.Macro.Example;
using Xunit;

namespace Macro.Tests
{
    /// <summary>A C# macro for the loader's rules; the build copies this assembly into dotnet/assemblies.</summary>
    public class SampleMacro
    {
        /// <summary>
        /// Read-write, so the loader tests can set it through its setter id and read it back.
        /// </summary>
        public int Limit { get; set; }

        /// <summary>
        /// Getter only, so putting a value through its id is refused.
        /// </summary>
        public string Mode => "read-only";
    }

    // The macro API (035) and the C# macro loader (034) over the core stand-in's repository objects,
    // in process: the native root comes from a copy of the stand-in's data file.
    public class MacroTests : IDisposable
    {
        private readonly string _file = Path.GetTempFileName();
        private readonly RepositoryStore _store;

        public MacroTests()
        {
            // Overwrite is needed because GetTempFileName has already created the empty file.
            File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "repository.json"), _file, true);
            _store = RepositoryStore.Load(_file);
        }

        public void Dispose() => File.Delete(_file);

        /// <summary>
        /// Splits on CRLF or LF and drops empty lines, so a trailing newline adds no entry.
        /// </summary>
        private static string[] Lines(string text) => text.Split(new[] { "\r\n", "\n" }, StringSplitOptions.RemoveEmptyEntries);

        [Fact]
        public void ExampleWritesReadsWalksAndCommits()
        {
            var root = NorvedexWrapperObject.Cast<NorvedexRoot>(_store.Open("Adoc"));

            // The parameter is an object id and a comment joined by a semicolon; the first report
            // line pairs that object's name with the comment.
            var report = new ApplicationReport().ExecuteMacro(root, "O1aPq2Lm3Nb0;Reviewed by Mary");

            Assert.Equal(new[] { "Billing: Reviewed by Mary", "process Invoice approval", "process Salary payment",
                "2 applications", "application Billing", "application Payroll" }, Lines(report));
            // Loading the file anew shows the comment was committed to disk, not only held in
            // memory.
            var reopened = NorvedexWrapperObject.Cast<NorvedexRoot>(RepositoryStore.Load(_file).Open("Adoc"));
            Assert.Equal("Reviewed by Mary", reopened.GetObjectFromId<NorvedexObject>("O1aPq2Lm3Nb0").GetPropertyValue("~f10000000b20[Comment]"));
        }

        [Fact]
        public void LoaderCallsMacroWithRootAndParameterAndReportsUnknownTypeOrMethod()
        {
            using (var macro = new MacroDispatcher("Norvedex.Macro.Example", "Norvedex.Macro.Example.ApplicationReport"))
            {
                // false marks a call, not a property put; the arguments are the native root and
                // the id;comment parameter.
                var result = (string)macro.Invoke(macro.GetIDOfName("ExecuteMacro"), false, new[] { _store.Open("Adoc"), "O2bRt4Kx8Vc1;Monthly run" });

                Assert.StartsWith("Payroll: Monthly run", result);
                // An unknown name maps to -1, and invoking that id throws.
                Assert.Equal(-1, macro.GetIDOfName("Execute"));
                Assert.Equal("Not supported method!",
                    Assert.Throws<InvalidOperationException>(() => macro.Invoke(macro.GetIDOfName("Execute"), false, new object[0])).Message);
            }
            Assert.Equal("Unable to load c# macro type Norvedex.Macro.Example.Report from assembly Norvedex.Macro.Example",
                Assert.Throws<TypeLoadException>(() => new MacroDispatcher("Norvedex.Macro.Example", "Norvedex.Macro.Example.Report")).Message);
        }

        [Fact]
        public void NorvedexIdConversions()
        {
            Assert.Throws<ArgumentException>(() => { NorvedexId id = " "; });
            Assert.Null(NorvedexId.Create(null));
            NorvedexId name = "~210000000900[Name]";
            Assert.Equal(NorvedexId.Create("~210000000900[Name]"), name);
            Assert.NotEqual(NorvedexId.Create(2), name);
            Assert.Equal("~210000000900[Name]", name.ToString());
        }

        [Fact]
        public void LoaderMethodIdsAndPutGetMapping()
        {
            using (var macro = new MacroDispatcher("Macro.Tests", "Macro.Tests.SampleMacro"))
            {
                var ids = new[] { "get_Limit", "set_Limit", "get_Mode", "ToString" }.Select(macro.GetIDOfName).ToArray();
                // Every known member gets an id of at least 2, and no two share one.
                Assert.All(ids, id => Assert.True(id >= 2));
                Assert.Equal(ids.Length, ids.Distinct().Count());

                // A put with one argument sets Limit; a get through the same id then returns 7.
                macro.Invoke(ids[0], true, new object[] { 7 });
                Assert.Equal(7, macro.Invoke(ids[0], false, new object[0]));
                Assert.Throws<InvalidOperationException>(() => macro.Invoke(ids[2], true, new object[] { "x" }));
            }
        }

        [Fact]
        public void CollectionEnumerationBounds()
        {
            var root = NorvedexWrapperObject.Cast<NorvedexRoot>(_store.Open("Adoc"));
            var selection = root.GetSelection("Select [Application]", -1, "~210000000900[Name]");

            Assert.Equal(new[] { "Payroll", "Billing" }, Enumerable.Cast<NorvedexObject>(selection).Select(o => o.NorvedexField));
            // Item is one-based: 1 gives the first object and Count the last, while 0 and Count +
            // 1 give null.
            Assert.Equal("Payroll", selection.Item(1).NorvedexField);
            Assert.Equal("Billing", selection.Item(selection.Count).NorvedexField);
            Assert.Null(selection.Item(0));
            Assert.Null(selection.Item(selection.Count + 1));

            // A collection enumerated by position (CollectionEnumerator): Item(1) to Item(Count), no current item outside.
            IEnumerator byPosition = NorvedexWrapperObject.Cast<NorvedexProducts>(selection.NativeObject).GetEnumerator();
            // Current throws before the first MoveNext; the selection holds two objects, so the
            // third MoveNext is false and Current throws again.
            Assert.Throws<InvalidOperationException>(() => byPosition.Current);
            Assert.True(byPosition.MoveNext());
            Assert.True(byPosition.MoveNext());
            Assert.False(byPosition.MoveNext());
            Assert.Throws<InvalidOperationException>(() => byPosition.Current);
        }
    }
}
