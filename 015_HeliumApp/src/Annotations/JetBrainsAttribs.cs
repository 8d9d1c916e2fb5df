/*
 * Declares enums for assertion conditions and for usage and collection-access kinds; the [Flags]
 * enums build composite members out of single bits.
 */
using System;

namespace Helium.App.Annotations
{
	public enum AssertionConditionType
	{
		IS_TRUE = 0,
		IS_FALSE = 1,
		IS_NULL = 2,
		IS_NOT_NULL = 3
	}

	[Flags]
	public enum ImplicitUseKindFlags
	{
		/// <summary>
		/// Default is 1|2|4 = 7, so it leaves out InstantiatedNoFixedConstructorSignature (8).
		/// </summary>
		Default = Access | Assign | InstantiatedWithFixedConstructorSignature,

		Access = 1,
		Assign = 2,
		InstantiatedWithFixedConstructorSignature = 4,
		InstantiatedNoFixedConstructorSignature = 8
	}

	[Flags]
	public enum ImplicitUseTargetFlags
	{
		Default = Itself,

		Itself = 1,
		Members = 2,
		WithMembers = Itself | Members
	}

	[Flags]
	public enum CollectionAccessType
	{
		None = 0,
		Read = 1,
		ModifyExistingContent = 2,
		/// <summary>
		/// UpdatedContent is 2|4 = 6, so it also carries the ModifyExistingContent bit.
		/// </summary>
		UpdatedContent = ModifyExistingContent | 4
	}

}
