// Stands in for GARRETRA.OCT.OlapClientEngine.dll, the OLAP client engine the scripting Application loads at start
// (Assembly.LoadFrom in SharedEnvironment.OLAPAnalyzerFolder). Nothing in the code calls into it: the stand-in is an
// assembly of that name with no types.
