/*
 * Drives GH_FernDistance through the stub host's document. Placing a component runs a solution at
 * once, and each dropdown choice changes the first output without an explicit NewSolution call, so
 * the selection itself re-solves. A choice written to an archive file and read into a fresh
 * component must restore both the output and the distance list. A saved distance that matches
 * nothing leaves no output and one error.
 */
using System.IO;
using GH_IO.Serialization;
using Grasshopper.Kernel;
using Xunit;

namespace Fern.Tests
{
    // The component is placed in a document with its attributes, as the host does; the dropdowns
    // call FunctionToSetSelectedContent(dropdown, item).
    public class DistanceTests
    {
        private static GH_FernDistance Place(GH_Document document)
        {
            var component = new GH_FernDistance();
            component.CreateAttributes();
            // With update true, AddObject runs a solution right away, so the output is already
            // "Default" before any choice is made.
            document.AddObject(component, true);
            return component;
        }

        /// <summary>
        /// The null-conditional is needed because ComputeData clears each output to null, and a
        /// solve that fails sets none.
        /// </summary>
        private static string Output(GH_Component component) => component.Params.Output[0].VolatileData?.Value;

        [Fact]
        public void ChoosingACategoryAndDistanceGivesTheFernDistance()
        {
            var component = Place(new GH_Document());
            Assert.Equal("Default", Output(component));

            component.FunctionToSetSelectedContent(0, 2);
            Assert.Equal("Nationally Near [170km]", Output(component));

            component.FunctionToSetSelectedContent(1, 1);
            Assert.Equal("Nationally Far  [600km]", Output(component));
        }

        [Fact]
        public void ASavedChoiceReadsBackIntoANewComponent()
        {
            var document = new GH_Document();
            var saved = Place(document);
            saved.FunctionToSetSelectedContent(0, 2);
            saved.FunctionToSetSelectedContent(1, 1);
            // The file is deleted right after reading, which works because ReadFromFile loads
            // every chunk into memory.
            var path = Path.GetTempFileName();
            var archive = new GH_Archive();
            saved.Write(archive.CreateTopLevelNode("Fern Distance"));
            archive.WriteToFile(path, true, false);

            var opened = new GH_Archive();
            opened.ReadFromFile(path);
            File.Delete(path);
            // The second component shares the document, so each new solution recomputes both
            // components.
            var component = Place(document);
            component.Read(opened.GetRootNode);

            Assert.Equal("Nationally Far  [600km]", Output(component));
            // The distance list read back is the Nationally one.
            component.FunctionToSetSelectedContent(1, 0);
            Assert.Equal("Nationally Near [170km]", Output(component));
        }

        [Fact]
        public void ASavedDistanceNoLongerInTheTablesGivesAnError()
        {
            var chunk = new GH_Chunk("Fern Distance");
            // These item names and indices must match what the component's Read looks up;
            // "[300km]" is a distance absent from the tables, and the dropdown contents count is
            // 0.
            chunk.SetInt32("Selections_Count", 2);
            chunk.SetString("Selections", 0, "Nationally");
            chunk.SetString("Selections", 1, "[300km]");
            chunk.SetInt32("DropdownContents_Count", 0);
            var component = Place(new GH_Document());

            component.Read(chunk);

            // The test expects the output to stay empty and exactly one error-level message to be
            // recorded.
            Assert.Null(Output(component));
            Assert.Single(component.RuntimeMessages(GH_RuntimeMessageLevel.Error));
        }
    }
}
