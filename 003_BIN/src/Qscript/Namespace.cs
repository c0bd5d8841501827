// The proxy files (File, DocumentBuilder, Link, Note, OutputData) name this namespace in a using directive only.
namespace Qscript { }
