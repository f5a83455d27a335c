/*
 * Extension helpers that turn an enum value into its Description attribute text and back, using
 * the member name when a member has no such attribute.
 */
namespace DALRETRO.Domain
{
	using System;
	using System.ComponentModel;
	public static class Enumerations
	{
		public static string GetEnumDescription(this System.Enum value)
		{
			DescriptionAttribute[] attributes = (DescriptionAttribute[])value.GetType().GetField(value.ToString()).GetCustomAttributes(typeof(DescriptionAttribute), false);
			return (attributes.Length > 0) ? attributes[0].Description : value.ToString();
		}
		public static T GetValueFromDescription<T>(string description, bool ignoreCase = true)
		{
			var type = typeof(T);
			if (!type.IsEnum)
			{
				throw new InvalidOperationException();
			}
			// A field with a Description matches only on that text, and other fields match on
			// their name; the first match wins, and if nothing matches an ArgumentException is
			// thrown.
			foreach (var field in type.GetFields())
			{
				if (Attribute.GetCustomAttribute(field, typeof(DescriptionAttribute)) is DescriptionAttribute attribute)
				{
					if (string.Compare(attribute.Description, description, ignoreCase) == 0)
					{
						return (T)field.GetValue(null);
					}
				}
				else
				{
					if (string.Compare(field.Name, description, ignoreCase) == 0)
					{
						return (T)field.GetValue(null);
					}
				}
			}
			throw new ArgumentException("Not found.", nameof(description));
		}
	}
}
