using System;

namespace Warehouse.Business.Documenting
{
	public enum FormMemberType
	{
		Default,
		Detail,
		/// <summary>An amount of money, printed in the currency, to cents.</summary>
		Amount
	}

	/// <summary>Binds a member of a printable document to the field of that name on its form.</summary>
	[AttributeUsage (AttributeTargets.Property | AttributeTargets.Field)]
	public class FormMemberMappingAttribute : Attribute
	{
		public FormMemberMappingAttribute (string memberName, FormMemberType type = FormMemberType.Default)
		{
			MemberName = memberName;
			Type = type;
		}

		public string MemberName { get; }

		public FormMemberType Type { get; }
	}
}
