using System;

namespace TallaVel
{
	/// <summary>
	/// This attribute is used to define if a property should be accessible on the client side
	/// </summary>
	[AttributeUsage(AttributeTargets.Property)]
	public sealed class ClientAccessibleAttribute : Attribute
	{
	}
}
