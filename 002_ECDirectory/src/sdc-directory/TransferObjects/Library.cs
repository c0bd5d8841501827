/*
 * Remotable library transfer object that adds nothing to the three fields Base copies.
 */
using GARRETRA.EC.Utilities.RMP;
namespace GARRETRA.EC.Directory
{
	namespace TransferObjects
	{
		[Remotable]
		public class Library : Base
		{
			internal Library() { }

			internal Library(Model.Library library)
				: base(library) { }
		}
	}
}
