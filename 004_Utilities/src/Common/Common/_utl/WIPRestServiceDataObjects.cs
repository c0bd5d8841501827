using System;

namespace GARRETRA.EC.Utilities.WIPRestServices.DataObjectClasses
{
	/// <summary>
	/// Enum identifying the priority of the comment.
	/// </summary>
	public enum CommentPriority
	{
		Low = 1,
		Normal,
		High
	}
}
