using System;
using File = System.IO.File;
using GARRETRA.EC.Directory.Metadata;
using GARRETRA.EC.Directory.Model;

namespace Tests.ECDirectory
{
    /// <summary>
    /// The part's metadata repository file, named by the setting the metadata server stand-in reads: the user sasdemo
    /// (password pw in DefaultAuth), the metadata server at 127.0.0.1:8561, the workspace server GARRETRAApp at
    /// 127.0.0.1:8591 and the "BIP Service" with one root folder; each test class adds its own objects.
    /// </summary>
    internal sealed class Repository : IDisposable
    {
        // {0}: the root folder's name, {1}: what else the user holds, {2}: the test class's objects
        private const string c_Repository = @"<Repository Id='A0000001.A5TST000' Name='Foundation'>
<Person Id='A5TST000.P0000001' Name='sasdemo' DisplayName='SAS Demo' UsageVersion='1000000'>
 <Logins><Login Id='A5TST000.L0000001' UserID='sasdemo' Password='pw'><Domain><AuthenticationDomain Id='A5TST000.D0000001' Name='DefaultAuth'/></Domain></Login></Logins>{1}</Person>
<ServerContext Id='A5TST000.M0000001' Name='GARRETRAMeta'><UsingComponents><LogicalServer Id='A5TST000.M0000002' Name='Meta Logical' ClassIdentifier='0217E202-B560-11DB-AD91-001083FF6836'>
 <UsingComponents><ServerComponent Id='A5TST000.M0000003' Name='Meta Server'><SourceConnections><TCPIPConnection Id='A5TST000.M0000004' HostName='127.0.0.1' Port='8561'/></SourceConnections></ServerComponent></UsingComponents>
</LogicalServer></UsingComponents></ServerContext>
<ServerContext Id='A5TST000.W0000001' Name='GARRETRAApp' Desc='App server' ClassIdentifier='GARRETRA Application Server' UsageVersion='1000000'><UsingComponents>
 <LogicalServer Id='A5TST000.W0000002' Name='App Workspace' ClassIdentifier='440196D4-90F0-11D0-9F41-00A024BB830C'><UsingComponents><ServerComponent Id='A5TST000.W0000003' Name='App Server'>
  <SourceConnections><TCPIPConnection Id='A5TST000.W0000004' HostName='127.0.0.1' Port='8591'><Domain><AuthenticationDomain ObjRef='A5TST000.D0000001'/></Domain></TCPIPConnection></SourceConnections>
 </ServerComponent></UsingComponents></LogicalServer></UsingComponents></ServerContext>
<SoftwareComponent Id='A5TST000.C0000001' Name='BIP Service'><SoftwareTrees><Tree Id='A5TST000.F0000001' Name='{0}' Desc='Root Folder' TreeType='BIP Folder' PublicType='Folder' MetadataCreated='01Jan2024:10:00:00' MetadataUpdated='02Feb2024:11:30:00' UsageVersion='1000000'/></SoftwareTrees></SoftwareComponent>
{2}
</Repository>";

        /// <summary>The WIP SOAP services, Web Report Studio (EG_AMO_Access) and the web applications' authentication domain on the loopback server at port {0}.</summary>
        internal const string WebServices = @"<SoftwareComponent Id='A5TST000.J0000001' Name='Web Infra Platfrm Soap Svcs'><DeployedComponents><DeployedComponent Id='A5TST000.J0000002' Name='Registered GARRETRA Application'>
 <SourceConnections><TCPIPConnection Id='A5TST000.J0000003' Name='Connection URI' CommunicationProtocol='http' HostName='127.0.0.1' Port='{0}' Service='/soap'/></SourceConnections></DeployedComponent></DeployedComponents></SoftwareComponent>
<ServiceComponent Id='A5TST000.H0000011' Name='EG_AMO_Access'>
 <PropertySets><PropertySet Id='A5TST000.H0000012' Name='Directive'><SetProperties><Property Id='A5TST000.H0000013' Name='uri' DefaultValue='/services/ReportRepositoryWebService'/></SetProperties></PropertySet></PropertySets>
 <Trees><Tree Id='A5TST000.H0000014' Name='Report Studio'><SoftwareComponents><SoftwareComponent Id='A5TST000.H0000015' Name='Web Report Studio'><DeployedComponents>
  <DeployedComponent Id='A5TST000.H0000016' Name='Registered GARRETRA Application'><SourceConnections><TCPIPConnection Id='A5TST000.H0000017' Name='Connection URI' CommunicationProtocol='http' HostName='127.0.0.1' Port='{0}' Service='/SASWebReportStudio'/></SourceConnections></DeployedComponent>
 </DeployedComponents></SoftwareComponent></SoftwareComponents></Tree></Trees></ServiceComponent>
<SoftwareComponent Id='A5TST000.K0000001' Name='GARRETRA Application Infrastructure'><PropertySets><PropertySet Id='A5TST000.K0000002' Name='Application Configuration'>
 <SetProperties><Property Id='A5TST000.K0000003' Name='WebApp.AuthDomain' DefaultValue='DefaultAuth'/></SetProperties></PropertySet></PropertySets></SoftwareComponent>";

        /// <summary>
        /// A new file name per instance, so tests never read another's repository.
        /// </summary>
        internal readonly string Path = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "oms-" + Guid.NewGuid().ToString("N") + ".xml");
        /// <summary>
        /// Set by Connect and disposed with the repository.
        /// </summary>
        internal Broker Broker;

        /// <summary>Writes the repository file and makes it the metadata server's.</summary>
        internal void Write(string objects, string rootFolder = "Shared Data", string user = "")
        {
            // objects and user are format arguments, so braces in them are copied, not parsed. A
            // literal brace added to c_Repository itself would need doubling.
            File.WriteAllText(Path, string.Format(c_Repository, rootFolder, user, objects));
            // An environment variable is process-wide, so tests that write repositories share one
            // xUnit collection and are not run in parallel.
            Environment.SetEnvironmentVariable(SASOMI.MetadataServer.RepositorySetting, Path);
        }

        /// <summary>A metadata connection signed on as sasdemo, under a profile name of its own where one is given.</summary>
        internal OMSProvider Provider(string profile = null)
        {
            var provider = new OMSProvider("127.0.0.1", "8561", "sasdemo", "pw", "DefaultAuth");
            if (profile != null)
                provider.ProviderName = profile;
            provider.Connect();
            return provider;
        }

        /// <summary>A Broker on a new connection signed on as sasdemo.</summary>
        internal Broker Connect(string profile = null)
        {
            Broker = new Broker(Provider(profile));
            return Broker;
        }

        public void Dispose()
        {
            // The Broker is disposed before its repository file is deleted.
            if (Broker != null)
                Broker.Dispose();
            File.Delete(Path);
        }
    }
}
