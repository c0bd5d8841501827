/*
 * Wraps a label string in a plain object that TableElement uses as its private lock target; Value
 * returns the label.
 */
namespace GARRETRA.EC.Utilities.WIPRestServices
{
	internal class NonMarshalByRefObjectInstanceLockingTarget
	{
		private string value;

		internal NonMarshalByRefObjectInstanceLockingTarget(string value)
		{
			this.value = value;
		}

		public string Value { get { return value; } }
	} // class NonMarshalByRefObjectInstanceLockingTarget
} // namespace GARRETRA.EC.Utilities.WIPRestServices
