/*
 * COM collection of the project's programs. Add creates a code task in the project model, wraps it
 * in a proxy parented to the project and registers it.
 */
using System;
using System.Runtime.InteropServices;
using po = GARRETRA.EG.ProjectElements;

namespace GARRETRA.EG.Scripting
{
    [ComVisible(true), Guid("8B4A5E1C-6A40-4C55-9D0B-1F3E20A1C011"), ProgId(""), ClassInterface(ClassInterfaceType.None)]
    public class CodeCollection : ElementCollection, ISASEGCodeCollection
    {
        internal CodeCollection(object parent) : base(parent)
        {
        }

        public ISASEGCode this[object lIndex]
        {
            get { return (ISASEGCode)GetItem(lIndex); }
        }

        /// <summary>Adds a new, empty program to the project's first process flow (made when there is none).</summary>
        public ISASEGCode Add()
        {
            Project project = (Project)Parent;
            po.ProjectCollection pc = Project.EGProject;
            po.CodeTask task = pc.AddNewCodeTask();
            Code code = new Code(project, task);
            // Init runs before registration so the proxy already holds its notes, publish actions
            // and run children. It is then listed both here and among the project items.
            code.Init(pc);
            AddElement(code);
            ((ProjectItems)project.ProjectItems).AddElement(code);
            return code;
        }
    }
}
