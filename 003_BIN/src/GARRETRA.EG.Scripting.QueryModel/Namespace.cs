// Topics/Source/scripting.cs names this namespace in a using directive only (the query output types are GARRETRA.EG.QueryModel's).
namespace GARRETRA.EG.Scripting.QueryModel { }
