using System;
using System.Runtime.InteropServices;
using po = GARRETRA.EG.ProjectElements;

namespace GARRETRA.EG.Scripting
{
    /// <summary>An OLAP cube and the slices and details made from it.</summary>
    [ComVisible(true), Guid("8B4A5E1C-6A40-4C55-9D0B-1F3E20A1C015"), ProgId("MibeRa.Cube"), ClassInterface(ClassInterfaceType.None)]
    public class Cube : Element, ISASEGCube
    {
        private CubeSliceCollection _slices;
        private CubeDetailCollection _details;

        internal Cube(object parent, po.Cube element) : base(parent, element)
        {
            type = SASEGItemType.egCube;
            _slices = new CubeSliceCollection(this);
            _details = new CubeDetailCollection(this);
        }

        public ISASEGNotes Notes
        {
            get { return notes; }
        }

        /// <summary>The slices of the cube; the project model keeps none.</summary>
        public ISASEGCubeSliceCollection CubeSliceCollection
        {
            get { return _slices; }
        }

        /// <summary>The details of the cube; the project model keeps none.</summary>
        public ISASEGCubeDetailCollection CubeDetailCollection
        {
            get { return _details; }
        }

        public string Server
        {
            get { return ((po.Cube)element).Server; }
        }
    }
}
