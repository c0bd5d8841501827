/*
 * Remotable dataset transfer object that adds nothing to the three fields Base copies.
 */
using GARRETRA.EC.Utilities.RMP;

namespace GARRETRA.EC.Directory
{
	namespace TransferObjects
	{
		[Remotable]
		public class Dataset : Base
		{
			internal Dataset() { }

			internal Dataset(Model.Dataset dataset)
				: base(dataset) { }
		}
	}
}
