/*
 * Static parse picks a parser from the number of files given. One file goes to parseReportFile.
 * Two files go to parseDataAndView as the data file and then the view file.
 */
using System;
using System.Collections.Generic;
using GTL;
using GTL_Managed_Windows_Interfaces;

namespace GTL
{
    public partial class GARRETRAReportCLIWrapper
    {
        private static String defaultReportFilename = "report.xml";
        public GARRETRAReportCLIWrapper() {
        }

        public static List<IGTLGraphView> parse(List<String> fullyQualifiedFilenames, int imageWidth, int imageHeight)
        {
            int filenameCount = fullyQualifiedFilenames.Count;

            switch (filenameCount) {
                case 1:
                    return parseReportFile(fullyQualifiedFilenames[0], imageWidth, imageHeight);
                case 2:
                    return parseDataAndView(fullyQualifiedFilenames[0], fullyQualifiedFilenames[1], imageWidth, imageHeight);
                // Zero files, or three or more, produce an empty list instead of an exception.
                default:
                    return new List<IGTLGraphView>();
            }                   
        }
    }
}
