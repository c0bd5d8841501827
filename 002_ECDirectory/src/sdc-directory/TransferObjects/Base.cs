/*
 * Remotable transfer object that copies Name, DisplayName and Description from a model item; these
 * properties are Callable but can be set only inside the assembly.
 */
using GARRETRA.EC.Utilities.RMP;
namespace GARRETRA.EC.Directory
{
	namespace TransferObjects
	{
		[Remotable]
		public class Base
		{
			internal Base() { }

			internal Base(Model.Base modelItem)
			{
				Name = modelItem.Name;
				DisplayName = modelItem.DisplayName;
				Description = modelItem.Description;
			}

			[Callable]
			public string Name
			{
				get;
				internal set;
			}

			[Callable]
			public string DisplayName
			{
				get;
				internal set;
			}

			[Callable]
			public string Description
			{
				get;
				internal set;
			}
		}
	}
}
