namespace GARRETRA.EC.Directory
{
    // The delegates of the WRSRenderingWebService proxy's completed events (the generated file's tail).

    public delegate void getVersionCompletedEventHandler(object sender, getVersionCompletedEventArgs e);

    public delegate void downloadReportSynchronouslyCompletedEventHandler(object sender, downloadReportSynchronouslyCompletedEventArgs e);

    public delegate void getGUIDCompletedEventHandler(object sender, getGUIDCompletedEventArgs e);
}
