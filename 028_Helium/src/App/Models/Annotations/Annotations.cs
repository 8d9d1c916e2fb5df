// ReSharper disable InconsistentNaming

namespace Helium.App.Models.Annotations
{
	using System;

	/// <summary>
	/// ReSharper annotation.Specifies which operator. 
	/// </summary>
	public enum AssertionConditionType
	{
		IS_TRUE, 
		IS_FALSE,
		IS_NULL, 
		IS_NOT_NULL
	}

	/// <summary>
	/// ReSharper annotation.
	/// Specifies types of implicit instantiation
	/// </summary>
	[Flags]
	public enum ImplicitUseKindFlags
	{
		/// <summary>
		/// Combines Access, Assign and InstantiatedWithFixedConstructorSignature: 1 | 2 | 4 = 7.
		/// </summary>
		Default = Access | Assign | InstantiatedWithFixedConstructorSignature,
		Access = 1,
		Assign = 2,
		InstantiatedWithFixedConstructorSignature = 4,
		InstantiatedNoFixedConstructorSignature = 8,

	}

	/// <summary>
	/// ReSharper annotation.
	/// Specifies types of implicit instantiation
	/// </summary>
	[Flags]
	public enum ImplicitUseTargetFlags
	{
		/// <summary>
		/// Equals Itself, which is 1.
		/// </summary>
		Default = Itself,
		Itself = 1,
		Members = 2,
		/// <summary>
		/// Itself | Members = 1 | 2 = 3.
		/// </summary>
		WithMembers = Itself | Members
	}

	/// <summary>
	/// ReSharper annotation.
	/// Specifies types access to collections
	/// </summary>
	[Flags]
	public enum CollectionAccessType
	{
		/// <summary>
		/// None is 0, meaning no access; test for it by equality, not with HasFlag.
		/// </summary>
		None,
		Read = 1,
		ModifyExistingContent = 2,
		/// <summary>
		/// Includes the ModifyExistingContent bit: 4 | 2 = 6, so checking for ModifyExistingContent
		/// also matches UpdatedContent.
		/// </summary>
		UpdatedContent = 4 | ModifyExistingContent
	}
}
