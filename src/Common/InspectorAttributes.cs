using System;

namespace RaldeRa
{
	public enum HideableAttributeType { ShowIfFound, HideIfFound }

	/// <summary>Editor hint: a string field edited as a choice among the names of an enum.</summary>
	[AttributeUsage(AttributeTargets.Field)]
	public class EnumPopupAttribute : Attribute
	{
		public readonly Type EnumType;
		public EnumPopupAttribute(Type enumType) { EnumType = enumType; }
	}

	/// <summary>Editor hint: the field is shown (or hidden) only while another field holds one of the values.</summary>
	[AttributeUsage(AttributeTargets.Field)]
	public class HideableAttribute : Attribute
	{
		public readonly string FieldName;
		public readonly object[] Values;
		public readonly HideableAttributeType HideableType;

		public HideableAttribute(string fieldName, object[] values, HideableAttributeType hideableType)
		{
			FieldName = fieldName;
			Values = values;
			HideableType = hideableType;
		}
	}

	/// <summary>As HideableAttribute, for an asset id field edited as a choice among the assets of a type.</summary>
	[AttributeUsage(AttributeTargets.Field)]
	public class HideableGameDatabaseAssetIdPopupAttribute : HideableAttribute
	{
		public readonly Type AssetType;

		public HideableGameDatabaseAssetIdPopupAttribute(Type assetType, string fieldName, object[] values, HideableAttributeType hideableType)
			: base(fieldName, values, hideableType)
		{
			AssetType = assetType;
		}
	}
}
