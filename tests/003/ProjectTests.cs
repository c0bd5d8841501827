/*
 * Tests that write a project file into a per-test settings folder, open it through Application,
 * change, save and reopen it, and browse its elements, links and parameters through the
 * ISASEGProject proxies. The constructor creates a fresh Application over that folder, and Dispose
 * quits it before the settings helper is disposed. Small helpers write files, reopen the sample,
 * reduce an exception's HResult to the code compared with SASEGReturnCodes, and pick an item of a
 * given proxy type by name. Each assertion ties a count or a name to the sample XML, so a change
 * to the sample changes the expectations that derive from it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using GARRETRA.EG.Scripting;
using Xunit;

namespace Tests.Scripting
{
    /// <summary>
    /// Project files opened, changed, saved and browsed through Application and Project, as a script host does.
    /// </summary>
    [Collection("Metadata repository")] // the application data folder and the session's services are process-wide
    public class ProjectTests : IDisposable
    {
        /// <summary>
        /// The sample has two containers, twenty-four other elements of many kinds, eight links and
        /// five parameters, and the tests' expected lists and counts are read from it. ProjectItems
        /// holds ten items: two Data, one InfoMap, one Cube, one Query, one CodeTask, two
        /// Containers, one StoredProcess and one DocBuilder. Note n2 is owned by p1, so it shows
        /// under the code's Notes and not under the project's. The '&amp;gt;' escape inside the
        /// query text reads back as '&gt;'.
        /// </summary>
        private const string c_Project = @"<EGProject Version='6.1'>
  <Elements>
    <Element Kind='Container' ID='f1' Label='Sales Flow' ContainerType='0'/>
    <Element Kind='Container' ID='f2' Label='Reporting' ContainerType='2'/>
    <Element Kind='Note' ID='n1' Container='f1' Owner='f1' Label='About'><Text>Monthly sales</Text></Element>
    <Element Kind='Note' ID='n2' Container='f1' Owner='p1' Label='Why'><Text>Prints the class</Text></Element>
    <Element Kind='Data' ID='d1' Container='f1' Label='CLASS' Server='SASApp' FileName='/data/class.sas7bdat' Libref='SASHELP.CLASS'/>
    <Element Kind='InfoMap' ID='m1' Container='f1' Label='Orders map' Server='SASApp' FileName='/Shared Data/Maps/Orders'/>
    <Element Kind='File' ID='x1' Container='f1' Label='rates.csv' Server='Local' FileName='/data/rates.csv'/>
    <Element Kind='Cube' ID='c1' Container='f1' Label='Sales cube' Server='OLAPApp'/>
    <Element Kind='CodeTask' ID='p1' Container='f1' Label='Print class' Server='SASApp' GenPDF='true'><Text>proc print data=sashelp.class; run;</Text></Element>
    <Element Kind='Log' ID='g1' Container='f1' Label='Log'><Text>NOTE: PROCEDURE PRINT used</Text></Element>
    <Element Kind='Result' ID='r1' Container='f1' Label='PDF - Print' ResultType='PDF' FileName='/tmp/print.pdf'/>
    <Element Kind='Code' ID='k1' Container='f1' Label='Code for Print'><Text>ods pdf; proc print; run;</Text></Element>
    <Element Kind='Data' ID='o1' Container='f1' Label='WORK.OUT' Server='SASApp' FileName='/work/out.sas7bdat' Libref='WORK.OUT'/>
    <Element Kind='PublishAction' ID='a1' Container='f1' Label='Publish' Server='SASApp' Title='Class list' Abstract='All pupils'/>
    <Element Kind='Query' ID='q1' Container='f1' Label='Big ones' Server='SASApp' Output='WORK.BIG' QueryType='QUERY_OP_TYPE_VIEW' InObsEnabled='true' InObs='100'><Text>select * from sashelp.class where height &gt; 60</Text></Element>
    <Element Kind='Task' ID='t1' Container='f1' Label='Summary' Server='SASApp' TaskKind='Task' TaskClass='Summary'/>
    <Element Kind='Task' ID='t2' Container='f1' Label='Macro program' Server='SASApp' TaskKind='MacroProgram' TaskClass='Macro'/>
    <Element Kind='Task' ID='t3' Container='f1' Label='Import rates' Server='SASApp' TaskKind='Task' TaskClass='Import'/>
    <Element Kind='StoredProcess' ID='s1' Container='f1' Label='Regional report' Prompt.region='West'/>
    <Element Kind='DocBuilder' ID='b1' Container='f2' Label='Monthly document' Style='Analysis'/>
    <Element Kind='OrderList' ID='ol1' Container='f2' Label='Run order' Items='q1 p1'/>
    <Element Kind='Schedule' ID='sc1' Container='f2' Label='Nightly'/>
  </Elements>
  <Links>
    <Link ID='l1' From='d1' To='p1' Container='f1'/>
    <Link ID='l2' From='p1' To='g1' Container='f1'/>
    <Link ID='l3' From='p1' To='r1' Container='f1'/>
    <Link ID='l4' From='p1' To='k1' Container='f1'/>
    <Link ID='l5' From='p1' To='o1' Container='f1'/>
    <Link ID='l6' From='p1' To='a1' Container='f1'/>
    <Link ID='l7' From='d1' To='t1' Container='f1'/>
    <Link ID='l8' From='x1' To='t3' Container='f1'/>
  </Links>
  <Parameters>
    <Parameter Name='Year' Type='Integer' Label='Which year?' Description='Year of the sales' Required='true' Default='2020'>
      <Constraints IntegerRangeMin='2000' IntegerRangeMax='2030' IntegerIncrement='1'/>
    </Parameter>
    <Parameter Name='Region' Type='String' Label='Region' Default='West'>
      <Constraints HasList='true' MultiSelectList='true' Separator=',' StringLengthMin='1' StringLengthMax='10'><Item>West</Item><Item>North</Item></Constraints>
    </Parameter>
    <Parameter Name='Start' Type='Date' Label='Start date' Default='2020-01-31'/>
    <Parameter Name='Rate' Type='Numeric' Label='Rate' Default='0.25'>
      <Constraints NumericRangeMin='0' NumericRangeMax='1' NumericIncrement='0.05'/>
    </Parameter>
    <Parameter Name='Measure' Type='VariableName' Label='Measure'><Constraints VarType='Numeric'/></Parameter>
  </Parameters>
</EGProject>";

        /// <summary>
        /// The field initialiser runs before the constructor body, so the settings folder exists by
        /// the time m_Folder and the Application are set up.
        /// </summary>
        private readonly UserSettings m_Settings = new UserSettings("egp-");
        private readonly string m_Folder;
        private readonly Application m_App;

        public ProjectTests()
        {
            m_Folder = m_Settings.Folder;
            m_App = new Application();
        }

        public void Dispose()
        {
            m_App.Quit(); // the open project's thread is a background one: Quit does not close the project
            m_Settings.Dispose();
        }

        /// <summary>
        /// Overwrites any earlier file of that name in the settings folder and returns the full
        /// path, which Open and the Path assertions then compare against.
        /// </summary>
        private string Write(string name, string content)
        {
            string path = Path.Combine(m_Folder, name);
            System.IO.File.WriteAllText(path, content);
            return path;
        }

        private ISASEGProject OpenSample()
        {
            // Writes sales.egp afresh on each call, so a call made after Close reopens the
            // unchanged sample and not a saved one.
            return m_App.Open(Write("sales.egp", c_Project), "");
        }

        private static int ErrorCode(Exception e)
        {
            // Keeps the low 16 bits of the HResult, the part that is compared with
            // SASEGReturnCodes; for example, an HResult of 0x80040123 gives 0x0123.
            return e.HResult & 0xFFFF;
        }

        /// <summary>
        /// Walks items of any type and keeps those that cast to T and have the given Name, so an
        /// item of another kind that has the same name is ignored. A second match fails at
        /// Assert.Null and no match fails at Assert.NotNull, so the caller gets exactly one item.
        /// </summary>
        private static T Single<T>(System.Collections.IEnumerable items, string name) where T : class, ISASEGItem
        {
            T found = null;
            foreach (object item in items)
            {
                T t = item as T;
                if (t != null && t.Name == name)
                {
                    Assert.Null(found);
                    found = t;
                }
            }
            Assert.NotNull(found);
            return found;
        }

        /// <summary>
        /// The project name is the file name without its extension ("sales.egp" gives "sales"), and
        /// a project that has just been opened is not modified.
        /// </summary>
        [Fact]
        public void OpenChangeSaveSaveAsClose()
        {
            string path = Write("sales.egp", c_Project);
            ISASEGProject project = m_App.Open(path, "");
            Assert.Equal("sales", project.Name);
            Assert.Equal(path, project.Path);
            Assert.False(project.Modified);

            // Renaming the code item and setting a parameter value each mark the project modified,
            // and Save clears the flag.
            project.CodeCollection[0].Name = "Print pupils";
            project.GetParamByName("Year").Value = "2024";
            Assert.True(project.Modified);
            project.Save();
            Assert.False(project.Modified);

            // The text change made after Save goes only into the copy: SaveAs moves Name and Path
            // to the new file and clears Modified.
            string copy = Path.Combine(m_Folder, "copy.egp");
            project.CodeCollection[0].Text = "proc means; run;";
            project.SaveAs(copy);
            Assert.Equal("copy", project.Name);
            Assert.Equal(copy, project.Path);
            Assert.False(project.Modified);
            // After Close, the same proxy reports empty collections.
            project.Close();
            Assert.Equal(0, project.ProjectItems.Count);
            Assert.Equal(0, project.CodeCollection.Count);

            // Reopening the original shows the saved rename but not the later text change. The
            // copy keeps all ten project items of the sample.
            project = m_App.Open(path, "");
            Assert.Equal("Print pupils", project.CodeCollection[0].Name);
            Assert.Equal("proc print data=sashelp.class; run;", project.CodeCollection[0].Text);
            Assert.Equal("2020", project.GetParamByName("Year").Value); // a value entered is not a default
            project = m_App.Open(copy, "");
            Assert.Equal("proc means; run;", project.CodeCollection[0].Text);
            Assert.Equal(10, project.ProjectItems.Count);
        }

        /// <summary>
        /// A new project has no path, so Save fails with EG_E_SAVEFAILED and SaveAs is the only way
        /// to write it.
        /// </summary>
        [Fact]
        public void NewProjectIsSavedWithSaveAsOnly()
        {
            ISASEGProject project = m_App.New();
            Assert.Equal("Project", project.Name);
            Assert.Equal("", project.Path);
            ScriptingException e = Assert.Throws<ScriptingException>(() => project.Save());
            Assert.Equal((int)SASEGReturnCodes.EG_E_SAVEFAILED, ErrorCode(e));

            // Adding code marks the new project modified. The reopened file shows that a new
            // project gets a default container named "Process Flow".
            ISASEGCode code = project.CodeCollection.Add();
            code.Text = "data a; x = 1; run;";
            Assert.True(project.Modified);
            string path = Path.Combine(m_Folder, "new.egp");
            project.SaveAs(path);

            project = m_App.Open(path, "");
            Assert.Equal("new", project.Name);
            Assert.Equal("data a; x = 1; run;", project.CodeCollection[0].Text);
            Assert.Equal("Process Flow", project.ContainerCollection[0].Name);
        }

        /// <summary>
        /// New does not replace a project that is already open: each proxy keeps its own name, and
        /// closing one leaves the other unmodified.
        /// </summary>
        [Fact]
        public void AProjectKeptAfterNewStaysItself()
        {
            ISASEGProject opened = OpenSample();
            ISASEGProject created = m_App.New();
            Assert.Equal("sales", opened.Name);
            Assert.Equal("Project", created.Name);
            opened.Close();
            Assert.Equal("Project", created.Name);
            Assert.False(created.Modified);
        }

        [Fact]
        public void FilesThatAreNotOpenableAreRefused()
        {
            // Three kinds of refusal: a missing file, a file of version 4.1, and a root element
            // other than EGProject. Each gives EG_E_OPENFAILED and a message that starts with the
            // quoted path.
            foreach (string path in new[] {
                Path.Combine(m_Folder, "missing.egp"),
                Write("old.egp", "<EGProject Version='4.1'><Elements/></EGProject>"),
                Write("other.egp", "<Report/>") })
            {
                ScriptingException e = Assert.Throws<ScriptingException>(() => m_App.Open(path, ""));
                Assert.Equal((int)SASEGReturnCodes.EG_E_OPENFAILED, ErrorCode(e));
                Assert.StartsWith("Could not open the project \"" + path + "\"", e.Message);
            }
            // The old file is opened again because the loop keeps none of its exceptions; only its
            // message carries the migration hint.
            ScriptingException old = Assert.Throws<ScriptingException>(() => m_App.Open(Path.Combine(m_Folder, "old.egp"), ""));
            Assert.Contains("must be migrated", old.Message);
        }

        [Fact]
        public void ProjectCollectionsHoldTheirItems()
        {
            // Each typed collection holds only its own kind, in file order. Notes holds only
            // "About", because "Why" is owned by the code task. Tasks holds only the MacroProgram
            // task; the two Task elements whose TaskKind is 'Task' are left out.
            ISASEGProject project = OpenSample();
            Assert.Equal(new[] { "CLASS", "WORK.OUT" }, Names(project.DataCollection));
            Assert.Equal(new[] { "Orders map" }, Names(project.InformationMapCollection));
            Assert.Equal(new[] { "Sales cube" }, Names(project.CubeCollection));
            Assert.Equal(new[] { "Big ones" }, Names(project.QueryCollection));
            Assert.Equal(new[] { "Print class" }, Names(project.CodeCollection));
            Assert.Equal(new[] { "Sales Flow", "Reporting" }, Names(project.ContainerCollection));
            Assert.Equal(new[] { "Regional report" }, Names(project.StoredProcessCollection));
            Assert.Equal(new[] { "Monthly document" }, Names(project.DocumentBuilderCollection));
            Assert.Equal(new[] { "About" }, Names(project.Notes));
            Assert.Equal(new[] { "Macro program" }, Names(project.Tasks));
            // ProjectItems joins the collections in the order data, maps, cubes, queries, code,
            // containers, stored processes and document builders, not in file order. Notes and
            // Tasks are not part of it.
            Assert.Equal(new[] { "CLASS", "WORK.OUT", "Orders map", "Sales cube", "Big ones", "Print class", "Sales Flow", "Reporting",
                "Regional report", "Monthly document" }, Names(project.ProjectItems));

            // Index 1 lies past the only code item, and Notes refuses a string index even for a
            // name it holds; both give EG_E_INVALIDINDEX. A short index works like an int.
            Assert.Equal((int)SASEGReturnCodes.EG_E_INVALIDINDEX, ErrorCode(Assert.Throws<ScriptingException>(() => project.CodeCollection[1])));
            Assert.Equal((int)SASEGReturnCodes.EG_E_INVALIDINDEX, ErrorCode(Assert.Throws<ScriptingException>(() => project.Notes["About"])));
            Assert.Equal("Big ones", project.QueryCollection[(short)0].Name);

            // OpenSample rewrites and reopens the file after Close, and the collections are built
            // again from it.
            project.Close();
            Assert.Equal(new[] { "Orders map" }, Names(OpenSample().InformationMapCollection));
        }

        /// <summary>
        /// Keeps the order of items. An element that is not an ISASEGItem throws
        /// InvalidCastException at the foreach cast.
        /// </summary>
        private static string[] Names(System.Collections.IEnumerable items)
        {
            List<string> names = new List<string>();
            foreach (ISASEGItem item in items)
                names.Add(item.Name);
            return names.ToArray();
        }

        [Fact]
        public void ContainersHoldTheirTopLevelItemsAndLinks()
        {
            // ContainerType comes from the attribute of the same name (0 for f1, 2 for f2). The
            // flow's Notes holds only the note owned by the flow itself.
            ISASEGProject project = OpenSample();
            ISASEGContainer flow = project.ContainerCollection[0];
            Assert.Equal(0, flow.ContainerType);
            Assert.Equal((int)SASEGItemType.egContainer, flow.Type);
            Assert.Equal(new[] { "About" }, Names(flow.Notes));
            Assert.Equal(2, project.ContainerCollection[1].ContainerType);

            List<string> items = new List<string>();
            List<string> links = new List<string>();
            // Links and items come back mixed in one list. A link's ends are read through
            // ISASEGItem to get their names.
            foreach (ISASEGItem item in flow.Items)
            {
                ISASEGLink link = item as ISASEGLink;
                if (link != null)
                    links.Add(((ISASEGItem)link.From).Name + " -> " + ((ISASEGItem)link.To).Name);
                else
                    items.Add(item.Name + ":" + (SASEGItemType)item.Type);
            }
            // the tasks linked from data or files, and what runs left under the program, are reached from them; notes from what they are on
            Assert.Equal(new[] { "CLASS:egData", "Orders map:egInformationMap", "rates.csv:egFile", "Sales cube:egCube",
                "Print class:egCode", "WORK.OUT:egData", "Big ones:egQuery", "Regional report:egStoredProcess" }, items.ToArray());
            // All eight links are listed in file order, even those whose ends are not among the
            // top-level items.
            Assert.Equal(new[] { "CLASS -> Print class", "Print class -> Log", "Print class -> PDF - Print", "Print class -> Code for Print",
                "Print class -> WORK.OUT", "Print class -> Publish", "CLASS -> Summary", "rates.csv -> Import rates" }, links.ToArray());
            // The ordered list's Items follow its Items attribute ('q1 p1'), not file order.
            ISASEGProjectItems reporting = project.ContainerCollection[1].Items;
            Assert.Equal(new[] { "Monthly document", "Run order", "Nightly" }, Names(reporting));
            Assert.Equal(new[] { "Big ones", "Print class" }, Names(((ISASEGOrderedList)reporting[1]).Items));
            Assert.Equal((int)SASEGItemType.egSchedule, ((ISASEGItem)reporting[2]).Type);
        }

        [Fact]
        public void ParametersGiveTheirTypesDefaultsAndConstraints()
        {
            // Parameters come back in file order, so index 0 is Year.
            ISASEGProject project = OpenSample();
            Assert.Equal(5, project.Parameters.Count);

            // Label surfaces as Prompt. Before any change, DefaultValue and Value are both the
            // default. A Value set through the indexed proxy reads back through GetParamByName, so
            // both reach the same parameter.
            ISASEGProjectParameter year = project.Parameters[0];
            Assert.Equal(ProjectParameterType.ProjectParmTypeInteger, year.Type);
            Assert.Equal("Which year?", year.Prompt);
            Assert.Equal("Year of the sales", year.Description);
            Assert.True(year.Required);
            Assert.Equal("2020", year.DefaultValue);
            Assert.Equal("2020", year.Value);
            Assert.Equal(2000, year.Constraints.RangeMin);
            Assert.Equal(2030, year.Constraints.RangeMax);
            Assert.Equal(1, year.Constraints.Increment);
            year.Value = "2025";
            Assert.Equal("2025", project.GetParamByName("Year").Value);

            // Required is false when the attribute is absent. The Item children become PickList as
            // an object array.
            ISASEGProjectParameter region = project.GetParamByName("Region");
            Assert.Equal(ProjectParameterType.ProjectParmTypeString, region.Type);
            Assert.False(region.Required);
            Assert.True(region.Constraints.HasList);
            Assert.True(region.Constraints.MultiSelectList);
            Assert.Equal(",", region.Constraints.Separator);
            Assert.Equal(new object[] { "West", "North" }, (object[])region.Constraints.PickList);
            Assert.Equal(1, region.Constraints.StringLengthMin);
            Assert.Equal(10, region.Constraints.StringLengthMax);

            ISASEGProjectParameter start = project.GetParamByName("Start");
            Assert.Equal(ProjectParameterType.ProjectParmTypeDate, start.Type);
            Assert.Equal("2020-01-31", start.DefaultValue);
            Assert.Equal("2020-01-31", start.Value);

            // Type 'Numeric' maps to ProjectParmTypeFloat. With no list in the constraints,
            // PickList is null.
            ISASEGProjectParameter rate = project.GetParamByName("Rate");
            Assert.Equal(ProjectParameterType.ProjectParmTypeFloat, rate.Type);
            Assert.Equal(0.05, rate.Constraints.Increment);
            Assert.Equal(1.0, rate.Constraints.RangeMax);
            Assert.Null(rate.Constraints.PickList);

            // Measure has no Default, so its Value is the empty string. An unknown name gives null
            // rather than an exception.
            ISASEGProjectParameter measure = project.GetParamByName("Measure");
            Assert.Equal(ProjectParameterType.ProjectParmTypeVariableName, measure.Type);
            Assert.Equal(VariableNameType.VariableNameTypeNumeric, measure.Constraints.VarType);
            Assert.Equal("", measure.Value);
            Assert.Null(project.GetParamByName("Month"));
        }

        [Fact]
        public void ProxiesFollowTheirLinksAndRefuseBadValues()
        {
            // DataCollection[0] is CLASS. Its Tasks holds only Summary, because the linked Print
            // class is a code task and not a task.
            ISASEGProject project = OpenSample();

            // the tasks of data and files are those linked from them
            Assert.Equal(new[] { "Summary" }, Names(project.DataCollection[0].Tasks));
            // A File element belongs to no typed collection, so it is found among the flow's
            // items.
            Assert.Equal(new[] { "Import rates" }, Names(Single<ISASEGFile>(project.ContainerCollection[0].Items, "rates.csv").Tasks));

            // Notes of a code task are the notes whose Owner is that task. The PDF result reports
            // Format 2.
            ISASEGCode code = project.CodeCollection[0];
            Assert.Equal(new[] { "Why" }, Names(code.Notes));
            Assert.Equal(2, code.Results[0].Format); // PDF
            // An accepted graph format is stored in upper case. BMP is refused, and so is an empty
            // server on a publish action.
            code.GraphImageFormat = "png";
            Assert.Equal("PNG", code.GraphImageFormat);
            Assert.Equal((int)SASEGReturnCodes.EG_E_INVALID_GRAPH_IMAGE_FORMAT, ErrorCode(Assert.Throws<ScriptingException>(() => code.GraphImageFormat = "BMP")));
            Assert.Equal((int)SASEGReturnCodes.EG_E_INVALIDSERVER, ErrorCode(Assert.Throws<ScriptingException>(() => code.PublishActions[0].GARRETRAServer = "")));

            // Each rejected output table name gets its own code and leaves the last accepted name
            // in place, which the final assertion checks. CUBE is refused as an output type.
            ISASEGQuery query = project.QueryCollection[0];
            string log;
            Assert.True(query.Validate(out log));
            query.QueryOutputTableName = "sasuser.big_ones";
            Assert.Equal((int)SASEGReturnCodes.EG_E_INVALIDLIBREFFORMAT, ErrorCode(Assert.Throws<ScriptingException>(() => query.QueryOutputTableName = "big")));
            Assert.Equal((int)SASEGReturnCodes.EG_E_INVALIDLIBRARYNAME, ErrorCode(Assert.Throws<ScriptingException>(() => query.QueryOutputTableName = "libraryxx.big")));
            Assert.Equal((int)SASEGReturnCodes.EG_E_INVALIDDATASETNAME, ErrorCode(Assert.Throws<ScriptingException>(() => query.QueryOutputTableName = "work.1big")));
            Assert.Equal((int)SASEGReturnCodes.EG_E_INVALID_OUTPUT_TABLE_TYPE, ErrorCode(Assert.Throws<ScriptingException>(() => query.QueryOutputTableType = "CUBE")));
            Assert.Equal("sasuser.big_ones", query.QueryOutputTableName);

            // Setting a stored process prompt value marks the project modified.
            project.StoredProcessCollection[0].Parameters[0].Value = "South";
            Assert.True(project.Modified); // the value entered is kept with the stored process
        }
    }
}
