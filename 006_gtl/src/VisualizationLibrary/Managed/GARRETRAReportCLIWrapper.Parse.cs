using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.CompilerServices;
using GTL_Managed_Windows_Interfaces;

namespace GTL
{
    public partial class GARRETRAReportCLIWrapper
    {
        // A report directory stands for its report.xml.
        private static List<IGTLGraphView> parseReportFile(String reportFilename, int imageWidth, int imageHeight)
        {
            if (Directory.Exists(reportFilename))
            {
                reportFilename = Path.Combine(reportFilename, defaultReportFilename);
            }
            return createViews(GTLGraphView.parse(reportFilename, null, imageWidth, imageHeight), imageWidth, imageHeight);
        }

        private static List<IGTLGraphView> parseDataAndView(String dataFilename, String viewFilename, int imageWidth, int imageHeight)
        {
            return createViews(GTLGraphView.parse(viewFilename, dataFilename, imageWidth, imageHeight), imageWidth, imageHeight);
        }

        // The graphs of the named visual element of one section of the report, each at the size the report gives it.
        public static unsafe List<IGTLGraphView> parseVisualElement(String fullyQualifiedReportDirectory, String visualElement, int section, String baseURL)
        {
            List<IGTLGraphView> views = new List<IGTLGraphView>();
            foreach (IntPtr graphHolder in GTLGraphView.parseVisualElement(Path.Combine(fullyQualifiedReportDirectory, defaultReportFilename), visualElement, section, baseURL))
            {
                views.Add(createView(graphHolder, ((GraphHolder*)graphHolder)->width, ((GraphHolder*)graphHolder)->height));
            }
            return views;
        }

        // The graph in the cell at row and column of the named table of one section of the report; null if the cell has none.
        public static unsafe IGTLGraphView parseTableElement(String fullyQualifiedReportDirectory, String tableElement, int section, int rowIndex, int columnIndex)
        {
            IntPtr graphHolder = GTLGraphView.parseTableElement(Path.Combine(fullyQualifiedReportDirectory, defaultReportFilename), tableElement, section, rowIndex, columnIndex);
            if (graphHolder == IntPtr.Zero)
            {
                return null;
            }
            return createView(graphHolder, ((GraphHolder*)graphHolder)->width, ((GraphHolder*)graphHolder)->height);
        }

        private static List<IGTLGraphView> createViews(List<IntPtr> graphHolders, int imageWidth, int imageHeight)
        {
            List<IGTLGraphView> views = new List<IGTLGraphView>();
            foreach (IntPtr graphHolder in graphHolders)
            {
                views.Add(createView(graphHolder, imageWidth, imageHeight));
            }
            return views;
        }

        // GraphView is WPF, so it is only loaded when there is a graph to show (Mono has no WPF).
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static unsafe IGTLGraphView createView(IntPtr graphHolder, int imageWidth, int imageHeight)
        {
            GraphView view = new GraphView();
            view.setGTLModel(new Graph((GraphHolder*)graphHolder));
            view.setUserControlSize(imageWidth, imageHeight);
            return view;
        }
    }
}
