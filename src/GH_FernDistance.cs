/*
 * A Grasshopper component with no inputs that outputs one text value chosen through two linked
 * dropdowns: a distance category, then a distance within that category. Picking a category
 * replaces the second dropdown's options with that category's list and preselects its first entry.
 * SolveInstance joins the two current choices with "|" and looks up the result text in a fixed
 * table, raising an error if the pair is missing. The dropdown contents and choices are saved with
 * the document and restored on load, which also rebuilds the dropdown attributes.
 */
using Grasshopper.Kernel;
using GH_IO.Serialization;
using System;
using CustomUI;
using System.Collections.Generic;
using Grasshopper.Kernel.Types;
using System.Windows.Forms;

namespace Fern
{
    public class GH_FernDistance : GH_Component
    {
        /// <summary>
        /// Order matters: the first dropdown's selectedItemId indexes this list directly, and index
        /// 0 is the initial category.
        /// </summary>
        private static readonly List<string> _distanceGroups = new List<string>
        {
            "Default",
            "Regionally",
            "Nationally",
            "European",
            "Globally"
        };

        /// <summary>
        /// Each key matches an entry in _distanceGroups; the first option in each list becomes the
        /// selection whenever its category is picked.
        /// </summary>
        private static readonly Dictionary<string, List<string>> _distanceOptionsByGroup = new Dictionary<string, List<string>>
        {
            { "Default",    new List<string> { "Default" } },
            { "Regionally", new List<string> { "(Concrete) [30km]", "(General) [70km]", "(General) [110km]" } },
            { "Nationally", new List<string> { "[170km]", "[600km]" } },
            { "European",   new List<string> { "[1600km]" } },
            { "Globally",   new List<string> { "[1600km]" } }
        };

        /// <summary>
        /// Keys are a category and an option joined by "|"; for example, "Nationally" and "[600km]"
        /// give "Nationally|[600km]", which maps to "Nationally Far  [600km]". Every
        /// category/option pair in the tables above has an entry here.
        /// </summary>
        private static readonly Dictionary<string, string> _distanceResults = new Dictionary<string, string>
        {
            { "Default|Default",                            "Default" },
            { "Regionally|(Concrete) [30km]",               "Locally (Concrete) [30km]" },
            { "Regionally|(General) [70km]",                "Locally (General) [70km]" },
            { "Regionally|(General) [110km]",               "Regionally  [110km]" },
            { "Nationally|[170km]",                         "Nationally Near [170km]" },
            { "Nationally|[600km]",                         "Nationally Far  [600km]" },
            { "European|[1600km]",                          "European  [1600km]" },
            { "Globally|[1600km]",                          "Globally  [1600km]" }
        };

        /// <summary>
        /// These two values form the lookup key in SolveInstance and mirror selections[0] and
        /// selections[1].
        /// </summary>
        private string SelectedGroup;
        private string SelectedType;

        /// <summary>
        /// The outer list holds one option list per dropdown: index 0 holds the categories and
        /// index 1 the options of the current category. selections holds the chosen text for each
        /// dropdown.
        /// </summary>
        private List<List<string>> dropdowncontents;
        private List<string> selections;
        private readonly List<string> spacerDescriptionText = new List<string> { "Distance Category", "Distance" };

        /// <summary>
        /// Ensures the default content is built only before the first attribute creation; Read
        /// clears it so restored choices are not overwritten.
        /// </summary>
        private bool first = true;

        public GH_FernDistance()
          : base("Fern Distance", "FernDist", "Creates a source-to-site transport distance input for Fern's object creation", "Fern", "Input")
        { }

        /// <summary>
        /// Installs a dropdown UI that uses FunctionToSetSelectedContent as its change callback and
        /// shows the current lists and selections.
        /// </summary>
        public override void CreateAttributes()
        {
            if (first)
            {
                // Calling with list 0, item 0 builds the lists and selects "Default" in both
                // dropdowns, so SelectedGroup and SelectedType are set before the first solve.
                FunctionToSetSelectedContent(0, 0);
                first = false;
            }

            m_attributes = new DropDownUIAttributes(
              this,
              FunctionToSetSelectedContent,
              dropdowncontents,
              selections,
              spacerDescriptionText,
              null
            );
        }

        /// <summary>
        /// Change callback for both dropdowns: dropdownListId is 0 for the category list and 1 for
        /// the distance list, and selectedItemId indexes into that list.
        /// </summary>
        public void FunctionToSetSelectedContent(int dropdownListId, int selectedItemId)
        {
            // Creates both dropdowns with the first category and its first option when no content
            // exists yet.
            if (dropdowncontents == null)
            {
                dropdowncontents = new List<List<string>>();
                selections = new List<string>();
                SelectedGroup = string.Empty;
                SelectedType = string.Empty;

                dropdowncontents.Add(_distanceGroups);
                selections.Add(_distanceGroups[0]);

                dropdowncontents.Add(_distanceOptionsByGroup[_distanceGroups[0]]);
                selections.Add(dropdowncontents[1][0]);
            }

            // Category dropdown changed - reset distance options to match
            if (dropdownListId == 0)
            {
                string group = _distanceGroups[selectedItemId];
                selections[0] = group;
                SelectedGroup = group;
                // For example, index 2 selects "Nationally", whose options are "[170km]" and
                // "[600km]", and "[170km]" becomes preselected.
                dropdowncontents[1] = _distanceOptionsByGroup[group];
                selections[1] = dropdowncontents[1][0];
                SelectedType = selections[1];
            }

            // Distance dropdown changed
            if (dropdownListId == 1)
            {
                selections[1] = dropdowncontents[1][selectedItemId];
                SelectedType = selections[1];
            }

            // Expiring the solution pushes the new selection to the output at once.
            Params.OnParametersChanged();
            ExpireSolution(true);
        }

        public override bool Write(GH_IWriter writer)
        {
            WriteStringList(writer, "Selections", selections);
            WriteListOfStringLists(writer, "DropdownContents", dropdowncontents);
            return base.Write(writer);
        }

        public override bool Read(GH_IReader reader)
        {
            // The non-short-circuiting & runs both reads even when the first fails; state is
            // applied only when both succeed.
            if (ReadStringList(reader, "Selections", out selections) &
                ReadListOfStringLists(reader, "DropdownContents", out dropdowncontents))
            {
                first = false;
                SelectedGroup = selections[0];
                SelectedType = selections[1];

                // Rebuilds the dropdown UI so it shows the restored lists.
                CreateAttributes();
                Params.OnParametersChanged();
                ExpireSolution(true);
            }
            return base.Read(reader);
        }

        /// <summary>
        /// Stores the count under name + "_Count" and each string under name with its index; a null
        /// list writes a count of 0, which reads back as an empty list.
        /// </summary>
        private static void WriteStringList(GH_IWriter writer, string name, List<string> list)
        {
            writer.SetInt32(name + "_Count", list?.Count ?? 0);
            if (list == null) return;
            for (int i = 0; i < list.Count; i++)
                writer.SetString(name, i, list[i]);
        }

        /// <summary>
        /// Returns false with a null list when no count key exists; otherwise it reads that many
        /// indexed strings.
        /// </summary>
        private static bool ReadStringList(GH_IReader reader, string name, out List<string> list)
        {
            list = null;
            if (!reader.ItemExists(name + "_Count")) return false;
            int count = reader.GetInt32(name + "_Count");
            list = new List<string>(count);
            for (int i = 0; i < count; i++)
                list.Add(reader.GetString(name, i));
            return true;
        }

        /// <summary>
        /// Each inner list goes into its own indexed chunk under "Items", which
        /// ReadListOfStringLists finds by the same name and index.
        /// </summary>
        private static void WriteListOfStringLists(GH_IWriter writer, string name, List<List<string>> lists)
        {
            writer.SetInt32(name + "_Count", lists?.Count ?? 0);
            if (lists == null) return;
            for (int i = 0; i < lists.Count; i++)
                WriteStringList(writer.CreateChunk(name, i), "Items", lists[i]);
        }

        private static bool ReadListOfStringLists(GH_IReader reader, string name, out List<List<string>> lists)
        {
            lists = null;
            if (!reader.ItemExists(name + "_Count")) return false;
            int count = reader.GetInt32(name + "_Count");
            lists = new List<List<string>>(count);
            for (int i = 0; i < count; i++)
            {
                ReadStringList(reader.FindChunk(name, i), "Items", out List<string> item);
                lists.Add(item);
            }
            return true;
        }

        /// <summary>
        /// There are no inputs, so the output depends only on the dropdown state.
        /// </summary>
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddTextParameter("Fern Distance", "FDist", "The Fern transport distance to be used in Fern Object", GH_ParamAccess.item);
        }

        /// <summary>
        /// For example, "Regionally" with "(General) [110km]" forms the key "Regionally|(General)
        /// [110km]" and outputs "Regionally  [110km]"; an unknown key leaves the output unset and
        /// shows an error.
        /// </summary>
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            string key = SelectedGroup + "|" + SelectedType;
            if (!_distanceResults.TryGetValue(key, out string fernDistance))
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "No distance result found for the selected combination - check that the dropdown selections are still valid.");
                return;
            }

            DA.SetData(0, fernDistance);
        }

        protected override System.Drawing.Bitmap Icon => Properties.Resources.FernDistance24;

        /// <summary>
        /// Grasshopper identifies this component type by this fixed GUID.
        /// </summary>
        public override Guid ComponentGuid => new Guid("4632adb1-2fab-4003-a63e-26821cf751ae");
    }
}
